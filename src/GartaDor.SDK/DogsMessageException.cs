/*
 * Licence error built from a DogsCode alone, passed unchanged to DogsAboutException.
 */
namespace GartaDor.SDK
{
    /// <summary>
    /// 以错误码的说明为消息的软件狗异常
    /// </summary>
    public class DogsMessageException : DogsAboutException
    {
        public DogsMessageException(DogsCode code) : base(code)
        {
        }
    }
}
