/*
 * Exposes a web method that returns every Sys_Icon row whose IconType is 2 as a DataTable for the
 * workbench icons.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Workbench
{
    public class IconCommonPage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// 获取工作台图标数据源
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable getIconDataSource()
        {
            DataTable dt = new DataTable();
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    dt = db.QueryDataTable("select * from Sys_Icon where IconType=2",
                    null, commandType: System.Data.CommandType.Text, retainConnectionOpenAfterCommand: true);
                }
            }
            catch (Exception)
            {
                // Reports any failure from creating the context or running the query through
                // BillHandleResultException.ThrowError with a fixed message, and does not pass the
                // caught exception on.
                BillHandleResultException.ThrowError("获取数据源失败！");
            }
            return dt;
        }
    }
}
