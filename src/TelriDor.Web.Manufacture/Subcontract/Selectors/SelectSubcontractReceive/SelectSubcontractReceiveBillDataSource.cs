/*
 * Defines the filter parameters for the subcontract receive bill selector and the report source
 * that runs them. Query copies every filter, together with the session operator id, into
 * parameters for Web_LoadSubcontractReceiveBillDetail and returns the resulting table. The source
 * reports name 804, type selfbill and GetType 0.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractReceive
{
    /// <summary>
    /// Serializable; the data source keeps a reference to this object as its queryParams.
    /// </summary>
    [Serializable]
    public class SelectSubcontractReceiveBillPageParam : SelectBillPageBaseParams
    {

        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 相关方类型
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 相关方类型
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 往来户
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 往来户
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string EIDs { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KInIDs { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string Makers { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Product and material ids and remarks are sent as separate parameters, each with null
        /// turned into an empty string.
        /// </summary>
        public string ProductPIDs { get; set; }
        public string MaterialPIDs { get; set; }
        public string ProductRemarks { get; set; }
        public string MaterialRemarks { get; set; }
        public string FinishType { get; set; } = "99";
        /// <summary>
        /// Defaults to empty, and Query also turns a null into an empty string.
        /// </summary>
        public string DiyConditon { get; set; } = "";
        
    }


    [Serializable]
    public class SelectSubcontractReceiveBillDataProvider
        : ReportMemoryDataSource<SelectSubcontractReceiveBillPageParam>
    {
        /// <summary>
        /// Passes false as the third base argument, the same flag as the QC master source.
        /// </summary>
        public SelectSubcontractReceiveBillDataProvider(SelectSubcontractReceiveBillPageParam param)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, param,false)
        {
        }

        #region DbPagerDataSource<SelectSubcontractReceiveBillPageParam>

        /// <summary>
        /// Replaces the parameters that the next Query call reads.
        /// </summary>
        public override void SetQueryParams(SelectSubcontractReceiveBillPageParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            // The local copy hides the field for the rest of the method; both refer to the same
            // object.
            var queryParams = this.queryParams;
            var pnames = new SqlDbParameters();
            pnames.Add("@OperatorID", SessionManager.EID);
            pnames.Add("@StartDate", queryParams.StartDate);
            pnames.Add("@EndDate", queryParams.EndDate);
            // CID and SID are plain ints, so unset values go out as 0. The controller sets SID to
            // 2 by default.
            pnames.Add("@CID", queryParams.CID);
            pnames.Add("@SID", queryParams.SID);
            pnames.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            pnames.Add("@BID", queryParams.BID.AsEmptyIfNull());
            pnames.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            pnames.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());
            pnames.Add("@KInIDs", queryParams.KInIDs.AsEmptyIfNull());
            pnames.Add("@Makers", queryParams.Makers.AsEmptyIfNull());
            pnames.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            pnames.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            pnames.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            pnames.Add("@ProductPIDs", queryParams.ProductPIDs.AsEmptyIfNull());
            pnames.Add("@MaterialPIDs", queryParams.MaterialPIDs.AsEmptyIfNull());
            pnames.Add("@ProductRemarks", queryParams.ProductRemarks.AsEmptyIfNull());
            pnames.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());
            pnames.Add("@FinishType", queryParams.FinishType);
            pnames.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            DataTable dtResult;
            // The context factory is resolved from the container with an empty name, unlike the QC
            // sources, which use DbContextFactory. The using block disposes the context after the
            // call.
            using (var db = IocInstance.Resolve<IDbContextFactory>("")
                .Create())
            {
                dtResult = db.QueryDataTable("Web_LoadSubcontractReceiveBillDetail", pnames,
                    null, null, CommandType.StoredProcedure);
            }
            return dtResult;
            
        }

        #endregion

        public override string reportName()
        {
            return "804";
        }

        public override string GetReportType()
        {
            return "selfbill";
        }
        /// <summary>
        /// Returns 0 here, where the QC master and detail sources return 1 and 2.
        /// </summary>
        public override int GetType()
        {
            return 0;
        }
    }
}
