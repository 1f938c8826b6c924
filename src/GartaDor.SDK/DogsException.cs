/*
 * Licence error carrying a DogsCode, with or without its own message text; both constructors hand
 * their arguments unchanged to DogsAboutException.
 */
namespace GartaDor.SDK
{
    /// <summary>
    /// 授权操作异常，错误码与说明取自 DogsCode
    /// </summary>
    public class DogsException : DogsAboutException
    {
        public DogsException(DogsCode code) : base(code)
        {
        }

        public DogsException(DogsCode code, string msg) : base(code, msg)
        {
        }
    }
}
