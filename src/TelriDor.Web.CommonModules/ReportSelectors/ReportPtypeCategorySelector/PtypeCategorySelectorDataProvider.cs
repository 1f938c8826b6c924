/*
 * Feeds a tree grid of product categories from the Web_PtypeCategorySelector procedure. The base
 * class is told that rows link through typeid to parid and that "00000" marks the root parent.
 * SetQueryParams converts the client's hash of parameters into ReportPtypeCategoryPageParams, and
 * DoQuery then reads the converted object.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using Newtonsoft.Json;
using TelriDor.Web.Config;
using System;
using JalviTec.ORM;
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeCategorySelector
{
    [Serializable]
    public class PtypeCategorySelectorDataProvider : DbTreeGridDataSource<ReportPtypeCategoryPageParams>
    {
        public PtypeCategorySelectorDataProvider(ReportPtypeCategoryPageParams pageParams)
            : base("typeid", "parid", "00000")
        {
            this.queryParams = pageParams;
        }

        protected override DataTable DoQuery()
        {
            // When no parameters are present, an empty table is returned and no database call is
            // made.
            if (this.queryParams == null)
                return new DataTable();

            // The connection string comes from the current session.
            using (DbHelper dbHelper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                dbHelper.AddParameter("@OperatorID", SessionManager.EID);
                dbHelper.AddParameter("@Filter", queryParams.Filter);
                dbHelper.AddParameter("@TypeId", queryParams.TypeID);
                dbHelper.AddParameter("@ptypeid", queryParams.PtypeID);
                return dbHelper.ExecuteProcedure("Web_PtypeCategorySelector");
            }
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        public override void SetQueryParams(IHashObject queryParams)
        {
            // A hash that is non-null but empty leaves the earlier parameters untouched. Any other
            // value, including null, is passed to the base class and then converted.
            if (queryParams != null && queryParams.Count == 0)
            {
                return;
            }

            base.SetQueryParams(queryParams);
            this.queryParams = base.ConvertToType<ReportPtypeCategoryPageParams>(queryParams);
        }
    }
}
