/*
 * Holds a loaded member-card top-up bill as LoadBill returns it, filled by mapping from
 * VipAddMoneyBillOutputEntity. It goes through no validation or preparation step. Several fields
 * differ in type from the input DTO, such as VipId as a string and IfMulAccount as an int.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain;
using Galbenia;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos
{
    /// <summary>
    /// LoadBill maps the domain service's output entity into this type through these attribute
    /// maps.
    /// </summary>
    [CreateMapFrom(true, typeof(VipAddMoneyBillOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class VipAddMoneyBillOutput
    {
        public string EndDate { get; set; }

        public int ID { get; set; }

        public Int64 BillNumberID { get; set; }

        public int BillType { get; set; }

        public DateTime BillDate { get; set; }

        public string BillCode { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public Int32 AID { get; set; }

        public string AFullName { get; set; }

        public Int32 SID { get; set; }

        public string SFullName { get; set; }

        public Int32 DID { get; set; }

        public string DFullName { get; set; }

        public Int32 EID { get; set; }

        public string EFullName { get; set; }

        public Int32 BID { get; set; }

        public string BFullName { get; set; }

        public Int32 Maker { get; set; }

        public string MakerName { get; set; }

        /// <summary>
        /// This is a string here, while the input carries the member id as a nullable int, so a
        /// client reusing a loaded bill as input has to convert it.
        /// </summary>
        public string VipId { get; set; }

        public string VipCardCode { get; set; }

        public string Name { get; set; }

        public string State { get; set; }

        public int? AlertDay { get; set; }

        public decimal TotalMoney { get; set; }
        public decimal TotalInMoney { get; set; }

        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// This is the only nullable money field here, so a client must allow a missing value,
        /// while the other decimal totals default to 0.
        /// </summary>
        public decimal? NChargeoffTotal { get; set; }
        public decimal vipczmoney { get; set; }
        public decimal vipczhmoney { get; set; }
        public int cid { get; set; }
        public string fullname { get; set; }
        public decimal rate { get; set; }


        public bool Draft { get; set; }

        /// <summary>
        /// Internal setters mean only code in this assembly can assign these two members; code in
        /// other assemblies sees them as read-only.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; internal set; }

        /// <summary>
        /// This is an int here, while the input's IfMulAccount is a bool.
        /// </summary>
        public Int32 IfMulAccount { get; internal set; }
        public int IfAudit { get; set; }
    }
}
