/*
 * Extends IPageContextDefaultSettings with a single parameterless Initialize method.
 */
namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// 选择窗口上下文
    /// </summary>
    public interface ISelectPageContextDefaultSettings : IPageContextDefaultSettings
    {
        void Initialize();
    }
}
