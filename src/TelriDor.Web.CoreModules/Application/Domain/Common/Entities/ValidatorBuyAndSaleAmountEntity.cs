using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Common.Entities
{
    /// <summary>
    /// 销售订单表身的实体类
    /// FromBillModel：来源单据类型FBT_SaleOrderFBT_Order
    /// </summary>
    public class ValidatorBuyAndSaleAmountEntity
    {


        #region 公共属性定义

        /// <summary>
        /// 前台行编号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillnumberId { get; set; }


        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 换算后数量：参与业务
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 数量：
        /// 输入数量换算为输入浮动数量：参与单据的其他预览界面业务
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 本位币金额下的单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本位币金额下的总金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 本位币金额下的折扣单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 本位币金额下的折扣额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 含税比率
        /// </summary>
        public decimal Tax { get; set; }


        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 本位币金额下的含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }


        /// <summary>
        /// 含税总额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 本位币金额下的含税总额
        /// </summary>
        public decimal  NTaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 本位币金额下的税额
        /// </summary>
        public decimal NTaxMoney { get; set; }


        #region 毛价价格

        /// <summary>
        /// 毛价 = PRICE/MQTY	
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 本位币毛价= 本位币PRICE/MQTY
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 折扣毛价=MDISCOUNTPRICE/MQTY
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 折扣本位币毛价=本位币MDISCOUNTPRICE/MQTY
        /// </summary>
        public decimal NMDiscountPrice { get; set; }


        /// <summary>
        /// 含税毛价=MTAXPRICE/MQTY
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 含税本位币毛价=本位币MTAXPRICE/MQTY
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        #endregion


        #endregion
    }
}
