/*
 * Builds the signed header set shared by every request class. Each call produces a fresh timestamp
 * and random number, so headers must be rebuilt per request and not reused.
 */
using Mibenia.Ralvoria.SDK.Nfx40.Common;
using System;
using System.Collections.Generic;

namespace Mibenia.Ralvoria.SDK.Nfx40.Impl
{
    /// <summary>
    /// 基础请求
    /// </summary>
    public abstract class BaseRequest
    {
        /// <summary>
        /// 获取请求头参数
        /// </summary>
        /// <param name="appKey">应用管理颁发的AppKey</param>
        /// <param name="appSecret">应用管理颁发的AppSecret</param>
        /// <param name="token">凭证</param>
        /// <param name="token_type">凭证类型</param>
        /// <returns>请求头参数字段</returns>
        protected Dictionary<string, string> GetHeaderDic(string appKey, string appSecret, string token = null, string token_type = "Bearer")
        {
            long time = CommonMethod.ConvertDateTimeInt(DateTime.Now);
            // The random value lies in 0 to 99,999,999, the exclusive upper bound of Next.
            int rnd = new Random(Guid.NewGuid().GetHashCode()).Next(100000000);
            // The signature is the MD5 of key, secret, time and random concatenated with no
            // separators. For example, key "k", secret "s", time 1000 and random 42 hash the
            // string "ks100042". The server needs the same Time and Random headers to recompute
            // it.
            var sig = CommonTools.EncryptMD5($"{appKey}{ appSecret }{ time }{ rnd }");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Sig", sig);
            dic.Add("AppId", appKey);
            dic.Add("Time", time.ToString());
            dic.Add("Random", rnd.ToString());
            // A null or blank token leaves Authorization out entirely. Otherwise the type and
            // token are joined with one space, as in "Bearer abc".
            if(!string.IsNullOrWhiteSpace(token))
                dic.Add("Authorization", token_type + " " + token);
            return dic;
        }
    }
}
