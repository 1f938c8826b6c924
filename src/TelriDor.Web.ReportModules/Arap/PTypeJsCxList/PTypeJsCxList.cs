/*
 * Sets up the goods settlement list report page. Initialize fills the view context with a default
 * date range, the currency list, configuration flags and a list data provider built from
 * pageParams. It also picks a payment or receipt title from pageParams.Type, and GetPageInfo makes
 * the same choice for the page title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using System.IO;
using System.Linq;
using System.Web;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
    public class PTypeJsCxList : ReportBaseController<PTypeJsCxListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["accurrency"] = GetAC_CURRENCY();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["PTypeJsCxListData"] = new PTypeJsCxListDataProvider(pageParams);
            Context["querytype"] = pageParams.Type;
            // Type 1 gives the payment-settlement title; any other value, including 0, gives the
            // receipt-settlement title.
            Context["title"] = pageParams.Type==1?"商品付款结算":"商品收款结算";
            Context["IfStype"] = UserConfigSetting.IfSType;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = pageParams.Type == 1 ? "商品付款结算" : "商品收款结算" };
        }

        /// <summary>
        /// 获取币种信息
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            // The factory is resolved with an empty key, and the context it creates is disposed
            // when the method returns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var data = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                // A leading row with cid 0 and the all-currencies name, and no rate, is inserted
                // so that the currency choices start with an unfiltered option.
                data.Insert(0, new HashObject
                {
                    { "cid", 0},
                    {"cfullname","所有币种"}
                });
                return data;
            }
        }
    }
}
