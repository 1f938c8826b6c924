using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片操作日志：records who ran which picture action (upload to a store, delete), in the
    /// application log.
    /// </summary>
    internal static class PictureManagerLog
    {
        internal static void RecordLog(TelriDor.IUserIdentifier user, IDbContextFactory dbfactory, LogAction action)
        {
            IocInstance.Log.Info(string.Format("图片管理：账套{0} 用户{1} {2}", user?.TenantId, user?.UserId, action));
        }
    }
}
