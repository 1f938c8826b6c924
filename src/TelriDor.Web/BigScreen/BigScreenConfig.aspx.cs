/*
 * Backs the big-screen configuration page. Initialize builds a data source from the page
 * parameters and publishes it under "list". Save replaces the whole column configuration for one
 * key in a single transaction: it deletes every row for that key and then inserts the posted rows.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Newtonsoft.Json;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BigScreen
{
    public class BigScreenConfig : ParamsPagerController<BigScreenConfigPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            BigScreenConfigDataSource dataSource = new BigScreenConfigDataSource(this.pageParams);
           
            this.Context["list"] = dataSource;// 主页面列表
        }

        /// <summary>
        /// Each access resolves the factory from the container again instead of caching it.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get
            {
                return IocInstance.Resolve<IDbContextFactory>();
            }
        }

        [WebMethod]
        public void Save(List<BigScreen_GridConfig_Entity> entity)
        {

            try
            {
                using (var context = DbContextFactory.Create())
                {
                    context.BeginTransaction();
                    // The key comes from the first element only, so an empty list throws here, and
                    // rows carrying other KeyIDs are inserted without their old rows being
                    // deleted.
                    context.Execute("DELETE Sys_BigScreenConfig WHERE KEYID = @KeyID;", new { @KeyID = entity[0].KeyID }, context.Transaction);
                    context.Execute(@" INSERT INTO Sys_BigScreenConfig([KeyID],[DataField],[DisplayName],[IsVisible])
                                                VALUES(              
                                                    @KeyID
                                                    ,@DataField
                                                    ,@DisplayName
                                                    ,@IsVisible
                                                   )", entity, context.Transaction);
                    // If either statement throws, Commit is never reached, so the delete and the
                    // insert are meant to take effect together.
                    context.Commit(); 
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and then passed on to the caller.
                IocInstance.Log.Error(ex);
                throw;
            }

        }

        
    }

    [Serializable]
    public class BigScreenConfigPageParams : PageBaseParams
    {
        /// <summary>
        /// Selects which configuration set the page lists and Save rewrites.
        /// </summary>
        public string KeyID { get; set; }
    }

    [Serializable]
    public class BigScreen_GridConfig_Entity
    {
        /// <summary>
        /// Rows for the same KeyID form one configuration set, and each row describes one displayed
        /// column.
        /// </summary>
        public string KeyID { get; set; }
        public string DataField { get; set; }
        public bool IsVisible { get; set; }
        public string DisplayName { get; set; }
    }

}
