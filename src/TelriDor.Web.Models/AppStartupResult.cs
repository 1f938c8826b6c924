namespace TelriDor.Web.Models
{
    /// <summary>
    /// 系统启动 返回的 Msg和Code
    /// </summary>
    public class AppStartupResult : IEntity
    {
        /// <summary>
        /// Msg and Code are filled in at startup and carry no mapping attributes here.
        /// </summary>
        public string Msg { get; set; }
        public int Code { get; set; }
    }
}
