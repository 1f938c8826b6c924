/*
 * Fluent helpers that set Code and Msg on any IApiResultInfo and return the same object, so a
 * result can be built and returned in one expression.
 */
#nullable disable
namespace GartaDor.SDK
{
    /// <summary>
    /// 结果扩展类
    /// </summary>
    public static class ApiResultInfoExtensions
    {
        public static TBase ToSuccess<TBase>(this TBase obj, string msg = "", params string[] pars) where TBase : IApiResultInfo, new()
        {
            obj.Code = "SUCCESS";
            // Msg is built with string.Format, so braces in msg act as placeholders; msg "id {0}"
            // with pars "7" gives "id 7".
            obj.Msg = string.Format(msg, pars);
            return obj;
        }

        public static TBase ToError<TBase>(this TBase obj, string code, string msg = "", params string[] pars) where TBase : IApiResultInfo, new()
        {
            obj.Code = code;
            obj.Msg = string.Format(msg, pars);
            return obj;
        }

        /// <summary>
        /// Without an explicit code, this overload passes "ERROR" as the code to the overload
        /// above.
        /// </summary>
        public static TBase ToError<TBase>(this TBase obj, string msg = "", params string[] pars) where TBase : IApiResultInfo, new()
        {
            return obj.ToError<TBase>("ERROR", msg, pars);
        }

        public static TBase ToResult<TBase>(this TBase obj, bool condition, string msg = "", params string[] pars) where TBase : IApiResultInfo, new()
        {
            // A true condition gives "SUCCESS" and a false one gives "ERROR"; "FAILURE" is never
            // chosen here.
            var _code = condition ? "SUCCESS" : "ERROR";
            obj.Code = _code;
            obj.Msg = string.Format(msg, pars);
            return obj;
        }
    }
}
