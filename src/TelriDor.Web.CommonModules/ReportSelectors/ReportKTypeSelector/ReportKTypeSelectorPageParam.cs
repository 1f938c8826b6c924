/*
 * Holds the settings a KType report selector page carries, and is serialized with the page. The
 * constructor seeds Include to 1 and AllotkFlag to -1, so a new instance does not start at zero
 * for those two values. Mode is not stored; it is worked out from Filter each time it is read.
 */
using System;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportKTypeSelector
{
    [Serializable]
    public class ReportKTypeSelectorPageParam : Core.Pages.PageBaseParams
    {
        public ReportKTypeSelectorPageParam()
        {


            Include = 1;
            AllotkFlag = -1;
        }


     
        public bool IsMult { get; set; }

        public BillType BillType { get; set; }

        public int SID { get; set; }
        public int Include { get; set; }
        public int AllotkFlag { get; set; }
        public string ParId { get; set; }
        public bool IfMult { get; set; }
        public bool IfSelParid { get; set; }  //是否选择父节点


        public bool ifbigclass { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// Read-only and recomputed on each read: a Filter that passes IsNotNullOrEmpty gives
        /// "FullNameOrUserCode", and any other Filter gives an empty string.
        /// </summary>
        public string Mode
        {
            get
            {
                if (Filter.IsNotNullOrEmpty())
                {
                    return "FullNameOrUserCode";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public bool ShowStop= false;
        public bool IfStop { get; set; }
        public int IsLimit { get; set; }

    }
}
