/*
 * Keeps the older transfer shape for a trading unit, now marked obsolete as an error, together
 * with LinkManDetail. LinkManDetail is the contact record that BtypeCreationDto and
 * BtypeModifycationDto still use for their linkmandetails lists.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.Dtos
{
    /// <summary>
    /// The true argument makes any use of BtypeDto a compile error rather than a warning. The
    /// message marks the class as void and awaiting deletion.
    /// </summary>
    [Obsolete("此类已作废，待删除", true)]
    public class BtypeDto
    {
        public int Type { get; set; }
        public int Id { get; set; }
        public string TypeId { get; set; }
        public string ParId { get; set; }

        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// These two fields correspond to SaleZekou and BuyZekou in the creation DTO; code
        /// converting between the two shapes has to map them by hand.
        /// </summary>
        public decimal SaleDiscount { get; set; }
        public decimal BuyDiscount { get; set; }
        public string PyCode { get; set; }
        public int CID { get; set; }
        public int PriceTrackEnable { get; set; }
        /// <summary>
        /// This class stores EID as an ordinary property, whereas the creation DTO fills Eid from
        /// the session by default.
        /// </summary>
        public int EID { get; set; }
        public string Price { get; set; }
        public string Buyprice { get; set; }
        public int DenominatedId { get; set; }
        public int IsCarrier { get; set; }
        public int ArID { get; set; }
        public string TelAndAddress { get; set; }
        public string PostCode { get; set; }
        public string TaxNumber { get; set; }
        public string BankAndAcount { get; set; }
        public string Comment { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string Tel3 { get; set; }
        public string Fax { get; set; }
        public string WWW { get; set; }
        public string Bank { get; set; }
        public string BankName { get; set; }
        public string Email { get; set; }

        public int ARLimitTime { get; set; }
        public int paymentLTime { get; set; }
        public int cqdays { get; set; }
        public int chkskmonthday { get; set; }
        public int skmonthday { get; set; }
        public int chkfkmonthday { get; set; }
        public int fkmonthday { get; set; }
        public int dzdays { get; set; }
        public int dzwarningdays { get; set; }
        public int ckarlimittime { get; set; }
        public int ckpaymentltime { get; set; }
        public int fkcqdays { get; set; }
        public int fkdzdays { get; set; }
        public int fkdzwarningdays { get; set; }
        public DateTime ltbuyinsday { get; set; }
        public DateTime ltbuyorderday { get; set; }
        public DateTime ltbuyrtday { get; set; }
        public DateTime ltsaleoutsday { get; set; }
        public DateTime ltsaleorderday { get; set; }
        public DateTime ltsalertday { get; set; }
        public int arlimit { get; set; }

        /// <summary>
        /// A null list and an empty list are both possible, since nothing here initializes it.
        /// </summary>
        public List<LinkManDetail> linkmandetails { get; set; }

    }
    /// <summary>
    /// Not obsolete. BtypeCreationDto and BtypeModifycationDto both reference it, so removing
    /// BtypeDto.cs as a whole would break them.
    /// </summary>
    public class LinkManDetail
    {
        public int BID { get; set; }
        public string LinkMan { get; set; }
        public int LinkSex { get; set; }
        /// <summary>
        /// Not nullable, so a contact without a birthday carries DateTime.MinValue.
        /// </summary>
        public DateTime LinkBirthDay { get; set; }
        public string LinkJob { get; set; }
        public string LinkCall { get; set; }
        public string LinkTel { get; set; }
        public string LinkMobile { get; set; }
        public string LinkPost { get; set; }
        public string LinkAddress { get; set; }
        public string LinkEmail { get; set; }
        public string LinkComment { get; set; }
    }
}
