/*
 * Reads user configuration rows by ConfigName and returns them as a list, a dictionary with
 * lowercase keys, a value converted to a requested type, or a boolean flag. Both single-value
 * reads run the same query and take the first matching row.
 */
using Ac.IBusiness.Sys;
using Models;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Ac.Business.TypeS.Sys
{
    /// <summary>
    /// 系统配置服务
    /// </summary>
    public class SysConfigService : ISysConfigService
    {
        /// <summary>
        /// 解析配置内容到字典类型
        /// </summary>
        /// <param name="configKeys"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetConfigDictionary(params string[] configKeys)
        {
            var data = GetConfigList(configKeys);
            // Keys are lowercased, so lookups must use lowercase names. Two rows whose names
            // differ only in case make ToDictionary throw ArgumentException.
            return data.ToDictionary(key => key.ConfigKey.ToLower(), value => value.ConfigValue);
        }

        /// <summary>
        /// 获取系统参数列表
        /// </summary>
        /// <param name="configKeys"></param>
        /// <returns></returns>
        public IList<Ac_Sys_Config_Dto> GetConfigList(params string[] configKeys)
        {
            // Keeps rows whose ConfigName equals any of configKeys. A requested name with no row
            // simply yields no entry.
            var query = DbManger.Queryable<S3_Sys_Userconfig_Db>().Where(p => configKeys.Contains(p.ConfigName))
                  .Select(p => new Ac_Sys_Config_Dto()
                  {
                      ConfigKey = p.ConfigName,
                      ConfigValue = p.Value
                  });
            return query.ToList();
        }

        /// <summary>
        /// 系统配置-自定义值
        /// </summary>
        /// <param name="configKey">配置名称</param>
        /// <typeparam name="T">查询类型类型（int,string,date,decimal,bool）</typeparam>
        /// <returns></returns>
        public T GetConfigValue<T>(string configKey)
        {
            var configValue = DbManger.Queryable<S3_Sys_Userconfig_Db>().Where(p => p.ConfigName == configKey)
                .Select(p => new Ac_Sys_Config_Dto()
                {
                    ConfigKey = p.ConfigName,
                    ConfigValue = p.Value
                }).First();
            // Convert.ChangeType parses the stored text, e.g. "12" requested as int gives 12. A
            // stored "1" requested as bool throws FormatException, which the bool overload below
            // avoids.
            return (T)System.Convert.ChangeType(configValue.ConfigValue, typeof(T));
        }

        /// <summary>
        /// 布尔类型值
        /// </summary>
        /// <param name="configKey"></param>
        /// <returns></returns>
        public bool GetConfigValue(string configKey)
        {
            var configValue = DbManger.Queryable<S3_Sys_Userconfig_Db>().Where(p => p.ConfigName == configKey)
                .Select(p => new Ac_Sys_Config_Dto()
                {
                    ConfigKey = p.ConfigName,
                    ConfigValue = p.Value
                }).First();
            // An empty value gives false. Otherwise only "1" or "true" in any letter case gives
            // true, e.g. "TRUE" is true, while "0" or "yes" is false.
            if (configValue.ConfigValue.IsNullOrEmpty())
            {
                return false;
            }
            else if (configValue.ConfigValue == "1" || configValue.ConfigValue.ToLower() == "true")
            {
                return true;
            }
            return false;
        }
    }
}
