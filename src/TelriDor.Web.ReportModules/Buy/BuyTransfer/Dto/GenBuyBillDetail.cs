/*
 * Serializable data carrier for one bill record, holding identifiers, a code, and a flag that
 * chooses which kind of bill to generate, with no logic.
 */
using System;
namespace TelriDor.Web.ReportModules.Buy.BuyTransfer.Dto {

    [Serializable]
    public class GenBuyBillDetail {
        public long BillNumberID { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// 0：生成进货单 1：生成拒收单
        /// </summary>
        public int FailType { get; set; }
        /// <summary>
        /// 拒收单ID
        /// </summary>
        public int FailBillID { get; set; }
        public string BillCode { get; set; }
    }
}
