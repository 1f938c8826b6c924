/*
 * Empty page-parameter type that the plugin module data sources take as their query argument.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.PlugIn
{
    [EntityClass(LowerCaseKey=true)]
    [Serializable]
    public class DiyModuleManageDataParams : IPageParams
    {
        public DiyModuleManageDataParams()
        {
           
        }
    }
}
