/*
 * Serializable cargo list filters. Code and name default to empty strings rather than null, and
 * Deleted defaults to 0.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.Cargo.PageRefrences
{
    [Serializable]
    public class CargoListPageParams : PageBaseParams
    {
        public string UserCode { get; set; } = string.Empty;

        public string FullName { get; set; } = string.Empty;

        public int Deleted { get; set; }
    }
}
