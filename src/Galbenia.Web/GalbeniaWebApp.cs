/*
 * Resolves web-layer services from App's default container. CacheProvider is resolved again on
 * every access and is null when nothing is registered; Lang builds a string localizer through the
 * user localization factory.
 */
using Galbenia.Exceptions;
using Galbenia.Web.Caches;
using Galbenia.Web.Localization;
using Galbenia.Web.Script;

namespace Galbenia.Web;

public static class GalbeniaWebApp
{
    /// <summary>
    /// 获取依赖注入服务
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    private static T Get<T>(bool isThrow = true)
    {
        // With nothing registered and isThrow true, NotRegServiceException is raised for the
        // requested type.
        var val = App.GetServiceDefault<T>();
        if (val == null && isThrow)
            throw new NotRegServiceException(typeof(T));
        return val;
    }

    internal static IPagerDataSourceCacheProvider CacheProvider => Get<IPagerDataSourceCacheProvider>(false);

    public static IStringLocalizer Lang(string stringLocalizerFactory, LocalizetionOptions location)
    {
        var userLocalizationFactory = App.GetServiceDefault<IUserLocalizationFactory>();
        // Without a registered factory, a NullStringLocalizer is returned instead of failing.
        if (userLocalizationFactory == null)
            return new NullStringLocalizer();
        return userLocalizationFactory.Create(stringLocalizerFactory, location);
    }
}
