/*
 * Carries the input for creating one trading unit: codes and names, discounts, prices, contact and
 * bank data, receivable and payable day settings, last-document dates, linked contacts and custom
 * values. The last three properties have initializers that run at construction, taking the current
 * time, the user's type id and the session EID. Their default values therefore depend on the
 * session that is active when the object is built.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.Dtos
{
    public class BtypeCreationDto
    {
        public int Id { get; set; }
        public string TypeId { get; set; }
        public string ParId { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public decimal SaleZekou { get; set; }
        public decimal BuyZekou { get; set; }
        public string PyCode { get; set; }
        public int CID { get; set; }
        public int PriceTrackEnable { get; set; }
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
        /// <summary>
        /// These day and month-day settings are plain ints with no range check here, so an unset
        /// value is 0.
        /// </summary>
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
        /// <summary>
        /// These dates are not nullable, so an unset one holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ltbuyinsday { get; set; }
        public DateTime ltbuyorderday { get; set; }
        public DateTime ltbuyrtday { get; set; }
        public DateTime ltsaleoutsday { get; set; }
        public DateTime ltsaleorderday { get; set; }
        public DateTime ltsalertday { get; set; }
        public int arlimit { get; set; }
        /// <summary>
        /// Holds LinkManDetail items, a type declared beside the obsolete BtypeDto in the same
        /// namespace.
        /// </summary>
        public List<LinkManDetail> linkmandetails { get; set; }
        /// <summary>
        /// CustomValueDto comes from the Application.Dto.Common namespace and can be null when the
        /// caller sends no custom values.
        /// </summary>
        public CustomValueDto CustomData { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
        /// <summary>
        /// 款套Id
        /// </summary>
        public int Eid { get; set; } = SessionManager.EID;
    }
}
