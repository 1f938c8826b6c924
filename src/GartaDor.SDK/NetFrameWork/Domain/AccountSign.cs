/*
 * Builds an RSA2 signature over a list of system data entries. Names are lower-cased and trimmed
 * into an ApiDictionary, turned into a signing string by Signature.GetSignContent, and signed with
 * utf-8.
 */
using GartaDor.SDK.Util;
using System;
using System.Collections.Generic;
using System.Web;
using GartaDor.SDK.DogModules;

namespace GartaDor.SDK.NetFrameWork.Domain
{
    public class AccountSign
    {
        internal static string CreateSign(IList<GartaDor.SDK.Domain.  Sys_SysData> sysDataList)
        {
             
            ApiDictionary apiDic = new ApiDictionary();
            foreach (var one in sysDataList)
            {
                // A name already in the dictionary stops signing with AopException code -1 instead
                // of overwriting the value.
                if (apiDic.ContainsKey(one.SubName)) { throw new AopException(-1, "键值重复"); }
                apiDic.Add(one.SubName.ToLower().Trim(), one.SubValue);
            }
            var signStr = GartaDor.SDK.Util.Signature.GetSignContent(apiDic);
            return Signature.RSASignCharSet(signStr, "<RSA_PRIVATE_KEY>", "utf-8", false, "RSA2");
        }
    }
}
