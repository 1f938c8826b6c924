/*
 * Carries the serializable query state of the area-type selector. The constructor starts Filter
 * and ParId as empty strings, so Mode reads empty until a filter is set. Mode is recomputed on
 * each read and yields the fixed FullNameOrUserCode mode once Filter passes IsNotNullOrEmpty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportAreaTypeSelector
{
    [Serializable]
    public class ReportAreaTypeSelectorPageParam : PageBaseParams
    {
        public ReportAreaTypeSelectorPageParam()
        {
            Filter = string.Empty;
            ParId = string.Empty;
        }
        public string ParId { get; set; }
        public string Filter { get; set; }
        public int IfStop { get; set; }
        public bool IfMult { get; set; }

        public bool IfSelParid { get; set; }

        public int IsLimit { get; set; }

        public string Mode
        {
            get
            {
                if (!Filter.IsNotNullOrEmpty())
                {
                    return string.Empty;
                }
                return "FullNameOrUserCode";
            }
        }
    }
}
