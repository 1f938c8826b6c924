/*
 * Serializable page arguments that add only a bill type to whatever PageBaseParams carries.
 */
using System;
using System.Collections.Concurrent;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules;
namespace TelriDor.Web.CommonModules.Serial
{
    [Serializable]
    public class SerialPanelPageArgument : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public BillType BillType
        {
            get;
            set;
        }
    }
}
