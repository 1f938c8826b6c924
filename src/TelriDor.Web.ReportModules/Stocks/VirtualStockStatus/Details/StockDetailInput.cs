/*
 * Page controller for the virtual stock status detail query input. Besides the page title, it
 * exposes two Ajax web methods. Each runs a plain SQL query and returns the employee ids it finds
 * as one comma-separated string: one method covers every employee row, and the other covers the
 * rows returned by F_LineE for the current user type.
 */
namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Details
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;

    public class StockDetailInput : ReportBaseController<VirtualStockStatusDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = "虚拟库存状况表明细查询" };
        }

        [WebMethod]
        public string GetAllEtypeList()
        {
            StringBuilder allEtypeSql = new StringBuilder();
            allEtypeSql.Append(" SELECT eid FROM employee ");
            // The context is created per call and disposed when the using block ends, including
            // after the early return inside it.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                DataTable allEtypeInfo = context.QueryDataTable(allEtypeSql.ToString(), null, null, null, CommandType.Text, true);
                StringBuilder allEtypeList = new StringBuilder();
                foreach (DataRow dr in allEtypeInfo.Rows)
                {
                    allEtypeList.Append(dr["EID"].ToString());
                    allEtypeList.Append(",");
                }
                // The trailing comma is trimmed after the loop. An empty result gives an empty
                // string, and ids 3 and 7 give "3,7".
                return allEtypeList.ToString().TrimEnd(new char[] { ',' });
            }
        }

        [WebMethod]
        public string GetLineEtypeList()
        {
            StringBuilder lineEtypeSql = new StringBuilder();
            lineEtypeSql.Append(" SELECT eid FROM dbo.F_LineE(@operator) ");
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters lineEtypeParam = new SqlDbParameters();
                // The operator passed to F_LineE is UserInfoSetting.UserTypeID, not the session
                // EID.
                lineEtypeParam.Add("@operator", UserInfoSetting.UserTypeID);
                DataTable lineEtypeInfo = context.QueryDataTable(lineEtypeSql.ToString(), lineEtypeParam, null, null, CommandType.Text, true);
                StringBuilder lineEtypeList = new StringBuilder();
                foreach (DataRow dr in lineEtypeInfo.Rows)
                {
                    lineEtypeList.Append(dr["eid"].ToString());
                    lineEtypeList.Append(",");
                }
                return lineEtypeList.ToString().TrimEnd(new char[] { ',' });
            }
        }
    }
}
