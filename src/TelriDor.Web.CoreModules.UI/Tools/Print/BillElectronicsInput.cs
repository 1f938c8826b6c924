/*
 * Carries the values for one electronic bill print: bill identifiers, sender and receiver contact
 * and address fields, a single product line with quantity, price, weight and volume, package
 * totals, and express settings and fees. It has no behaviour of its own; every member is an
 * automatically implemented property left at its default (null, 0) until a caller assigns it.
 */
using Galbenia.Web.Ajax;

using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    [EntityClass(LowerCaseKey = true)]
    public class BillElectronicsInput
    {
        /// <summary>
        /// BillNumberID is a long while the other numeric identifiers in this class are int.
        /// </summary>
        public long BillNumberID { get; set; }

        public int Id { get; set; }

        public int DealBID { get; set; }

        public int BillType { get; set; }

        /// <summary>
        /// The GUID is held as a string, so its format is not checked here.
        /// </summary>
        public string BillGuid { get; set; }

        public string OrderCode { get; set; }

        public string SenderName { get; set; }

        public string SenderPostCode { get; set; }

        public string SenderCompany { get; set; }


        public string SenderProvinceName { get; set; }

        public string SenderCityName { get; set; }

        public string SenderExpAreaName { get; set; }

        public string SenderAddress { get; set; }

        public string SenderMobile { get; set; }

        public string SenderTel { get; set; }


        /// <summary>
        /// Only the receiver side has a numeric id; sender fields are text only.
        /// </summary>
        public int ReceiverId { get; set; }

        public string ReceiverName { get; set; }

        public string ReceiverPostCode { get; set; }

        public string ReceiverCompany { get; set; }

        public string ReceiverProvinceName { get; set; }

        public string ReceiverCityName { get; set; }

        public string ReceiverExpAreaName { get; set; }

        public string ReceiverAddress { get; set; }

        public string ReceiverMobile { get; set; }

        public string ReceiverTel { get; set; }

        public string PFullName { get; set; }


        public string PUserCode { get; set; }

        /// <summary>
        /// Qty is a whole number while Price, PWeight and PVolume are decimal.
        /// </summary>
        public int Qty { get; set; }
        public decimal Price { get; set; }

        public decimal PWeight { get; set; }
        public decimal PVolume { get; set; }


        public string PDescription { get; set; }

        public string Remark { get; set; }


        /// <summary>
        /// These totals are set separately; nothing here derives them from Qty, PWeight or PVolume,
        /// so they can disagree unless set together.
        /// </summary>
        public decimal TotalWeight { get; set; }
        public int TotalPacks { get; set; }
        public decimal TotalVolume { get; set; }

        public string ExpressID { get; set; }

        /// <summary>
        /// These mode and flag codes are plain ints with no range enforced.
        /// </summary>
        public int PrintMode { get; set; }

        public int PayType { get; set; }

        public int IsNotice { get; set; }

        public string LogisticCode { get; set; }

        public decimal ExpressFee { get; set; }

        public decimal OtherFee { get; set; }

        public string ThrOrderCode { get; set; }

        public string TemplateSize { get; set; }

        public string ExpressMan { get; set; }
    }
}
