using System;

namespace JALVINO.BACKUP.Application.Models
{
    /// <summary>
    /// 数据库操作上下文
    /// </summary>
    public sealed class RequestContext
    {
        /// <summary>
        /// 传递的token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// AppCode
        /// </summary>
        public string AppCode { get; set; }

        /// <summary>
        /// 是否客户端
        /// </summary>
        public string Client { get; set; }

        /// <summary>
        /// 当前执行的端接口
        /// </summary>
        public string Endpoint { get; set; }

        /// <summary>
        /// 传递的验证内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Like the properties above, these are null until set; nothing in this class checks, trims
        /// or validates any of them.
        /// </summary>
        public string LockNo { get; set; }
        public string Action { get; set; }
    }
}
