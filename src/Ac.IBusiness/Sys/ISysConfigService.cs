using System.Collections.Generic;
using System.Linq.Expressions;
using Models;

namespace Ac.IBusiness.Sys
{
    public interface ISysConfigService
    {
        /// <summary>
        /// 获取配置的值 bool
        /// </summary>
        /// <param name="configKey"></param>
        /// <returns></returns>
        bool GetConfigValue(string configKey);

        /// <summary>
        /// 获取配置的值 泛型T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configKey"></param>
        /// <returns></returns>
        T GetConfigValue<T>(string configKey);

        /// <summary>
        /// 根据Key 获取数据
        /// </summary>
        /// <param name="configKeys"></param>
        /// <returns></returns>
        IList<Ac_Sys_Config_Dto> GetConfigList(params string[] configKeys);


        /// <summary>
        /// Returns values by key for the given keys.
        /// </summary>
        Dictionary<string, string> GetConfigDictionary(params string[] configKeys);
    }
}
