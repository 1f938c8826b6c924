using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 核算项目 弹出窗体参数
    /// </summary>
    [System.Serializable]
    public class BillCustomItemParam : PageBaseParams
    {
        /// <summary>
        /// 所有数量 
        /// </summary>
        public bool IsAll { get; set; }

        /// <summary>
        /// 批次编号
        /// </summary>
        public string FullNameValue { get; set; }

        /// <summary>
        /// true=出; false=入
        /// </summary>
        public bool IsOut { get; set; }



        /// <summary>
        /// 是否   bill文件夹下的 editBill书写
        /// </summary>
        public bool ShowAccountQty
        {
            // Each Show*AccountQty flag is set independently by the caller; nothing here makes
            // them exclusive.
            get; set;
        }

        public bool ShowWorkShopAccountQty
        {
            get; set;
        }

        /// <summary>
        /// Defaults to false like the other Show flags.
        /// </summary>
        public bool ShowAllotAccountQty
        {
            get; set;
        }

        /// <summary>
        /// 生产订单参考价
        /// </summary>
        public decimal GoodsNumberCostPrice { get; set; }


        /// <summary>
        ///仓库Id 
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 外协加工订单Id 
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 货位Id 
        /// </summary>
        public int CargoId { get; set; }
        /// <summary>
        /// 商品ID 
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 生产批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 0=核算项目; 1=客户; 2=供应商; 3 配件管理生产入库单和检测单;4组装拆分;5=形态转换；
        /// </summary>
        public int ItemTypeId { get; set; }
        /// <summary>
        /// 批次、串号ID 0=核算项目; 1=客户; 2=供应商
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// 批次 核算项目批次编号 客户ID 供应商ID 配件检测单ID
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// RPC工厂模式生产订单专用
        /// </summary>
        public int IsCombined { get; set; }
        /// <summary>
        /// 是否强制显示商品对应物流核算项目（用于 销售台账导出时）
        /// </summary>
        public bool IsForce { get; set; }
        /// <summary>
        /// 过滤条件
        /// </summary>
        public string filter { get; set; }
        /// <summary>
        /// 显示商品对应物流核算项目
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 是否动库报表
        /// </summary>
        public bool IsStock { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IsMulti { get; set; } = true;
    }
}
