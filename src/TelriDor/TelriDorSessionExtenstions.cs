/*
 * Fetches extra session data from the ITelriDorSessionAdditional that the app resolves, either as
 * a hash object or converted to a class.
 */
using Galbenia.Web.Script;

namespace TelriDor
{
    /// <summary>
    /// TelriDorSession扩展
    /// </summary>
    public static class TelriDorSessionExtenstions
    {
        public static IHashObject Additional(this ITelriDorSession session)
        {
            var additional = Galbenia.Web.App.ResolveDefault<ITelriDorSessionAdditional>()?.Query(session);
            // Falls back to a new HashObject when no implementation is resolved or Query returns
            // null, so this method never returns null.
            return additional ?? new HashObject();
        }

        /// <summary>
        /// 获取附加信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="session"></param>
        /// <returns></returns>
        public static T Additional<T>(this ITelriDorSession session) where T : class, new()
        {
            // Unlike the untyped form, this has no fallback: when no implementation is resolved,
            // the result is null.
            return Galbenia.Web.App.ResolveDefault<ITelriDorSessionAdditional>()?.Query(session).ToEntity<T>();
        }
    }
}
