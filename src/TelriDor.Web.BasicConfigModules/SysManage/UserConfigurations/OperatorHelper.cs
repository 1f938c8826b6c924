/*
 * Looks up display names by id: an operator's full name from bas_employee by typeid, and a user
 * group's name from UserGroup by UgId. Each method opens its own context from the IoC factory,
 * passes the id as a parameter and returns an empty string when no row matches.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations
{
    public class OperatorHelper
    {
        public IDbContext dbContext;
        public OperatorHelper(IDbContext obj)
        {
            this.dbContext = obj;
        }
        /// <summary>
        /// 根据typeid获取操作员名称
        /// </summary>
        /// <param name="etypeID"></param>
        /// <returns></returns>
        public string GetOperatorName(string etypeID)
        {
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters par = new SqlDbParameters();
                par.Add("@etypeID", etypeID);
                IHashObject hash = db.SelectFirstRow("select fullName from bas_employee where typeid = @etypeID", par);
                string value = string.Empty;
                // A null hash means no row matched, so the caller gets an empty string rather than
                // null.
                if (hash != null)
                    value = hash["fullname"].ToString();
                return value;
            }
        }

        public string GetUserGroupName(string ugid)
        {
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters par = new SqlDbParameters();
                par.Add("@ugid", ugid);
                // The alias puts the group name under the same fullname key that the operator
                // lookup reads.
                IHashObject hash = db.SelectFirstRow("SELECT ugname AS fullname FROM UserGroup WHERE UgId = @ugid", par);
                string value = string.Empty;
                if (hash != null)
                    value = hash["fullname"].ToString();
                return value;
            }
        }
    }
}
