/*
 * Loads the trial settings from settings/dogconfig.json under the application base directory and
 * uses them only when they check out; otherwise it returns built-in defaults. The file's Data
 * field is decrypted with AESUtils. The resulting JSON must pass an RSA signature check against
 * Sign, using an embedded public key, before it is deserialized into DogTrialConfig. A missing
 * file, empty fields or a failed check give the multi-user defaults, while an exception gives the
 * online defaults. isSaas 999 selects the SaaS variants.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using JalviTec.DogClient.Dtos;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Encrypt.AES;
using JalviTec.Standard.Extensions;

namespace JalviTec.DogClient.Utils
{
    /// <summary>
    /// 试用配置
    /// </summary>
    public class DogConfig
    {
        /// <summary>
        /// Static cache shared by all callers in the process; Clear empties it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> DogDataCacheConfig = new ConcurrentDictionary<string, string>();
        private static string _Key = "dogconfig.json";
        /// <summary>
        /// 获取试用配置（云试用使用）
        /// </summary>
        /// <param name="isSaas"></param>
        /// <returns></returns>
        public static DogTrialConfig Get(int isSaas)
        {
            return TrialConfig(isSaas);

        }

        public static void Clear()
        {
            DogDataCacheConfig.Clear();
        }

        /// <summary>
        /// 本地文件
        /// </summary>
        /// <returns></returns>
        private static DogTrialConfig TrialConfig(int isSaas)
        {
            try
            {
                string donPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings");
                // A missing folder or file, or JSON that cannot be read, gives null here and then
                // an empty DogSettings. That empty object fails verification and leads to the
                // defaults.
                var setting = (GetConfig("dogconfig.json", donPath) ?? new DogSettings());
                bool verifyResult = false;
                string verifyJson = string.Empty;
                if (!string.IsNullOrWhiteSpace(setting.Data?.Trim()))
                {
                    verifyJson = AESUtils.DescryptNone(setting.Data.Trim());
                }

                if (!string.IsNullOrWhiteSpace(verifyJson))
                {
                    if (!string.IsNullOrWhiteSpace(setting.Sign?.Trim()))
                    {
                        // The signature is checked over the decrypted JSON, not over the encrypted
                        // Data text, so Sign must match the plaintext.
                        verifyResult = RSAUtils.Verify(verifyJson, setting.Sign, "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAzvh5JPPb92O45tJryCSPIPWD7TUtdRGvq5jD4T8BOG8LudZ2C11AZt2AQWhVpVu7PtBsN28QrTBejLghyQoVQ/fDs+qaU02rPIaWaIXwMCyzHCMt1cJvztuI4xsk/N5md9TmitJXOZ0S5GiWHWEhFpedIG+GVncxfFzOpXUKgK+v5nFWnKeGN/SDnND/iaYBUiZc0XL5RtchbIKrAwdAtE6XY+SJACXq2yOZfPzsZ9Ddcvi/GQt1BlpL4YbQqwWqvWikCyIxcSp88iCDNqfSgsTV7d87Z5u4SFAzKc905L31umBwCYK3Dglk9ywQPRbnPp2UkdUEdwbZT4SL/qcsaQIDAQAB");
                    }
                }
                //如果为true则说明是合法数据，验签成功
                if (verifyResult)
                {
                    // Only JSON that passed the signature check is deserialized.
                    return verifyJson.ToObject<DogTrialConfig>(false, false);
                }
                else
                {
                    // defaultConfig is called with its LicenseType default of 1, so an absent or
                    // unverified file gives the multi-user defaults.
                    return defaultConfig(isSaas);
                }
            }
            catch (Exception e)
            {
                Standard.Logs.LogFactory.Instance.Error("狗：转换试用配置时异常", e);
                // Exceptions from decryption, verification or deserialization end here and give
                // the online defaults instead.
                return OnlineUserDefaultTrialData(isSaas);
            }
        }

        internal static DogTrialConfig defaultConfig(int isSaas, int LicenseType = 1)
        {
            // LicenseType 0 selects the online defaults; every other value, including the default
            // 1, selects the multi-user defaults.
            if (LicenseType == 0)
            {
                return OnlineUserDefaultTrialData(isSaas);
            }
            return multiUserDefaultTrialData(isSaas);
        }

        /// <summary>
        /// 默认的试用配置  在线授权时的默认配置
        /// </summary>
        /// <param name="isSaas"></param>
        /// <returns></returns>
        private static DogTrialConfig OnlineUserDefaultTrialData(int isSaas)
        {
            // Online defaults: 3 activations, 5 users and user add range off. With isSaas 999 they
            // allow 5 accounts and count the admin as a user; otherwise they allow 99 accounts.
            return new DogTrialConfig()
            {
                LicenseType = 0,
                ActiveNum = 3,
                MaxAccountNum = (isSaas == 999 ? 5 : 99),
                UserCount = 5,
                Limit = new DogLimit()
                {
                    IsAdminAsUser = isSaas == 999 ? 1 : 0,
                    IsSepAccount = 0,
                    IsUserAddRange = 0,
                }
            };
        }

        /// <summary>
        /// 默认的试用配置  多用户授权时的默认配置
        /// </summary>
        /// <param name="isSaas"></param>
        /// <returns></returns>
        private static DogTrialConfig multiUserDefaultTrialData(int isSaas)
        {
            // Differs from the online defaults in LicenseType 1, a fixed limit of 5 accounts
            // whatever isSaas is, and IsUserAddRange set to 1.
            return new DogTrialConfig()
            {
                LicenseType = 1,
                ActiveNum = 3,
                MaxAccountNum = 5,
                UserCount = 5,
                Limit = new DogLimit()
                {
                    IsAdminAsUser = isSaas == 999 ? 1 : 0,
                    IsSepAccount = 0,
                    IsUserAddRange = 1,
                }
            };
        }

        /// <summary>
        /// 获取setting.json内容
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        private static DogSettings? GetConfig(string fileName, string dirPath)
        {
            try
            {
                string filePath = string.Empty;
                // 1.检查文件夹是否存在，存在
                if (Directory.Exists(dirPath))
                {
                    // 2.检查文件是否存在，存在则读取返回
                    filePath = Path.Combine(dirPath, fileName);
                    if (File.Exists(filePath))
                    {
                        string json = File.ReadAllText(filePath);
                        // Uses default System.Text.Json options, under which property name
                        // matching is case-sensitive.
                        return JsonSerializer.Deserialize<DogSettings?>(json);
                    }
                }
                return null;

            }
            catch (Exception e)
            {
                // Errors are logged and reported as null, so the caller falls back to defaults
                // instead of failing.
                Standard.Logs.LogFactory.Instance.Error("狗：读取试用配置时出错", e);
                return null;
            }
        }
    }
}
