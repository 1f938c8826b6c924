/*
 * Shows and renames the system administrator, which is the employee linked to the Sys_LoginUser
 * row with IsSys = 1. Initialize puts the current name into Context through getName. Save renames
 * that employee unless another employee already has the name, and turns each outcome into a
 * ResultInfo message.
 */
using System;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class EditAdmin : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["adminname"] = getName();
        }

        private string getName()
        {
            // TOP 1 limits the result to a single admin row.
            string sql = @" SELECT TOP 1 e.fullname,e.usercode 
                            FROM Sys_LoginUser l
                            INNER JOIN Bas_Employee e ON l.eid = e.eid
                            WHERE l.IsSys = 1";
            using (var context = CreateSessionDbContext())
            {
                string res = context.ExecuteSingle<string>("", sql);
                return res;
            }
        }

        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo Save(string name)
        {
            try
            {
                // The batch returns -1000 as a marker when any employee already has the new name;
                // otherwise it returns the number of admin rows the UPDATE changed.
                string sql = @"IF NOT EXISTS(SELECT 1 FROM Bas_Employee where fullname =@name) 
                                BEGIN
                                        ";

                sql += @"UPDATE e  
                                        SET e.fullname=@name
                                        FROM bas_employee e INNER JOIN sys_loginuser l ON e.eid=l.eid 
                                        where l.issys=1 
                                        SELECT @@rowcount
                                END
                              ELSE
                                BEGIN
                                    SELECT -1000 
                                END ";
                using (var context = CreateSessionDbContext())
                {
                    int res = context.ExecuteSingle<int>(0, sql, new { name });
                    if (res == -1000)
                    {
                        return new ResultInfo().ToError(string.Format("修改admin名称失败!失败原因：名称【{0}】在职员档案中已经存在！", name));
                    }
                    // Zero means no IsSys = 1 login was joined to an employee, so nothing was
                    // renamed.
                    if (res == 0)
                    {
                        return new ResultInfo().ToError("修改admin名称失败!失败原因：修改记录条数为0！");
                    }
                }

                return new ResultInfo().ToSuccess("修改admin名称成功");
            }
            catch (Exception e)
            {
                // The exception is logged, and the returned exception id is put into the error
                // message so it can be matched to the log entry.
                string exceptionID = LoggerExtension.Error(IocResolver.Resolve<ILogger>(), e);
                return new ResultInfo().ToError(string.Format("修改admin名称失败!异常ID:{0}", exceptionID));
            }

        }
    }

}
