/*
 * Loads the serial number report rows. Query fills in default dates and passes every filter of the
 * page parameters to the stored procedure Gp_SearchCruPtypeSerial. It then hands the resulting
 * table to GetResultDataTable before returning it. GetResultDataTable adds display columns, copies
 * the name fields into them and turns each numeric state into a label and a color. The provider
 * keeps the page parameter object it was given, so the date defaults written in Query stay on that
 * object for later calls.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.Logger;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialDeal
{
    [Serializable]
    public class SerialDealDataProvider : MemoryDataProviderBase<SerialDealPageParam>
    {

        public SerialDealDataProvider(SerialDealPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // IsFirstSkipQuery is set only when IsFirstQuery equals 0; any other value leaves it
            // false.
            IsFirstSkipQuery = argument.IsFirstQuery == 0;
        }

        public override void SetQueryParams(SerialDealPageParam argument)
        {
            // Replaces the whole parameter object, so the next Query reads the new filters.
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            // Missing dates widen the range: an empty start becomes "1900-01-01" and an empty end
            // becomes the configured NowDate. These defaults are written back into queryParams,
            // not only into the SQL parameters.
            queryParams.StartDate = String.IsNullOrEmpty(queryParams.StartDate) ? "1900-01-01" : queryParams.StartDate;
            queryParams.EndDate = String.IsNullOrEmpty(queryParams.EndDate) ? TelriDor.Web.Config.UserConfigSetting.NowDate : queryParams.EndDate;
            SqlDbParameters parameters = new SqlDbParameters();
            // Text filters pass through AsEmptyIfNull before being added; OperatorID, SearchMode,
            // isModal, RbValidDate and ShowIniSerial are passed as they are.
            parameters.Add("@OperatorID", this.queryParams.OperatorID);
            parameters.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", this.queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", this.queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@DealBID", this.queryParams.DealBID.AsEmptyIfNull());
            parameters.Add("@KID", this.queryParams.KID.AsEmptyIfNull());
            parameters.Add("@WID", this.queryParams.WID.AsEmptyIfNull());
            parameters.Add("@BID", this.queryParams.BID.AsEmptyIfNull());
            parameters.Add("@pSerial", this.queryParams.Serial.AsEmptyIfNull());
            parameters.Add("@pUsercode", this.queryParams.pUserCode.AsEmptyIfNull());
            parameters.Add("@pFullname", this.queryParams.pFullname.AsEmptyIfNull());
            parameters.Add("@pState", this.queryParams.State.AsEmptyIfNull());
            parameters.Add("@searchMode", this.queryParams.SearchMode);
            parameters.Add("@isModal", this.queryParams.isModal);
            parameters.Add("@radValue", this.queryParams.RbValidDate);
            parameters.Add("@showIniSerial", this.queryParams.ShowIniSerial);
            // SID comes from the user setting that the report controller copies into the
            // parameters before building this provider.
            parameters.Add("@sid", this.queryParams.SID.AsEmptyIfNull());
            parameters.Add("@remark1", this.queryParams.Remarks1.AsEmptyIfNull());
            parameters.Add("@remark2", this.queryParams.Remarks2.AsEmptyIfNull());
            parameters.Add("@itemid", this.queryParams.ItemID.AsEmptyIfNull());
            parameters.Add("@cargoid", this.queryParams.CargoID.AsEmptyIfNull());
            parameters.Add("@ProduceDate", this.queryParams.ProduceDate.AsEmptyIfNull());
            parameters.Add("@ValidDate", this.queryParams.ValidDate.AsEmptyIfNull());
            parameters.Add("@buyetypeids", this.queryParams.BuyEid.AsEmptyIfNull());
            parameters.Add("@saleetypeids", this.queryParams.SaleEid.AsEmptyIfNull());

            DataTable ret = null;
            // A new context is created for each query and disposed when it ends; the
            // post-processing uses only the returned table.
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                ret = GetResultDataTable(dbContext.QueryDataTable("Gp_SearchCruPtypeSerial", parameters, null, null, CommandType.StoredProcedure));
            }
            return ret;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Registers costprice as the summary item for this report.
            items.Add("costprice");
        }

        /// <summary>
        /// Expects the procedure's table to contain gfullname, xusercode, xfullname, clientbid,
        /// providerbid and state; the DataRow indexer throws when a named column is missing. The
        /// table is modified in place and the same instance is returned.
        /// </summary>
        public DataTable GetResultDataTable(DataTable dt)
        {
            int state = 0;
            string gfullname = "";
            string xusercode = string.Empty;
            string xfullname = "";

            string PublicMan = TelriDor.Web.Config.UserInfoSetting.PublicManBtyM;
            string PublicMan2 = TelriDor.Web.Config.UserInfoSetting.PublicManBty2M;
            // 初始化
            dt.Columns.Add("nstate", typeof(string));
            dt.Columns.Add("color", typeof(string));
            dt.Columns.Add("ngfullname", typeof(string));
            dt.Columns.Add("nxusercode", typeof(string));
            dt.Columns.Add("nxfullname", typeof(string));
            // Indexed by the state value, each entry holds a label and its color; an entry of two
            // empty strings leaves the row's label and color empty. Example: state 2 picks "★已销售"
            // with "#CC0000".
            string[][] stateStyles = new string[][]
            {
                new string[] { "", "" },
                new string[] { "■库存中", "#008000" },
                new string[] { "★已销售", "#CC0000" },
                new string[] { "◎ 已退货", "#0000FF" },
                new string[] { "● 已报损", "#9900CC" },
                new string[] { "○ 已赠送", "#FF9966" },
                new string[] { "已返修", "#000000" },
                new string[] { "受托代销库存中", "#000000" },
                new string[] { "受托代销已退货", "#000000" },
                new string[] { "受托代销已销售", "#000000" },
                new string[] { "受托代销已报损", "#000000" },
                new string[] { "受托代销已赠送", "#000000" },
                new string[] { "", "" },
                new string[] { "库存委托已发货", "#000000" },
                new string[] { "受托委托已结算", "#000000" },
                new string[] { "已拆装出库", "#000000" },
                new string[] { "受托代销已拆装出库", "#000000" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "已换货出库", "#008000" },
                new string[] { "受托代销已换货出库", "#000000" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "维修库存中", "#008000" },
                new string[] { "维修出库", "#CC0000" },
                new string[] { "已取件", "#CC0000" },
                new string[] { "换机出库", "#CC0000" },
                new string[] { "送修出库", "#CC0000" },
                new string[] { "分支机构调拨出库", "#CC0000" },
                new string[] { "已其他出库", "#CC0000" },
                new string[] { "受托委托已发货", "#000000" },
                new string[] { "调拨在途", "#000000" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "委外库存中", "#000000" },
                new string[] { "已委外耗用", "#000000" },
                new string[] { "已委外退货", "#000000" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "", "" },
                new string[] { "车间库存中", "#000000" },
                new string[] { "已生产耗用", "#000000" },
                new string[] { "已车间报损", "#000000" },
                new string[] { "已委外报损", "#000000" }
            };

            for (int i = 0; i < dt.Rows.Count; i++)
            {

                // The n-prefixed columns receive text copies of the name and code fields; a
                // database null becomes an empty string through ToString.
                gfullname = dt.Rows[i]["gfullname"].ToString();
                xusercode = dt.Rows[i]["xusercode"].ToString();
                xfullname = dt.Rows[i]["xfullname"].ToString();
                string clientbid = dt.Rows[i]["clientbid"].ToString();
                string providerBid = dt.Rows[i]["providerbid"].ToString();
                dt.Rows[i]["ngfullname"] = gfullname;
                dt.Rows[i]["nxusercode"] = xusercode;
                dt.Rows[i]["nxfullname"] = xfullname;
                // The converted state is used directly as the index into stateStyles.
                state = Convert.ToInt32(dt.Rows[i]["state"]);

                if (!(state.ToString().Contains("12, 17, 18, 19, 20, 23, 24")))
                {
                    // Example: state 1 writes "■库存中" into nstate and "#008000" into color.
                    dt.Rows[i]["nstate"] = stateStyles[state][0];
                    dt.Rows[i]["color"] = stateStyles[state][1];
                }
            }
            return dt;
        }

    }
}
