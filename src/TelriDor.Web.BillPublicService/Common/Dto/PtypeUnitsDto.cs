using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 根据商品Id查询该商品单位信息字段
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class PtypeUnitsDto
    {
        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string typeId { get; set; }

        /// <summary>
        /// 商品上级分类Id
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 启用批号
        /// </summary>
        public int IfUseGoodsNum { get; set; }

        /// <summary>
        /// 商品代码
        /// </summary>
        public string PtypeCode { get; set; }

        /// <summary>
        /// 基本单位UID
        /// </summary>
        public int UId { get; set; }
        /// <summary>
        /// 基本单位Unit
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 基本单位Rate
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 销售单位UID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 销售单位Unit
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 销售单位转化率
        /// </summary>
        public decimal MunitRate { get; set; }
        /// <summary>
        /// 销售单位编码
        /// </summary>
        public string MUnitCode { get; set; }

        /// <summary>
        /// 浮动单位UID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位Unit
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动单位Rate
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅助计量
        /// </summary>
        public List<Assistant> CustomAssistantUnits { get; set; }
    }
}
