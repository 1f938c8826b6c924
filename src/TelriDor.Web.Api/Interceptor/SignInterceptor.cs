/*
 * Signs the result of an invocation: the three earlier hooks do nothing, and OnInvoked serializes
 * the result payload to JSON and stores its MD5 hash as an uppercase hex string in Sign.
 */
using TelriDor.Web.Api.Dto;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.Web.Api.Interceptor
{
    public class SignInterceptor : IInterceptor
    {
        public void OnParsing(ApiParameter apiParameter)
        {

        }

        public void OnParsed(ApiParameter apiParameter)
        {

        }

        public void OnInvoking(ApiParameter apiParameter)
        {

        }

        public void OnInvoked(ApiResultInfo resultInfo)
        {
            var result = resultInfo as ExecuteResult;
            // Results that are not an ExecuteResult, or that carry no payload, are left unsigned.
            if (result == null || result.Result == null)
            {
                return;
            }

            try
            {
                string json = JsonConvert.SerializeObject(result.Result);
                byte[] bytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(json));
                // For example, hash bytes 0A 1B become "0A-1B" from BitConverter and "0A1B" once
                // the dashes are removed.
                result.Sign = BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
            catch
            {
                // A serialization failure replaces the code and message with the sign error but
                // leaves Result in place.
                result.Code = (int)ApiCode.GenSignError;
                result.Code_Str = ApiCode.GenSignError.ToString();
                result.Msg = "生成签名错误！";
            }
        }
    }
}
