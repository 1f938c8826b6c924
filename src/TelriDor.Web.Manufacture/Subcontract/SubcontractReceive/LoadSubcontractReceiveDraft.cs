/*
 * Defines the filters for the draft subcontract-receive list and the report source that turns them
 * into a query. The page parameters carry the search conditions. Query maps each of them onto a
 * named parameter of Web_LoadSubcontractReceiveDraft, with @Draft fixed at 1 and the audit filter
 * @IfAudit added. Every value is read from queryParams at query time, so SetQueryParams has to
 * supply the parameter object before Query runs.
 */
using System;
using System.Data;
using System.Web;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{
    #region 草稿
    /// <summary>
    /// Filter values for the draft list. String filters stay null until set, except IfAudit, which
    /// starts as "0", and DiyConditon, which starts as "". The int ids CID and SID start at 0.
    /// </summary>
    [Serializable]
    public class LoadSubcontractReceiveDraftPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 下拉选择后的值
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string ClientBIDs { get; set; }
        /// <summary>
        /// 加工方式
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 加工方式
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 往来单位，客户，供应商，加工户
        /// </summary>               
        public string DealBIDs { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string KOutIDs { get; set; }
        /// <summary>
        /// 录单人
        /// </summary>
        public string Makers { get; set; }
        /// <summary>
        /// 单据编码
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
        /// 货品
        /// </summary>
        public string ProductPIDs { get; set; }
        /// <summary>
        ///辅料
        /// </summary>
        public string MaterialPIDs { get; set; }
        /// <summary>
        /// 货品备注
        /// </summary>
        public string ProductRemarks { get; set; }
        /// <summary>
        /// 辅料备注
        /// </summary>
        public string MaterialRemarks { get; set; }
        /// <summary>
        /// 不通过原因
        /// </summary>
        public string IfAudit { get; set; } = "0";

        /// <summary>
        /// 自定义搜索条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

    }

    /// <summary>
    /// 单据列表数据提供程序(草稿)
    /// </summary>
    [Serializable]
    public class LoadSubcontractReceiveDraftDataProvider : ReportMemoryDataSource<LoadSubcontractReceiveDraftPageParam>
    {
        /// <summary>
        /// Hands the session connection-string accessor, the parameters and false to the base
        /// report source.
        /// </summary>
        public LoadSubcontractReceiveDraftDataProvider(LoadSubcontractReceiveDraftPageParam param) : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
        }

        /// <summary>
        /// Swaps in the given parameter object as is; nothing is copied, so Query sees whatever
        /// that instance holds when it runs.
        /// </summary>
        public override void SetQueryParams(LoadSubcontractReceiveDraftPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// Runs the stored procedure and returns all its rows as one in-memory DataTable.
        /// </summary>
        protected override DataTable Query()
        {
            // Mirrors the non-draft mapping except that @Draft is 1 and @IfAudit is sent. An unset
            // BillCode goes through AsEmptyIfNull, while an unset BIDs, DealBIDs or ClientBIDs is
            // passed as it stands.
            var searchParams = new SqlDbParameters
            {
                {"@OperatorID",SessionManager.EID},
                {"@StartDate",queryParams.StartDate},
                {"@EndDate",queryParams.EndDate},
                {"@SID",queryParams.SID},
                {"@DealBIDs",queryParams.DealBIDs},
                {"@CID",queryParams.CID},
                {"@ClientBIDs",queryParams.ClientBIDs},
                {"@BIDs",queryParams.BIDs},
                {"@EIDs",queryParams.EIDs.AsEmptyIfNull()},
                {"@DIDs",queryParams.DIDs.AsEmptyIfNull()},
                {"@KOutIDs",queryParams.KOutIDs.AsEmptyIfNull()},
                {"@Makers",queryParams.Makers.AsEmptyIfNull()},
                {"@BillCode",queryParams.BillCode.AsEmptyIfNull()},
                {"@Explain",queryParams.Explain.AsEmptyIfNull()},
                {"@Comment",queryParams.Comment.AsEmptyIfNull()},
                {"@ProductPIDs",queryParams.ProductPIDs.AsEmptyIfNull()},
                {"@MaterialPIDs",queryParams.MaterialPIDs.AsEmptyIfNull()},
                {"@ProductRemarks",queryParams.ProductRemarks.AsEmptyIfNull()},
                {"@MaterialRemarks",queryParams.MaterialRemarks.AsEmptyIfNull()},
                {"@Draft",1},

                {"@IfAudit",queryParams.IfAudit},
                {"@DiyConditon",queryParams.DiyConditon.AsEmptyIfNull()},
            };


            DataTable dataTable;
            // The db context is resolved from the IoC container on each call and disposed as soon
            // as the table is filled, so only the DataTable outlives the using block.
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dataTable = dbcontext.QueryDataTable("Web_LoadSubcontractReceiveDraft",
                    searchParams);
            }

            return dataTable;
        }


        /// <summary>
        /// Report id 804, type "bill" and kind 1 match the non-draft provider's values.
        /// </summary>
        public override string reportName()
        {
            return "804";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;

        }


    }
    #endregion
}
