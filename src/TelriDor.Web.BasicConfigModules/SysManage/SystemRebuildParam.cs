/*
 * Holds the options the system rebuild page sends to the rebuild service. Each property is a
 * switch. doRebuild reads every property declared here except IsShowLog and passes it, unchanged,
 * as one bit parameter of the GP_SystemRebuild stored procedure. The service's Initialize reads
 * only IsShowLog.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage {
    using TelriDor.Web.Core.Pages;
    using System;
    
    /// <summary>
    /// Marked Serializable like the other page parameter classes. Adding a switch here has no
    /// effect unless doRebuild also passes it as a procedure parameter under the name the procedure
    /// expects.
    /// </summary>
    [Serializable]
    public class SystemRebuildParam : PageBaseParams
    {
        public System.Boolean cInit {get;set;}
        public System.Boolean cDraft {get;set;}
        public System.Boolean chkRecPrice {get;set;}
        public System.Boolean chkRecSalePrice {get;set;}
        public System.Boolean chkStyperecBuyPrice {get;set;}
        public System.Boolean chkStyperecSalePrice {get;set;}
        public System.Boolean chkPriceTrack { get; set; }
        public System.Boolean clearPTypeRecord { get; set; }
        
        public System.Boolean chkStypePriceTrack { get; set; }
        
        public Boolean chkEventLog { get; set; }
        public Boolean chkClearMessage { get; set; }
        public Boolean chkClearPosdata { get; set; }
        public Boolean ClearAuditFlow { get; set; }
        public Boolean ClearStopOrder { get; set; }
        public Boolean ClearCompleteOrder { get; set; }
        public Boolean ClearAllOrder { get; set; }
        /// <summary>
        /// Never sent to the procedure. Initialize uses it to choose the log-query title over the
        /// rebuild title, and publishes its negation as "isshowlog".
        /// </summary>
        public Boolean IsShowLog { get; set; }
        public Boolean CleanAuditingSettings { get; set; }
        public Boolean CleanReadMessages { get; set; }
        public Boolean CleanUnReadMessages { get; set; }
        public Boolean CleanFirstBuyTime { get; set; }
        public Boolean ClearStopAllotRequestBill { get; set; }
        public bool ClearDoneAllotRequestBill { get; set; }
        public bool ClearEntireAllotRequestBill { get; set; }
        public Boolean ClearHandMadeInvoice { get; set; }
        public Boolean cboxBackUp { get; set; }
        public bool ClearDoneMRPBill { get; set; }
        public bool ClearStopMRPBill { get; set; }
        public bool ClearEntireMRPBill { get; set; }
        public bool ClearDoneSelfMadePlanBill { get; set; }
        public bool ClearStopSelfMadePlanBill { get; set; }
        public bool ClearEntireSelfMadePlanBill { get; set; }
        public bool ClearDoneSelfMadeTaskBill { get; set; }
        public bool ClearStopSelfMadeTaskBill { get; set; }
        public bool ClearEntireSelfMadeTaskBill { get; set; }
        public bool ClearDoneSubcontractPlanBill { get; set; }
        public bool ClearStopSubcontractPlanBill { get; set; }
        public bool ClearEntireSubcontractPlanBill { get; set; }
        public bool ClearDoneSubcontractTaskBill { get; set; }
        public bool ClearStopSubcontractTaskBill { get; set; }
        public bool ClearEntireSubcontractTaskBill { get; set; }
        public bool ClearDoneRequestBill { get; set; }
        public bool ClearDoneAskPriceBill { get; set; }
        public bool ClearDonePriceResponseBill { get; set; }
        public bool ClearStopRequestBill { get; set; }
        public bool ClearStopAskPriceBill { get; set; }
        public bool ClearStopPriceResponseBill { get; set; }
        public bool ClearAllRequestBill { get; set; }
        public bool ClearAllAskPriceBill { get; set; }
        public bool ClearAllPriceResponseBill { get; set; }
        public bool ClearTicket { get; set; }
    }
}
