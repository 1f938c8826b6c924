using System;

using Galbenia.Web.Script;

namespace TelriDor.Web.Api.OtherParameterTask.Models
{
    /// <summary>
    /// A purchase order detail row with unit, price, tax and stock data.
    /// </summary>
    public class Api_OrderBillOutPutDto
    {
        /// <summary>
        /// 明细唯一标识
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 采购单ID
        /// </summary>
        public int QqdID { get; set; }        

        public Int32 BillType { get; set; }

        public Int32 BillNumberID { get; set; }

        /// <summary>
        /// 商品编号ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// 成本方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 商品分类ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 是否服务商品
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 单位显示字符串
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 基本换算单位
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 基本单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; } = 1;

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 基本单位折扣价
        /// </summary>
        public decimal MDiscountPrice { get; set; }


        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal NPrice { get; set; }


        /// <summary>
        /// 基本单位含税单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 基本含未税单价
        /// </summary>
        public decimal NMPrice { get; set; }


        /// <summary>
        /// 含税折扣价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 未税折扣价
        /// </summary>
        public decimal NDiscountPrice { get; set; }


        /// <summary>
        /// 基本单位未税折扣价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 基本单位未税含税折扣价
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 基本单位含税折扣价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 含税含税折扣价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// Untaxed counterpart of TaxPrice.
        /// </summary>
        public decimal NTaxPrice { get; set; }


        /// <summary>
        /// 是否基本单位ID
        /// </summary>
        public int IsBaseUnitID { get; set; }               

      

        /// <summary>
        /// 商品条形码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; } = -1;

        /// <summary>
        /// Paired with GoodsCostPrice, whose default of -1 stands apart from a real cost of 0.
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

    }
}
