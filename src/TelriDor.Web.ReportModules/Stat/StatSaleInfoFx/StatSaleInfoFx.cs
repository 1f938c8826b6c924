/*
 * Controller for the sales operating statistics page, which runs in a daily or a monthly mode
 * chosen by the type query string. Initialize builds the year and month drop-down lists and the
 * default dates. It sets pageParams.Type to "d" or "m" along with the matching date range, print
 * and export flags, and then creates the data provider from those params. GetPageInfo and
 * InitConfigId read Type back, so Initialize must run before them to pick the page id and grid
 * config.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat.StatSaleInfoFx
{
    public class StatSaleInfoFx : ReportBaseController<StatSaleInfoFxPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObjectList years = new HashObjectList();
            IHashObjectList months = new HashObjectList();
            int yearSelectedIndex = 0;

            //年列表
            for (int i = 1980; i <= 2100; i++)
            {
                IHashObject temp = new HashObject();
                temp.Add("text", i + "年");
                temp.Add("value", i);
                if (i == DateTime.Now.Year)
                {
                    yearSelectedIndex = i - 1980;
                }
                years.Add(temp);
            }
            //月列表
            for (int i = 1; i <= 12; i++)
            {
                IHashObject temp = new HashObject();
                temp.Add("text", i + "月");
                temp.Add("value", i);
                months.Add(temp);
            }
            this.Context["yearlist"] = years;
            this.Context["yearselectedindex"] = yearSelectedIndex;
            this.Context["monthlist"] = months;

            var now = DateTime.Now;
            var startdate = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            var enddate = now.ToString("yyyy-MM-dd");
            // These context dates are always month-to-date, even in monthly mode, where pageParams
            // gets the whole year instead.
            this.Context["startdate"] = startdate;
            this.Context["enddate"] = enddate;
            var type = Request.Query["type"].ToString();
            this.Context["type"] = type;

            // Only the exact, case-sensitive value "day" picks daily mode; any other value falls
            // to monthly.
            if (type.Equals("day"))
            {
                this.Context["IsMonth"] = false;
                this.Context["title"] = "销售经营情况日统计";
                this.pageParams.Type = "d";
                this.pageParams.StartDate = startdate;
                this.pageParams.EndDate = enddate;
                this.Context["isPrint"] = LimitSetting.LIMIT_SALEINFO_DAYFX_PRINT;
                this.Context["isExport"] = LimitSetting.LIMIT_SALEINFO_DAYFX_EXPORT;
            }
            else
            {
                this.Context["IsMonth"] = true;
                this.Context["title"] = "销售经营情况月统计";
                this.pageParams.Type = "m";
                // Monthly mode defaults to the whole current year, 1 January through 31 December.
                this.pageParams.StartDate = (new DateTime(now.Year, 1, 1)).ToString("yyyy-MM-dd");
                this.pageParams.EndDate = (new DateTime(now.Year, 12, 31)).ToString("yyyy-MM-dd");
                this.Context["isPrint"] = LimitSetting.LIMIT_SALEINFO_MONTHFX_PRINT;
                this.Context["isExport"] = LimitSetting.LIMIT_SALEINFO_MONTHFX_EXPORT;
            }
            this.Context["DataSource"] = new StatSaleInfoFxDataProvider(this.pageParams);
        }
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo pageInfo = null;
            if (pageParams.Type == "d")
            {
                pageInfo = new ReportPageInfo
                {
                    PageID = "LIMIT_SALEINFO_DAYFX_SEARCH",
                    PageTitle = "销售经营情况日统计"
                };
            }
            else
            {
                pageInfo = new ReportPageInfo
                {
                    PageID = "LIMIT_SALEINFO_MONTHFX_SEARCH",
                    PageTitle = "销售经营情况月统计"
                };
            }
            return pageInfo;
        }
        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            // The base result is fetched but then replaced, so the id depends only on Type, for
            // example "LIMIT_SALEINFO_DAYFX_SEARCH_0" in daily mode.
            var gridCreator = base.InitConfigId(entity);
            if (this.pageParams.Type == "d")
            {
                gridCreator = "LIMIT_SALEINFO_DAYFX_SEARCH";
            }
            else
            {
                gridCreator = "LIMIT_SALEINFO_MONTHFX_SEARCH";
            }
            return string.Format("{0}_0", gridCreator);
        }

    }
}
