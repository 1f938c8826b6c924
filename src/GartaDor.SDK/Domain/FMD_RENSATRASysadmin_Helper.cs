/*
 * Converts between the stored licence row, the licence server's answer and the decrypted licence
 * content. Rows read from the database become models, with defaults for absent columns. A server
 * answer becomes a model ready for FMD_RENSATRASysadminOper.WriteRensatraSysAdmin.
 */
using System;
using Galbenia.Web.Script;
using GartaDor.SDK.Entitys;

namespace GartaDor.SDK.Domain
{
    /// <summary>
    /// 本地授权记录与授权内容之间的转换
    /// </summary>
    internal class FMD_RENSATRASysadmin_Helper
    {
        internal static DogInfoModel ConvertToDogInfoModel(string sContent)
        {
            return sContent.ToObject<DogInfoModel>();
        }

        internal static FMD_RENSATRASysadmin_Model ConvertToRENSATRASysadmin(IHashObject hash)
        {
            // Keys are looked up by lowercase column name, and a missing column takes the given
            // default. For example, ApiVersion becomes "1.0" and CreateUtcTime becomes
            // DateTime.MinValue. The createtime column feeds CreateUtcTime.
            return new FMD_RENSATRASysadmin_Model
            {
                ID = hash.GetValue<int>("id", 0),
                CompanyID = hash.GetValue<long>("companyid", 0),
                ProductTag = hash.GetValue<string>("producttag", ""),
                DogNumber = hash.GetValue<string>("dognumber", ""),
                EncryRegisterCode = hash.GetValue<string>("encryregistercode", ""),
                Token = hash.GetValue<string>("token", ""),
                Aes = hash.GetValue<string>("aes", ""),
                Content = hash.GetValue<string>("content", ""),
                Sign = hash.GetValue<string>("sign", ""),
                Body = hash.GetValue<string>("body", ""),
                LicenseType = hash.GetValue<int>("licensetype", 0),
                ApiVersion = hash.GetValue<string>("apiversion", "1.0"),
                ClientVersion = hash.GetValue<string>("clientversion", ""),
                IsTryOut = hash.GetValue<int>("istryout", 0),
                IsOffline = hash.GetValue<int>("isoffline", 0),
                CreateUtcTime = hash.GetValue<DateTime>("createtime", DateTime.MinValue)
            };
        }

        /// <summary>
        /// The record of a server answer; isUpdate marks one written by a refresh rather than an activation.
        /// </summary>
        internal static FMD_RENSATRASysadmin_Model ConvertToRENSATRASysadmin(DogInfoResponse response, bool isUpdate)
        {
            // CompanyID is not taken from the answer, yet WriteRensatraSysAdmin keys its upsert on
            // it, so it must be set before this model is written. IsTryOut is always 0 here, and
            // CreateUtcTime is the current UTC time.
            return new FMD_RENSATRASysadmin_Model
            {
                ProductTag = response.ProductTag,
                DogNumber = response.DogNumber,
                EncryRegisterCode = response.EncryptRegisterCode,
                Token = response.Token,
                Aes = response.AesKey,
                Content = response.Content,
                Sign = response.Sign,
                Body = response.Body,
                LicenseType = response.LicenseType,
                ApiVersion = response.ApiVersion,
                IsTryOut = 0,
                CreateUtcTime = DateTime.UtcNow
            };
        }
    }
}
