/*
 * Serializable filter model shared by the receive index and detail sources. StartDate and EndDate
 * come from SelectBillPageBaseParams. It matches the fee params but adds Kid and ShowScrap. String
 * filters start empty, and both flags start true. Maker and Remarks have no initializer.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [EntityClass(LowerCaseKey = true)]
    [System.Serializable]
    public class IntroduceSubcontractReceivePageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// Only the detail source reads this, to choose the single bill whose lines it loads.
        /// </summary>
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
        public string Kid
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
        public bool ShowScrap
        {
            get;
            set;
        } = true;
        public string DiyConditon
        {
            get;
            set;
        } = "";
        public string Maker
        {
            get;
            set;
        }
        public string Remarks
        {
            get;
            set;
        }

    }
}
