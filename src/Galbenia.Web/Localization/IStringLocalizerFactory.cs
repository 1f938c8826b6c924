using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galbenia.Web.Localization
{
    #region 资源名称缓存
    /// <summary>
    ///  资源名称缓存
    /// </summary>
    public interface IResourceNamesCache
    {
        /// <summary>
        /// 获取数据或添加
        /// </summary>
        /// <param name="name"></param>
        /// <param name="valueFactory"></param>
        /// <returns></returns>
        IList<string> GetOrAdd(string name, Func<string, IList<string>> valueFactory);
    }
    #endregion

    #region 本地化工厂注册接口
    /// <summary>
    /// 本地化工厂注册接口
    /// </summary>
    public interface IUserLocalizationFactory
    {
        /// <summary>
        /// 本地化字符串
        /// </summary>
        /// <param name="stringLocalizerFactory"></param>
        /// <param name="factory"></param>
        IStringLocalizerFactory Register(string stringLocalizerFactory, IStringLocalizerFactory factory);
        /// <summary>
        /// 创建 IStringLocalizer 实例
        /// </summary>
        /// <param name="stringLocalizerFactory"></param>
        /// <returns></returns>
        IStringLocalizer Create(string stringLocalizerFactory, LocalizetionOptions location);
        /// <summary>
        /// 创建 IStringLocalizer 实例
        /// </summary>
        /// <param name="localizetion"></param>
        /// <returns></returns>
        IStringLocalizer Create(ILocalizetion localizetion);
    }
    #endregion

    #region 本地化工厂接口
    /// <summary>
    ///本地化工厂接口
    /// </summary>
    public interface IStringLocalizerFactory
    {
        /// <summary>
        /// Creates an <see cref="IStringLocalizer"/>.
        /// </summary>
        /// <param name="resourceSource">资源类型定义.</param>
        IStringLocalizer Create(Type resourceSource, CultureOptions options);

        /// <summary>
        /// Creates an <see cref="IStringLocalizer"/> using the <paramref name="baseName"/> and
        /// <paramref name="location"/>.
        /// </summary>
        /// <param name="baseName">读取资源baseName的路径.</param>
        /// <param name="location">资源文件的位置（目录相关）.</param>
        IStringLocalizer Create(string baseName, string location, CultureOptions options);
    }
    #endregion

    /// <summary>
    /// 资源字符串提供器
    /// </summary>
    interface IResourceStringProvider
    {
        /// <summary>
        /// Gets all resource strings for the given <paramref name="culture"/>.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="throwOnMissing">Whether to throw a <see cref="System.Resources.MissingManifestResourceException"/> if the resources for the
        /// given <paramref name="culture"/> cannot be found.</param>
        /// <returns></returns>
        IList<string> GetAllResourceStrings(CultureInfo culture, bool throwOnMissing);
    }

    /// <summary>
    /// 本地化工厂接口
    /// </summary>
    public interface IStringLocalizer
    {
        /// <summary>
        /// 获取一个指定key的本地化字符串
        /// </summary>
        /// <param name="name">需要本地化的字符串Key</param>
        /// <returns></returns>
        LocalizedString this[string name] { get; }

        /// <summary>
        /// 根据指定的key值，从本地化配置文件中获取一个使用<paramref name="arguments"/>格式化后的本地化字符串。
        /// </summary>
        /// <param name="name">需要本地化的字符串Key.</param>
        /// <param name="arguments"><see cref="string.Format(string, object[])"/> 方法使用的参数.</param>
        /// <returns></returns>
        LocalizedString this[string name, params object[] arguments] { get; }

        /// <summary>
        /// 获取与当前采用的语言配置文件中所有的本地化字符串
        /// </summary>
        /// <param name="includeParentCultures">是否需要包含父级的语言</param>
        /// <returns>The strings.</returns> 
        IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures);
    }
}
