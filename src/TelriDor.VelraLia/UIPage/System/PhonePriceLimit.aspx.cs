/*
 * Lists the operators who have an app login so their price permissions can be managed. Initialize
 * puts a paging data source into the page context under "appUserList", and that source's DoQuery
 * runs the employee query. The GetAppUserList web method returns the same kind of rows directly.
 * Both queries join Bas_Employee to Sys_Loginuser on IsApp 1, drop deleted employees and Typeid
 * '00000', and order the rows by EID.
 */
using Galbenia.Web.Ajax;
using System;
using System.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using TelriDor.VelraLia.UIPage.Other;
using System.Data;
using System.Text;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using JalviTec.ORM;
namespace TelriDor.VelraLia.UIPage.System 
{
    // CodeBehind类
    public class PhonePriceLimit : ParamsPagerController
    {
        #region 重载PageController的初始化函数
        //初始化函数
        public override void Initialize()
        {
            base.Initialize();
            // InitS3DBWeb runs on every page initialization, before the data source is registered.
            InitS3DB s3db = new InitS3DB();
            s3db.InitS3DBWeb();
            // The context holds the provider object, not its rows; the rows come from its DoQuery
            // override when it is queried.
            this.Context["appUserList"] = new PhonePriceLimitDataProvider();
        }
        #endregion
        [WebMethod]
        public DataTable GetAppUserList()
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = new DataTable();

                string sql = string.Format(@"SELECT BE.EID,BE.Typeid LoginID,BE.UserCode,BE.FullName,BE.IsSys 
                                                    FROM dbo.Bas_Employee BE
                                                    INNER JOIN Sys_Loginuser SL ON SL.EID = BE.EID AND SL.IsApp='1'
                                                    WHERE BE.Deleted='0' AND BE.Typeid!='00000' ORDER BY BE.EID ");

                // The statement has no placeholders, so null is passed for the parameters.
                return dc.QueryDataTable(sql, null, null);
            }
        }
    }

    //价格功能权限数据源
    [Serializable]
    public class PhonePriceLimitDataProvider : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            DataTable resultTable = new DataTable();
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@" SELECT BE.EID,BE.Typeid LoginID,BE.UserCode,BE.FullName,BE.IsSys  ");
            strSql.AppendLine(@" FROM dbo.Bas_Employee BE ");
            strSql.AppendLine(@" INNER JOIN dbo.Sys_Loginuser SL ON SL.EID = BE.EID AND SL.IsApp=1 ");
            strSql.AppendLine(@" WHERE BE.Deleted=0 AND BE.Typeid<>'00000'  ");
            strSql.AppendLine(@" ORDER BY BE.EID; ");

            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The DataTable is filled before the context is disposed, and it holds its rows in
                // memory after the using block ends.
                resultTable = dc.QueryDataTable(strSql.ToString(), null, null);
            }
            return resultTable;
        }
    }
}
