/*
 * Default date range for the detail condition page. It runs from the configured first day of the
 * month to today in yyyy-MM-dd form, evaluated when the object is built.
 */
using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other
{
    public class SubcontractMaterialDetailConditionPageParam : IPageParams
    {
        public string StartDate { get; set; } = UserConfigSetting.MothFirstDay;
        public string EndDate { get; set; } = DateTime.Now.ToString("yyyy-MM-dd");
    }
}
