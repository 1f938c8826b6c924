/*
 * Client side of the licence-service protocol. Execute builds one flat string dictionary from the
 * common fields, the request's extra parameters and its JSON content, and may AES-encrypt that
 * content. It then signs the whole dictionary with the client's RSA private key and form-posts it
 * through WebUtils. Finally it deserializes the answer and checks the server's signature before
 * returning it. The request object is read both through IAopRequest and, by reflection, for
 * optional members. All settings are fixed at construction; only the timeout can change later.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 授权服务客户端：由请求对象组装参数，加密内容、签名后提交到服务地址，验签并解析应答
    /// </summary>
    public class DefaultAopClient : IAopClient
    {
        private readonly string serverUrl;
        private readonly string appId;
        /// <summary>
        /// May be null, because the shorter constructor passes null; empty values are neither
        /// signed nor posted.
        /// </summary>
        private readonly string appSecret;
        private readonly string privateKeyPem;
        private readonly string format;
        private readonly string version;
        private readonly string signType;
        private readonly string serverPublicKey;
        private readonly string charset;
        /// <summary>
        /// Shared AES key for request content; when it is empty, content is sent as plain JSON even
        /// if the request asks for encryption.
        /// </summary>
        private readonly string encryptKey;
        private readonly WebUtils webUtils = new WebUtils();

        public DefaultAopClient(string serverUrl, string appId, string privateKeyPem, string format, string version, string signType, string serverPublicKey, string charset, string encryptKey)
            : this(serverUrl, appId, null, privateKeyPem, format, version, signType, serverPublicKey, charset, encryptKey)
        {
        }

        public DefaultAopClient(string serverUrl, string appId, string appSecret, string privateKeyPem, string format, string version, string signType, string serverPublicKey, string charset, string encryptKey)
        {
            this.serverUrl = serverUrl;
            this.appId = appId;
            this.appSecret = appSecret;
            this.privateKeyPem = privateKeyPem;
            this.format = format;
            this.version = version;
            this.signType = signType;
            this.serverPublicKey = serverPublicKey;
            this.charset = charset;
            this.encryptKey = encryptKey;
        }

        public void SetTimeout(int timeout)
        {
            webUtils.Timeout = timeout;
        }

        /// <summary>
        /// Posts to {serverUrl}{api name with '.' as '/'}/. A refused or failed call throws AopException; an
        /// answer with Code 0 must carry a sign over its content that checks with the server's public key,
        /// else it throws too.
        /// </summary>
        public T Execute<T>(IAopRequest<T> request) where T : AopResponse
        {
            string apiName = request.GetApiName().Trim();
            var parameters = new AopDictionary();
            parameters.Add("app_id", appId);
            parameters.Add("app_secret", appSecret);
            parameters.Add("method", apiName);
            parameters.Add("format", format);
            parameters.Add("charset", charset);
            parameters.Add("sign_type", signType);
            // Local time with second precision; it is part of the signed text.
            parameters.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            parameters.Add("version", version);
            parameters.Add("api_version", request.GetApiVersion());
            parameters.Add("terminal_type", Call<string>(request, "GetTerminalType"));
            parameters.Add("terminal_info", Call<string>(request, "GetTerminalInfo"));
            var extra = Call<IDictionary<string, string>>(request, "GetParameters");
            if (extra != null)
            {
                foreach (var item in extra)
                {
                    // Indexer assignment lets a request's extra parameters replace the common ones
                    // above, for example its own "version".
                    parameters[item.Key] = item.Value;
                }
            }
            AopObject model = Call<AopObject>(request, "GetContentModel");
            if (model != null)
            {
                string bizContent = JsonConvert.SerializeObject(model);
                // Call<bool> returns false for a request without GetNeedEncrypt, so such content
                // is never encrypted.
                if (Call<bool>(request, "GetNeedEncrypt") && !string.IsNullOrEmpty(encryptKey))
                {
                    // The content travels AES-encrypted; the AES key goes to the server encrypted with its public key.
                    bizContent = Encrypt.AesEncrypt(bizContent, encryptKey);
                    parameters.Add("encrypt_type", "AES");
                    parameters.Add("encrypt_key", EncryptKeyForServer());
                }
                parameters.Add("biz_content", bizContent);
            }
            // Signing happens after every other field is in, and the sign itself is added
            // afterwards, so it covers all posted fields except itself.
            string sign = SignRequest(parameters);
            if (sign != null)
            {
                parameters.Add("sign", sign);
            }

            // The API name maps to a path: apiName "a.b.c" with charset "utf-8" gives serverUrl +
            // "a/b/c/?charset=utf-8".
            string url = string.Format("{0}{1}/?charset={2}", serverUrl, apiName.Replace('.', '/'), charset);
            string body = webUtils.DoPost(url, parameters, charset);

            T response;
            try
            {
                response = JsonConvert.DeserializeObject<T>(body);
            }
            catch (Exception ex)
            {
                throw new AopException(-1, "授权服务应答无法解析：" + ex.Message);
            }
            if (response == null)
            {
                throw new AopException(-1, "授权服务应答为空");
            }
            // When IsError is true the check is skipped and the answer is returned unchecked.
            // Otherwise Content and Sign are verified against serverPublicKey with the configured
            // charset and sign type.
            if (!response.IsError && !Signature.RSACheckContent(response.Content, response.Sign, serverPublicKey, charset, signType, false))
            {
                throw new AopException(-1, "授权服务应答验签失败");
            }
            return response;
        }

        /// <summary>
        /// The request is signed with the client's private key; a key that can't be read leaves it unsigned,
        /// and the server then refuses it.
        /// </summary>
        private string SignRequest(IDictionary<string, string> parameters)
        {
            try
            {
                // GetSignContent sorts and joins the parameters, so the same fields give the same
                // sign whatever their insertion order. Only AopException, which ReadPrivateKey
                // raises for an unreadable key, is caught here.
                return Signature.RSASignCharSet(Signature.GetSignContent(parameters), privateKeyPem, charset, false, signType);
            }
            catch (AopException ex)
            {
                LogUtils.Debug("授权请求未签名：" + ex.ErrorMsg, null);
                return null;
            }
        }

        private string EncryptKeyForServer()
        {
            using (RSA rsa = RSA.Create())
            {
                // The server key is read as Base64 SubjectPublicKeyInfo. The AES key's UTF-8 bytes
                // are encrypted with PKCS#1 v1.5 padding and returned as Base64.
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(serverPublicKey), out _);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(encryptKey), RSAEncryptionPadding.Pkcs1));
            }
        }

        /// <summary>
        /// The request classes hold these members beside IAopRequest; a request without one gives the default.
        /// </summary>
        private static TResult Call<TResult>(object request, string methodName)
        {
            // Only public instance methods without parameters are found. The result is cast
            // directly, so a member that returns another type throws InvalidCastException.
            var method = request.GetType().GetMethod(methodName, Type.EmptyTypes);
            if (method == null)
            {
                return default(TResult);
            }
            return (TResult)method.Invoke(request, null);
        }
    }
}
