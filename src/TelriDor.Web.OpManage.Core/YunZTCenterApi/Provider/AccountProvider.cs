/*
 * Exposes the trial-account calls to the central platform: backing up an account set, processing
 * it, and querying its backup and restore state. Each method posts the same BackAccountModel to
 * its own path through the inherited Invoker. That call targets the configured base URL and hands
 * back the ApiResultBody without inspecting it.
 */
using TelriDor.Web.OpManage.Core.YunZTCenterApi.Dtos;

namespace TelriDor.Web.OpManage.Core.YunZTCenterApi.Provider
{
    /// <summary>
    /// 账号Provider
    /// </summary>
    public class AccountProvider : YunZTApiBaseProvider
    {
        /// <summary>
        /// 试用账套备份
        /// </summary>
        /// <returns></returns>
        public ApiResultBody BackAccount(BackAccountModel request)
        {
            return Invoker("/pubTrial/backAccount", request);
        }
        /// <summary>
        /// 试用账套[账套处理]接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ApiResultBody DisposeBackAccount(BackAccountModel request)
        {
            return Invoker("/pubTrial/disposeBackAccount", request);
        }
        /// <summary>
        /// [获取账户的备份与恢复状态]接口/收费
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ApiResultBody GetAccountBackUpState(BackAccountModel request)
        {
            return Invoker("/pubTrial/getAccountBackUpState", request);
        }
    }
}
