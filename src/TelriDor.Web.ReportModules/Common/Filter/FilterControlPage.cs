/*
 * Builds the context for a filter control: the field names as given, a fixed list of four
 * comparison options and the number of names.
 */
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class FilterControlPage : Page<FilterControlPageParms>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["source"] = null;
            this.Context["namelist"] = this.pageParams.NameList;
            this.Context["searchlist"] = "相似,<,>,等于";
            // NameList must not be null. Splitting on commas counts names, so "A,B,C" gives 3 and
            // an empty string gives 1.
            this.Context["count"] = pageParams.NameList.Split(',').Length;
        }
    }
    [Serializable]
	public class FilterControlPageParms : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public String NameList { get; set; }
        public String DataFieldList { get; set; }
    }
}
