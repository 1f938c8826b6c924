/*
 * Reads and sets the UseWLT flag in FMD_CompanyConfig for the company in the current session.
 * GetUserWLT creates the company's row on first read, seeded from the system-wide UseWLT value.
 * UpdateUserWLT only updates, so it finds a row once the state has been read at least once.
 */
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.OpManage.SystemRelated.MobileApp.Service
{
    public class SetMobileAppService : ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        public SetMobileAppService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// Returns "ok" when at least one row changed and "false" when none did, for example when
        /// the company has no UseWLT row yet.
        /// </summary>
        public string UpdateUserWLT(string data)
        {
            using (var context =IDbContext = DbContextFacotry.Create())
            { 

                string sql = @"update FMD_CompanyConfig set ConfigValue=@value where ConfigKey='UseWLT' and CompanyId=@companyid";
                var parame = new SqlDbParameters();
                parame.Add("@value", data);
                parame.Add("@companyid", SessionManager.CompanyID);
                var res = context.Execute(sql, parame, context.Transaction);
                if (res >= 1)
                {
                    // The company config cache is cleared only after a successful update, so an
                    // update that changes nothing never evicts it.
                    CompanyConfigSettings.InvalidateCache();
                    return "ok";
                }
                else
                {
                    return "false";
                }
            }
        }
        /// <summary>
        /// One batch inserts the company row if it is missing and then returns its value, so the
        /// read never targets an absent row.
        /// </summary>
        public string GetUserWLT()
        {
            using (var context =IDbContext = DbContextFacotry.Create())
            {
                var parames = new SqlDbParameters();
                parames.Add("@companyid", SessionManager.CompanyID);

                // The seeded value is the system-wide UseWLT ConfigValue, with 1 used when that
                // stored value is NULL.
                string sql = @"IF NOT EXISTS(SELECT 1 FROM dbo.FMD_CompanyConfig WHERE ConfigKey = 'UseWLT' and CompanyId=@companyid)
                                                                    begin
                                                                        INSERT INTO FMD_CompanyConfig([CompanyId],[ConfigKey],[ConfigValue],[Comment])
                                                                        values(@companyid, 'UseWLT', (SELECT isnull(ConfigValue, 1) FROM dbo.FMD_SysConfig where configkey='UseWLT'),'是否启用物联通');
                                                                    END; 
                                                                    select TOP 1 ConfigValue from FMD_CompanyConfig where ConfigKey='UseWLT' and CompanyId=@companyid";
                var dr = context.SelectFirstRow(sql, parames);
                return dr["configvalue"].ToString();
               
            }
        }
    }
}
