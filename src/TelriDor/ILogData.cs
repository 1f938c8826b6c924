namespace TelriDor
{
    /// <summary>
    /// 日志数据对象接口
    /// </summary>
    public interface ILogData
    {
    }
}
