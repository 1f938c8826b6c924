using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// Cost price lookup key and result; PID, KID, batch code and dates pick the stock, and
    /// GoodsCostPrice carries the price back.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class GoodsCostPriceDto
    {
        /// <summary>
        /// 商品编号
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 仓库编号
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Qty { get; set; }


        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 商品批次码 
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 商品成本价
        /// </summary>
       public  decimal GoodsCostPrice { get; set; }




    }
}
