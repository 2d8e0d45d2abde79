/*
 * Entity Framework context; constructing it with a name turns off automatic change detection, so
 * edits to tracked entities need explicit detection before SaveChanges.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// 默认dbcontext,未自动识别设置，需要手动指定链接字符串名称
    /// </summary>
    class EvmetorDbContext : DbContext
    {
        /// <summary>
        /// This constructor leaves change detection at its default of on.
        /// </summary>
        public EvmetorDbContext()
        {
        }

        public EvmetorDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            this.Configuration.AutoDetectChangesEnabled = false;
        }
    }
}
