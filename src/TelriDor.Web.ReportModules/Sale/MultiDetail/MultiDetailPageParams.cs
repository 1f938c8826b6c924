/*
 * Carries the filters and paging settings for the sales detail report between the page and
 * MultiDetailDataProvider. Most string filters default to empty strings, so unset ones reach the
 * stored procedure as "" rather than null. Only a subset is read by the provider's Query, under
 * different parameter names.
 */
using System;
using Galbenia.Web.Script;
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.MultiDetail
{
    [Serializable]
    public class MultiDetailPageParams : PageBaseParams
    {
        public string InputType { get; set; }
        /// <summary>
        /// The empty default means an unset ID filter is sent as an empty string.
        /// </summary>
        public string PTypeID { get; set; } = "";

        public string BrandID { get; set; } = "";
        public string BTypeID { get; set; } = "";
        /// <summary>
        /// 业务员
        /// </summary>
        public string PBUserCode { get; set; } = "";

        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string Parid { get; set; }

        public string DealBTypeID { get; set; } = "";
        public string ETypeID { get; set; } = "";
        public string ARTypeID { get; set; } = "";

        public int IntPageNo { get; set; } = 1;

        /// <summary>
        /// This is read from the user setting when the object is constructed, not when it is used.
        /// </summary>
        public int IntPageSize { get; set; } = UserInfoSetting.UserDeRowCount;

        public string KTypeID { get; set; } = "";

        /// <summary>
        /// 单据类型
        /// </summary>
        public string Billtype { get; set; } = "";

        public string DTypeID { get; set; } = "";

        public string ChrFlag { get; set; } = "1";

        public string Sid { get; set; } = "";

        public string Arid { get; set; } = "";

        public string Explain { get; set; } = "";

        public string Comment { get; set; } = "";

        public int ItemID { get; set; }

        public string PCTypeID { get; set; } = "";

        // 排序字段
        public string SortField { get; set; }

        public string MakerCode { get; set; }

        public string MakerName { get; set; }

        public int ChkRed { get; set; }

        public int Ptypeproperty { get; set; }

        public int IsPass { get; set; } = 1;

        public string RootUrl { get; set; } = "";

        public int IsDraft { get; set; }
        public int PriceMode { get; set; }
        public string ShowBillType { get; set; }

        public int Dimension1 { get; set; }
        public int Dimension2 { get; set; }
        public int Level1 { get; set; }
        public int Level2 { get; set; }
    }
}
