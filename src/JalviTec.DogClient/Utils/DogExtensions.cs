/*
 * Turns stored or received dog records into DogInfoWithProduct objects and provides the crypto and
 * lookup helpers they need. Stored entity content goes through four steps: it is AES-decrypted
 * with a 128-bit key, RSA-verified against its Sign, deserialized to DogResponse and mapped by
 * DogResponseConvert. When nothing is registered, NotRegisterInitData builds a trial record from
 * company info and DogConfig instead. Register codes use a separate 256-bit AES key in both
 * directions. GetDirValue reads typed values from loosely typed dictionaries and shares a
 * TypeConverter cache across calls.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System;
using System.Linq;

using JalviTec.DogSdk.Dtos;
using JalviTec.DogClient.Dtos;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Encrypt.AES;
using JalviTec.Standard.Extensions;
using TelriDor.Common.Encrypt.RSA;

namespace JalviTec.DogClient.Utils
{
    internal static class DogExtensions
    {
        internal const string DBGUID_AESKey = "YOUR_DBGUID_AES_KEY";
        /// <summary>
        /// registerCode加解密的key
        /// </summary>
        internal const string registerCode_AESKey = "YOUR_REGISTER_CODE_AES_KEY";

        /// <summary>
        /// 未注册初始化数据
        /// </summary>
        internal static DogInfoWithProduct NotRegisterInitData(this IMasterConfiguration account)
        { 
            // A missing company record is replaced by one whose dates are DateTime.MaxValue, so
            // the trial does not expire on date grounds. Null dates on an existing record get the
            // same MaxValue treatment in the next lines.
            var companyInfo = DogService.QueryCompanyInfo(account);
            companyInfo ??= new() { ExpireDate = DateTime.MaxValue, ServerExpireDate = DateTime.MaxValue }; 
            var config = DogConfig.Get(account.IsSaas);
            var tExpireTime = companyInfo.ExpireDate ?? DateTime.MaxValue;
            var tServerExpireTime = companyInfo.ServerExpireDate ?? DateTime.MaxValue;

            // The trial record is marked IsTryOut, with RegFlag 0 and empty identity strings.
            // UserCount takes the company's count only when it is above zero, so 0 or a negative
            // count falls back to config.UserCount.
            return new()
            {
                ActiveNum = config.ActiveNum,
                MaxAccountNum = config.MaxAccountNum,
                CompanyName = "",
                DogNo = "",
                EncryptRegisterCode = "",
                ExpiringTime = tExpireTime,
                ServerExpiringTime = tServerExpireTime,
                IsTryOut = true,
                LicenseType = config.LicenseType, 
                RegFlag = 0,
                RegTime = DateTime.MinValue.FormatCN(),
                Token = "",
                UserCount = companyInfo.UserCount > 0 ? companyInfo.UserCount : config.UserCount,
                Limit = config.Limit,
                Options = string.Empty,
            };
        }

        internal static DogInfoWithProduct DogResponseConvert(DogResponse dogResponse)
        {
            // Values are copied field for field, with three exceptions: IsTryOut is forced false,
            // the three date fields are formatted as yyyy-MM-dd HH:mm:ss with a missing value
            // shown as DateTime.MinValue, and Limit is deserialized into a DogLimit.
            return new()
            {
                MaxAccountNum = dogResponse.MaxAccountNum,
                ActiveNum = dogResponse.ActiveNum,
                CompanyName = dogResponse.CompanyName,
                DogNo = dogResponse.DogNo,
                EncryptRegisterCode = dogResponse.EncryptRegisterCode,
                ExpiringTime = dogResponse.ExpiringTime.FormatCN("yyyy-MM-dd HH:mm:ss", nullValue: DatetimeNullValue.MinValue),
                IsTryOut = false,
                LicenseType = dogResponse.LicenseType,
                RegFlag = dogResponse.RegFlag,
                RegTime = dogResponse.RegTime,
                ServerExpiringTime = dogResponse.ServerExpiringTime.FormatCN("yyyy-MM-dd HH:mm:ss", nullValue: DatetimeNullValue.MinValue),
                Token = dogResponse.Token,
                UserCount = dogResponse.UserCount,
                Limit = dogResponse.Limit.ToObject<DogLimit>(),
                Options = dogResponse.Options,
                BuyAll = dogResponse.BuyAll,
                IsStop = dogResponse.IsStop,
                StopExpireTime = dogResponse.StopExpireTime,
                StopReason = dogResponse.StopReason,
                CreateUtcTime = dogResponse.CreateUtcTime,
                SaleTime = dogResponse.SaleTime,
                LimitDay = dogResponse.LimitDay,
                ScanCheckUtcDate = dogResponse.ScanCheckUtcDate.FormatCN("yyyy-MM-dd HH:mm:ss", nullValue: DatetimeNullValue.MinValue),
                ScanDay = dogResponse.ScanDay,
            };
        }

        public static DogInfoWithProduct ToDogInfo(this JalviTec.DogClient.Entitys.FMD_RENSATRASysadminEntity entity)
        {
            // Null comes back for a null entity, a signature mismatch or content that deserializes
            // to null, so callers can treat any null as an unusable record.
            if (entity == null) return null;
            var decryptData = DescryptContent(entity.Content);

            // The signature is checked over the decrypted plaintext, not the stored ciphertext, so
            // Sign must have been made from the decrypted JSON.
            if (!RSAUtils.Verify(decryptData, entity.Sign, "YOUR_DATA_RSA_PUBLIC_KEY", RSAType.RSA2))
                return null;

            DogResponse dogResponse = decryptData.ToObject<DogResponse>();
            if (dogResponse == null) return null;
            return DogResponseConvert(dogResponse);
        }

        public static bool VerifyData(this string encryData, string sign)
        {
            var tokenInfo = JalviTec.Standard.Encrypt.AES.AESUtils.Descrypt(encryData, "YOUR_CONTENT_AES_KEY", "");
            // Empty decrypted content together with an empty sign is accepted as valid without any
            // RSA check.
            if (string.IsNullOrWhiteSpace(tokenInfo) && string.IsNullOrWhiteSpace(sign))
                return true;

            var tSigned = RSAUtils.VerifyData(tokenInfo, sign, "YOUR_DATA_RSA_PUBLIC_KEY", "SHA256", "utf-8");
            // The failed-check condition and the sign-error code are passed to Ext.Throw before
            // the result is returned.
            Ext.Throw(!tSigned, JalviTec.DogClient.Constants.ErrorCodes.Dog_Data_Sign_Is_Error); 
            return tSigned; 
        }

        /// <summary>
        /// 获取指定键的值，支持key/Key忽略大小写
        /// </summary>
        internal static T GetDirValue<T>(
            this IDictionary<string, object> dictionary,
            string key,
            T defaultValue = default,
            bool ignoreCase = false,
            bool throwOnError = false)
        {
            // 参数校验
            if (dictionary == null)
            {
                // A null dictionary yields defaultValue unless throwOnError is set. Missing keys
                // and failed conversions below follow the same pattern.
                if (throwOnError) throw new ArgumentNullException(nameof(dictionary));
                return defaultValue;
            }

            // 处理忽略大小写情况
            string actualKey = ignoreCase
                ? dictionary.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
                : key;

            // 检查键是否存在
            if (actualKey == null || !dictionary.TryGetValue(actualKey, out var value))
            {
                // With ignoreCase set, the first case-insensitive match in enumeration order wins,
                // so a dictionary holding both key and Key gives no fixed pick. A null key ends up
                // here in either mode.
                if (throwOnError) throw new KeyNotFoundException($"键 '{key}' 不存在");
                return defaultValue;
            }

            // 处理null和DBNull
            if (value == null || value is DBNull)
                return defaultValue;

            // 获取目标类型（处理Nullable<T>）
            Type targetType = typeof(T);
            // Nullable<T> is unwrapped so the conversion targets the inner type. For example, int?
            // converts as int and the boxed int is then cast to int?.
            Type underlyingType = targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>)
                ? Nullable.GetUnderlyingType(targetType)!
                : targetType;

            // 应用特殊类型转换
            value = ApplySpecialTypeConversion(value, underlyingType);

            // 类型已匹配直接返回
            if (value.GetType() == underlyingType || underlyingType.IsAssignableFrom(value.GetType()))
                return (T)value;

            // 尝试类型转换
            try
            {
                // 处理枚举
                if (underlyingType.IsEnum)
                    return (T)Enum.ToObject(underlyingType,
                        Convert.ChangeType(value, Enum.GetUnderlyingType(underlyingType)));

                // 使用类型转换器
                if (!_converterCache.TryGetValue(underlyingType, out var converter))
                {
                    // Converters are created once per type and kept in _converterCache for both
                    // the target and the source type.
                    converter = TypeDescriptor.GetConverter(underlyingType);
                    _converterCache[underlyingType] = converter;
                }
                // The order is target ConvertFrom, then source ConvertTo, then Convert.ChangeType,
                // with enums handled before all three. For example, the string "2" into an
                // int-based enum becomes 2 through Convert.ChangeType, then Enum.ToObject.
                if (converter.CanConvertFrom(value.GetType()))
                    return (T)converter.ConvertFrom(value);

                // 使用对象方法转换
                Type sourceType = value.GetType();
                if (!_converterCache.TryGetValue(sourceType, out var sourceConverter))
                {
                    sourceConverter = TypeDescriptor.GetConverter(sourceType);
                    _converterCache[sourceType] = sourceConverter;
                }
                if (sourceConverter.CanConvertTo(underlyingType))
                    return (T)sourceConverter.ConvertTo(value, underlyingType);

                // 使用Convert类
                return (T)Convert.ChangeType(value, underlyingType);
            }
            catch (Exception ex)
            {
                // A conversion exception is wrapped in InvalidCastException only when throwOnError
                // is set; otherwise it is swallowed and defaultValue is returned.
                if (throwOnError)
                    throw new InvalidCastException($"无法将键 '{key}' 的值 '{value}' 转换为类型 {typeof(T)}", ex);
            }

            return defaultValue;
        }

        #region 私有辅助方法 
        // 类型转换器缓存
        private static readonly ConcurrentDictionary<Type, TypeConverter> _converterCache = new();

        /// <summary>
        /// 应用特殊类型转换（参考SqlSugar）
        /// </summary>
        private static object ApplySpecialTypeConversion(object value, Type targetType)
        {
            // 处理 bool 类型转换
            if (targetType == typeof(bool))
            {
                // Only a boxed int is mapped: 1 becomes true and any other int, such as 0 or 2,
                // becomes false. An empty string becomes false, while a long or a non-empty string
                // is left for the converters.
                if (value is int intValue)
                    return intValue == 1;
                else if (value is string strValue && string.IsNullOrEmpty(strValue))
                    return false;
            }
            // 处理 int 类型转换
            else if (targetType == typeof(int))
            {
                // An empty string targeting int becomes 0 rather than failing conversion;
                // whitespace is not treated as empty.
                if (value is string strValue && string.IsNullOrEmpty(strValue))
                    return 0;
            }

            return value;
        }
        #endregion

        private static string DescryptContent(string encryContent)
        {
            return encryContent.ToAesDescrypt("YOUR_CONTENT_AES_KEY", "", AESUtils.AesKey_Size.Size128);
        }

        internal static DogResponse DescryptContent(this JalviTec.DogClient.Entitys.FMD_RENSATRASysadminEntity entity)
        {
            if (entity == null)
                return null;
            return DescryptContent(entity.Content).ToObject<DogResponse>();
        }

        public static string ToAesRegisterCode(this string registerCode)
        {
            // Register codes use their own key at 256-bit size, so their ciphertext cannot be read
            // through the 128-bit content path.
            return registerCode.ToAesEncrypt(registerCode_AESKey, "", AESUtils.AesKey_Size.Size256);
        }

        public static string ToDeAesRegisterCode(this string registerCode)
        {
            // Null or empty input returns an empty string instead of reaching the decryptor.
            if (string.IsNullOrEmpty(registerCode))
                return string.Empty;
            return registerCode.ToAesDescrypt(registerCode_AESKey, "", AESUtils.AesKey_Size.Size256);
        }
    }
}
