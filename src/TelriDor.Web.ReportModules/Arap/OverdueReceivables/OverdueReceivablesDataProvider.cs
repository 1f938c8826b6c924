/*
 * Produces the overdue receivables report table by running the stored procedure
 * Web_OutDate_Gathering with the stored query parameters. SetQueryParams copies the fields of a
 * new search into those stored parameters, and Query then reads them. AddSummaryItems names the
 * columns to total, and reportName supplies the report's display name.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Arap.OverdueReceivables
{
    [System.Serializable]
    public class OverdueReceivablesDataProvider : ReportMemoryDataSource<OverdueReceivablesPageParam>
    {
        /// <summary>
        /// The base receives the session connection-string source, the shared parameter object and
        /// IsSkipFirstSearch, which defaults to true on the parameter class.
        /// </summary>
        public OverdueReceivablesDataProvider(OverdueReceivablesPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override  System.Data.DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@LDDate1", this.queryParams.LDDate1.AsEmptyIfNull());
            parameters.Add("@LDDate2", this.queryParams.LDDate2.AsEmptyIfNull());
            parameters.Add("@XQDate1", this.queryParams.XQDate1.AsEmptyIfNull());
            parameters.Add("@XQDate2", this.queryParams.XQDate2.AsEmptyIfNull());
            parameters.Add("@BTypeID", this.queryParams.BId.AsEmptyIfNull());
            // The operator is taken from the session at query time, not from
            // queryParams.OperatorId.
            parameters.Add("@OperatorID", TelriDor.Web.SessionManager.EID);
            parameters.Add("@KTypeID", this.queryParams.KID.AsEmptyIfNull());
            parameters.Add("@ETypeID", this.queryParams.EID.AsEmptyIfNull());
            parameters.Add("@STypeID", this.queryParams.SID.AsEmptyIfNull());
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Note", this.queryParams.Note.AsEmptyIfNull());
            parameters.Add("@Tqyj", this.queryParams.Tqyj.AsEmptyIfNull());
            parameters.Add("@Billtype", this.queryParams.Billtype.AsEmptyIfNull());
            parameters.Add("@IsLoginHit", this.queryParams.IsLoginHit.AsEmptyIfNull());
            // QueryType and IncludeQc are nullable ints and go through without the AsEmptyIfNull
            // step applied to the string filters.
            parameters.Add("@QueryType", this.queryParams.QueryType);
            parameters.Add("@includeqc", this.queryParams.IncludeQc);
            System.Data.DataTable dt = new System.Data.DataTable();
            // A new context is created for each query and disposed once the table has been read.
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_OutDate_Gathering", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }
        /// <summary>
        /// These fields are refreshed from a new search.
        /// </summary>
        public override void SetQueryParams(OverdueReceivablesPageParam argument)
        {
            // Fields not assigned here, such as OperatorId, Sid, Did, Cid, Option and
            // IsSkipFirstSearch, keep whatever value the stored parameters already had.
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.LDDate1 = argument.LDDate1;
            this.queryParams.LDDate2 = argument.LDDate2;
            this.queryParams.XQDate1 = argument.XQDate1;
            this.queryParams.XQDate2 = argument.XQDate2;
            this.queryParams.BId = argument.BId;
            this.queryParams.KID = argument.KID;
            this.queryParams.EID = argument.EID;
            this.queryParams.SID = argument.SID;
            this.queryParams.BillCode = argument.BillCode;
            this.queryParams.Explain = argument.Explain;
            this.queryParams.Note = argument.Note;
            this.queryParams.Tqyj = argument.Tqyj;
            this.queryParams.Billtype = argument.Billtype;
            this.queryParams.IsLoginHit = argument.IsLoginHit;
            this.queryParams.QueryType = argument.QueryType;
            this.queryParams.IncludeQc = argument.IncludeQc;
        }
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            // Adds totalmoney and lefttotalmoney as the totalled columns, then lets the base add
            // its own, with the user's text-sum setting as the last flag.
            items.Add("totalmoney");
            items.Add("lefttotalmoney");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "超期应收款查询";
        }
    }
}
