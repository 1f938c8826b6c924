namespace TelriDor
{
    /// <summary>
    /// 数据传输对象标记接口
    /// </summary>
    public interface IDto
    {
    }
}
