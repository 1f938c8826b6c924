/*
 * Fills an OnlineUserManager with logged-in sessions and checks its counts, its lookups by
 * company, account and user, forced logoff and the sweep of idle users.
 */
using System;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using TelriDor.Web.FrameWorks.RealTime;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class OnlineUserTests
    {
        /// <summary>
        /// Every login belongs to company 7; the tenant number becomes both the account ID and the
        /// suffix of the database name.
        /// </summary>
        private static LoginUserInfo Login(int tenant, int user, int isErp, int actived)
        {
            return new LoginUserInfo { CompanyID = 7, AccountID = tenant, UserID = user, IsERP = isErp, IsActived = actived, DataBase = "erp_" + tenant };
        }

        [Fact]
        public void ErpCountTakesErpUsersOfActiveTenantsOnly()
        {
            var manager = new OnlineUserManager();
            manager.SessionWriteToOnlineUser(Login(1, 2, 1, 1), "s1");
            manager.SessionWriteToOnlineUser(Login(1, 3, 0, 1), "s2");
            manager.SessionWriteToOnlineUser(Login(4, 5, 1, 0), "s3");

            // Of three sessions, only s1 is both ERP and on an active tenant: s2 is not ERP and
            // s3's tenant is inactive, while the total still counts all three.
            Assert.Equal(1, manager.GetERPUserCount(7));
            Assert.Equal(3, manager.GetAllUserCount());
            Assert.Equal("s1", manager.GetUser(7, 1, 2).SessionID);
            // The same account and user under company 8 is not found.
            Assert.Null(manager.GetUser(8, 1, 2));
        }

        [Fact]
        public void ForcedOfflineAndExpiredUsersLeave()
        {
            var manager = new OnlineUserManager();
            manager.SessionWriteToOnlineUser(Login(1, 2, 1, 1), "s1");
            manager.SessionWriteToOnlineUser(Login(1, 3, 1, 1), "s2");

            Assert.True(manager.AddDownOnline(7, 1, 2, out var time));
            Assert.Null(manager.GetUser(7, 1, 2));
            Assert.True(manager.GetDownOnlineUser(7, 1, 2, out var stored));
            Assert.Equal(time, stored);
            // User 9 has no session, so nothing is forced off.
            Assert.False(manager.AddDownOnline(7, 1, 9, out _));

            manager.GetUser(7, 1, 3).LastActive = DateTime.Now.AddHours(-1);
            // Backdating user 3 by an hour makes it expire; user 2 has already left, so none
            // remain.
            manager.ClearAllExpiringUser();
            Assert.Equal(0, manager.GetAllUserCount());
        }
    }
}
