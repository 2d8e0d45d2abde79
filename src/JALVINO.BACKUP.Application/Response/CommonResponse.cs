namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// 服务端响应
    /// </summary>
    public class CommonResponse
    {
        public CommonResponse() { success = true; }

        /// <summary>
        /// 请求是否成功
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// 错误消息
        /// </summary>
        public string message { get; set; }
    }
    public class CommonResponse<T> : CommonResponse
    {
        /// <summary>
        /// 返回数据
        /// </summary>
        public T data { get; set; }
    }
}
