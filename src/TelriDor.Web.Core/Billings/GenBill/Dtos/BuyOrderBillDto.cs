using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings.GenBill.Dtos
{
    /// <summary>
    /// 采购订单单据
    /// </summary>
    [Serializable]
    public class BuyOrderBillDto : BillInputDto
    {
        /// <summary>
        /// 核算部门ID
        /// </summary>
        public Int32 BID { get; set; }

        /// <summary>
        /// 核算部门名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public Int32 EID { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门供应商ID
        /// </summary>
        public Int32 KID { get; set; }

        /// <summary>
        /// 部门供应商名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 总部供应商ID
        /// </summary>
        public Int32 SID { get; set; }

        /// <summary>
        /// 总部供应商名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 要求到货日期
        /// </summary>
        public string ReachDate { get; set; }
    
        /// <summary>
        /// 单据编号
        /// </summary>
        public string Billcode { get; set; }

        /// <summary>
        /// 入库品牌 价税合计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 入库本位币 价税合计
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }
        
        /// <summary>
        /// 制单人
        /// </summary>  
        public int Maker { get; set; }

        /// <summary>
        /// 采购方制单人
        /// </summary>
        private string MakerName { get; set; }
       
        /// <summary>
        /// 发票折扣（折扣金额）
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 默认税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 发货部门ID
        /// </summary>
        public Int32 DID { get; set; }

        /// <summary>
        /// 发货部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 币别
        /// </summary>
        public Int32 CID { get; set; }

        /// <summary>
        /// 币别汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 预估价单价保留位数
        /// </summary>
        public Int32 PrePriceNum { get; set; }

        /// <summary>
        /// 业务往来单位ID
        /// </summary>
        public Int32 DealBID { get; set; }

        /// <summary>
        /// 业务往来单位名称
        /// </summary>
        public string DealBName { get; set; }
        
        /// <summary>
        /// 入库品牌 价税合计
        /// </summary>
        public decimal TotalinMoney { get; set; }

        /// <summary>
        /// 入库本位币 价税合计
        /// </summary>
        public decimal NTotalinMoney { get; set; }

        /// <summary>
        /// 商品明细
        /// </summary>
        public List<BuyOrderBillDetailDto> Details { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 本位币折扣金额
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 折让金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 本位币折让金额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 入库品牌价税合计
        /// </summary>
        public decimal TotalInMoney { get; set; }
    
        /// <summary>
        /// 入库本位币价税合计
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
