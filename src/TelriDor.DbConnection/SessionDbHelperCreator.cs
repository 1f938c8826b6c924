/*
 * Creates DbHelper instances with the connection string held in the current user's session.
 */
using Galbenia.Web.Script;

namespace TelriDor.DbConnection
{
    public class SessionDbHelperCreator : IDbHelperCreator
    {
        public SessionDbHelperCreator()
        {
        }

        public DbHelper CreateDbHelper()
        {
            // Throws, through ConnectionUtils, when the session-variable setting or the session
            // itself is missing.
            return new DbHelper(ConnectionUtils.GetSessionConnectionString, true);
        }
    }
}
