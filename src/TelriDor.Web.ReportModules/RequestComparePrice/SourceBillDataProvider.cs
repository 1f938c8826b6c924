/*
 * Report data source listing the source bills behind a purchase request price comparison.
 * SetQueryParams stores a SourceBillParam. Query passes its bill number ID, bill type and ID,
 * together with the session EID, to the procedure WEB_BuyRequest_ComparePrice_Source and returns
 * the table it yields. AddSummaryItems names the quantity and amount columns to total.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.RequestComparePrice
{
    [Serializable] 
    public class SourceBillDataProvider : TelriDor.Web.Core.DataProviderQuery.ReportMemoryDataSource<SourceBillParam> {

        #region 构造器
        public SourceBillDataProvider(SourceBillParam param) : base(ConnectionUtils.GetSessionConnectionString, param, true) {
            IsFirstSkipQuery = true;
        }
        #endregion

        /// <summary>
        /// Query reads queryParams, so the values stored here are exactly what the procedure
        /// receives.
        /// </summary>
        public override void SetQueryParams(SourceBillParam argument) {

            queryParams = argument;
        }

        protected override DataTable Query() {
            var param = new SqlDbParameters();
            param.Add("@intBillNumberID", queryParams.BillNumberID);
            param.Add("@intBillType", queryParams.BillType);
            param.Add("@intID", queryParams.ID);
            param.Add("@strOPID", SessionManager.EID);

            DataTable dtData = new DataTable();

            using (var dbc = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                // The procedure is called by name with the four parameters above, and its result
                // is returned as is without further filtering.
                dtData = dbc.QueryDataTable("WEB_BuyRequest_ComparePrice_Source", param);
            }

            return dtData;

        }

        #region 添加合计列

        /// <summary>
        /// 添加需要合计的列名
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items) {
            // Min and max columns for quantity, total, discounted total, tax money and tax total
            // are registered before the base overload runs with the user's IsUseDefineTextSum
            // setting.
            items.Add("minqty");
            items.Add("maxqty");
            items.Add("nmintotal");
            items.Add("nmaxtotal");
            items.Add("nmindiscounttotal");
            items.Add("nmaxdiscounttotal");
            items.Add("nmintaxmoney");
            items.Add("nmaxtaxmoney");
            items.Add("nmintaxtotal");
            items.Add("nmaxtaxtotal");
            base.AddSummaryItems(items, true, false, Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        #endregion

        public override string reportName() {
            return "请购比价来源单据";
        }
    }


    [Serializable]
    public class SourceBillParam {
        //0 请购单  14 订单
        public int BillType { get; set; }
        public long BillNumberID { get; set; }
        public long ID { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
