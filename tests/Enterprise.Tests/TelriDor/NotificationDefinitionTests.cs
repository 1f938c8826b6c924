/*
 * Checks that the auditing notice is registered under its name with its display name, and that a
 * definition manager refuses a second definition whose name is already present.
 */
using System;
using TelriDor.Web.Core.Notifications;
using TelriDor.Web.FrameWorks.Notifications;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class NotificationDefinitionTests
    {
        [Fact]
        public void TheAuditingNoticeIsDefinedOnceByItsProvider()
        {
            // Loads the core's assembly, whose provider adds the auditing notice.
            Assert.NotNull(typeof(AuditingBillNotification));
            var manager = new NotificationDefinitionManager();
            var definition = manager.GetOrNull("TelriDor.Notification.Auditing.Message");
            Assert.Equal("审核消息通知", definition.DisplayName);
            // Reusing the found definition's name makes Add throw InvalidOperationException, so
            // names stay unique within the manager.
            Assert.Throws<InvalidOperationException>(() => manager.Add(new NotificationDefinition(definition.Name, null, "again", null)));
        }
    }
}
