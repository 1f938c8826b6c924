/*
 * Verifies a DogResponse token in three steps: it rebuilds the signed field set, turns it into
 * content with SignUtils.GetSignContent, and checks that content against Token using an RSA public
 * key.
 */
using System.Collections.Generic;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Extensions;
using JalviTec.DogSdk.Dtos;

namespace JalviTec.DogClient.Utils
{
    internal static class SignContent
    {
        public static bool Validate(DogResponse tokenModel, string uuid, string dbGuid)
        {
            // Unlike DogUtils.SignCheck, there is no early return for an empty Token, and a null
            // tokenModel throws inside AppendItems.
            return SignUtils.RSACheckContent(
                contentItems: SignUtils.GetSignContent(items: AppendItems(tokenModel, uuid, dbGuid), ""),
                sign: tokenModel.Token,
                "YOUR_TOKEN_RSA_PUBLIC_KEY",
                "utf-8",
                "RSA2"
            );
        }

        private static IDictionary<string, string> AppendItems(DogResponse tokenModel, string uuid, string dbGuid)
        {
            // Dates are formatted to second precision so the rebuilt content lines up with what
            // was signed; StopExpireTime goes through ToEmptyString instead.
            string isoDateExpiryTime = tokenModel.ExpiringTime.ToDateFormat("yyyy-MM-dd HH:mm:ss");
            string isoDateServerExpriryTime = tokenModel.ServerExpiringTime.ToDateFormat("yyyy-MM-dd HH:mm:ss");
            string isoDateStopExpriryTime = tokenModel.StopExpireTime.ToEmptyString("yyyy-MM-dd HH:mm:ss");
            string isoDateScanCheckUtcTime = tokenModel.ScanCheckUtcDate.ToDateFormat("yyyy-MM-dd HH:mm:ss");

            // uuid and dbGuid are lowercased and trimmed, and isoffline is "1" only when ScanDay
            // is 999 or more.
            Dictionary<string, string> items = new();
            items.Add("dognumber", tokenModel.DogNo);
            items.Add("registercode", tokenModel.EncryptRegisterCode);
            items.Add("usercount", tokenModel.UserCount.ToEmptyString());
            items.Add("accountnum", tokenModel.MaxAccountNum.ToEmptyString());
            items.Add("active", tokenModel.ActiveNum.ToEmptyString());
            items.Add("uuid", uuid.ToLowerTrim());
            items.Add("dbguid", dbGuid.ToLowerTrim());
            items.Add("scanday", tokenModel.ScanDay.ToEmptyString());
            items.Add("isoffline", (tokenModel.ScanDay >= 999) ? "1" : "0");
            items.Add("scancheckdate", isoDateScanCheckUtcTime);
            items.Add("buyall", tokenModel.BuyAll.ToEmptyString());
            items.Add("producttag", tokenModel.ProductTag.ToEmptyString());
            items.Add("expiringtime", isoDateExpiryTime);
            items.Add("serverexpiringtime", isoDateServerExpriryTime);
            items.Add("isstop", tokenModel.IsStop.ToEmptyString());
            items.Add("stopexpiretime", isoDateStopExpriryTime);
            return items;
        }
    }
}
