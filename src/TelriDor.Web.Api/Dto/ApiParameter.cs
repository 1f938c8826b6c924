/*
 * Builds the request parameter object from the posted form fields of an HTTP request. The
 * constructor reads each field by a lower-case key and applies defaults for the encryption type
 * and the encryption flag. It lower-cases the method name and splits it into an ApiMethodInfo.
 * ApiInfo, ValidationResult and MethodDescriptor are not set by the constructor, and read-only
 * aliases expose some values under a second name.
 */
using TelriDor.Web.Api.Exceptions;
using TelriDor.Web.Api.Validation;
using TelriDor.Web.Api.Descriptor;
using System;
using System.Collections.Specialized;
using System.Web;

namespace TelriDor.Web.Api.Dto
{
    /// <summary>
    /// 客户端请求参数
    /// </summary>
    [Serializable]
    public class ApiParameter
    {


        /// <summary>
        /// 返回格式（json、xml）
        /// </summary>
        public string Format { get; set; } = "json";

        /// <summary>
        /// 请求使用的编码格式，如utf-8,gbk,gb2312等
        /// </summary>
        public string Charset { get; set; } = "utf-8";

        /// <summary>
        /// 加密方式
        /// </summary>
        public string EncryType { get; set; } = "AES";

        /// <summary>
        /// 是否加密
        /// </summary>
        public bool IsEncry { get; set; } = true;

        public int IsSaas { get; set; }//登录来源, 1 saas, 0 aes

        /// <summary>
        /// 请求Body参数类型(multipart/form-data)
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 时间戳，单位：毫秒
        /// </summary>
        public string Timestamp { get; set; }

        /// <summary>
        /// http请求方法
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// Starts as an empty ApiInfoDto, so it is non-null right after construction until
        /// something assigns it.
        /// </summary>
        public ApiInfoDto ApiInfo { get; set; } = new ApiInfoDto();

        /// <summary>
        /// 向服务端申请的AppID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 向服务端申请的AppSecret
        /// </summary>
        public string AppKey { get; set; }

        /// <summary>
        /// AES秘钥
        /// </summary>
        public string AESKey { get; set; }

        /// <summary>
        /// 请求使用的协议版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 签名算法类型，目前支持RSA
        /// </summary>
        public string SignType { get; set; }

        /// <summary>
        /// 签名值
        /// </summary>
        public string Sign { get; set; }


        /// <summary>
        ///  业务请求参数的集合，JSON格式。当加密方式为AES时Content仅作为业务参数使用，方法签名需用Body
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 主干content，验签使用
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 权限 Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Starts empty and is replaced in the constructor by a parsed ApiMethodInfo only when a
        /// method name was posted.
        /// </summary>
        public ApiMethodInfo ApiMethod { get; set; } = new ApiMethodInfo();

        /// <summary>
        /// Holds the request's HTTP verb, copied from HttpRequest.HttpMethod.
        /// </summary>
        public string MethodType { get; set; }

        /// <summary>
        /// Read from the userid form field; a missing field gives 0.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// API校验结果
        /// </summary>
        public ValidationResult ValidationResult { get; set; }

        /// <summary>
        /// 调用的方法全名，同MethodName
        /// </summary>
        public string MethodPath => MethodName;

        /// <summary>
        /// Read-only alias of AppID that differs only in casing.
        /// </summary>
        public string AppId => AppID;

        /// <summary>
        /// 请求传入的应用程序密钥，同AppKey
        /// </summary>
        public string AppSecret => AppKey;

        /// <summary>
        /// 解析后的调用方法
        /// </summary>
        public ApiMethodDescriptor MethodDescriptor { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// 账套名称
        /// </summary>
        public string AccountName { get; set; }

        public ApiParameter(HttpRequest request)
        {

            var form = request.Form;

            if (form == null)
            {
                ApiCode.ArgsError.ThrowExcption("Api缺少必要的请求参数");
            }


            this.Sign = form["sign"];
            // A missing, blank or unconvertible encrytype value falls back to "AES".
            EncryType = GetValue<string>(form, "encrytype", "AES");
            IsEncry = convertToIsEncry(form);
            AppID = form["appid"];
            // appkey takes precedence and appsecret is the fallback field name. When both are
            // missing an empty string is stored, so AppKey is not null after construction.
            AppKey = form["appkey"] ?? form["appsecret"] ?? "";
            MethodName = getMethodName(form);

            Version = form["version"];
            SignType = form["signtype"];
            Timestamp = form["timestamp"];

            ContentType = request.ContentType;
            Content = form["content"];

            MethodType = request.HttpMethod;
            Token = form["token"];
            AESKey = form["aeskey"];
            CompanyName = form["companyname"];
            AccountName = form["accountname"];

            // Convert.ToInt32 returns 0 for a null string but throws on non-numeric text, which
            // aborts the whole constructor.
            UserId = Convert.ToInt32(form["userid"]);

            // Without a method name ApiMethod keeps its empty default and no path parsing happens.
            if (MethodName != null)
            {
                this.ApiMethod = new ApiMethodInfo(MethodName);
            }

        }




        /// <summary>
        /// Only "1" or "true", in any case and trimmed, give true. Any other non-blank value, such
        /// as "yes" or "0", gives false, and a blank or missing isencry field gives the default
        /// true.
        /// </summary>
        private bool convertToIsEncry(NameValueCollection apiParameter)
        {
            return GetValue<Boolean>(apiParameter, "isencry", true);
        }

        /// <summary>
        /// The methodname field wins over method. The result is lower-cased, so "Order.Get" becomes
        /// "order.get", and it is null when neither field is present.
        /// </summary>
        private string getMethodName(NameValueCollection apiParameter)
        {
            var methodName = (apiParameter["methodname"]
                   ?? apiParameter["method"])?.ToLower();
            return methodName;
        }

        /// <summary>
        /// Returns defaultValue for a missing or whitespace-only value and whenever conversion
        /// throws. bool is handled separately so that "1" counts as true, because
        /// Convert.ChangeType alone rejects "1" for bool. Other types go through
        /// Convert.ChangeType, so "12" as int gives 12 and "abc" as int gives the default.
        /// </summary>
        private T GetValue<T>(NameValueCollection items,
                             string key,
                             T defaultValue)
        {
            try
            {
                var value = items[key];
                if (string.IsNullOrWhiteSpace(value))
                {
                    return defaultValue;
                }

                if (typeof(T) == typeof(bool))
                {
                    value = value.ToLower().Trim();
                    return (T)Convert.ChangeType((value == "1" || value == "true"), typeof(T));
                }
                return (T)Convert.ChangeType(value, typeof(T));

            }
            catch
            {
                return defaultValue;
            }
        }

    }
}
