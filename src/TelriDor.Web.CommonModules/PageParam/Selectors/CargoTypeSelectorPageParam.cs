using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 货位参数
    /// </summary>
    [Serializable]
    public class CargoTypeSelectorPageParam : PageBaseParams
    {
        public CargoTypeSelectorPageParam()
        {
            // Costing is read from configuration at construction. IsShowStockQty starts at -1; the
            // caller must set it to choose another value.
            Costing = UserConfigSetting.Costing;
            IsShowStockQty = -1;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 潜在成本加权法的商家Id
        /// </summary>
        public int Costing { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 批次Id
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 批次编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 批次价格
        /// </summary>
        public string GoodsNumberPrice { get; set; }

        /// <summary>
        /// 显示库存大于0的货位  
        /// </summary>
        public int IsShowStockQty { get; set; }

        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// -1表示显示所有 0表示显示零库存 1表示显示非零库存
        /// </summary>
        public int IsZero { get; set; }

        /// <summary>
        /// 是否显示库存
        /// </summary>
        public bool IsShowStock { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IsMult { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int Kid { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }
        
        /// <summary>
        /// 是否精准查询
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// 0和5入库验货
        /// </summary>
        public int InorOut { get; set; } = 1;
    }
}
