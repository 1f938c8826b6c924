using SqlSugar;

namespace Ac.Model.BaseInfo.LimitsScope
{
    /// <summary>
    /// 基础资料返回实体
    /// </summary>
    public class BaseInfoLimitsScope_Db
    {
        /// <summary>
        /// 数据库的Id
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 该数据需要的权限Id
        /// </summary>
        public string typeid { get; set; }
    }
}
