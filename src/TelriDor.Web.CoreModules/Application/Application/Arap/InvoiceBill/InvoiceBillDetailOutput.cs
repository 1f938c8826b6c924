using System;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill
{
    /// <summary>
    /// 发票详情出参
    /// </summary>
    [CreateMapFrom(typeof(InvoiceBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class InvoiceBillDetailOutput : BillBase_DetailsModel
    {
        /// <summary>
        /// Type of this line's bill; FromBillType below holds the source bill's type as a plain
        /// int.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// 参考BillType
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 订单产品ID
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// Pairs with the N prefix, as in the documented fields here: the N value is in the base
        /// currency and the unprefixed one in the foreign currency.
        /// </summary>
        public decimal NAfterPreference { get; set; }
        public decimal AfterPreference { get; set; }

        /// <summary>
        /// Amount already invoiced against the source line, in base and foreign currency.
        /// </summary>
        public decimal NInvoicedMoney { get; set; }
        public decimal InvoicedMoney { get; set; }

        /// <summary>
        /// Amount still open for invoicing, followed by the amount invoiced on this bill.
        /// </summary>
        public decimal NNotInvoicedMoney { get; set; }
        public decimal NotInvoicedMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 经办人全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 客户产品编码
        /// </summary>
        public string CustomerCode { get; set; }

        /// <summary>
        /// 行备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 红蓝色
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 产品类别
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 产品记量单位
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 产品单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 订单数量
        /// </summary>
        public decimal Bill_MQty { get; set; }

        /// <summary>
        /// 已开票数量
        /// </summary>
        public decimal InvoicedMQty { get; set; }

        /// <summary>
        /// 未开票数量
        /// </summary>
        public decimal NotInvoiceMQty { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 单据备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 开票数量
        /// </summary>
        public decimal InvoiceMqty { get; set; }

        /// <summary>
        /// 本位币开票含税单价
        /// </summary>
        public decimal NInvoiceMPrice { get; set; }

        /// <summary>
        /// 外币开票含税单价
        /// </summary>
        public decimal InvoiceMPrice { get; set; }
        /// <summary>
        /// 外币实际成交总价
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本位币实际成交总价
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        ///外币含整单折扣折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        ///外币含整单折扣折后
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        ///本位币含整单折扣折后价
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        ///外币含单据折扣折后总计
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        ///本位币含单据折扣折后总计
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        ///外币开票税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        ///外币开票单价含税整单折扣折后
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        ///本位币开票单价含税整单折扣折后
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        ///外币开票含税合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        ///本位币开票含税合计
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        ///外币开票税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        ///本位币开票税额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        #region 换算单位
        /// <summary>
        /// Conversion unit values: the M fields describe the line in its chosen unit, and
        /// IsBaseUnitID tells whether that unit is the base unit.
        /// </summary>
        public int MUID { get; set; }
        public string MUnit { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public decimal MUnitMsg { get; set; }
        public decimal MPrice { get; set; }
        public decimal NMPrice { get; set; }
        public decimal MDiscountPrice { get; set; }
        public decimal NMDiscountPrice { get; set; }
        public decimal MTaxPrice { get; set; }
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// Floating unit, which has its own rate, label and quantity.
        /// </summary>
        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }
        #endregion
    }
}
