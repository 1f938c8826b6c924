/*
 * Provides a no-op activity tracker that never skips a request and completes each update at once
 * without recording anything.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Galbenia.Web.Sessions
{
    public class DefaultSessionOnlineActiveFactory : ISessionOnlineActiveFactory
    {

        public DefaultSessionOnlineActiveFactory() 
        { 
            
        }
        public bool Skip(HttpContext context)
        {
            // Returning false leaves all skipping to the middleware's own path filters.
            return false;
        }

        public Task UpdateLastActiveTime(ISession session, string sessionId, string userIdentifierValue)
        {
            return Task.FromResult(0);
        }
    }
}
