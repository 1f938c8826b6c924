/*
 * Loads the rows of a list report. PTypeListPageParam holds the filters, and PTypeListDataProvider
 * copies new filters onto its own parameter object via SetQueryParams. Query sends them to the
 * stored procedure Web_QueryEmployeeWldzList and returns the result as a DataTable. The PTypeList
 * controller creates this provider from its page parameters.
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
using System.ComponentModel.DataAnnotations;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApPTypeList
{
    [Serializable]
    public class PTypeListDataProvider : MemoryDataProviderBase<PTypeListPageParam>
    {
        public PTypeListDataProvider(PTypeListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString
            , queryParams, true)
        {
        }
        /// <summary>
        /// Builds the procedure parameters from queryParams, runs the procedure on a context
        /// disposed straight after the call, and returns the filled table.
        /// </summary>
        protected override DataTable Query()
        {
            var parameter = new SqlDbParameters();
            // The operator comes from the session, not from queryParams.OperatorId.
            parameter.Add("@OperatorID", SessionManager.EID); 
            parameter.Add("@StartDate", queryParams.StartDate);
            parameter.Add("@EndDate", queryParams.EndDate);
            parameter.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            parameter.Add("@bid", queryParams.BId.AsEmptyIfNull());
            // @cid is fixed at 0 here, so the Cid value copied by SetQueryParams is not sent to
            // this procedure.
            parameter.Add("@cid", 0);
            parameter.Add("@ETypeId", queryParams.Eid.AsEmptyIfNull());
            parameter.Add("@EtypeFlag", queryParams.EtypeFlag);
            parameter.Add("@nType", queryParams.NType);
            parameter.Add("@Bhys", queryParams.Bhys);
            System.Data.DataTable data = new System.Data.DataTable();          
            using (var db = DbContextFactory.Create())
            {              
                data = db.QueryDataTable("Web_QueryEmployeeWldzList", parameter);               
            }
            return data;
        }
        /// <summary>
        /// Overwrites fields of the existing queryParams with the client's values. EtypeFlag and
        /// Bhys, which Query sends, are not copied and keep their current values.
        /// </summary>
        public override void SetQueryParams(PTypeListPageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.NType = argument.NType;
            queryParams.Option = argument.Option;
            queryParams.Eid=argument.Eid;
            queryParams.Cid = argument.Cid;
        }
    }
    [Serializable]
public class PTypeListPageParam : PageBaseParams
    {
        /// <summary>
        /// Starts with OperatorId set to the session's EID.
        /// </summary>
        public PTypeListPageParam()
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
        public string Bhys { get; set; }
        public int? EtypeFlag { get; set; }
        public int? NType { get; set; }
    }
}
