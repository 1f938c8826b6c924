namespace TelriDor
{
    /// <summary>
    /// 可深拷贝对象标记接口 (ObjectClone.Clone)
    /// </summary>
    public interface IObjectClone
    {
    }
}
