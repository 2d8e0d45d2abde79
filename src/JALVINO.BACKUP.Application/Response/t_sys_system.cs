/*
 * Plain id/value pair of strings, both null until set.
 */
namespace JALVINO.BACKUP.Application
{
    public class t_sys_system
    {
        public string sys_var_id { get; set; }
        public string sys_var_value { get; set; }
    }
}
