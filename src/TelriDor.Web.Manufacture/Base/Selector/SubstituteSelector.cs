/*
 * Backs the BOM substitute selector page. Initialize puts a provider in the context. The
 * provider's Query runs the stored procedure Web_SubstituteSelector with the current operator's
 * EID and the page's Filter string, and returns the resulting table as the grid data.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;

namespace TelriDor.Web.Manufacture.Base.Selector
{
    public class SubstituteSelector: BOMPage<SubstituteSelectorParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["PagerDataSource"] = new SubstituteSelectorDataProvider(this.pageParams);
        }
    }
    [Serializable, EntityClassAttribute(LowerCaseKey = true)]
    public class SubstituteSelectorParam:PageBaseParams
    {
        /// <summary>
        /// 具体物料id
        /// </summary>
        public string Filter { get; set; } = string.Empty;

       
    }
    [Serializable]
    public class SubstituteSelectorDataProvider : MemoryDataProviderBase<SubstituteSelectorParam>
    {
        /// <summary>
        /// Reads through the session's connection string, like the other selectors.
        /// </summary>
        public SubstituteSelectorDataProvider(SubstituteSelectorParam pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }
        /// <summary>
        /// 查询参数赋值
        /// </summary>
        /// <param name="argParams"></param>
        public override void SetQueryParams(SubstituteSelectorParam argParams)
        {
            // Only stores the parameters; the query runs later in Query.
            this.queryParams = argParams;
        }
        /// <summary>
        /// 查询方法
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
                // The operator comes from the session, not from the page parameters.
                var param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@filter", this.queryParams.Filter);
                DataTable dt;
                // The context is disposed as soon as the table has been read.
                using (var dbContext = DbContextFactory.Create()) {
                    dt = dbContext.QueryDataTable("Web_SubstituteSelector", param, null, null, System.Data.CommandType.StoredProcedure);
                }               
                return dt;
        }
    }
}
