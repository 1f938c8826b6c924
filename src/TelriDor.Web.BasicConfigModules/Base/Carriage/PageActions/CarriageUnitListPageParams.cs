/*
 * Serializable filter parameters for the carriage unit list; both filters default to an empty
 * string rather than null.
 */
#pragma warning disable CS1591

namespace TelriDor.Web.BasicConfigModules.Base.Carriage.PageActions
{
    using System;
    using TelriDor.Web.Core.Pages;

    [Serializable]
    public class CarriageUnitListPageParams : PageBaseParams
    {
        public string UserCode
        {
            get;
            set;
        } = string.Empty;

        public string FullName
        {
            get;
            set;
        } = string.Empty;
    }
}
#pragma warning restore CS1591
