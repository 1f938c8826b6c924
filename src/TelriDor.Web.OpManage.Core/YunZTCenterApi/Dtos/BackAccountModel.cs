namespace TelriDor.Web.OpManage.Core.YunZTCenterApi.Dtos
{
    /// <summary>
    /// Request body shared by the backup, processing and state calls.
    /// </summary>
    public class BackAccountModel
    {
        /// <summary>
        /// 账套名称
        /// </summary>
        public string DBName { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// 注册类型
        /// </summary>
        public string VerType { get; set; }
        /// <summary>
        /// 是否需要恢复
        /// </summary>
        public bool IsRecover { get; set; }
    }

    /// <summary>
    /// Reply shape for the backup calls; IsDbFull holds the state as a string, not a bool.
    /// </summary>
    public class BackAccountResult
    {
        /// <summary>
        /// 旧账套名称
        /// </summary>
        public string OldDbName { get; set; }
        /// <summary>
        /// 新账套名称
        /// </summary>
        public string NewDbName { get; set; }
        /// <summary>
        /// 新账套备份/恢复状态
        /// </summary>
        public string IsDbFull { get; set; }
    }
}
