/*
 * Holds the serializable filter values for the material list report: a date range, a parent id, a
 * unit-conversion flag, a draft flag and text, category and brand filters.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.List
{
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class SelfMadeMaterialListPageParams :PageBaseParams
    {

        public string StartDate { get; set; }//日期

        public string EndDate { get; set; }//日期
        /// <summary>
        /// 父类Id
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 1：转换 0：不转换
        /// </summary>
        public int Unitconvert { get; set; }

        public int IsDraft { get; set; }

        /// <summary>
        /// The text and id filters start as empty strings, while the dates and Parid stay null
        /// until they are set.
        /// </summary>
        public string Explain { get; set; } = "";

        public string Comment { get; set; } = "";

        public string Pcid { get; set; } = "";

        public string BrandId { get; set; } = "";
    }
}
