/*
 * Holds the filter values that the bill-selection page posts and that the data provider turns into
 * stored-procedure parameters. It is marked Serializable, so it can be persisted along with the
 * provider that holds it.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{
    /// <summary>
    /// 自制成品入库管理页面
    /// </summary>
    [Serializable]
    public class LoadSelfMadeTicketBillPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// Defaults to 0 until it is set.
        /// </summary>
        public int BillType { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// DID is the only string here with no initializer, so it stays null until it is set.
        /// </summary>
        public string DID { get; set; }
        public string EID { get; set; } = "";
        public string Maker { get; set; } = "";
        public string ProcedureID { get; set; } = "";
        public string PID { get; set; } = "";
        public string BillCode { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string IfAudit { get; set; } = "";
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }

}
