/*
 * Registers an options class so it binds from its configuration section, validates data
 * annotations at startup, has its MapSettings properties filled, and optionally runs hooks found
 * by reflection. The section path and settings attribute come from
 * Penetrates.GetOptionsConfiguration. The class can supply OnListener for reloads, a validator as
 * the last generic argument of its configurable-options interface, and PostConfigure. Debounce
 * merges bursts of reload notifications into one listener call.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galbenia.Web;
using Galbenia.Web.Configuration;
using Galbenia.Web.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using System.Reflection;
using System.Runtime;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// 可配置选项，拓展
/// </summary>
public static class ConfigurableOptionsServiceCollectionExtensions
{
    /// <summary>
    /// 添加配置项<see cref="TOptions"/>规则检验，后期配置修改刷新，以及相关依赖注入（包括<see cref="IOptions{TOptions}"/>、<see cref="IOptionsSnapshot{TOptions}"/>、<see cref="IOptionsMonitor{TOptions}"/>）
    /// </summary>
    /// <typeparam name="TOptions">配置类型</typeparam>
    /// <param name="services">服务集合</param>
    /// <returns>服务集合</returns>
    public static IServiceCollection AddConfigurableOptions<TOptions>(this IServiceCollection services)
        where TOptions : class, IConfigurableOptions
    {
        var optionsType = typeof(TOptions);
        var (optionsSettingsAttribute, path) = Penetrates.GetOptionsConfiguration(optionsType);

        var configurationRoot = WebApp.Configuration;
        var optionsConfiguration = configurationRoot.GetSection(path);
        // 存在配置变更监听
        if (typeof(IConfigurableOptionsListener<TOptions>).IsAssignableFrom(optionsType))
        {
            // OnListener is looked up by name on the options class and invoked on the newly bound
            // instance, so that instance is also its first argument.
            var onListenerMethod = optionsType.GetMethod(nameof(IConfigurableOptionsListener<IConfigurableOptions>.OnListener));

            // Without a public OnListener nothing is registered. Otherwise ChangeToken.OnChange
            // subscribes again after each reload, so every later reload reaches the debounced
            // callback.
            if (onListenerMethod is not null)
            {
                // 处理修改刷新
                ChangeToken.OnChange(() => configurationRoot.GetReloadToken(), Debounce(() =>
                {
                    // A missing section binds to null, and that reload is skipped.
                    if (optionsConfiguration.Get<TOptions>() is { } newOptions)
                    {
                        // 通过反射调用其值
                        onListenerMethod.Invoke(newOptions, new object[] { newOptions, optionsConfiguration });
                    }
                }));
            }
        }

        // 绑定配置并验证
        var optionsBuilder = services.AddOptions<TOptions>()
            .Bind(optionsConfiguration, options =>
            {
                // Lets binding fill properties whose setters are not public, such as internal set.
                options.BindNonPublicProperties = true;
            })
            .ValidateDataAnnotations()
            .ValidateOnStart();

        //处理直接静态配置
        services.PostConfigureAll<TOptions>(options =>
        {
            // Runs after every Configure step for every named instance. Each MapSettings property
            // reads path + ":" + attribute Path; for example, path "Galbenia" and Path "Site:Id"
            // read "Galbenia:Site:Id". A missing key passes null and replaces the bound value.
            var staticProps = optionsType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(u => u.IsDefined(typeof(MapSettingsAttribute), true));

            if (!staticProps.Any()) return;

            foreach (var prop in staticProps)
            {
                var propType = prop.PropertyType;
                //取需要映射的自定义路径，从Attribute中取
                var value = prop.GetCustomAttribute<MapSettingsAttribute>(true).Path;
                // This post-configure is registered before the PostConfigure hooks below, so those
                // hooks see the mapped values.
                var pathValue = configurationRoot.GetValue(propType, path + ":" + value);

                //赋值
                prop.SetValue(options, pathValue);
            }
        });

        // Takes the first generic interface whose open definition derives from
        // IConfigurableOptions. The validator and PostConfigure are considered only when such an
        // interface exists.
        var validateOptionsType = optionsType.GetInterfaces()
                .FirstOrDefault(u => u.IsGenericType && typeof(IConfigurableOptions).IsAssignableFrom(u.GetGenericTypeDefinition()));

        if (validateOptionsType is not null)
        {
             // With two or more type arguments, the last one is registered as the IValidateOptions
             // implementation. TryAddEnumerable stops a repeated call from adding the same
             // validator twice.
             var genericTypeArguments = validateOptionsType.GenericTypeArguments;

            // 存在配置规则验证
            if (genericTypeArguments.Length > 1)
            {
                // 添加OptionsType规则验证
                services.TryAddEnumerable(ServiceDescriptor.Singleton(typeof(IValidateOptions<TOptions>), genericTypeArguments.Last()));
            }

            // 处理后期配置行为
            var postConfigureMethod = optionsType.GetMethod(nameof(IConfigurableOptions<IConfigurableOptions>.PostConfigure));
            if (postConfigureMethod is not null)
            {
                // 是否存在多实例绑定
                if (optionsSettingsAttribute?.PostConfigureAll == true)
                {
                    // Runs for every named instance of TOptions, and each one receives the
                    // section.
                    services.PostConfigureAll<TOptions>(options =>
                    {
                        postConfigureMethod.Invoke(options, new object[] { options, optionsConfiguration });
                    });
                }
                else
                {
                    // Applies only to the default unnamed instance that optionsBuilder binds.
                    optionsBuilder.PostConfigure(options =>
                    {
                        postConfigureMethod.Invoke(options, new object[] { options, optionsConfiguration });
                    });
                }
            }
        }

        return services;
    }

    /// <summary>
    /// 防抖
    /// </summary>
    /// <param name="func"></param>
    /// <param name="milliseconds"></param>
    /// <returns></returns>
    public static Action Debounce(this Action func, int milliseconds = 300)
    {
        int last = 0;
        return () =>
        {
            // Each call increments the counter and checks it after the delay, so only the last
            // call in a burst runs func. With 300 ms, calls at 0 and 100 ms get counters 1 and 2.
            // At 300 ms, 1 differs from 2 and that call is skipped; at 400 ms, 2 equals 2 and func
            // runs once.
            int current = Interlocked.Increment(ref last);
            Task.Delay(milliseconds).ContinueWith(task =>
            {
                if (current == last)
                    func();
                task.Dispose();
            });
        };
    }
}
