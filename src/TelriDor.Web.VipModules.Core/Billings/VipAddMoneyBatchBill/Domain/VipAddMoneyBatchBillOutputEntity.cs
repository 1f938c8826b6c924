/*
 * Holds a batch member top-up bill as LoadBill returns it. It has most of the input entity's
 * header fields, plus string name fields such as SFullName and MakerName next to the numeric ids,
 * NChargeOffTotal, and detail rows of the output detail type. Everything is a settable property
 * with no logic, so consumers see only what the loading code filled in.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain
{
    public class VipAddMoneyBatchBillOutputEntity
    {
        /// <summary>
        /// A long, the same type as the id that LoadBill takes.
        /// </summary>
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }

        public int SID { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public int EID { get; set; }
        public int Maker { get; set; }
        public int DID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int AID { get; set; }
        /// <summary>
        /// A string name held next to the numeric AID; nothing in this class ties the two together,
        /// so both come from whatever loaded the bill.
        /// </summary>
        public string AFullName { get; set; }
        public int CID { get; set; }

        /// <summary>
        /// 在手金额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 充值总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 赠送总额
        /// 初期的赠送总额 == 金额合计时， 赠送总额请写成一样的
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// A plain decimal that defaults to 0 when not filled in; no rounding or range is applied
        /// here.
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 已入账金额 - ARAP 部分
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 收款账户ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 收费账户ID
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 是否启用多账户收款
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 多账户收款信息中， 通常是从 AccountTypeDetail 上加载的持久化信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public bool Draft { get; set; }
        public int CheckIndex { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string RedReason { get; set; }
        public int WriteOff { get; set; }
        public int RedWord { get; set; }
        public DateTime WriteOffDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        /// <summary>
        /// A plain int here, unlike the IfAuditStatus enum used on the input entity, so mapping
        /// between the two needs a conversion.
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 警示天数
        /// </summary>
        public int? AlertDay { get; set; }
        public int Period { get; set; }

        /// <summary>
        /// These name fields have no initializers and start as null, so consumers should expect
        /// null wherever the loader did not fill one in.
        /// </summary>
        public string SFullName { get; set; }
        public string DFullName { get; set; }
        public string BFullName { get; set; }
        public string EFullName { get; set; }
        public string FullName { get; set; }
        public string ArapacidName { get; set; }
        public string MakerName { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }

        //审核人
        public string AuditorName { get; set; }

        /// <summary>
        /// Uses the output detail type, whose BillNumberId and Id are nullable, unlike the input
        /// detail rows; the list itself is null until assigned.
        /// </summary>
        public List<VipAddMoneyBatchBillOutputDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义字段， 是否注册过模版， 如果注册过， 将不取到
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义字段， 是否注册过模版， 如果注册过， 将不取到
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 字段来源类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
