namespace Galbenia.Exceptions
{
    /// <summary>
    /// 业务自定义异常；IfWriteLog 为 false 时出错不记日志
    /// </summary>
    public interface ICustomException
    {
        bool IfWriteLog { get; }
    }
}
