/*
 * Serializable filter model for the draft share-fee selector. StartDate and EndDate come from
 * SelectBillPageBaseParams. Every property has an initializer: strings start empty, and IfAudit
 * starts as "0". EntityClass with LowerCaseKey = true is set as on the other params classes.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [EntityClass(LowerCaseKey = true)]
    [System.Serializable]
    public class SelectSubcontractShareFeeBillDraftPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// The draft data source does not send this field to its procedure.
        /// </summary>
        public string BillNumberId
        {
            get;
            set;
        }= string.Empty;

        public string Bid
        {
            get;
            set;
        } = string.Empty;

        public string DealBid
        {
            get;
            set;
        } = string.Empty;

        public string Eid
        {
            get;
            set;
        } = string.Empty;

        public string Did
        {
            get;
            set;
        } = string.Empty;

        public string BillCode
        {
            get;
            set;
        } = string.Empty;

        public string Explain
        {
            get;
            set;
        } = string.Empty;

        public string Comment
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// A string, not a number or flag. The data source sends "0" unless the client changes it.
        /// </summary>
        public string IfAudit
        {
            get;
            set;
        } = "0";

        public string Maker
        {
            get;
            set;
        } = string.Empty;

        public string Remarks
        {
            get;
            set;
        } = "";

        public string DiyConditon
        {
            get;
            set;
        } = "";
    }
}
