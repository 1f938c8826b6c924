/*
 * Serializable page parameters holding an item's code, name, creator, spec, comment, parent and
 * type fields, plus display switches. ParId defaults to "00000", and IsBuy, IsSelfMade and
 * IsSubContract default to -1, so an unset flag stays distinct from 0 and 1.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences
{
    /// <summary>
    /// 页面参数
    /// </summary>
    [Serializable]
    public class QcItemLinePageParams : PageBaseParams
    {
        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string EID { get; set; }

        public string PqNorm { get; set; }

        public string Commnet { get; set; }

        public string ParentName { get; set; }

        public string TypeId { get; set; }

        public string ParId { get; set; } = "00000";

        public int IsBuy { get; set; } = -1;

        public int IsSelfMade { get; set; } = -1;

        public int IsSubContract { get; set; } = -1;

        public bool ShowPath { get; set; }

        public string PyCode { get; set; }

        public int Deleted { get; set; }
    }
}
