/*
 * Checks a license token by rebuilding the signed fields from a SignContentEntity and verifying
 * the token against them with an RSA public key embedded in the code. Callers either pass a ready
 * entity with a dbGuid and uuid, or pass a DogInfoModel. In the second case the entity is built
 * from the model, and the UUID is derived from the master database name of the current connection.
 * The apiVersion string picks the field set: "1.0" signs six trimmed license fields plus uuid and
 * dbguid. Any other value, including the empty default, signs untrimmed fields plus end time, scan
 * check date and the buy-all flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

using GartaDor.SDK.Entitys;
using GartaDor.SDK.Util;


namespace GartaDor.SDK.Sign
{
    /// <summary>
    /// 签名验证
    /// </summary>
    internal class SignContent
    {
        /// <summary>
        /// Writes DBGuid and UUID into the caller's entity in place, so the entity keeps those
        /// values after the call returns.
        /// </summary>
        internal static bool Validate(string token,string dbGuid,string uuid,SignContentEntity entity,string apiVersion="")
        {
            entity.DBGuid = dbGuid;
            entity.UUID = uuid;
            return Validate(token, entity, apiVersion);
        }

        internal static bool Validate(string token, string dbGuid, DogInfoModel dogModel, string apiVersion="")
        {
            var connection = ConnectionHelper.GetConnectionEntity();
            string masterDBName = connection.DBName;

            var entity = new SignContentEntity().Convert(dogModel);

            entity.UUID = AppIdentity.GetUUID(masterDBName);
            entity.DBGuid = dbGuid;

            return  Validate(token,entity,apiVersion);
        }


        internal static bool Validate(string token,SignContentEntity entity,string apiVersion="")
        {
            // Only the exact string "1.0" selects the older field set; null, empty or any other
            // version goes to rsaV20.
            if (apiVersion == "1.0")
                return rsaV10(token, entity);


            return rsaV20(token, entity);
        }

        private static bool rsaV10(string token,SignContentEntity entity)
        {
            var param = new Dictionary<string, string>();

            // Every value is trimmed, so a null string field such as DogNumber throws
            // NullReferenceException before any verification runs.
            param.Add("dognumber", entity.DogNumber.Trim());
            param.Add("registercode", entity.EncryptRegisterCode.Trim());
            param.Add("allowusercount", entity.AllowUserCount.ToString().Trim());
            param.Add("accountnumber", entity.AccountNumber.ToString().Trim());
            param.Add("scancheckdate", entity.ScanCheckDate.Trim());
            param.Add("producttag", entity.ProductTag.ToString().Trim());

            param.Add("uuid", entity.UUID);
            param.Add("dbguid", entity.DBGuid);

            // The key names and values must match those used when the token was signed, because
            // the signature covers this content.
            string content = Signature.GetSignContent(param);
            // Verifies the token as an "RSA2" signature over the UTF-8 content under the embedded
            // public key; the result is the method's only output.
            bool success = Signature.RSACheckContent(content,
                                                        token,
                            "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAsy3Nj4qCsJNafLQh2UMRoQ4o+BYmwyetkn2VM2utK8P30LEDIT3Z1MVTVaPrjsyV34OxWimi3j/GRqnwzLXhZ6bn/eyhLD6EJFfUv6raeKA/m2tCOVnFJscf61JsJfRKKRHNELPOr2zhk1TpcVqXN7ZuGd+as4SVmbCKUWvlApza9Yi+9DBw3pWaXN9qNWVSu6Ztawb2wa+IBuKsbC5dnJijqUGIvM2JK3UTByeQX8dyAHZL6I2cg+5vEPHzS5zgjK0Bhuh9eFIPffp0iEgA+BGH3aYaSZnGKe8GhTEY3OpS9RZchnJG1AXN81ll4CL70urx/YdNKTDQRnLi5e6ELQIDAQAB",
                                                        "utf-8", "RSA2", false);

            return success;
        }


        private static bool rsaV20(string token, SignContentEntity entity)
        {
            var param = new Dictionary<string, string>();

            // Unlike rsaV10, no value is trimmed here. ProductTag is left out of the signed
            // content, while end time and buy-all are included.
            param.Add("dognumber", entity.DogNumber);
            param.Add("registercode", entity.EncryptRegisterCode);
            param.Add("allowusercount", entity.AllowUserCount.ToString());
            param.Add("accountnumber", entity.AccountNumber.ToString());

            param.Add("uuid", entity.UUID);
            param.Add("dbguid", entity.DBGuid);

            // When the entity came from Convert, EndDate already holds text from
            // DateTimeExtensions.FormatLongCN, and that exact text is what gets verified.
            param.Add("endtime", entity.EndDate);
            param.Add("scancheckdate", entity.ScanCheckDate);
            param.Add("buyall", entity.BuyAll.ToString());


            string content = Signature.GetSignContent(param);
            bool success = Signature.RSACheckContent(content,
                                                        token,
                            "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAsy3Nj4qCsJNafLQh2UMRoQ4o+BYmwyetkn2VM2utK8P30LEDIT3Z1MVTVaPrjsyV34OxWimi3j/GRqnwzLXhZ6bn/eyhLD6EJFfUv6raeKA/m2tCOVnFJscf61JsJfRKKRHNELPOr2zhk1TpcVqXN7ZuGd+as4SVmbCKUWvlApza9Yi+9DBw3pWaXN9qNWVSu6Ztawb2wa+IBuKsbC5dnJijqUGIvM2JK3UTByeQX8dyAHZL6I2cg+5vEPHzS5zgjK0Bhuh9eFIPffp0iEgA+BGH3aYaSZnGKe8GhTEY3OpS9RZchnJG1AXN81ll4CL70urx/YdNKTDQRnLi5e6ELQIDAQAB",
                                                        "utf-8", "RSA2", false);

            return success;
        }

    }


    /// <summary>
    /// Holds the license values fed into the signed content; it is filled either by Convert or
    /// field by field by the caller.
    /// </summary>
    [Serializable]
    internal class SignContentEntity
    {
        public string ProductTag { get; set; }

        public string MasterDBName { get; set; }

        public string UUID { get; set; }

        public string DBGuid { get; set; }

        public string DogNumber { get; set; }
        public string EncryptRegisterCode { get; set; }
    
        public int AllowUserCount { get; set; }

        public int AccountNumber { get; set; }
        public string EndDate { get; set; }
        public string ScanCheckDate { get; set; }

        public int BuyAll { get; set; }

        /// <summary>
        /// Reads the current connection and computes UUID from its database name, so a connection
        /// must be configured. Returns the same instance so the call can follow construction
        /// directly.
        /// </summary>
        public SignContentEntity Convert(DogInfoModel model)
        {
            ProductTag = model.ProductTag;

            var util = ConnectionHelper.GetConnectionEntity();
            MasterDBName = util.DBName;

            string uuid = AppIdentity.GetUUID(MasterDBName);
            UUID = uuid;

            DogNumber = model.DogNumber;
            EncryptRegisterCode = model.EncryptRegisterCode;
            AllowUserCount = model.AllowUserCount;
            AccountNumber = model.AccountNumber;
            ScanCheckDate = model.ScanCheckDate;
            // The end date is stored as text because its string form is what the signature covers.
            EndDate = DateTimeExtensions.FormatLongCN(model.EndDate);
            BuyAll = model.BuyAll;
            return this;
        }
    }
}
