using Galbenia.AutoMappers;
using TelriDor.Repository;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos
{
    /// <summary>
    /// 采购单Dto
    /// </summary>
    public class BuyOrderWithSaleOrderDetailsDto : SaleModules_DetailsBaseDto
    {

        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 到货浮动数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 到货基本数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 商品未完成基本数量
        /// </summary>
        public decimal NoCompleteQty { get; set; }
        /// <summary>
        /// 商品未完成订购基本数量
        /// </summary>
        public decimal NoCompleteOrderQty { get; set; }
        /// <summary>
        /// 商品未完成订购浮动数量
        /// </summary>
        public decimal NoCompleteOrderFloatQty { get; set; }
        /// <summary>
        /// 商品未完成调拨基本数量
        /// </summary>
        public decimal NoCompleteAllotQty { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 来源单据单据编号ID，主要用于记录明细行的源单据编号ID
        /// </summary>
        [MapFrom("BillNumberId")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据ID，主要用于记录明细行的源单据头ID
        /// </summary>
        [MapFrom("ID")]
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型，主要用于记录明细行的源单据类型
        /// </summary>
        [MapFrom("BillType")]
        public int  FromBillType { get; set; }
        /// <summary>
        /// 来源单据编号，主要用于记录明细行的源单据编号
        /// </summary>
        [MapFrom("BillCode")]
        public string FromBillCode { get; set; }


        /// <summary>
        /// 串号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 指定商品应到行终止订购
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 暂停订购
        /// </summary>
        public bool StopBuy { get; set; }
        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 总费用本位币
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// PQ0 PQ1
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 折价率
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 累计参与批次订购量
        /// </summary>
        public decimal ReferQty { get; set; }

    }
}
