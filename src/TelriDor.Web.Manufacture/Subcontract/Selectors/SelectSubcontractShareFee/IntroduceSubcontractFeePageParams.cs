/*
 * Serializable filter model for the fee selector. StartDate and EndDate come from
 * SelectBillPageBaseParams, and the controller fills them. EntityClass is set with LowerCaseKey =
 * true. Every string filter except Maker and Remarks starts as empty. ShowShareFee starts as true.
 * Maker and Remarks have no initializer.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [EntityClass(LowerCaseKey = true)]
    [System.Serializable]
    public class IntroduceSubcontractFeePageParams : SelectBillPageBaseParams
    {
        public string BillNumberId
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
        public bool ShowShareFee
        {
            get;
            set;
        } = true;
        public string DiyConditon
        {
            get;
            set;
        } = "";
        /// <summary>
        /// Starts as null; the data source turns null into an empty string before sending it.
        /// </summary>
        public string Maker
        {
            get;
            set;
        }
        /// <summary>
        /// Starts as null, and the data source sends it without normalising it.
        /// </summary>
        public string Remarks
        {
            get;
            set;
        }
    }
}
