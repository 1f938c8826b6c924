/*
 * Carries a VIP credits exchange bill as plain data. The header holds IDs, audit and posting
 * fields, display names and totals, and the Details list holds the line rows. Both the header and
 * each row carry BillNumberId, and each row also has its own KID, so a line can name a warehouse
 * different from the header's. The class holds no logic. Lists and references start null, and
 * numeric and DateTime properties start at their defaults until a caller fills them.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain
{
    /// <summary>
    /// 会员积分兑换
    /// </summary>
    public class VipCreditsExchangeBillEntity
    {
        /// <summary>
        /// This is a long, unlike the int IDs around it. The BillNumberId on the detail rows is
        /// also a long, so any value copied between them keeps its full range.
        /// </summary>
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// Stored as a string rather than a DateTime, so any parsing or format check happens
        /// wherever the value is read or written, not here.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// 营业员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        public int DID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int CID { get; set; }
        public string FileIDList { get; set; }
        /// <summary>
        /// A decimal, so values are kept exactly. It reads 0 when not set.
        /// </summary>
        public decimal Rate { get; set; }
        public int ARAPACID { get; set; }
        public int Atid { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public string  VipCardNo { get; set; }
        /// <summary>
        /// Reads false when a bill is built without setting it.
        /// </summary>
        public bool Draft { get; set; }
        public int ModifyAuditBill { get; set; }
        public int CheckIndex { get; set; }

        public string RedReason { get; set; }

        public int WriteOff { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public int RedWord { get; set; }

        /// <summary>
        /// Nullable, unlike Total and TotalCent, so an unset quantity stays null instead of reading
        /// as 0.
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// These DateTime properties are not nullable, so an unset one holds DateTime.MinValue
        /// rather than null, and callers must test for that value.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        public int Period { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 对方经手人
        /// </summary>
        public string DealbName { get; set; }

        /// <summary>
        /// 员工
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 往来帐户
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 营业员
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 往来科目
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 总积分
        /// </summary>
        public decimal TotalCent { get; set; }
        /// <summary>
        /// 期初积分
        /// </summary>
        public decimal BeginCent { get; set; }
        /// <summary>
        /// 往来票据处理方式， 如果等于-999 不需要处理
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<VipCreditsExchangeBillDetailEntity> Details { get; set; }

        /// <summary>
        /// Neither user-defined property has an initializer, so code that reads them must allow for
        /// null.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Reads false when not set.
        /// </summary>
        public bool SkipVirtualStock { get; set; }
    }
    /// <summary>
    /// 会员积分兑换明细
    /// </summary>
    public class VipCreditsExchangeBillDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        public int ID { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CargoID { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        /// <summary>
        /// This is the only string on the detail row with an initializer, so it reads as empty
        /// rather than null until assigned. The header's FullName has no such default.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public int ItemId { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Like the header's BillDate, these dates are strings, and no format is enforced on them
        /// here.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string Remarks { get; set; }
        public int UID { get; set; }
        public int FloatUID { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatQty { get; set; }
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// The flag and the price are separate properties, and this type does nothing to keep
        /// InputCostPrice consistent with IsInputCostPrice.
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        public decimal InputCostPrice { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// IfSerial is an int rather than a bool, so it can hold values other than 0 and 1.
        /// </summary>
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        /// <summary>
        /// Each detail row carries its own RedWord next to the header's, and nothing here keeps the
        /// two equal.
        /// </summary>
        public int RedWord { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public bool IsService { get; set; }
        public int PBUsercodeID { get; set; }
    }
}
