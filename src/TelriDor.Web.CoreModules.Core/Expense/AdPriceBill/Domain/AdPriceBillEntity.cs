using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain{
    /// <summary>
    /// Header of a price-adjustment bill as held by the domain. Details carries its line items; the
    /// totals here are plain values and nothing in this class keeps them in step with the lines.
    /// </summary>
    public class AdPriceBillEntity {
        public long BillNumberId { get; set; }

        /// <summary>
        /// Held as a string, so no date format is enforced here; whatever parses it decides the
        /// accepted form.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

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
        /// 关联文件ID
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string OutputDeadLine { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// Lower-case name kept as is, since property names may be matched by name when binding or
        /// mapping; renaming it can silently leave the value empty.
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Poster { get; set; }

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
        /// Separate from CheckTime; both stay at DateTime.MinValue when not set, because DateTime
        /// is a value type.
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 调价的总价增减
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// Sits beside TotalMoney with no rule in this class linking the two, so set each where it
        /// is computed.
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
        /// 当前单据的审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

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

        /// <summary>导入方式1按商品2按仓位商品</summary>
        public int ImportType { get; set; }

        /// <summary>单据勾销</summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue when the bill has not been written off, so check WriteOff
        /// before reading it.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary> 审核后被修改</summary>
        public bool IsRevisedAfterChecked { get; set; }

        /// <summary>修改审核后的单据时的状态：true为追加被审核，false为修改被审核</summary>
        public bool IsAppended { get; set; }

        /// <summary>The input's PrePriceNum, written with the header</summary>
        public int PrePriceNum { get; set; }

        /// <summary>The input's AdjustType (0, 1, 2 as its validator checks), written with the header</summary>
        public int AdjustType { get; set; }

        /// <summary>
        /// Distinct from BillDate (a string) and CreateDate; none of the three is derived from
        /// another here.
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// Not initialised, so it is null until assigned; callers must check for null before
        /// iterating.
        /// </summary>
        public List<AdPriceBillDetailEntity> Details { get; set; }

        #region 传递信息的参数

        /// <summary>
        /// Carries user-defined header fields alongside the bill; null when none are sent.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// User-defined line fields, kept apart from Details; nothing here ties their order to
        /// Details.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion

        #region 用于控制流程中跳过成本价的录入

        /// <summary>
        /// Flow switch only, not bill data: when true, later steps may skip the cost-price entry.
        /// </summary>
        public bool SkipCostPrice { get; set; }

        #endregion
    }
}
