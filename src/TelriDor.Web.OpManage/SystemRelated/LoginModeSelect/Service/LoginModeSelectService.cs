/*
 * Reads and writes the LoginMode and FirstForceModi rows of FMD_SysConfig. saveLoginMode updates
 * both rows in one parameterized batch against the FxMaster database, then clears the
 * MasterConfigSettings cache. readLoginMode selects both rows and maps them onto a
 * LoginModeSelectDto.
 */
using TelriDor.DbConnection;
using System.Linq;
using System.Text;
using TelriDor.Web.OpManage.SystemRelated.LoginModeSelect.Dto;
using Galbenia.Web.Ajax;
using Galbenia.Dependency;
using TelriDor.Web.Config;

namespace TelriDor.Web.OpManage.SystemRelated.LoginModeSelect.Service
{
    public class LoginModeSelectService : ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }
        public LoginModeSelectService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }


        [WebMethod]
        public void saveLoginMode(int LoginMask, int ForceMask)
        {
            // The context is also stored in IDbContext, but the using block still disposes it.
            using (var context =IDbContext = DbContextFacotry.CreateFxMaster())
            {
                var sb = new StringBuilder();
                // Both UPDATEs go in one command text. Only the database name is formatted in; the
                // values are bound as parameters. A key with no row is simply not updated, and no
                // row is inserted.
                sb.AppendLine(string.Format("UPDATE [{0}].dbo.FMD_SysConfig SET ConfigValue = @LoginMode WHERE ConfigKey = 'LoginMode'",
                            ConnectionUtils.GetFxMasterDBName.ToString()));
                sb.AppendLine(string.Format("UPDATE [{0}].dbo.FMD_SysConfig SET ConfigValue = @ForceMask WHERE ConfigKey = 'FirstForceModi'",
                            ConnectionUtils.GetFxMasterDBName.ToString()));
                var parame = new SqlDbParameters();
                parame.Add("@LoginMode", LoginMask);
                parame.Add("@ForceMask", ForceMask);
                context.Query(sb.ToString(), parame);
            }
            // This runs after the using block, so the cache is cleared only when the batch did not
            // throw.
            MasterConfigSettings.InvalidateCache();

        }
        [WebMethod]
        public LoginModeSelectDto readLoginMode()
        {
            // The table name is unqualified, so this reads FMD_SysConfig from whatever database
            // Create() connects to.
            using (var context =IDbContext = DbContextFacotry.Create())
            {
                var objModel = new LoginModeSelectDto();
                
                var sql = @"SELECT ConfigValue,ConfigKey FROM FMD_SysConfig WHERE ConfigKey = 'LoginMode' OR ConfigKey = 'FirstForceModi'";
                var dbLists = context.Query<DataBaseInfo>(sql).ToList();

                // FirstOrDefault yields null when the key has no row, and the controller treats
                // null as not "1".
                objModel.loginModel = dbLists.Where(x => x.ConfigKey == "LoginMode").Select(x => x.ConfigValue).FirstOrDefault();
                objModel.forceModify = dbLists.Where(x => x.ConfigKey == "FirstForceModi").Select(x => x.ConfigValue).FirstOrDefault();

                return objModel;
            }
        }
        /// <summary>
        /// Filled by column name from the query. Comment is not selected, so it stays null.
        /// </summary>
        public class DataBaseInfo
        {
            public string ConfigKey { get; set; }
            public string ConfigValue { get; set; }
            public string Comment { get; set; }
        }
    }
}
