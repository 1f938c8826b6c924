/*
 * Supplies the caching layer's configuration by forwarding every member to static state: the
 * logger comes from IocInstance, the database name and user ID from SessionManager, and the master
 * database name from ConnectionUtils.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;

namespace TelriDor.Web.Configurations
{
    public class CachesProviderConfiguration :  ICachesConfiguration
    {
        /// <summary>
        /// Each getter reads its source on every call and stores nothing here.
        /// </summary>
        public TelriDor.ILogger Logger
        {
            get
            {
                return TelriDor.Web.FrameWorks.IocInstance.Log;
            }
        }


        public string GetDBName()
        {
            return TelriDor.Web.SessionManager.DataBase;
        }

        public string GetFxMasterDBName()
        {
            return ConnectionUtils.GetFxMasterDBName;
        }

        public int userID()
        {
            return SessionManager.EID;
        }
    }
}
