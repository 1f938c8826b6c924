/*
 * Loads the whole loss and overflow summary in one call to Web_QueryLoseOverFlow. As a memory data
 * provider, it takes no row offset or page size from the caller and sends none to the database. It
 * also names the columns the grid should total.
 */
using AutoMapper;

using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.ReportLossSumSel
{
    [Serializable]
    public class ReportLossSumSelDataProvider : MemoryDataProviderBase<ReportLossSumSelPageParam>
    {
        public ReportLossSumSelDataProvider(ReportLossSumSelPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
        }

        public override void SetQueryParams(ReportLossSumSelPageParam argument)
        {
            // Copies every property of argument onto the existing queryParams object through a
            // same-type AutoMapper map, instead of swapping the reference, so queryParams stays
            // the same object and only its values change.
            new MapperConfiguration((cfg) =>
            {
                cfg.CreateMap<ReportLossSumSelPageParam, ReportLossSumSelPageParam>();
            }).CreateMapper().Map(argument, queryParams);
        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // SID comes from the logged-in user's settings, not from the page parameters.
            parameters.Add("@SID", TelriDor.Web.Config.UserInfoSetting.SID);
            parameters.Add("@kid", queryParams.kid);
            parameters.Add("@startdate", queryParams.startdate);
            parameters.Add("@enddate", queryParams.enddate);
            parameters.Add("@showkcinfo", queryParams.showkcinfo);          
            parameters.Add("@unitconvert", queryParams.unitconvert);
            using (var context = DbContextFactory.Create())
            {
                var table = context.QueryDataTable("Web_QueryLoseOverFlow", parameters, null);
                return table;
            }
        }
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            // Result columns added to the summary; each name has to match a column that
            // Web_QueryLoseOverFlow returns.
            items.Add("loseqty");
            items.Add("losetotal");
            items.Add("overflowqty");
            items.Add("overflowtotal");
            items.Add("stockqty");
            items.Add("stocktotal");
        }
    }
}
