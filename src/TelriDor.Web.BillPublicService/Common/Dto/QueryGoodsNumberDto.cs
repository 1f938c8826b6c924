using System;

namespace TelriDor.Web.BillPublicService.Common.Dto
{    [Serializable]
    public class QueryGoodsNumberDto : IDto
    {
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 库位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 影子颜色ID
        /// </summary>
        public int ItemID { get; set; }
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
        /// 往来单位
        /// </summary>
        public int SID { get; set; }        
    }
}
