/*
 * Checks and changes the password of the 'master' administrator account in FMD_SysAdmin for the
 * session's company. Each method opens a fresh FxMaster context into the shared IDbContext
 * property and disposes it at the end of its using block, so that property holds a live context
 * only while a method runs. Passwords are never compared in clear: input goes through GetCustomMD5
 * and is matched against the stored Pwd. Failures are logged and returned inside a ResultInfo
 * rather than thrown.
 */
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation;
using Castle.Core;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.DbConnection;
using System;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace TelriDor.Web.OpManage.ModflyOperatorPassword.Service
{
    /// <summary>
    /// Parameters of the methods below pass through ParameterValidationInterceptor;
    /// OrginalPasswordValidate opts out with IgnoreValidation.
    /// </summary>
    [Interceptor(typeof(TelriDor.Web.FrameWorks.Runtime.Validation.Method.ParameterValidationInterceptor))]
    public class ModflyOperatorPasswordService :IModflyOperatorPassword, Galbenia.Dependency.ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }

        public ModflyOperatorPasswordService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 修改保存
        /// </summary>
        public ResultInfo saveNewPwd(Dto.ModflyOperatorPasswordDto dto)
        {
            ResultInfo r = new ResultInfo();
            try
            {
                // Only the first entry of dto.Errors is shown, even when several rules failed.
                if (!dto.IsValid)
                {
                    r.Error(dto.Errors[0].ErrorMessage.ToString());
                    return r;
                }
                string oldPwd = (dto.oldPwd ?? "").Trim();
                string newPwd = (dto.newPwd1 ?? "").Trim();

                // Repeated after trimming: "  abc12  " is 9 characters to the validator but 5
                // here, so it is rejected.
                if (newPwd.Length > 20 || newPwd.Length < 6)
                {
                    r.Error("密码位数为6-20位");
                    return r;
                }

                using (IDbContext = DbContextFacotry.CreateFxMaster())
                {
                    var parameters = new SqlDbParameters();
                    // Both values are hashed the same way as the stored Pwd, and this one
                    // parameter set serves all three statements below.
                    parameters.Add("@oldPwd", JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(oldPwd));
                    parameters.Add("@newPwd", JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(newPwd));
                    parameters.Add("@conmpanyid", SessionManager.CompanyID);

                    string sqlstr = @"SELECT UserName FROM FMD_SysAdmin WHERE UserName = 'master' AND Pwd = @oldPwd and companyid=@conmpanyid";


                    // No master row for this company with that hash means the old password is
                    // wrong.
                    if (IDbContext.SelectFirstRow(sqlstr, parameters) == null)
                    {
                        r.Error("旧密码输入错误");
                        return r;
                    }

                    string sqlstr2 = @"SELECT UserName FROM FMD_SysAdmin WHERE UserName = 'master' AND Pwd = @oldPwd";

                    string sqlstr3 = @"UPDATE FMD_SysAdmin SET Pwd = @newPwd,LoginCount = LoginCount + 1 WHERE UserName = 'master' AND Pwd = @oldPwd and companyid=@conmpanyid";



                    // This lookup has no company filter, so the row found by the first check
                    // matches it as well and the update is reached once that check passed.
                    if (IDbContext.SelectFirstRow(sqlstr2, parameters).Count > 0)
                    {

                        // Changes the hash only on the row whose company and old hash both match,
                        // and adds one to LoginCount, which getVisible reads.
                        IDbContext.Query(sqlstr3, parameters, null, true);
                        r.Success("密码修改成功");
                        return r;
                    }

                    r.Error("密码错误");
                    return r;



                }

            }
            catch (Exception err)
            {
                // Any database or hashing failure ends here, and its message is passed back for
                // display.
                IocInstance.Log.Error(err);
                r.Error(err.Message);
                return r;
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public class DataBaseInfo
        {
            /// <summary>
            /// Mirrors the UserName, Pwd and LoginCount columns of FMD_SysAdmin.
            /// </summary>
            public string UserName { get; set; }
            public string Pwd { get; set; }
            public string LoginCount { get; set; }
        }

        /// <summary>
        /// 数据显示加载
        /// </summary>
        /// <returns></returns>
        public bool getVisible()
        {
            using (IDbContext = DbContextFacotry.CreateFxMaster())
            {

                var parameters = new SqlDbParameters();
                parameters.Add("@conmpanyid", SessionManager.CompanyID);
                string sqlstr = @"SELECT logincount,pwd FROM FMD_SysAdmin WHERE UserName='master'  and companyid=@conmpanyid";

                // A missing row becomes an empty HashObject, so the defaults 0 and "" make the
                // result false; a row with logincount 3 gives true whatever its pwd.
                IHashObject data = IDbContext.SelectFirstRow(sqlstr,parameters) ?? new HashObject();
                return data.GetValue<int>("logincount", 0) != 0 || data.GetValue<string>("pwd", "") != "";
            }
        }

        /// <summary>
        /// 判断是否通过原始密码进行验证
        /// </summary>
        [IgnoreValidation]
        public ResultInfo OrginalPasswordValidate(string pwd)
        {
            ResultInfo r = new ResultInfo();
            try
            {
                int ext = 0;
                using (IDbContext = DbContextFacotry.CreateFxMaster())
                {
                    string sqlstr = "SELECT 1 as ext FROM FMD_SysAdmin WHERE UserName='master' AND pwd=@pwd and companyid=@conmpanyid";
                    string oldPwd = JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(pwd);
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pwd", oldPwd);
                    parameters.Add("@conmpanyid", SessionManager.CompanyID);
                    // The query yields 1 only on a match; with no row the empty HashObject gives
                    // the default 0, so any value other than 1 means the password was wrong.
                    ext = (IDbContext.SelectFirstRow(sqlstr, parameters) ?? new HashObject()).GetValue<int>("ext", 0);

                }
                if (ext != 1)
                {
                    r.Error("密码错误");
                }
                else
                {
                    r.Success("密码验证成功");
                }
                return r;
            }
            catch (Exception err)
            {
                IocInstance.Log.Error(err);
                r.Error(err.Message);
                return r;
            }
        }

    }
}
