/*
 * Runs the substitute-material selector for a procedure material row. Initialize puts a nested
 * provider in the context whose Query calls SubstituteMaterialsService.QueryExactly. That method
 * runs Web_SubstituteMaterialsQuery with the operator, Filter, Pid and Qty. InitializeContext
 * passes the original material's code and name, the unit name, MQty and Qty to the page for
 * display.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Base.Procedure;
using System;
using System.Data;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Base.Selector
{
    public class SubstituteMaterialsSelector : SelectBillBaseController<SubstituteSelectorParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["PagerDataSource"] = new SubstituteSelectorDataProvider(this.pageParams);
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
        }
        /// <summary>
        /// These values reach the page only for display; of them, only Qty is also sent to the
        /// query.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("originalusercode", this.pageParams.OriginalUsercode, false);
            item.AddContext("originalfullname", this.pageParams.OriginalFullname, false);
            item.AddContext("ufullname", this.pageParams.UFullname, false);
            item.AddContext("mqty", this.pageParams.MQty, false);
            item.AddContext("qty", this.pageParams.Qty, false);
        }
        /// <summary>
        /// Inside this class the name resolves to this nested type, not to the namespace-level
        /// SubstituteSelectorDataProvider with the same name.
        /// </summary>
        [Serializable]
        public class SubstituteSelectorDataProvider : MemoryDataProviderBase<SubstituteSelectorParams>
        {
            public SubstituteSelectorDataProvider(SubstituteSelectorParams pageParams)
                : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
            {
            }
            /// <summary>查询参数赋值</summary>
            /// <param name="argParams"></param>
            public override void SetQueryParams(SubstituteSelectorParams argParams)
            {
                this.queryParams = argParams;
            }
            /// <summary>查询方法</summary>
            protected override DataTable Query()
            {
                // Creates a new service instance for each query and returns its table as the
                // provider's data.
                return new SubstituteMaterialsService().QueryExactly(this.queryParams);
            }
        }
    }
    /// <summary>
    /// MQty and Qty default to 0 and Filter defaults to empty when the client leaves them out.
    /// </summary>
    [Serializable, EntityClassAttribute(LowerCaseKey = true)]
    public class SubstituteSelectorParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// 工序物料表的id
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        public string OriginalUsercode { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        public string OriginalFullname { get; set; }
        public string UFullname { get; set; }
        public decimal MQty { get; set; }
        public decimal Qty { get; set; }
        public string Filter { get; set; } = string.Empty;
    }
    public class SubstituteMaterialsService : WebService
    {
        /// <summary>
        /// The factory is resolved again on every access rather than cached.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }
        /// <summary>
        /// 获取列表源数据
        /// </summary>
        [WebMethod]
        public DataTable QueryExactly(SubstituteSelectorParams queryParams)
        {
            // Only the operator id, Filter, Pid and Qty reach the stored procedure; the name
            // fields and MQty stay on the page.
            var param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@filter", queryParams.Filter);
            param.Add("@Pid", queryParams.Pid);
            param.Add("@Qty", queryParams.Qty);
            DataTable dt;
            // The context is disposed once the table has been read.
            using (var dbContext = DbContextFactory.Create())
            {
                dt = dbContext.QueryDataTable("Web_SubstituteMaterialsQuery", param, null, null, System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }
    }
}
