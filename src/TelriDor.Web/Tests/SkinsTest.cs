/*
 * Provides a test page that puts a sample list and a TestSFDataSource into its context, plus an
 * Ajax web method that sends one notification to the current user. GetList builds six items, one
 * fixed and five from a loop, then sorts them by key. SendMesssage wraps a message in a tenant
 * notification and attaches it to a single unread user notification for the session's user and
 * tenant. It then hands that notification to the resolved IRealTimeNotifier.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks.Notifications;
using TelriDor.Web.FrameWorks;
using System.Linq;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Tests
{


    public class SkinsTest : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["list3"] = GetList();
            this.Context["SFList"] = new TestSFDataSource(new HashObject());
        }

        internal static IHashObjectList GetList()
        {
            #region

            IHashObjectList data = new HashObjectList();

            IHashObject item = new HashObject();
            item.Add("id", 99);
            item.Add("text", "sdfd");
            item.Add("key", 232);
            item.Add("enable", false);
            data.Add(item);
            // The loop adds ids 0 to 4 with enable true for even i, so items 0, 2 and 4 are
            // enabled alongside the fixed, disabled item with key 232.
            for (int i = 0; i < 5; i++)
            {
                item = new HashObject();
                item.Add("id", i);
                item.Add("text", "item" + i);
                item.Add("key", i);
                item.Add("enable", i % 2 == 0);
                data.Add(item);
            }

            data.Sort("key");
            data.Sort("key", desc: true);

            #endregion

            return data;
        }


        #region 消息推送测试

        /// <summary>
        /// 消息推送测试
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public void SendMesssage()
        {
            var tenantid = SessionManager.TenantId;
            var userId = SessionManager.EID;
            var NotificationName = "";
            var messageData = new MessageNotificationData("w");
            var EntityId = "";
            var EntityTypeName = "SkinsTest";
            // Resolves the type back from its own assembly-qualified name, which gives the
            // SkinsTest type itself.
            var EntityType = Type.GetType(typeof(SkinsTest).AssemblyQualifiedName);
            // The same tenant and user ids from SessionManager go into both the tenant
            // notification and the user notification, and each one gets a fresh Guid key.
            var toTenantNotification = new TenantNotification
            {
                KeyId = Guid.NewGuid(),
                TenantId = tenantid,
                NotificationName = NotificationName,
                Data = messageData,
                EntityTypeName = EntityTypeName,
                EntityType = EntityType,
                EntityId = EntityId,
                Severity = NotificationSeverity.Info
            };

            var toUserNotifications = new List<UserNotification>
            {
                new UserNotification
                {
                    KeyId = Guid.NewGuid(),
                    Notification = toTenantNotification,
                    UserId = userId,
                    State = UserNotificationState.Unread,
                    TenantId = tenantid,
                }
            };

            //通过signalR推送通知
            var notifier = IocInstance.Resolve<IRealTimeNotifier>();
            var targetUsers = new UserIdentifier(0, 35, 2);
            var isOK = notifier.SendNotificationsAsync(toUserNotifications.ToArray());
        }
        #endregion
    }
}
