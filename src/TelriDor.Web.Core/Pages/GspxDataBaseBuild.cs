/*
 * Looks up a stored gspx XML string for the current page in the Sys_GspxIntercept table. Build
 * needs a controller with an IoC resolver, a registered session with a positive user id and a
 * non-blank connection string. It then queries by the controller's PagerID and writes the gspx
 * value into the ref argument only when a non-blank value comes back; every other case returns
 * false and leaves xml untouched.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.Linq;
using System.Data;

namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// Gspx数据库构建
    /// </summary>
    public class GspxDataBaseBuild
    {
        /// <summary>
        /// TOP 1 limits the read to a single row for the page's key id.
        /// </summary>
        private const string SQL = "SELECT TOP 1  keyid,gspx FROM Sys_GspxIntercept WHERE keyID=@KeyID";
        private Controller controller { get; set; }
        private IIocManager iocMgrs { get; set; }

        public GspxDataBaseBuild(Controller controller)
        {
            this.controller = controller;
            this.iocMgrs = controller.IocResolver;
        }

        /// <summary>
        /// 构建数据库里的xml
        /// </summary>
        /// <returns></returns>
        public bool Build(ref string xml)
        {
            if (controller == null || iocMgrs == null)
            {
                return false;
            }
            ITelriDorSession session = null;

            if (this.iocMgrs.IsRegistered<ITelriDorSession>())
            {
                session = iocMgrs.Resolve<ITelriDorSession>();
            }

            if (session == null)
            {
                return false;
            }

            var connectionString = session.GetSessionConnectionString();

            if (session.UserId <= 0 || string.IsNullOrWhiteSpace(connectionString))
            {
                return false;
            }

            using (var connect = iocMgrs.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
            {
                var param = new SqlDbParameters();
                param.Add("@keyID", controller.PagerID);
                var data = connect.Select(SQL, param, connect.Transaction);
                var obj = data.FirstOrDefault();
                // A missing row and a row with no columns both count as not found.
                if (obj == null || obj.Count <= 0)
                {
                    return false;
                }
                else
                {
                    // A missing gspx column reads as an empty string, which the blank check then
                    // rejects.
                    var val = obj.GetValue("gspx", "");
                    if (string.IsNullOrWhiteSpace(val))
                    {
                        return false;
                    }
                    else
                    {
                        xml = val;
                        return true;
                    }
                }
            }
        }
    }
}
