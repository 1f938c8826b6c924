/*
 * Supplies the rows for the foreign-currency detail report. A memory data provider takes the
 * page's filter object, binds its values plus several fixed flags as SQL parameters, and runs the
 * stored procedure Web_QueryForeignCurrencyDetail through a context from its DbContextFactory. The
 * procedure's DataTable is returned unchanged. SetQueryParams copies a new request's filters into
 * the object that Query later reads, so the two share that parameter instance. The parameter class
 * holds the filters and seeds OperatorId from the session when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor;
using JalviTec.ORM;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable
{
    #region 外币金额明细表
    [Serializable]
    public class ForeignCurrencyDetailDataProvider : MemoryDataProviderBase<ForeignCurrencyDetailPageParam>
    {
        /// <summary>
        /// 构建数据源组件的实例
        /// </summary>
        /// <param name="queryParams"></param>
        public ForeignCurrencyDetailDataProvider(ForeignCurrencyDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
            base.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Reads the current queryParams at call time, so any SetQueryParams call made beforehand
        /// is reflected in the parameters sent.
        /// </summary>
        protected override DataTable Query()
        {
            var dp = new SqlDbParameters();
            // StartDate and EndDate are strings and are bound unchanged, so their format is
            // whatever the page submitted.
            dp.Add("@StartDate", this.queryParams.StartDate);
            dp.Add("@ENDDate", this.queryParams.EndDate);
            // Each string filter goes through AsEmptyIfNull before binding, so a filter that was
            // never set is sent the same way as an empty one.
            dp.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
            dp.Add("@did", this.queryParams.Did.AsEmptyIfNull());
            dp.Add("@bid", this.queryParams.BId.AsEmptyIfNull());
            dp.Add("@cid", this.queryParams.Cid.AsEmptyIfNull());
            dp.Add("@eid", this.queryParams.Eid.AsEmptyIfNull());
            // The operator is taken from the session when the query runs, not from
            // queryParams.OperatorId.
            dp.Add("@OperatorID", SessionManager.EID);
            dp.Add("@IncludePre", this.queryParams.Includepre);
            // @nType, @DtypeIsVisible and @List are constants here and do not depend on page
            // input.
            dp.Add("@nType", 2);
            dp.Add("@option", this.queryParams.Option);
            dp.Add("@DtypeIsVisible", 0);
            dp.Add("@List", 1);
            // This empty table is replaced by the procedure's result; the context is disposed when
            // the using block ends, before the table is returned.
            DataTable data = new DataTable();
            using (var dbContext = this.DbContextFactory.Create())
            {
                data = dbContext.QueryDataTable("Web_QueryForeignCurrencyDetail", dp);

            }
            return data;
        }

        /// <summary>
        /// Copies field by field into the existing queryParams instead of replacing it; UserCode
        /// and FullName are not copied and keep their earlier values.
        /// </summary>
        public override void SetQueryParams(ForeignCurrencyDetailPageParam argument)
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
            this.queryParams.List = argument.List;
        }
    }

    /// <summary>
    /// 查询参数
    /// </summary>
    [Serializable]
    public class ForeignCurrencyDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// Each new parameter object starts with the session's employee id as OperatorId.
        /// </summary>
        public ForeignCurrencyDetailPageParam()
        {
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

        public bool Includepre
        {
            get;
            set;
        }

        public int? List
        {
            get;
            set;
        }
        public string UserCode
        {
            get;
            set;
        }
        public string FullName
        {
            get;
            set;
        }
    }
    #endregion
}
