/*
 * Carries promotion lists for one bill type as two parallel lists: PromoTypeDetail rows describe
 * promotion definitions and PromoOrderDetail rows describe promotions tied to an order through
 * OrderID. The two row types share most fields, but they differ in the types and fields noted
 * below.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.PromoTypes
{
    [EntityClass(LowerCaseKey = true)]
    public class PromoListDto
    {
        public BillType BillType { get; set; }
        public List<PromoTypeDetail> Details { get; set; }
        public List<PromoOrderDetail> OrderDetails { get; set; }
    }

    [EntityClass(LowerCaseKey = true)]
    public class PromoTypeDetail
    {
        public bool Checked { get; set; }
        //序号
        public int ID { get; set; }

        //单据代码
        public string BillCode { get; set; }

        //单据名称
        public string FullName { get; set; }

        public string PromoName { get; set; }
        /// <summary>
        /// Typed bool here, while PromoOrderDetail and PromoDetail carry PromoStylePtype as int, so
        /// values cannot be copied between them without conversion.
        /// </summary>
        public bool PromoStylePtype { get; set; }
        public int PromoStyleDiscount { get; set; }

        //赠品约束
        public int PConfig { get; set; }
        //促销计算方式
        public int CalculateStyle { get; set; }
        //达成条件
        public int ReachCondition { get; set; }
        //是否双重优惠
        public bool DoubleDiscount { get; set; }
        /// <summary>
        /// Only this row type carries PromoType; PromoOrderDetail has no such field.
        /// </summary>
        public PromoType PromoType { get; set; }
    }

    [EntityClass(LowerCaseKey = true)]
    public class PromoOrderDetail
    {
        /// <summary>
        /// Only this row type has OrderID; the rest of its fields mirror PromoTypeDetail.
        /// </summary>
        public int OrderID { get; set; }
        public bool Checked { get; set; }
        //序号
        public int ID { get; set; }
        //单据代码
        public string BillCode { get; set; }
        //单据名称
        public string FullName { get; set; }
        public string PromoName { get; set; }
        public int PromoStylePtype { get; set; }
        public int PromoStyleDiscount { get; set; }
        //赠品约束
        public int PConfig { get; set; }
        //促销计算方式
        public int CalculateStyle { get; set; }
        //达成条件
        public int ReachCondition { get; set; }
        //是否双重优惠
        public bool DoubleDiscount { get; set; }
    }
}
