namespace Galbenia.Web.Options
{
    /// <summary>
    /// 可配置选项（按配置节绑定的选项类）
    /// </summary>
    public interface IConfigurableOptions
    {
    }
}
