/*
 * Holds the query conditions and paging for the purchase statistics detail page as serializable
 * properties on top of PageBaseParams. Most ID and text filters default to empty strings. Paging
 * starts at page 1, with the row count taken from the user's configuration when an instance is
 * created. ChrFlag and IsPass default to "1" and 1.
 */
using System;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiDetail
{
    /// <summary>
    /// 采购统计明细
    /// </summary>
    [Serializable]
    public class BuyMultiDetailPageParams : Core.Pages.PageBaseParams
    {

        #region 查询条件
        public string InputType { get; set; }//录入方式
        public string StartDate { get; set; }//开始日期
        public string EndDate { get; set; }//结束日期

        public string Parid { get; set; }

        /// <summary>
        /// Defaults to 0 when not supplied.
        /// </summary>
        public int ItemID { get; set; }

        public string SortField { get; set; }//查询排序字段

        public string MakerCode { get; set; }//单据编码关键字

        public string MakerName { get; set; }//制单人

        public int ChkRed { get; set; }//红蓝状态


        public int Ptypeproperty { get; set; }  //商品属性

        public int IsDraft { get; set; }  //草稿单据

        public int PriceMode { get; set; }  //价格单位

        public string ShowBillType { get; set; }  //显示单据类型

        /// <summary>
        /// Dimension1, Dimension2, Level1 and Level2 are plain integers, so unset values arrive as
        /// 0.
        /// </summary>
        public int Dimension1 { get; set; }//统计维度1

        public int Dimension2 { get; set; }//统计维度2

        public int Level1 { get; set; }//父级级次

        public int Level2 { get; set; }//子级级次
        #endregion


        /// <summary>
        /// The string filters from here on start as empty strings rather than null, so an unset
        /// filter is "" unless null is explicitly assigned.
        /// </summary>
        public string PTypeID { get; set; } = "";

        public string BrandID { get; set; } = "";

        public string BTypeID { get; set; } = "";
        public string PBUserCode { get; set; } = "";//采购员

        public string DealBTypeID { get; set; } = "";
        public string ETypeID { get; set; } = "";
        public string ARTypeID { get; set; } = "";

        public string KTypeID { get; set; } = "";

        public int IntPageNo { get; set; } = 1;

        /// <summary>
        /// Read from Config.UserInfoSetting once per new instance, so a later change to the setting
        /// does not alter instances that already exist.
        /// </summary>
        public int IntPageSize { get; set; } = Config.UserInfoSetting.UserDeRowCount;

        public string Billtype { get; set; } = "";

        public string DTypeID { get; set; } = "";

        public string ChrFlag { get; set; } = "1";

        public string Sid { get; set; } = "";

        public string Arid { get; set; } = "";

        public string Explain { get; set; } = "";

        public string Comment { get; set; } = "";

        public string PCTypeID { get; set; } = "";

        public int IsPass { get; set; } = 1;//是否通过
        public string RootUrl { get; set; } = "";//首页地址
    }
}
