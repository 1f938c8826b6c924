/*
 * Checks that LoginUserInfo reads the logged-in user from the current request's session. With no
 * HttpContext it gives its fallbacks; with a session holding a user it gives that user's fields.
 * The test sets up an in-memory distributed session by hand and puts it on the shared accessor.
 */
using System;
using Ac.Core.Session;
using Ac.Model.System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The login user every accounting job reads: the S3 edition's session provider, resolved
    /// through the app's container, reads it from the request session.
    /// </summary>
    public class LoginUserTests
    {
        static LoginUserTests()
        {
            Environment.SetEnvironmentVariable("AcConfig__AcSourceType", "S3");
        }

        [Fact]
        public void LoginUserComesFromTheSessionAndFallsBackWithoutOne()
        {
            // HttpContextAccessor keeps its context in static async-local storage that all
            // instances share. Setting it on this new instance is therefore what the accessor
            // LoginUserInfo resolves will see.
            var accessor = new HttpContextAccessor { HttpContext = null };
            Assert.False(LoginUserInfo.IsLogin);
            // Without a request there is no login, and Sid falls back to 2.
            Assert.Equal(2, LoginUserInfo.Sid);

            var context = new DefaultHttpContext();
            var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
            // The session is backed by an in-memory distributed cache with a fresh key, so no
            // other test's session can be read.
            var session = new DistributedSession(cache, Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
            accessor.HttpContext = context;
            try
            {
                // The user is stored under the S3 edition's session key, which is the key
                // LoginUserInfo reads from.
                SessionTools.SetValue(S3SessionSettings.SessionUserInfo, new LoginUserModel { UserID = 7, SID = 5, AccountID = 70, FullName = "会计" });

                Assert.True(LoginUserInfo.IsLogin);
                Assert.Equal((7, 5, 70L, "会计"), (LoginUserInfo.UserID, LoginUserInfo.Sid, LoginUserInfo.AccountID, LoginUserInfo.FullName));
            }
            finally
            {
                // The accessor's context is shared, so it is cleared even when an assert fails.
                // Otherwise later tests would still see this session.
                accessor.HttpContext = null;
            }
        }
    }
}
