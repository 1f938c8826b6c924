/*
 * Works out which configuration section an options class binds to, and during startup only binds
 * it straight from configuration.
 */
using System;
using System.Reflection;
using Galbenia.Web.Options;
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web;

/// <summary>
/// 选项类与配置节之间的对应
/// </summary>
internal static class Penetrates
{
    /// <summary>
    /// 配置节路径：OptionsSettings 指定的路径，否则为去掉 "Options" 结尾的类名
    /// </summary>
    internal static (OptionsSettingsAttribute, string) GetOptionsConfiguration(Type optionsType)
    {
        var attribute = optionsType.GetCustomAttribute<OptionsSettingsAttribute>(false);
        string path = attribute?.Path;
        if (string.IsNullOrEmpty(path))
        {
            // Example: "AppOptions" gives "App", and "Cache" stays "Cache". An attribute whose
            // Path is empty also falls back to the name.
            path = optionsType.Name.EndsWith("Options") ? optionsType.Name.Substring(0, optionsType.Name.Length - "Options".Length) : optionsType.Name;
        }
        return (attribute, path);
    }

    /// <summary>
    /// 服务尚未建好时直接从配置绑定选项；建好后返回 null
    /// </summary>
    internal static TOptions GetOptionsOnStarting<TOptions>() where TOptions : class, new()
    {
        // Returns null once RootServices is set, and also when there is no configuration to read.
        if (InternalApp.RootServices != null || InternalApp.Configuration == null) return null;
        var (_, path) = GetOptionsConfiguration(typeof(TOptions));
        return InternalApp.Configuration.GetSection(path).Get<TOptions>();
    }
}
