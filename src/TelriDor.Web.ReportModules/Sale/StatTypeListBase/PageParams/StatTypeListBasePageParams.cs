/*
 * Holds the query settings for the sales statistics report page, which StatTypeListBase reads to
 * build its context and hands on to its data provider. InputType picks the report's grouping. Most
 * string filters start as empty strings. InputType, StartDate, EndDate, Parid, ChkDraft and
 * StockTypeIds start as null until the page sets them. IsPass starts at 1 and IsSkipFirstSearch
 * starts at true, while the other ints and bools start at their zero or false default.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.StatTypeListBase.PageParams
{
    /// <summary>
    /// Marking the class serializable lets the runtime serializer store and restore an instance of
    /// these page settings with its property values.
    /// </summary>
    [Serializable]
    public class StatTypeListBasePageParams : PageBaseParams
    {
        /// <summary>
        /// 是否选择对象 1为是 0 为否
        /// </summary>
        public int ChkDx { get; set; }

        /// <summary>
        /// 查询条件 显示（1 批发  2自销 3全部）
        /// </summary>
        public int ChkXs { get; set; }

        /// <summary>
        /// 区分正常单和红单 0，1，2
        /// </summary>
        public int ChkRed { set; get; }

        /// <summary>
        /// These filter ids start as empty strings rather than null, so code reading them can test
        /// for "" without a null check.
        /// </summary>
        public string Pid { set; get; } = "";

        public string Bid { set; get; } = "";

        public string Dealbid { set; get; } = "";

        public string Dealbname { set; get; } = "";

        public string Eid { set; get; } = "";

        public string Kid { set; get; } = "";

        public string Billtype { set; get; } = "";

        public string Did { set; get; } = "";

        public string Sid { set; get; } = "";

        public string Aid { set; get; } = "";

        public string ARID { set; get; } = "";

        public string ARFullName { set; get; } = "";

        public string Explain { set; get; } = "";

        public string Comment { set; get; } = "";

        /// <summary>
        /// Starts at 1, so a new instance counts as passing unless the caller sets it to something
        /// else.
        /// </summary>
        public int IsPass { set; get; } = 1;

        /// <summary>
        /// StatTypeListBase compares this with "P", "E", "B", "K", "S", "A" and "BR"; a null or
        /// unknown value takes the fallback branch in each of those checks.
        /// </summary>
        public string InputType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Parid { get; set; }

        public int Unitconvert { set; get; }

        public int Ptypeproperty { set; get; }

        public int IsDraft { set; get; }

        public string ChkDraft { get; set; }



        /// <summary>
        /// 建立起始时间
        /// </summary>
        public DateTime? CreateStartDate { get; set; }

        /// <summary>
        /// 建立结束时间
        /// </summary>
        public DateTime? CreateEndDate { get; set; }

        /// <summary>
        /// 修改起始时间
        /// </summary>
        public DateTime? CreateBStartDate { get; set; }

        /// <summary>
        /// 修改结束时间
        /// </summary>
        public DateTime? CreateBEndDate { get; set; }

        /// <summary>
        /// 往来单位类型Pcid
        /// </summary>
        public string Pcid { get; set; } = "";

        /// <summary>
        /// 查询类型 sincedoc 份表查询 0  ，合并 1
        /// </summary>
        public int searchType { get; set; }

        public string StockTypeIds { get; set; }

        public string BrandId { get; set; } = "";

        /// <summary>
        /// 是否使用属性控制条件
        /// </summary>
        public Boolean IsUseDefaultConditon { get; set; }

        /// <summary>
        /// Starts at true, so a freshly built instance has the flag on until a caller clears it.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
    }
}
