/*
 * Maps one row of Bas_PType_Price for the ORM: each property is bound to a lowercase column name
 * through FieldAttribute, and the row ties a Pid and a unit ID to a rate type and a decimal rate.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
using Galbenia.Web.ORM;
    using Galbenia.Web.Ajax;
    
    [EntityClassAttribute(TableName = "Bas_PType_Price", LowerCaseKey = true)]
    public class BasPTypePriceEntity : IEntity {

        /// <summary>
        /// 对象PID
        /// </summary>
        [FieldAttribute("pid")]
        public int Pid { get; set; }

        /// <summary>
        /// 计量单位ID
        /// </summary>
        [FieldAttribute("unitid")]
        public int UnitId { get; set; }

        /// <summary>
        /// 单位换算类型
        /// </summary>
        [FieldAttribute("ratetype")]
        public int RateType { get; set; }

        /// <summary>
        /// 单位换算系数
        /// </summary>
        [FieldAttribute("unitrate")]
        public decimal UnitRate { get; set; }

    }
}
