using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype
{
    /// <summary>
    /// 生产类型利润配置
    /// </summary>
    public class PTypeProfitEntity : IEntity
    {

        /// <summary>
        /// 生产类型字段值
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 毛利
        /// </summary>
        public decimal? Profit { get; set; }
        /// <summary>
        /// 可见
        /// </summary>
        public bool Visible { get; set; }
    }
}
