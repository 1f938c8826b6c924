/*
 * Sets up the card-type settings page. Initialize defaults a missing VipCardTypeID parameter to -1
 * and builds the pager source for that id. Edit buttons are shown only when the user has the
 * type-setting permission and no onlyRead parameter exists.
 */
using Galbenia.Web.Script;
using System;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class VipCardType : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
            if (!pageParams.ContainsKey("VipCardTypeID"))
            {
                pageParams["VipCardTypeID"] = -1;
            }
            this.Context["VipCardLxSetDataSource"] = new VipCardTypePagerDataSource(Convert.ToInt32(pageParams["VipCardTypeID"]));
            this.Context["showbtn"] = (LimitSetting.LIMIT_VIPCARD_TYPE_SET && !pageParams.ContainsKey("onlyRead")); // pageparams中为空
        }
    }
}
