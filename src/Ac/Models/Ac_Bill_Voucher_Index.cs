using System;
using System.ComponentModel;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams;
namespace Models
{
    /// <summary>
    /// 凭证-主表
    /// </summary>
    [SqlSugar.SugarTable("Ac_Bill_Voucher_Index")]
    [System.Serializable]
    public class Ac_Bill_Voucher_Index_Db : System.BasicsDb
    {
        /// <summary>
        /// Explain and Comment start out empty rather than null.
        /// </summary>
        public Ac_Bill_Voucher_Index_Db()
        {
            Explain = string.Empty;
            Comment = string.Empty;
        }

        /// <summary>
        /// 来源数据Id: the transfer template of an automatic-transfer voucher (SourceType 8)
        /// </summary>
        public long DataId { get; set; }
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 凭证日期
        /// </summary>
        public System.DateTime BillDate { get; set; }

        /// <summary>
        /// Accounting year and month that the voucher belongs to.
        /// </summary>
        public short FYear { get; set; }

        public byte FMonth { get; set; }

        /// <summary>
        /// Voucher number within its period and type.
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; }

        /// <summary>
        /// 附件数量
        /// </summary>
        public int AttachCount { get; set; }

        /// <summary>
        /// 凭证字号，如"记_15"（凭证字_凭证号）；新增时写入，整行修改时不改写
        /// </summary>
        [SqlSugar.SugarColumn(IsOnlyIgnoreUpdate = true)]
        public string TypeNo { get; set; } = string.Empty;

        /// <summary>
        /// 特殊业务处理摘要，用于结核类型显示标识
        /// 1：无结转/一般转账 2：月结-收入类 3：月结-支出类 4：期间损益结转-收入类 5：期间损益结转-支出类
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public BillState BillState { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        public BillRedState RedState { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public BillReviewedState ReviewedState { get; set; }

        /// <summary>
        /// 签字状态
        /// </summary>
        public BillSignState SignState { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }

        /// <summary>
        /// 审错人
        /// </summary>
        public int ErrorId { get; set; }

        /// <summary>
        /// 作废人
        /// </summary>
        public int DiscardId { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 红冲人
        /// </summary>
        public int RedId { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int ReviewedId { get; set; }

        /// <summary>
        /// 签字人
        /// </summary>
        public int SignId { get; set; }

        /// <summary>
        /// 审错时间
        /// </summary>
        public DateTime? ErrorDate { get; set; }

        /// <summary>
        /// 作废时间
        /// </summary>
        public DateTime? DiscardDate { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime? BookDate { get; set; }

        /// <summary>
        /// 红冲时间
        /// </summary>
        public DateTime? RedDate { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? ReviewedDate { get; set; }

        /// <summary>
        /// 签字时间
        /// </summary>
        public DateTime? SignDate { get; set; }


        /// <summary>
        /// 凭证来源类型：摘要类型00普通摘要，01结核类，02凭证保存后自动生成；11 订阅
        /// </summary>
        public byte SourceType { get; set; }

        /// <summary>
        /// 是否开启锁定，对接总账使用的类型。当SourceType 为11是，修改保存需要验证
        /// </summary>
        public bool IsLock { get; set; }

        /// <summary>
        /// 分摊状态 ： 0 默认 1 已分摊 2 分摊关联
        /// </summary>
        [SqlSugar.SugarColumn(IsOnlyIgnoreUpdate = true)]
        public byte DistributionState { get; set; }
    }

    /// <summary>
    /// Transfer and edit form of the voucher index. The Description attributes give display
    /// captions.
    /// </summary>
    [Serializable]
    public class Ac_Bill_Voucher_Index_Dto : InfoEditParams
    {
        public int Sid { get; set; }

        /// <summary>
        /// 凭证日期
        /// </summary>
        public System.DateTime BillDate { get; set; }

        /// <summary>
        /// Accounting year and month. PeriodInfo in the edit payload only shows text when FYear is
        /// above 0.
        /// </summary>
        public short FYear { get; set; }

        public byte FMonth { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        [Description("凭证号")]
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        [Description("附件数")]
        public int AttachCount { get; set; }

        /// <summary>
        /// Code for special processing. The entity lists the carry-forward kinds 1 to 5.
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Comment { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// Null until the voucher is modified.
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public BillState BillState { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        public BillRedState RedState { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public BillReviewedState ReviewedState { get; set; }

        /// <summary>
        /// 签字状态
        /// </summary>
        public BillSignState SignState { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }

        /// <summary>
        /// 审错人
        /// </summary>
        public int ErrorId { get; set; }

        /// <summary>
        /// 作废人
        /// </summary>
        public int DiscardId { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 红冲人
        /// </summary>
        public int RedId { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int ReviewedId { get; set; }

        /// <summary>
        /// 签字人
        /// </summary>
        public int SignId { get; set; }

        /// <summary>
        /// 审错时间
        /// </summary>
        public DateTime? ErrorDate { get; set; }

        /// <summary>
        /// 作废时间
        /// </summary>
        public DateTime? DiscardDate { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime? BookDate { get; set; }

        /// <summary>
        /// 红冲时间
        /// </summary>
        public DateTime? RedDate { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? ReviewedDate { get; set; }

        /// <summary>
        /// 签字时间
        /// </summary>
        public DateTime? SignDate { get; set; }
        /// <summary>
        /// 修改之前的凭证号
        /// </summary>
        public int OldVoucherNo { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        [Description("制单人")]
        public string CreateFullName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Description("审核人")]
        public string ReviewedFullName { get; set; }
        /// <summary>
        /// 出纳
        /// </summary>
        [Description("出纳")]
        public string SignFullName { get; set; }
        /// <summary>
        /// 记账人
        /// </summary>
        [Description("记账人")]
        public string BookFullName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        [Description("修改人")]
        public string ModifyFullName { get; set; }
        /// <summary>
        /// 摘要类型00普通摘要，01结核类，02凭证保存后自动生成
        /// </summary>
        public byte SourceType { get; set; }

        /// <summary>
        /// Date only, in the form yyyy-MM-dd. For example, a BillDate of 5 March 2024 gives
        /// "2024-03-05".
        /// </summary>
        [Description("凭证日期")]
        public string BillDateStr
        {
            get
            {
                return BillDate.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// 凭证类型
        /// </summary>
        [Description("凭证字")]
        public string TypeStr
        {
            // Single-character voucher word for each known type. Any other type gives an empty
            // string.
            get
            {
                if (Type == BillVoucherType.Remember)
                {
                    return "记";
                }
                if (Type == BillVoucherType.Collect)
                {
                    return "收";
                }
                if (Type == BillVoucherType.Pay)
                {
                    return "付";
                }
                if (Type == BillVoucherType.Turn)
                {
                    return "转";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 分摊状态 0 默认 1 已分摊 2 分摊关联
        /// </summary>
        public byte DistributionState { get; set; }
    }
}
