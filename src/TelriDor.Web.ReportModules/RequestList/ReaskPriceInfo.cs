/*
 * Provides the price-inquiry view of one purchase request bill, along with the InfoParam class
 * that all three bill-detail providers share. The provider binds the bill ID, session user and
 * sort clause to a stored procedure and returns its table. It asks the report base to total paired
 * minimum and maximum columns. InfoParam adds only the bill ID to the common page parameters, so
 * OrderBy and other shared settings come from PageBaseParams.
 */
using System;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.RequestList {
    //请购单-询价情况
    [Serializable]
    public class AskPriceInfoProvider : ReportMemoryDataSource<InfoParam> {
        public AskPriceInfoProvider(InfoParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param) {
        }

        protected override DataTable Query() {
            var parameters = new SqlDbParameters();
            var data = new DataTable();
            using (var db = DbContextFactory.Create()) {
                parameters.Add("@strBillNumberID", queryParams.BillNumberID);
                parameters.Add("@strOPID", SessionManager.EID);
                parameters.Add("@strOrder", queryParams.OrderBy.AsEmptyIfNull());
                data = db.QueryDataTable("WEB_BuyRequest_List_AskPrice", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            return data;
        }

        /// <summary>
        /// Every amount appears as a min/max pair, once in an n-prefixed set and once in an
        /// unprefixed set. Both ends of each pair are listed, so each end of a range gets its own
        /// total.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items) {
            items.Add("minmqty");
            items.Add("maxmqty");
            items.Add("nmintotal");
            items.Add("nmaxtotal");
            items.Add("nmindiscounttotal");
            items.Add("nmaxdiscounttotal");
            items.Add("nmintaxmoney");
            items.Add("nmaxtaxmoney");
            items.Add("nmintaxtotal");
            items.Add("nmaxtaxtotal");

            items.Add("minfloatqty");
            items.Add("maxfloatqty");
            items.Add("mintotal");
            items.Add("maxtotal");
            items.Add("mindiscounttotal");
            items.Add("maxdiscounttotal");
            items.Add("mintaxmoney");
            items.Add("maxtaxmoney");
            items.Add("mintaxtotal");
            items.Add("maxtaxtotal");
            base.AddSummaryItems(items, true, false, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override void SetQueryParams(InfoParam arguemnt) {
            this.queryParams = arguemnt;
        }

        public override string reportName() {
            return "请购单查询-询价情况";
        }
    }

    [Serializable]
    public class InfoParam : TelriDor.Web.Core.Pages.PageBaseParams {
        public long BillNumberID {
            get;
            set;
        }
    }
}
