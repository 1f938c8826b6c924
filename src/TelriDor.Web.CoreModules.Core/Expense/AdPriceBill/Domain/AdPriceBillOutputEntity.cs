using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain{
    /// <summary>
    /// Output form of the bill header. It mirrors AdPriceBillEntity but drops FileIDList and
    /// SkipCostPrice, and IfAudit becomes an int, so values from the enum are carried as their
    /// underlying numbers.
    /// </summary>
    public class AdPriceBillOutputEntity {
        /// <summary>
        /// Same key as the entity's BillNumberId; both are long, while FromBillNumberID on the
        /// lines is int.
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// String, as in the entity, so it passes through unchanged without date conversion.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        /// <summary>
        /// Enum; serialised as a number or a name depending on the serializer settings.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 员工编码
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int KID { get; set; }
        
        /// <summary>
        /// 客户名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 收货地址ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 发货仓库ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 发货仓库名称
        /// </summary>
        public string SFullName { get; set; }


        /// <summary>
        /// 到货日期
        /// </summary>
        public string OutputDeadLine { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// Lower-case name matches the entity so that name-based copying fills it.
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// Names next to the IDs are display values; nothing here keeps them in step with Reviser.
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// Display name for Poster; left empty or null if not filled from the ID.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// Left at DateTime.MinValue for an unposted bill unless it is set.
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 调价的总价增减
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// Copied from the entity as it stands; no total is recomputed from Details here.
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 数量增减
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 账期天数
        /// </summary>
        public int Period { get; set; }


        /// <summary>摘要：</summary>
        public string Explain { get; set; }

        /// <summary>相关评论</summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>单据审核状态，为true是草稿，为false是审核</summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>保存输入的价格是否为红冲
        ///0，正常录入，1红冲形式录入
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 库存类型
        /// </summary>
        public int StockType { get; set; }

        /// <summary>调价方式</summary>
        public int AdjustPriceType { get; set; }

        /// <summary>
        /// 导入方式 1按商品，2按仓位商品
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>单据勾销</summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// Meaningful only when WriteOff is set; otherwise it holds DateTime.MinValue.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary> 审核后被修改</summary>
        public bool IsRevisedAfterChecked { get; set; }

        /// <summary>修改审核后的单据时的状态：true为追加被审核，false为修改被审核</summary>
        public bool IsAppended { get; set; }

        /// <summary>
        /// Carried over as is from the header entity.
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// Output line type adds display names (Unit, MUnit, FloatUnit, ItemName) that the entity
        /// lines lack.
        /// </summary>
        public List<AdPriceBillDetailOutputEntity> Details { get; set; }

        #region 传递信息的参数

        /// <summary>
        /// Passed through unchanged from the entity side.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// Same list type as in the entity, so no per-line conversion is needed.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion
    }
}
