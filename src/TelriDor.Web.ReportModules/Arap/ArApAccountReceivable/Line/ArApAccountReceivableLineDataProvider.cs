/*
 * Supplies the rows of the receivable line report from the stored procedure Web_QueryLineTABLE.
 * The rows are filtered by the dates, ids, code and name in ArApAccountReceivableLinePageParam,
 * and the returned table is passed on unchanged. SetQueryParams copies the client's filters into
 * queryParams, so the next Query uses them. The parameter class gives each new instance the
 * session's EID as OperatorId.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;


namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Line
{
    [Serializable]
    public class ArApAccountReceivableLineDataProvider : MemoryDataProviderBase<ArApAccountReceivableLinePageParam>
    {
        public ArApAccountReceivableLineDataProvider(ArApAccountReceivableLinePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@ENDDate", queryParams.EndDate);
            parameters.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@did", queryParams.Did.AsEmptyIfNull());
            // The counterpart filter is held in Typeid and sent under the name @btypeid.
            parameters.Add("@btypeid", queryParams.Typeid.AsEmptyIfNull());
            parameters.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@IncludePre", queryParams.Includepre);
            parameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            parameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            // A null IsShowAll is sent as true, so an unset flag reaches the procedure the same as
            // an explicit true.
            parameters.Add("@IsShowAll", queryParams.IsShowAll == null ? true : queryParams.IsShowAll);
            parameters.Add("@nType", 1);
            parameters.Add("@option", queryParams.Option);
            parameters.Add("@DtypeIsVisible", 0);
            DataTable table = new DataTable();
            using (var dbContext = this.DbContextFactory.Create())
            {
                table = dbContext.QueryDataTable("Web_QueryLineTABLE", parameters, commandType: CommandType.StoredProcedure);
            }
            // The context is disposed before returning. The DataTable is returned after that, with
            // its rows already loaded into memory.
            return table;
        }
        /// <summary>
        /// Unlike the detail provider, this also copies FullName, UserCode and IsShowAll, because
        /// Query sends all three.
        /// </summary>
        public override void SetQueryParams(ArApAccountReceivableLinePageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.Typeid = argument.Typeid;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.Includepre = argument.Includepre;
            this.queryParams.Option = argument.Option;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
            this.queryParams.IsShowAll = argument.IsShowAll;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
        }

    }

    [Serializable]
    public class ArApAccountReceivableLinePageParam : PageBaseParams
    {
        public ArApAccountReceivableLinePageParam()
        {
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public string Typeid { get; set; }

        public int? Option { get; set; }

        public string Eid { get; set; }

        public string Sid { get; set; }

        public string Did { get; set; }

        public string Cid { get; set; }

        public int? Unit { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public bool? IsShowAll { get; set; }

        public bool Includepre { get; set; }

        public int? DtypeIsVisible { get; set; }
    }
}
