/*
 * Reads and updates the master administrator's record in the FxMaster database, and writes login
 * settings into the application's JSON configuration. AdminLogin and UpdateLoginCount each open an
 * FxMaster context, keep it in the IDbContext property only for that call, and dispose of it at
 * the end.
 */
using System;
using System.Linq;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.OpManage.Login.Dto;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using System.IO;
using Newtonsoft.Json;
using TelriDor.Web.Core;

namespace TelriDor.Web.OpManage.Login.Service
{
    public class LoginService :  Galbenia.Dependency.ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Reassigned by each database method and disposed by that method's using block.
        /// </summary>
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }
        public LoginService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 验证登录密码噢
        /// </summary>
        /// <param name="Pwd">登录密码</param>
        /// <returns></returns>
        public LoginDto AdminLogin(string Pwd)
        {
            using (IDbContext = DbContextFacotry.CreateFxMaster())
            {
                string sqlstr = @"SELECT TOP 1 Pwd,LoginCount FROM FMD_SysAdmin WHERE UserName='master'";
                LoginDto data = IDbContext.Query<LoginDto>(sqlstr).FirstOrDefault();

                // When there is no master row, the caller gets an empty LoginDto rather than null.
                return data ?? new LoginDto();
            }
        }
        /// <summary>
        /// 登录之后跟新登录次数
        /// </summary>
        /// <returns></returns>
        public Boolean UpdateLoginCount()
        {
            using (IDbContext = DbContextFacotry.CreateFxMaster())
            {
                // True when at least one master row was updated. The increment happens in the
                // database itself.
                return this.IDbContext.Execute("UPDATE FMD_SysAdmin SET LoginCount = LoginCount + 1 WHERE UserName = 'master'") > 0 ;
            }
            
           
        }

        /// <summary>
        /// 保存SaasLogin 用户数据信息
        /// </summary>
        public bool SaveSaasLoginData(string key,string keyValue)
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings", "appsettings.json");
            // A missing settings/appsettings.json under the base folder returns false, and no file
            // is created.
            if (File.Exists(configPath))
            {
                try
                {
                    Galbenia.Web.Script.HashObject json = JsonConvert.DeserializeObject<Galbenia.Web.Script.HashObject>(File.ReadAllText(configPath));
                    
                    //尝试从配置文件读取SaasLogin信息
                    LoginInfoConfigDto dto = JsonConvert.DeserializeObject<LoginInfoConfigDto>((json.ContainsKey("LoginInfo") ? json["LoginInfo"] : new HashObject()).ToJsonString());
                    dto.SetPropertyValue(key, keyValue);
                    json["LoginInfo"] = dto;
                    File.WriteAllText(configPath, JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented));
                    Galbenia.Web.ApplicationConfig.GalbeniaConfig.AddJsonFileConfig("appsettings.json", "settings");
                }
                catch
                {
                    // A failure in any step, from reading the file to reloading it, returns false.
                    return false;
                }

                return true;
            }

            return false;
            
        }
    }
}
