using TelriDor;

using static System.String;

namespace TelriDor
{
    /// <summary>
    /// Result 扩展
    /// </summary>
    public static class ResultInfoExtensions
    {
        /// <summary>
        /// 设置成功
        /// </summary>
        /// <typeparam name="TBase"></typeparam>
        /// <param name="obj"></param>
        /// <param name="msg"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static TBase ToSuccess<TBase>(this TBase obj, string msg = "", params string[] pars) where TBase : IResult, new()
        {
            // msg goes through string.Format. Literal braces must be doubled, or FormatException
            // is thrown. For example, ("saved {0}", "5") gives "saved 5". A null msg throws
            // ArgumentNullException. Reference types are changed in place and returned for
            // chaining.
            obj.Code = "SUCCESS";
            obj.Msg = Format(msg, pars);
            return obj;
        }

        /// <summary>
        /// 设置失败
        /// </summary>
        /// <typeparam name="TBase"></typeparam>
        /// <param name="obj"></param>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static TBase ToError<TBase>(this TBase obj, string code, string msg = "", params string[] pars) where TBase : IResult, new()
        {
            obj.Code = code;
            obj.Msg = Format(msg, pars);
            return obj;
        }

        /// <summary>
        /// 设置失败
        /// </summary>
        /// <typeparam name="TBase"></typeparam>
        /// <param name="obj"></param>
        /// <param name="msg"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static TBase ToError<TBase>(this TBase obj, string msg = "", params string[] pars)
           where TBase : IResult, new()
        {
            // This overload always sets ERROR, never FAILURE. A call such as ToError("text") binds
            // to the code overload above, which gives Code "text" and an empty Msg.
            return obj.ToError<TBase>("ERROR", msg, pars);
        }

        /// <summary>
        /// 通过条件设置Success or Error 
        /// </summary>
        /// <typeparam name="TBase"></typeparam>
        /// <param name="obj"></param>
        /// <param name="condition"></param>
        /// <param name="msg"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static TBase ToResult<TBase>(this TBase obj, bool condition, string msg = "",
            params string[] pars) where TBase : IResult, new()
        {
            // Only SUCCESS or ERROR can result. A false condition never yields FAILURE, so
            // IsFailure() stays false.
            var code = condition ? "SUCCESS" : "ERROR";
            obj.Code = code;
            obj.Msg = Format(msg, pars);
            return obj;
        }
    }
}
