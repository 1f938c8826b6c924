/*
 * Reads and updates the verification code stored as the ConfigValue of the FMD_SysConfig row whose
 * Comment is 验证码. Each method opens its own context from the injected factory and stores it in the
 * IDbContext property. The using block disposes that context when the method ends, so between
 * calls the property holds a disposed context. Writing a new code also clears the
 * MasterConfigSettings cache.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static TelriDor.Web.OpManage.SystemRelated.SetVerCode.Service.SetVerCodeService;

namespace TelriDor.Web.OpManage.SystemRelated.SetVerCode.Service
{
    public class SetVerCodeService : Galbenia.Dependency.ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        public SetVerCodeService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        } 
        /// <summary>
        /// 读取验证码
        /// </summary>
        public string text()
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                // Treats the first returned row as a dictionary and reads its configvalue entry.
                // When no row matches, indexing the empty list throws.
                return ((IDictionary<string, object>)IDbContext.Select("select ConfigValue from FMD_SysConfig where Comment = @Comment", new { Comment = "验证码" }).ToList()[0])["configvalue"].ToString(); ;
            }
        }
        public string AddVerCode(string data)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                try
                {
                    string sql = "update FMD_SysConfig set ConfigValue = @vercode where comment= '验证码'";
                    // Sends the update through Query, with data bound as the @vercode parameter.
                    var result = IDbContext.Query<DataBaseInfo>(sql, new { vercode = data }).ToList();
                    // Runs only if the update returned without throwing.
                    MasterConfigSettings.InvalidateCache();
                    return "ok";
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public class DataBaseInfo
        {
            public string data { get; set; }
        }
    }
}
