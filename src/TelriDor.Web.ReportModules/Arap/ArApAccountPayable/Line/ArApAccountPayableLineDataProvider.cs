/*
 * Supplies the rows for the payable line report. SetQueryParams copies a request's filters into
 * the shared parameter object. Query then binds those filters, together with session and fixed
 * values, and runs the stored procedure Web_QueryLineTABLE, returning its DataTable. Compared with
 * the tree provider, this one sends a type id under @btypeid, name and code filters, and a
 * show-all flag that defaults to true. IsFirstSkipQuery is set to false in the constructor.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Line
{
    [Serializable]
    public class ArApAccountPayableLineDataProvider : MemoryDataProviderBase<ArApAccountPayableLinePageParam>
    {
        
        /// <summary>
        /// 构建数据源组件的实例
        /// </summary>
        /// <param name="queryParams"></param>
        public ArApAccountPayableLineDataProvider(ArApAccountPayableLinePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
            // Set to false here, as in the foreign-currency provider.
            base.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Reads queryParams as it stands when called, so filters set through SetQueryParams
        /// beforehand are the ones sent.
        /// </summary>
        protected override DataTable Query()
        {
           
            var dp = new SqlDbParameters();
            dp.Add("@StartDate", this.queryParams.StartDate);
            dp.Add("@ENDDate", this.queryParams.EndDate);
            dp.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
            dp.Add("@did", this.queryParams.Did.AsEmptyIfNull());
            // The Typeid property is bound under the parameter name @btypeid.
            dp.Add("@btypeid", this.queryParams.Typeid.AsEmptyIfNull());
            dp.Add("@cid", this.queryParams.Cid.AsEmptyIfNull());
            dp.Add("@eid", this.queryParams.Eid.AsEmptyIfNull());
            // The operator is the session's employee id at query time, not queryParams.OperatorId.
            dp.Add("@OperatorID", SessionManager.EID);
            dp.Add("@IncludePre", this.queryParams.Includepre);
            // FullName and UserCode pass through AsEmptyIfNull, so unset text filters are sent the
            // same as empty ones.
            dp.Add("@FullName", this.queryParams.FullName.AsEmptyIfNull());
            dp.Add("@UserCode", this.queryParams.UserCode.AsEmptyIfNull());
            // A null IsShowAll is sent as true, while an explicit false is sent as false. A page
            // that never sets the flag therefore gets the show-all behaviour.
            dp.Add("@IsShowAll", this.queryParams.IsShowAll??true);
            // @nType and @DtypeIsVisible are constants. The DtypeIsVisible property is not read
            // here.
            dp.Add("@nType", 2);
            dp.Add("@option", this.queryParams.Option);
            dp.Add("@DtypeIsVisible", 0);
            DataTable data = new DataTable();
            using (var dbContext = this.DbContextFactory.Create())
            {
                // The procedure result replaces the placeholder table; the context is disposed
                // before the method returns.
                data = dbContext.QueryDataTable("Web_QueryLineTABLE", dp);
             
            }
            
            return data;
        }

        /// <summary>
        /// Copies each listed field into the existing object. DtypeIsVisible is not among them, so
        /// its previous value remains.
        /// </summary>
        public override void SetQueryParams(ArApAccountPayableLinePageParam argument)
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
            // IsShowAll is copied as is, null included, so the true default is applied only when
            // Query runs.
            this.queryParams.IsShowAll = argument.IsShowAll;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;

        }
    }

    /// <summary>
    /// 查询参数
    /// </summary>
    [Serializable]
    public class ArApAccountPayableLinePageParam : PageBaseParams
    {

        /// <summary>
        /// 参数构建
        /// </summary>
        public ArApAccountPayableLinePageParam()
        {
            // Each new parameter object starts with the session's employee id as OperatorId.
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId
        {
            get;
            set;
        }

        public string Typeid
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
        /// <summary>
        /// Nullable so that "not given" can be told apart from false; Query maps null to true.
        /// </summary>
        public bool? IsShowAll
        {
            get;
            set;
        }


        /// <summary>
        /// A plain bool, so it is false when not supplied.
        /// </summary>
        public bool Includepre
        {
            get;
            set;
        }

        public int? DtypeIsVisible
        {
            get;
            set;
        }
    }
}
