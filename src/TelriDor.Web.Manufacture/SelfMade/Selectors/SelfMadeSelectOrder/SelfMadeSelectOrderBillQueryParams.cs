using System;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelfMadeSelectOrder
{
    /// <summary>
    /// Filter values for the order list stored procedure. Serializable because the data provider
    /// that holds it is serializable.
    /// </summary>
    [Serializable]
    public class SelfMadeSelectOrderBillQueryParams
    {
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 往来账户
        /// </summary>
        public int Cid { get; set; }

        public BillType OrderBillType { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// 业务员编码
        /// </summary>
        public string EID { get; set; }


        public string PID { get; set; }

        public string Explain { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DID { get; set; }

        public string Comment { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// 完成状态
        /// </summary>
        public string OrderState { get; set; }

        public int IfAudit { get; set; }


        /// <summary>
        /// 参考期初，是否是期初委外开单
        /// </summary>
        public bool IsIni { get; set; }

        public int BillProperty { get; set; }

        public string ARID { get; set; }


        /// <summary>
        /// 是否包括已完成
        /// </summary>
        public bool IsIncludeCompleted { get; set; }

        public string CheckEID { get; set; }


        /// <summary>
        ///业务员编号
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// Default "0" is used only when FromMRP is true. An explicitly empty value becomes "0,1".
        /// </summary>
        public string IfCompute { get; set; } = "0";
        public bool FromMRP { get; set; }


        /// <summary>
        /// Passed to the procedure as an extra condition string; null becomes empty.
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
