/*
 * Serializable parameter set for a report E-type selector page, extending PageBaseParams with
 * filter text, a parent id, limit values and display flags. Its only computed member is Mode,
 * which derives a search mode from Filter.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportEtypeSelector
{
    [System.SerializableAttribute]
    public class ReportETypeSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// Filter and ParId start as empty strings rather than null, so Mode can test Filter as
        /// soon as the object is constructed.
        /// </summary>
        public ReportETypeSelectorPageParam()
        {
            Filter = string.Empty;
            ParId = string.Empty;
        }

        public int CheckLimit { get; set; }
        public bool IfMult { get; set; }
        public bool IsPic { get; set; }
        public string Filter { get; set; }

        public string ParId { get; set; }

        public int IsLimit { get; set; }

        /// <summary>
        /// Returns an empty string when Filter fails IsNotNullOrEmpty. Any other filter text
        /// selects the fixed FullNameOrUserCode mode.
        /// </summary>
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

        public int ifstop { get; set; }

        /// <summary>
        /// 是否数据查看
        /// </summary>
        public bool IsDataView { get; set; }

        public int? Flag { get; set; }

        /// <summary>
        /// 云店是否是管理员账号
        /// </summary>
        public int IsMiniProgram { get; set; }
        /// <summary>
        /// 是否包括“平台管理”
        /// </summary>
        public int InCludeAdmin { get; set; }
    }
}
