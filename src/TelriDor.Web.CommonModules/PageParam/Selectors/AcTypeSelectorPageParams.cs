/*
 * Holds selector options as plain settable values: parent and shop keys, filter text, assist-check
 * item data and a multi-select flag.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 流入流出科目选择器
    /// </summary>
    [System.Serializable]
    public class AcTypeSelectorPageParams : PageBaseParams
    {
        /// <summary>
        /// No initializers, so ints start at 0, flags at false and strings at null.
        /// </summary>
        public int Deleted { get; set; }
        public string ParId { get; set; }
        public string Sid { get; set; }
        public bool ShowFirstLevel { get; set; }
        public string Filter { get; set; }
        public string AssistCheckItems { get; set; }
        public int AssistCheckItemCount { get; set; }
        public bool IfMult { get; set; }
    }
}
