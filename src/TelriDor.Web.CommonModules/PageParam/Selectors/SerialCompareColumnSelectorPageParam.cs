using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 选择串号单据匹配列
    /// </summary>
    [Serializable]
    public class SerialCompareColumnSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public int BillID { get; set; } = -1;

        /// <summary>
        /// 匹配列
        /// </summary>
        public string Serial { get; set; } = "";

        /// <summary>
        /// 匹配列
        /// </summary>
        public string StockSerial { get; set; } = "";

        /// <summary>
        /// 操作串号格式化
        /// </summary>
        public string Remarks1 { get; set; } = "";

        /// <summary>
        /// 库存串号格式化
        /// </summary>
        public string Remarks2 { get; set; } = "";

        /// <summary>
        /// 初始化窗体查询参数
        /// </summary>
        public SerialCompareColumnSelectorPageParam()
        {
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        
        /// <summary>
        /// 商家ID
        /// </summary>
        public int SID { get; set; }
        
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BID { get; set; }
        
        /// <summary>
        /// 相关业务人员ID
        /// </summary>
        public int DealBId { get; set; }
        
        /// <summary>
        /// 借入或借出
        /// </summary>
        public int LendToSaleOrBuy { get; set; }
        
        /// <summary>
        /// 转入仓库ID
        /// </summary>
        public int KID { get; set; }
        
        /// <summary>
        /// 转入仓库名称
        /// </summary>
        public string KFullName { get; set; }
        
        /// <summary>
        /// 物流属性
        /// </summary>
        public int WxProperty { get; set; }

        /// <summary>
        /// 是否入库 1入 0出
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }
        
        /// <summary>
        /// 商品编号
        /// </summary>
        public string UserCode { get; set; }
        
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        
        /// <summary>
        /// 采购供应商ID
        /// </summary>
        public int WID { get; set; }
        
        /// <summary>
        /// 采购供应商名称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 外协加工厂ID
        /// </summary>
        public int SubcontractBID { get; set; }

        /// <summary>
        /// 外协加工厂名称
        /// </summary>
        public string SubcontractBFullName { get; set; }

        /// <summary>
        /// 货位Id
        /// </summary>
        public int CargoId { get; set; }
        
        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        
        /// <summary>
        /// 批次、生产批号ID
        /// </summary>
        public int ItemId { get; set; }
        
        /// <summary>
        /// 批次、生产批号
        /// </summary>
        public string ItemName { get; set; }
        
        /// <summary>
        /// 0=核算项目 ，1=客户，2=供应商 ，3= 配件管理 ，4=组装拆分 ，5=形态转换
        /// </summary>
        public int ItemTypeId { get; set; }
        
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsCombined { get; set; }
        
        /// <summary>
        /// 生产批号
        /// </summary>
        public string GoodsNumber { get; set; }
        
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        
        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 生产订单批号价格
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 批号核算方式  批号商品都按数量判断 0=移动平均法，1= 数量计价法，2=金额计价法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 批号多属性
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 多属性串号商品按串号计价
        /// </summary>
        public bool IfSerial { get; set; }

        /// <summary>
        /// 是否调转换函数刷新串号库存
        /// </summary>
        public bool IfRefreshStockSerial { get; set; }
    }
}
