namespace Galbenia.Exceptions
{
    /// <summary>
    /// 带错误代码的自定义异常
    /// </summary>
    public interface ICodeException : ICustomException
    {
    }
}
