using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 批次选择参数
    /// </summary>
    [Serializable]
    public class GoodsNumberColumnSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// 批次选择参数
        /// </summary>

        public GoodsNumberColumnSelectorPageParam()
        {
            // Operator comes from the session, and IsGoodsOrder mirrors the IfUseGoodsNumber
            // configuration at construction, so a caller may override either afterwards.
            OperatorId =SessionManager.EID;

            IsGoodsOrder = UserConfigSetting.IfUseGoodsNumber;
        }
        /// <summary>
        /// 单位转换系数
        /// </summary>

        public decimal UnitRate { get; set; } = decimal.One;
        /// <summary>
        /// Operator ID set from the session in the constructor.
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 0表示默认的。1为出征物流商，过滤出只产生物流的数据
        /// </summary>
        public int WxProperty { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库名称 
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品名称 
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 货位ID 
        /// </summary>
        public int CargoId { get; set; }

        /// <summary>
        ///  单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        ///  开启批号 
        /// </summary>
        public bool IsGoodsOrder { get; set; }

        /// <summary>
        ///  选择类型
        /// <para>0=全部 就是全部红色绿色显示</para>
        /// <para>1=必须是品牌的</para>
        /// <para>2=必须是材料品名的</para>
        /// <para>3=不含材料品名</para>
        /// <para>4=全部 就是品牌的 材料品名的，都有</para>
        /// <para>5=仅限品牌</para>
        /// </summary>
        public string IsSelectGoodsNumber { get; set; }

        /// <summary>
        /// 往来单位ID  
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 过滤条件 
        /// </summary>
        public int ItemId { get; set; }
        
        /// <summary>
        ///  RPC工厂模式生产订单专用 000则调拨界面专用 
        /// </summary>
        public int IsCombined { get; set; }

        /// <summary>
        ///  商家
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///  促销ID
        /// </summary>
        public string PromoRuleId { get; set; }
        /// <summary>
        ///  原生产批号
        /// </summary>
        public string OldGoodsNumber { get; set; }

        /// <summary>
        /// 是否是赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        ///  批次编号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 已审核查询
        /// 1全部 ，2已审核，3 未审核
        /// </summary>
        public bool PassedAudit { get; set; }
        /// <summary>
        /// Stays 0 unless the caller sets it.
        /// </summary>
        public int IsAll { get; set; }
        /// <summary>
        /// 网店订单
        /// </summary>
        public bool IfWxBill { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IsMult { get; set; }
        
        /// <summary>
        /// 物流核算项目id
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 是否录码
        /// </summary>
        public bool IsEntryCode { get; set; }
        /// <summary>
        /// 关系单位下的数量
        /// </summary>
        public int InputQty { get; set; }
    }
}
