/*
 * Loads the rows of a detail report. PTypeDetailPageParam holds the filters, and
 * PTypeDetailDataProvider copies incoming filters onto its own parameter object through
 * SetQueryParams. Query then sends those filters to the stored procedure
 * Web_QueryEmployeeWldzDetail and returns its rows as a DataTable. The operator sent to the
 * database is read from the session at query time, not from the parameter object.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Common;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using JalviTec.ORM;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace TelriDor.Web.ReportModules.Arap.ArApPTypeList
{
    [Serializable]
    public class PTypeDetailDataProvider : MemoryDataProviderBase<PTypeDetailPageParam>
    {
        /// <summary>
        /// Hands the base class the session connection string from ConnectionUtils and the
        /// parameter object that SetQueryParams later fills.
        /// </summary>
        public PTypeDetailDataProvider(PTypeDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString
            , queryParams, true)
        {
        }
        /// <summary>
        /// Builds the named parameters from queryParams and runs the procedure on a context that is
        /// disposed right after the call. The returned DataTable is already filled in memory, so it
        /// stays usable after disposal.
        /// </summary>
        protected override DataTable Query()
        {
            var parameter = new SqlDbParameters();
            parameter.Add("@StartDate", queryParams.StartDate);
            parameter.Add("@ENDDate", queryParams.EndDate);
            parameter.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());
            parameter.Add("@did", queryParams.Did.AsEmptyIfNull());
            parameter.Add("@BTypeId", queryParams.BId.AsEmptyIfNull());
            parameter.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            parameter.Add("@ETypeId", queryParams.Eid.AsEmptyIfNull());
            // @OperatorID comes from the session, so changing queryParams.OperatorId does not
            // change what the procedure receives.
            parameter.Add("@OperatorID", SessionManager.EID); 
            parameter.Add("@EtypeFlag", queryParams.EtypeFlag);
            parameter.Add("@nType", queryParams.Ntype);
            parameter.Add("@ShowZero ", queryParams.ShowZero);
            parameter.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());
            parameter.Add("@Bhys", queryParams.Bhys.AsEmptyIfNull());
            System.Data.DataTable data = new System.Data.DataTable();
            using (var db = this.DbContextFactory.Create())
            {
                data = db.QueryDataTable("Web_QueryEmployeeWldzDetail", parameter);
            }
            return data;
        }
        /// <summary>
        /// Copies filters from the client argument onto the existing queryParams object rather than
        /// replacing it. EtypeFlag, Ntype and ShowZero, which Query also sends, are not assigned
        /// here and keep the values they already hold.
        /// </summary>
        public override void SetQueryParams(PTypeDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Bhys = argument.Bhys;
            queryParams.Option = argument.Option;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
        }
    }
    [Serializable]
    public class PTypeDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// Presets OperatorId to the session's EID, so a new parameter object already names the
        /// operator.
        /// </summary>
        public PTypeDetailPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int? EtypeFlag { get; set; }
        public string Bhys { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ShowZero { get; set; }
        public int? Ntype { get; set; }
    }
}
