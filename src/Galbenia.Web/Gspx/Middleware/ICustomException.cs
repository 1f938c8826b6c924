/*
 * Lets an exception expose a value through ReturnValue.
 */
namespace Galbenia.Web.Gspx.Middleware
{
    /// <summary>
    /// 自定义异常
    /// </summary>
    public interface ICustomException
    {
        object ReturnValue { get; }
    }
}
