using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using Galbenia.Web.Common;

namespace TelriDor.Web.BillPublicService.UIServices.Dtos
{
    /// <summary>
    /// 物料信息
    /// </summary>
    public class InSearchPTypeDto
    {
        /// <summary>
        /// 物料列表
        /// </summary>
        public List<InSearchPTypeListDto> PTypeList { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 库存日期
        /// </summary>
        public DateTime StockQtyEndDate { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 预算价格
        /// </summary>
        public int InputPrice { get; set; } = 0;

        /// <summary>
        /// 编码
        /// </summary>
        public bool EnterPressedOrEntryCode { get; set; } = false;
    }

    public class InSearchPTypeListDto
    {
        /// <summary>
        /// 物料ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 物料价格ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 批号信息ID
        /// </summary>
        public int DetailId { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public int ProductType { get; set; } = 0;
    }
}
