/*
 * Runs an action, logs any exception and returns it instead of throwing.
 */
namespace System
{
    /// <summary>
    /// 执行不影响主流程的附带操作：异常写入日志，不向外抛出
    /// </summary>
    public static class CustomTry
    {
        /// <summary>
        /// Returns null on success, so callers can still inspect a failure if they need to.
        /// </summary>
        public static Exception Execute(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, null);
                return ex;
            }
        }
    }
}
