namespace TelriDor.DbConnection
{
    ///<summary>
    /// 模块
    ///</summary>
    public enum ModulesConn
    {
        /// <summary>
        /// 公共服务
        /// </summary>
        PublicService = 1,

        /// <summary>
        /// 精请求
        /// </summary>
        Bill = 2,

        /// <summary>
        /// 报表
        /// </summary>
        Report = 3,

        /// <summary>
        /// 基础信息
        /// </summary>
        Basic = 4
    }
}
