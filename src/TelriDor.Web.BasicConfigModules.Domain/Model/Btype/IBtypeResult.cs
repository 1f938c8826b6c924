namespace TelriDor.Web.BasicConfigModules.Domain.Model.Btype
{
    /// <summary>
    /// 往来单位结果
    /// </summary>
    public interface IBtypeResult
    {
        /// <summary>
        /// 返回值
        /// </summary>
        object Data { get; set; }
    }
}
