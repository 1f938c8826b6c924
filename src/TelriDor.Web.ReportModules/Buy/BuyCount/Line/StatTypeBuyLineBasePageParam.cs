/*
 * Carries the page parameters of the linear purchase report: the statistics type, a start and end
 * date as strings, the view state, and the audit and draft selectors. Each one is marked required
 * and labelled for display, and StatTypeBuyLineBase reads InputType, the dates, IsPass and IsDraft
 * to fill its view.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.ReportModules.Buy.BuyCount.Line
{
    [Serializable]
    public class StatTypeBuyLineBasePageParam : PageBaseParams
    {
        /// <summary>
        /// 类型
        /// </summary>
        [Display(Name = "InputType")]
        [Required]
        public string InputType { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        [Display(Name = "StartDate")]
        [Required]
        public string StartDate { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        [Display(Name = "EndDate")]
        [Required]
        public string EndDate { get; set; }

        /// <summary>
        /// 0: Tree 1: Grid
        /// </summary>
        [Display(Name = "PageState")]
        [Required]
        public int PageState { get; set; }
        /// <summary>
        /// 1为未审核2为审核
        /// </summary>
        [Display(Name = "IsPass")]
        [Required]
        public int IsPass { get; set; }

        /// <summary>
        /// StatTypeBuyLineBase treats only 1 as including drafts; any other value becomes false.
        /// </summary>
        [Display(Name = "IsDraft")]
        [Required]
        public int IsDraft { get; set; }
    }
}
