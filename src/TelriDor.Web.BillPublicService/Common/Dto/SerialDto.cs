using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 自动带出添加的属性
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SerialDto
    {
        /// <summary>
        /// The serial number this row describes. The other fields are filled in automatically from
        /// it.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 库位Id
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 库位名称
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 影子Id
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 影子名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
   
        /// <summary>
        /// These two cost fields are the product cost and the cost order value. They are non-null
        /// decimals, so when there is no value they are 0.
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        public decimal GoodsCostOrder { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }
    }
}
