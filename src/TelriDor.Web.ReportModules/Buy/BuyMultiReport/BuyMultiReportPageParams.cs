/*
 * Holds the filter and paging values for the purchase multi-dimension report.
 * BuyMultiReportDataProvider copies a subset of them into stored procedure parameters: the dates,
 * ID lists, status flags, dimensions, levels, NeedSumUp and StockTypeIds. Most string filters
 * default to an empty string rather than null, so they reach the procedure as empty values.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiReport
{
    [Serializable]
    public class BuyMultiReportPageParams : PageBaseParams
    {
        public int ChkDx { get; set; }                                      //0单据明细  1商品明细

        public int ChkXs { get; set; }                                      //0销售 1购货 2进货退货
        public int ChkPf { get; set; }                                      //0零售〈1批发
        public int ChkPe { get; set; }                                      //0平价 1退货 2换货 3取价单
        public int ChkRed { get; set; }                                     //0蓝单1红单
        public string InputType { get; set; }                                   //0手工录入 1订购单生成
        public char ChkDiscountQuery { get; set; }                               //1原始价2折后价

        /// <summary>
        /// The start and end dates are kept as strings and passed to the procedure without parsing.
        /// </summary>
        public string StartDate { get; set; }                                   //开始日期
        public string EndDate { get; set; }                                     //结束日期
        public string PTypeID { get; set; } = "";                               //商品ID
        public string BrandID { get; set; } = "";                               //品牌ID
        public string Parid { get; set; }                                       //供应商父ID
        public string BTypeID { get; set; } = "";                               //供应商ID
        public string DealBTypeID { get; set; } = "";                           //成交部门ID    
        public string ETypeID { get; set; } = "";                               //业务员ID
        public string KTypeID { get; set; } = "";                               //仓库ID
        public string STypeID { get; set; } = "";                               //商品仓位
        public string AreaTypeID { get; set; } = "";                            //城市
        /// <summary>
        /// The data provider works out paging from its own first and count arguments, not from
        /// IntPageNo and IntPageSize.
        /// </summary>
        public int IntPageNo { get; set; } = 1;                                 //当前页
        /// <summary>
        /// The initializer reads the user's default row count each time an instance is constructed.
        /// </summary>
        public int IntPageSize { get; set; } = UserInfoSetting.UserDeRowCount;  //每页记录数
        public string Billtype { get; set; } = "";                              //单据类型
        public string DTypeID { get; set; } = "";                               //账簿ID
        public string ChrFlag { get; set; } = "1";                              //按当前仓位和下级仓位查询
        public string Explain { get; set; } = "";                               //业务备注
        public string Comment { get; set; } = "";                               //单据备注
        public int DelView { get; set; }                                    //单据是否删除
        public int IsPass { get; set; } = 1;                                     //单据生效状态   
        public int Unitconvert { get; set; }                                //数量单位 0基本单位 1第一辅助单位
        public int Ptypeproperty { get; set; }                              //商品属性
        public string PCTypeID { get; set; } = "";                        //供应商分类
        public int IsDraft { get; set; }                                    //是否查询草稿单
        public string ChkDraft { get; set; }                             //是否点击银行接口按钮进入, 1金额前填0, 0 不填0
        public string RootUrl { get; set; } = "";
        public int Dimension1 { get; set; }                                 //维度1
        public int Dimension2 { get; set; }                                 //维度2
        public int Level1 { get; set; }
        public int Level2 { get; set; }
        public int NeedSumUp { get; set; }
        /// <summary>
        /// Has no default, so it stays null when unset, unlike the ID strings above.
        /// </summary>
        public string StockTypeIds { get; set; }
    }
}
