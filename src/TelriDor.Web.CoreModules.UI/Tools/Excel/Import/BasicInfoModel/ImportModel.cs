using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfoModel
{
    /// <summary>
    /// 工作中心库存期初导入
    /// </summary>
    public class IniWorkShopModel
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; } = -1;
        /// <summary>
        /// 是否基本
        /// </summary>
        public int IsBaseUnit { get; set; }
        /// <summary>
        /// 换算率
        /// </summary>
        public decimal UnitRate { get; set; }
        /// <summary>
        /// 工作中心ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 计量ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 工作中心
        /// </summary>
        public string WCode { get; set; } = "";
        /// <summary>
        /// 商品
        /// </summary>
        public string UserCode { get; set; } = "";
        /// <summary>
        /// 商品备案
        /// </summary>
        public string GoodsNumber { get; set; } = "";
        /// <summary>
        /// 批次
        /// </summary>
        public string ItemCode { get; set; } = "";
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; } = "";
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; } = "";
        /// <summary>
        /// 单价
        /// </summary>
        public string Price { get; set; } = "";
        /// <summary>
        /// 数量
        /// </summary>
        public string Qty { get; set; } = "";
        /// <summary>
        /// 副数量
        /// </summary>
        public string FloatQty { get; set; } = "";
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitCode { get; set; } = "";
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; } = "";
        /// <summary>
        /// 序列号信息
        /// </summary>
        public List<BasicInfo.Model.SerialInfo> SerialList { get; set; } = new List<BasicInfo.Model.SerialInfo>();
        /// <summary>
        /// 不允许负库存0允许1
        /// </summary>
        public bool AllowNegativeStock { get; set; }
        /// <summary>
        /// 成本计价方式
        /// </summary>
        public int CostingMethod { get; set; }
    }

    /// <summary>
    /// 委外仓库期初导入（商品、批次都允许为空）
    /// </summary>
    public class IniSubcontractMaterialModel
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; } = -1;
        /// <summary>
        /// 是否基本单位
        /// </summary>
        public int IsBaseUnit { get; set; }
        /// <summary>
        /// 换算率
        /// </summary>
        public decimal UnitRate { get; set; }
        /// <summary>
        /// 业务伙伴ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 计量ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 委外仓库
        /// </summary>
        public string BCode { get; set; } = "";
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; } = "";
        /// <summary>
        /// 商品备案
        /// </summary>
        public string GoodsNumber { get; set; } = "";
        /// <summary>
        /// 批次
        /// </summary>
        public string ItemCode { get; set; } = "";
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; } = "";
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; } = "";
        /// <summary>
        /// 单价
        /// </summary>
        public string Price { get; set; } = "";
        /// <summary>
        /// 数量
        /// </summary>
        public string Qty { get; set; } = "";
        /// <summary>
        /// 副数量
        /// </summary>
        public string FloatQty { get; set; } = "";
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitCode { get; set; } = "";
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; } = "";
        /// <summary>
        /// 序列号信息
        /// </summary>
        public List<BasicInfo.Model.SerialInfo> SerialList { get; set; } = new List<BasicInfo.Model.SerialInfo>();
        /// <summary>
        /// 不允许负库存0允许1
        /// </summary>
        public bool AllowNegativeStock { get; set; }
        /// <summary>
        /// 成本计价方式
        /// </summary>
        public int CostingMethod { get; set; }
    }

    /// <summary>
    /// 仓库期初导入
    /// </summary>
    public class IniStockModel
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; } = -1;
        /// <summary>
        /// 是否基本
        /// </summary>
        public int IsBaseUnit { get; set; }
        /// <summary>
        /// 换算率
        /// </summary>
        public decimal UnitRate { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 计量ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 仓位
        /// </summary>
        public string KInCode { get; set; } = "";
        /// <summary>
        /// 商品
        /// </summary>
        public string UserCode { get; set; } = "";
        /// <summary>
        /// 商品备案
        /// </summary>
        public string GoodsNumber { get; set; } = "";
        /// <summary>
        /// 货位
        /// </summary>
        public string CargoCode { get; set; } = "";
        /// <summary>
        /// 批次
        /// </summary>
        public string ItemCode { get; set; } = "";
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; } = "";
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; } = "";
        /// <summary>
        /// 单价
        /// </summary>
        public string Price { get; set; } = "";
        /// <summary>
        /// 数量
        /// </summary>
        public string Qty { get; set; } = "";
        /// <summary>
        /// 副数量
        /// </summary>
        public string FloatQty { get; set; } = "";
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; } = "";
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitCode { get; set; } = "";
        /// <summary>
        /// 序列号信息
        /// </summary>
        public List<BasicInfo.Model.SerialInfo> SerialList { get; set; } = new List<BasicInfo.Model.SerialInfo>();
        /// <summary>
        /// 不允许负库存0允许1
        /// </summary>
        public bool AllowNegativeStock { get; set; }
        /// <summary>
        /// 成本计价方式
        /// </summary>
        public int CostingMethod { get; set; }
    }

    /// <summary>
    /// 服务价格管理
    /// </summary>
    public class PriceTrackModel
    {
        /// <summary>
        /// 业务单位主键
        /// </summary>
        public int Bid { get; set; }
        /// <summary>
        /// 业务单位编号
        /// </summary>
        public string BtypeCode { get; set; }
        /// <summary>
        /// 业务单位名称
        /// </summary>
        public string BtypeName { get; set; }
        /// <summary>
        /// 业务单位类别
        /// </summary>
        public int BtypeFlag { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 商品主键
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 商品单位
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 商品单位主键
        /// </summary>
        public int Uid { get; set; }
        /// <summary>
        /// 币别主键
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 币别
        /// </summary>
        public string Currency { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 折扣价格
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 含税价格
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 价格来源编号（直接添加数据时调取导入，默认为2）
        /// </summary>
        public int Sid { get; set; } = 2;
        /// <summary>
        /// 价格来源名称
        /// </summary>
        public string StypeCode { get; set; }
    }
}
