/*
 * Provides the rows for the accounts-payable tree report. The design matches the foreign-currency
 * provider: page filters are copied into a shared parameter object by SetQueryParams, then Query
 * binds them with fixed flags and runs the stored procedure Gp_ArApAccount, returning its
 * DataTable. This provider additionally sends a parent id (@ParID) and the Unit value, and it does
 * not set IsFirstSkipQuery. The parameter class seeds OperatorId from the session.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable
{
    [Serializable]
    public class ArApAccountPayableDataProvider : MemoryDataProviderBase<ArApAccountPayablePageParam>
    {
        
        /// <summary>
        /// 构建数据源组件的实例
        /// </summary>
        /// <param name="queryParams"></param>
        public ArApAccountPayableDataProvider(ArApAccountPayablePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        /// <summary>
        /// Builds a fresh parameter set on every call, so repeated queries after SetQueryParams
        /// pick up the latest filters.
        /// </summary>
        protected override DataTable Query()
        {
            var dp = new SqlDbParameters();
            dp.Add("@StartDate", this.queryParams.StartDate);
            dp.Add("@ENDDate", this.queryParams.EndDate);
            // String filters pass through AsEmptyIfNull, so a filter left unset by the page is
            // bound the same as one sent empty.
            dp.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
            dp.Add("@did", this.queryParams.Did.AsEmptyIfNull());
            dp.Add("@bid", this.queryParams.BId.AsEmptyIfNull());
            dp.Add("@cid", this.queryParams.Cid.AsEmptyIfNull());
            dp.Add("@eid", this.queryParams.Eid.AsEmptyIfNull());
            // ParID is also passed through AsEmptyIfNull here, although SetQueryParams already
            // normalizes it in the same way.
            dp.Add("@ParID", this.queryParams.ParID.AsEmptyIfNull());
            // The operator comes from the session at query time rather than from
            // queryParams.OperatorId.
            dp.Add("@OperatorID", SessionManager.EID);
            dp.Add("@IncludePre", this.queryParams.Includepre);
            // @nType and @DtypeIsVisible are fixed constants for this report.
            dp.Add("@nType", 2);
            dp.Add("@option", this.queryParams.Option);
            dp.Add("@DtypeIsVisible", 0);
            // Unit is a nullable int and is bound as it stands.
            dp.Add("@unit", this.queryParams.Unit);
            DataTable data = new DataTable();
            using (var dbContext = this.DbContextFactory.Create())
            {
                // The procedure result replaces the placeholder table, and the context is disposed
                // before the result is returned.
                data = dbContext.QueryDataTable("Gp_ArApAccount", dp);
             
            }
            return data;
        }

        /// <summary>
        /// Updates the existing parameter object in place; UserCode and FullCode are not copied and
        /// keep their earlier values.
        /// </summary>
        public override void SetQueryParams(ArApAccountPayablePageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.BId = argument.BId;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.Includepre = argument.Includepre;
            this.queryParams.Option = argument.Option;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
            // ParID is stored after AsEmptyIfNull, so afterwards it is treated the same as an
            // empty one.
            this.queryParams.ParID = argument.ParID.AsEmptyIfNull();
        }
    }

    /// <summary>
    /// 查询参数
    /// </summary>
    [Serializable]
    public class ArApAccountPayablePageParam : PageBaseParams
    {

        public ArApAccountPayablePageParam()
        {
            // Each new parameter object starts with the session's employee id as OperatorId.
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId
        {
            get;
            set;
        }

        public string BId
        {
            get;
            set;
        }

        public string UserCode
        {
            get;
            set;
        }
        public string FullCode
        {
            get;
            set;
        }

        public int? Option
        {
            get;
            set;
        }
        public string Eid
        {
            get;
            set;
        }

        public string Sid
        {
            get;
            set;
        }
        public string Did
        {
            get;
            set;
        }
        public string Cid
        {
            get;
            set;
        }
        public string ParID
        {
            get;
            set;
        }
        public int? Unit
        {
            get;
            set;
        }

        public string StartDate
        {
            get;
            set;
        }
        public string EndDate
        {
            get;
            set;
        }


        /// <summary>
        /// Defaults to false when the page does not set it.
        /// </summary>
        public bool Includepre
        {
            get;
            set;
        }
    }
}
