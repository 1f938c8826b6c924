using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSubcontractAuditBill
{
    /// <summary>
    /// 委外开单上级单据选单的参考参数（主页面传到选单页面）
    /// </summary>
    [Serializable]
    public class SelectSubcontractAuditBillPageParam : SelectBillPageBaseParams
    {

        /// <summary>
        /// Kept as a plain int; reportName prints it as the report name.
        /// </summary>
        public int BillType { set; get; }


        /// <summary>
        /// 供应商ID
        /// </summary>
        public int? SID { set; get; }

        /// <summary>
        /// 客户编码
        /// </summary>
        public int? CID { set; get; }

        /// <summary>
        /// 业务员编码
        /// </summary>
        public string BID { set; get; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string DealBID { set; get; }

        /// <summary>
        /// 经办人编码
        /// </summary>
        public string EID { set; get; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DID { set; get; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { set; get; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { set; get; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { set; get; }


        public int IfRedword { set; get; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker { set; get; }
        public string Remarks { set; get; }

        /// <summary>
        /// Defaults to empty so that no extra condition applies.
        /// </summary>
        public string DiyConditon { set; get; } = "";



    }
}
