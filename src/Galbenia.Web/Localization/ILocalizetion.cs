namespace Galbenia.Web.Localization
{
    /// <summary>
    /// 本地化参数
    /// </summary>
    public interface ILocalizetion
    {
        /// <summary>
        /// 本地化工厂实例
        /// </summary>
        string LocalizerFactoryName { get; }

        /// <summary>
        /// 基础参数
        /// </summary>
        LocalizetionOptions Options { get; }
    }
}
