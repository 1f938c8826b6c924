/*
 * Checks a dongle license token by rebuilding the signed license content and verifying its RSA
 * signature. Check_V30 gathers the dog model's fields, the app identity for the master database
 * and the database GUID into a dictionary. Signature.GetSignContent turns that dictionary into
 * sign content, which is checked against the token using the embedded public key.
 */
using GartaDor.SDK;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Util;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace GartaDor.SDK
{
    /// <summary>
    /// 加密狗签名验证
    /// </summary>
    public static class DogSignCheck
    {
        #region Private Methods

        /// <summary>
        /// V3.0版本加密狗签名验证
        /// </summary>
        internal static bool Check_V30(string dbGuid, string masterdbName, string token, DogInfoModel dogModel)
        {
            // The app identity is part of the signed content, so a token only validates for this
            // master database's identity.
            string appId = AppIdentity.Get(masterdbName);
            // Each key name and value format here, such as the FormatLongCN end date, must match
            // what was signed, or every existing token fails.
            bool signCheck = Signature.RSACheckContent(
                Signature.GetSignContent(new Dictionary<string, string>
                {
                    ["dognumber"] = dogModel.DogNumber,
                    ["registercode"] = dogModel.EncryptRegisterCode,
                    ["allowusercount"] = dogModel.AllowUserCount.ToString(),
                    ["accountnumber"] = dogModel.AccountNumber.ToString(),
                    ["uuid"] = appId,
                    ["dbguid"] = dbGuid,
                    ["endtime"] = dogModel.EndDate.FormatLongCN(),
                    ["scancheckdate"] = dogModel.ScanCheckDate,
                    ["buyall"] = dogModel.BuyAll.ToString()
                }),
                token,
                "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAsy3Nj4qCsJNafLQh2UMRoQ4o+BYmwyetkn2VM2utK8P30LEDIT3Z1MVTVaPrjsyV34OxWimi3j/GRqnwzLXhZ6bn/eyhLD6EJFfUv6raeKA/m2tCOVnFJscf61JsJfRKKRHNELPOr2zhk1TpcVqXN7ZuGd+as4SVmbCKUWvlApza9Yi+9DBw3pWaXN9qNWVSu6Ztawb2wa+IBuKsbC5dnJijqUGIvM2JK3UTByeQX8dyAHZL6I2cg+5vEPHzS5zgjK0Bhuh9eFIPffp0iEgA+BGH3aYaSZnGKe8GhTEY3OpS9RZchnJG1AXN81ll4CL70urx/YdNKTDQRnLi5e6ELQIDAQAB",
                "utf-8",
                "RSA2",
                false);
            return signCheck;
        }
        #endregion
    }
}
