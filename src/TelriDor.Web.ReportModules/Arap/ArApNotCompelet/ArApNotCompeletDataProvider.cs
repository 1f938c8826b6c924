/*
 * Data source for the report of receipt and payment bills that are not fully settled.
 * SetQueryParams copies the page filters into queryParams, and Query sends them to the
 * Web_QueryNotCompeletJsArAp stored procedure and returns its table. AddSummaryItems names the
 * amount columns to total, and reportName gives the report title.
 */
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using System.Web;
using System.Data.Common;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApNotCompelet
{
    ///<summary> 未完全结算收付款单Datatable  </summary>
    [Serializable]
    public class ArApNotCompeletDataProvider : ReportMemoryDataSource<ArApNotCompeletPageParam>
    {
        public ArApNotCompeletDataProvider(ArApNotCompeletPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            parameters.Add("@STypeId", this.queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@BTypeId", this.queryParams.BId.AsEmptyIfNull());
            parameters.Add("@CID", this.queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@ETypeId", this.queryParams.Eid.AsEmptyIfNull());
            // The operator is read from the session at query time, not from
            // queryParams.OperatorId.
            parameters.Add("@OperatorID", SessionManager.EID);
            // BillType is passed as the nullable int it is, while the string filters above go
            // through AsEmptyIfNull.
            parameters.Add("@BillType", this.queryParams.BillType);
            DataTable dt = new DataTable();
            using (var db = this.DbContextFactory.Create())
            {
                // If QueryDataTable throws, the exception leaves Query and the empty table created
                // above is never returned.
                dt = db.QueryDataTable("Web_QueryNotCompeletJsArAp", parameters, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }
        /// <summary>
        /// The filters are copied field by field, so a filter added to ArApNotCompeletPageParam
        /// reaches Query only once it is assigned here.
        /// </summary>
        public override void SetQueryParams(ArApNotCompeletPageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.BId = argument.BId;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.BillCode = argument.BillCode;
            this.queryParams.Option = argument.Option;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
        }
        /// <summary> 重载AddSummaryItems  </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The summary columns are listed in pairs with and without the n prefix: wjs and nwjs,
            // preferencemoney and npreferencemoney, yjs and nyjs, fs and nfs.
            items.Add("wjs");
            items.Add("nwjs");
            items.Add("npreferencemoney");
            items.Add("preferencemoney");
            items.Add("nyjs");
            items.Add("yjs");
            items.Add("nfs");
            items.Add("fs");
            // After listing the columns it hands the collection to the base overload, passing the
            // user's IsUseDefineTextSum setting along with two fixed flags.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary> 重载报表名  </summary>
        public override string reportName()
        {
            return "未完全结算收付款单查询";
        }
    }
}
