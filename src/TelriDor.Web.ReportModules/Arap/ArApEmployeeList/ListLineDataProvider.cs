/*
 * Loads rows for the line report from the Web_QueryEmployeeWldzLine stored procedure and adds
 * copies of two balance columns. SetQueryParams copies the page filters into queryParams, and
 * Query builds the procedure parameters from them. AddSummaryItems totals either the base or the
 * n-prefixed columns, depending on the foreign-currency setting.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
	[Serializable]
    public class ListLineDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<ListLinePageParam>
    {
        public ListLineDataProvider(ListLinePageParam queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }
		protected override DataTable Query()
        {
            #region


            SqlDbParameters QueryPara = new SqlDbParameters();
            // The operator id is read from the session at query time, not from
            // queryParams.OperatorId, so the value copied in SetQueryParams does not reach the
            // procedure.
            QueryPara.Add("@OperatorID", SessionManager.EID);
            QueryPara.Add("@bid", queryParams.BId.AsEmptyIfNull());
            QueryPara.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            QueryPara.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());
            // StartDate and EndDate, and the nullable ints below, go in without the AsEmptyIfNull
            // fallback the other strings get.
            QueryPara.Add("@StartDate", queryParams.StartDate);
            QueryPara.Add("@ENDDate", queryParams.EndDate);
            QueryPara.Add("@nType", queryParams.Ntype);
            QueryPara.Add("@ShowZero ", queryParams.ShowZero);
            QueryPara.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            QueryPara.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            QueryPara.Add("@Bhys", queryParams.Bhys.AsEmptyIfNull());
            QueryPara.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            QueryPara.Add("@EtypeFlag", queryParams.EtypeFlag);
            DataTable dt = new DataTable();
            using (var dbContext = DbContextFactory.Create())
            {
                dt = dbContext.QueryDataTable("Web_QueryEmployeeWldzLine", QueryPara, commandType: CommandType.StoredProcedure);
                // The decimal copies nysye1 and ysye1 are filled row by row from nysye and ysye.
                // The result must contain those source columns, or the row indexer throws.
                // AddSummaryItems lists both the originals and the copies.
                dt.Columns.Add("nysye1", typeof(decimal));
                dt.Columns.Add("ysye1", typeof(decimal));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dt.Rows[i]["nysye1"] = dt.Rows[i]["nysye"];
                    dt.Rows[i]["ysye1"] = dt.Rows[i]["ysye"];
                }
                return dt;
            }
            #endregion

        }

        /// <summary>
        /// Only these fields are carried over from the page; Option keeps its earlier value.
        /// </summary>
        public override void SetQueryParams(ListLinePageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Bhys = argument.Bhys;
            queryParams.ShowZero = argument.ShowZero;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
            queryParams.EtypeFlag = argument.EtypeFlag;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.Ntype = argument.Ntype;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Only the foreign-currency setting decides, with no CID check. When it is on, base
            // columns such as ysye and ysye1 are totalled; when off, nysye and nysye1 and the
            // other n-prefixed columns are.
            if (UserConfigSetting.IsForeignCurrency)
            {
                items.Add("araptotal00");
                items.Add("araptotal1");
                items.Add("araptotal2");
                items.Add("ysye");
                items.Add("ysye1");
            }
            else
            {
                items.Add("naraptotal00");
                items.Add("naraptotal1");
                items.Add("naraptotal2");
                items.Add("nysye");
                items.Add("nysye1");
            }
        }
    }
}
