/*
 * Holds one promotion definition as a header with its rule settings, a list of PromoDetail rows,
 * and ErrorCode and ErrorMsg fields. The same object can therefore return either data or a
 * failure. Most numeric settings are nullable, so a promotion can leave the ones that do not apply
 * to its type absent. CalculateStyle and GiftsType are strings here, while the list DTOs carry
 * CalculateStyle as int.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.PromoTypes
{
    //促销定义状态
    [EntityClass(LowerCaseKey = true)]
    public class PromoTypesDto
    {
        public int ID { get; set; }
        public PromoType PromoType { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }
        public string CalculateStyle { get; set; }
       
        public bool AccumulatedProfits { get; set; }
        /// <summary>
        /// TotalMoney and ReduceMoney are nullable decimals that pair a threshold amount with a
        /// reduction amount. A promotion that does not use them leaves them null.
        /// </summary>
        public decimal? TotalMoney { get; set; }
        public decimal? ReduceMoney { get; set; }
        public bool DoubleDiscount { get; set; }
        public decimal? Discount { get; set; }
        public string GiftsType { get; set; }
        public int? ReachCondition { get; set; }
        public decimal? BuyTax { get; set; }
        public decimal? SaleTax { get; set; }
        public int? PConfig { get; set; }
        public List<PromoDetail> Details { get; set; }

        /// <summary>
        /// These travel in the same object as the promotion data, so a caller reads them alongside
        /// the fields instead of through a separate result type.
        /// </summary>
        public string ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
    }

    //促销定义状态 明细
    [EntityClass(LowerCaseKey = true)]
    public class PromoDetail
    {
        /// <summary>
        /// Each row can describe both a purchased product (Pid, UserCode, FullName, BuyQty) and a
        /// selectable gift (BindPid and related fields). Amount and quantity fields stay null when
        /// a row does not use them.
        /// </summary>
        public int Id { get; set; }

        //标记
        public string Flag { get; set; }

        // 购买总金额
        public decimal? BuyTotal { get; set; }

        // 购买总金额(积累)
        public decimal? OtherTotal { get; set; }

        // 倍数
        public int? Multiple { get; set; }

        // 购买总金额(积累)
        public decimal? OtherTotalAll { get; set; }

        // 商品ID
        public int? Pid { get; set; }

        // 商品编号
        public string UserCode { get; set; }

        // 商品名称
        public string FullName { get; set; }

        // 数量
        public decimal? Qty { get; set; }

        // 选中(赠品)
        public bool Checked { get; set; }

        // 促销折扣
        public decimal? Discount { get; set; }

        // 指定商品的 商品数量的总和
        public decimal? TotalQty { get; set; }

        // 购买数量
        public decimal? BuyQty { get; set; }

        // 赠送数量(计算!)
        public decimal? CalQty { get; set; }

        // 可以选择的赠品集--商品ID
        public int? BindPid { get; set; }

        // 可以选择的赠品集--商品编号
        public string BindPUserCode { get; set; }

        // 可以选择的赠品集--商品名称
        public string BindPFullName { get; set; }

        // 商品批次或到期日
        public string InDatesNum { get; set; }

        // 折扣方式
        public int PromoStylePtype { get; set; }

        // 满赠里面的赠送方式
        public int PromoStyleDiscount { get; set; }

        /// <summary>
        /// Unlike the nullable fields above, GiftPId is a plain int, so it reads as 0 when no gift
        /// is set. DateNow is kept as a string, not a DateTime.
        /// </summary>
        public int GiftPId { get; set; }
        public string GiftFullName { get; set; }
        public string GiftUserCode { get; set; }
        public string DateNow { get; set; }


    }
}
