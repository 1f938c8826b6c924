/*
 * Login-protected page controller for the price-track options screen. Initialize loads the
 * Name/Value rows of Bas_PriceTrackConfig into one hash keyed by the lower-cased name, along with
 * the service-industry, version and invoice flags. Its Save web method hands the edited dictionary
 * to a price-track service and returns that service's boolean result unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    [NeedLogin]
    public class PriceTrackOptions : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        private void InitContext()
        {
            Context["obj"] = GetPriceTrackOptions();
            Context["t9show"] = UserConfigSetting.IfSType; //是否启用服务行业 0：否 1：是
            Context["notT3"] = TelriDor.Web.Core.VersionInfo.IsS1OrS3Version(); //if is S1 or S3
            Context["isinvoice"] = UserConfigSetting.IsInvoice; //发票价格跟踪
        }

        /// <summary>序列化价格跟踪参数数据</summary>
        private IHashObject GetPriceTrackOptions()
        {
            IHashObject hashObject = new HashObject();
            using (var controller = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                foreach (DataRow dr in controller.QueryDataTable("SELECT Name,Value FROM Bas_PriceTrackConfig").Rows)
                {
                    // A buybtypeflag or salebtypeflag row whose value is -1 is skipped, so the
                    // page gets no key for it. Rows whose names differ only by case share one key,
                    // and the later row wins.
                    if ((dr["name"].ToString().ToLower() == "buybtypeflag" || dr["name"].ToString().ToLower() == "salebtypeflag") && dr["value"].ToString() == "-1") continue;
                    hashObject[dr["name"].ToString().ToLower()] = dr["value"].ToString();
                }
            }
            return hashObject;
        }

        [WebMethod]
        public bool Save(Dictionary<string, object> dic)
        {
            // A new service instance is created directly for each save instead of being resolved
            // through IocInstance.
            PriceTackService controller = new PriceTackService();
            return controller.SavePriceTackOptions(dic);
        }

    }
}
