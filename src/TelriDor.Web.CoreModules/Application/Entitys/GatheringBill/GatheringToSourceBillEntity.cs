using System.ComponentModel.DataAnnotations.Schema;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.GatheringBill
{
    /// <summary>
    /// 取源单或源单上游对应结算单位、或下游被结算单位 实体
    /// </summary>
    public class GatheringToSourceBillEntity : IEntity, IModel
    {
        /// <summary>
        /// 公司编码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 业务编码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 业务伙伴
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 企业实体编码（结算单位）
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 上家经办伙伴（上游单据对应的结算单位）
        /// </summary>
        public int SourceEID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// These two amounts have no summary. They are read like the other members, by property
        /// name.
        /// </summary>
        public decimal UnTotalMoney { get; set; }
        public decimal UnNTotalMoney { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 0或1红蓝字
        /// </summary>
        public int Redword { get; set; }

        /// <summary>
        /// ID is the only identifier here without a summary. It sits alongside BillNumberID and
        /// BillType.
        /// </summary>
        public int ID { get; set; }

    }
}
