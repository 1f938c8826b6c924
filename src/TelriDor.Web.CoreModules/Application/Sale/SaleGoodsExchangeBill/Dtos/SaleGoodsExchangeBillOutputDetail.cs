using System;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos
{
    /// <summary>
    /// One returned line of an exchange bill, filled from SaleGoodsExchangeBillOutputDetailEntity.
    /// Its keys are exposed in lower case, and it implements IBillSerialEntityAgreeOn for
    /// serial-number handling.
    /// </summary>
    [CreateMapFrom(typeof(SaleGoodsExchangeBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleGoodsExchangeBillOutputDetail : SaleModules_DetailsBaseDto, IBillSerialEntityAgreeOn
    {
      

        /// <summary>
        /// 获取或设置 商品原始出库价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 获取或设置 手工录入的成本单价
        /// </summary> 
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 获取或设置 商品成本批号
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 获取或设置 商品批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 获取或设置 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 获取或设置 有效期至
        /// </summary> 
        public string ValidDate { get; set; }

        /// <summary>
        /// 获取或设置 商品成本单价(出库)
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 获取或设置 是否手工录入成本单价标记
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 获取或设置 已核销数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }

        /// <summary>
        /// 获取或设置 核销单位核销金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币核销金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 完成数量
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 获取或设置 核销单位完成金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币完成金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 获取或设置 发票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 获取或设置 发票金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币发票金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 获取或设置 IsGift
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 获取或设置 价格类型
        /// </summary>
        public string PriceStyle { get; set; }

        /// <summary>
        /// 获取或设置 订单ID
        /// </summary>
        public Int32 OldBillID { get; set; }

        /// <summary>
        /// 获取或设置 订单号
        /// </summary>
        public Int64 OldBillNumberID { get; set; }

        /// <summary>
        /// 获取或设置 BillType
        /// </summary>
        public int OldBillType { get; set; }

        /// <summary>
        /// 获取或设置 部门ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 获取或设置 EFullName
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 获取或设置 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 获取或设置 红蓝标识
        /// </summary>
        public string RedWord { get; set; }

        /// <summary>
        /// 获取或设置 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Kept as a string flag next to Serial rather than as a bool.
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 获取或设置 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 获取或设置 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 获取或设置 累计在手量数量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
    }
}
