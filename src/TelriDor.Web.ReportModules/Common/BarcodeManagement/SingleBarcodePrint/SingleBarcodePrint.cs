/*
 * Prepares the single-barcode print page. Initialize publishes version and user-configuration
 * flags to the view, and getDrpDataSource reads printable BarCode rows for a dropdown. The
 * parameter class adds nothing to the base page parameters.
 */
using System;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Pages;

using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Common.BarcodeManagement.SingleBarcodePrint
{
    public class SingleBarcodePrint:ParamsPagerController<SingleBarcodePrintPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
           // showV3 is true when either version check holds; the ternary only restates that
           // boolean.
           Context["showV3"] =(VersionInfo.IsS1OrS3Version() || VersionInfo.IsS9Version())?true:false;
           Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
        }

        public IHashObjectList getDrpDataSource()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns ID, FullName and isdefault for rows where isprint is 1 and Deleted is
                // not 1. A row whose Deleted is null fails the <> test in SQL and is left out.
                return context.Select("select ID,FullName,isdefault from BarCode where Deleted<>1 and isprint=1");
            }
        }
    }

    [Serializable]
    public class SingleBarcodePrintPageParam : PageBaseParams
    {
        
    }
}
