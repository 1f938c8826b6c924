/*
 * Declares options that get a post-configure step receiving the bound options and the
 * configuration, plus a listener variant that adds a callback with the same arguments.
 */
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web.Options
{

    public interface IConfigurableOptions<TOptions> : IConfigurableOptions where TOptions : class, IConfigurableOptions
    {
        //配置实现
        void PostConfigure(TOptions options, IConfiguration configuration);
    }

    public interface IConfigurableOptionsListener<TOptions> : IConfigurableOptions<TOptions>, IConfigurableOptions where TOptions : class, IConfigurableOptions
    {
        void OnListener(TOptions options, IConfiguration configuration);
    }
}
