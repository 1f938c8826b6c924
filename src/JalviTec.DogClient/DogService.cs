/*
 * Turns a signed license response from the dog API into a sysadmin record and stores it in the
 * master database. The new record replaces the company's previous one, and the account limit and
 * expiry dates are copied onto the company row. The class also offers direct reads of the company
 * and of its stored license record, neither of which uses DogCache.
 */
using System;
using Newtonsoft.Json;
using JalviTec.DogClient.Constants;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Entitys;
using JalviTec.DogClient.Repositorys;
using JalviTec.DogClient.Utils;
using JalviTec.DogSdk;
using JalviTec.DogSdk.Dtos;
using JalviTec.Standard;
using JalviTec.Standard.Encrypt;
using JalviTec.Standard.Extensions;

namespace JalviTec.DogClient
{
    /// <summary>
    /// 狗查询,更新供内部使用
    /// </summary>
    public class DogService
    {

        private static FMD_RENSATRASysadminEntity? doResponseToEntity(IAccountConfiguration account, ApiModel<DogResponse>? rqData)
        {
            // A response without Content yields null, and UpdateLinceseInfo then writes nothing.
            var content = rqData.Content;
            if (content == null) return null;
            // The Aes column stores a fixed value encrypted with the embedded RSA public key using
            // UTF-8.
            string aes = RSAUtils.RSAEncrypt(
                  content: "<AES_SECRET>",
                  publicKeyBase64: "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA0gV3cjcFPs+AdSiI/nMYDpE/3bNM/x29Seh1YxxMkjpCXoSSdjmTQTeRhlB7aKb0vZfpoEF20Og01j6laBjmbrCFQ+cLOOszhcIbUXQReLsF0EenfH4yTqWpZea225qOpuODlzVodYVpPB8+L13P4ib+CKxUhb5Z/0GjuTElykxZSjFkQBnBhnHo0FA4I+Rra4BDXGaQ5i6g1WiC+KI7oroCV86HJP38gVrj4R86Q2TsS9aJCfBY9o7srhh1+hKn6jETbiz9BFCaD0DZEKyqkG0cshjBzdmyVZLaIdabkdw4E3d1smDm96xSEptswruJH1EEk1awfxhdONBkriXn4wIDAQAB", charset: "utf-8", false);
            // Body keeps the whole response as JSON, Content keeps the raw signed Data, and Sign
            // keeps its signature. IsOffline is 1 when ScanDay is 999 or more, so 30 gives 0 and
            // 999 gives 1. IsTryOut is always 0 here.
            var entity = new FMD_RENSATRASysadminEntity
            {
                Aes = aes,
                Body = rqData.ToJsonString(),
                ClientVersion = "7.3",
                CompanyID = account.CompanyID,
                Content = rqData.Data,
                CreateTime = DateTime.UtcNow,
                DogNumber = content.DogNo,
                EncryRegisterCode = content.EncryptRegisterCode,
                LicenseType = content.LicenseType,
                Token = content.Token,
                ProductTag = content.ProductTag,
                ApiVersion = rqData.Version,
                IsOffline = content.ScanDay >= 999 ? 1 : 0,
                IsTryOut = 0,
                Sign = rqData.Sign,

            };
            return entity;
        }

        public static FMD_RENSATRASysadminEntity? UpdateLinceseInfo(IAccountConfiguration account, ApiModel<DogResponse>? rqData)
        {
            var entity = doResponseToEntity(account, rqData);
            if (entity == null) return null;
            var DogData = rqData.Content;
            using (var db = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                var coR = new FMD_CompanyRepository(db);
                var dogR = new FMD_RensatraSysAdminRepository(db);
                try
                {
                    // The company lookup runs before the transaction opens. A CompanyID of 0 or
                    // below skips it, and only the license row is written.
                    var company = account.CompanyID <= 0 ? null : coR.Query(account.CompanyID);
                    // The delete, the company update and the insert share one transaction, so a
                    // failure keeps the old license row. The exception is rethrown after the
                    // rollback.
                    db.Ado.BeginTran();
                    dogR.Delete(where => where.CompanyID == account.CompanyID);
                    if (company != null)
                    {
                        // AllowAccount takes MaxAccountNum, and both expiry dates are stored as
                        // text through FormatCN.
                        company.AllowAccount = DogData.MaxAccountNum;
                        company.ExpireDate = DogData.ExpiringTime.FormatCN();
                        company.ServerExpireDate = DogData.ServerExpiringTime.FormatCN();
                        coR.UpdateLinceseInfoWithID(company);
                    }
                    dogR.AddOrUpdate(entity);
                    db.Ado.CommitTran();
                }
                catch
                {
                    db.Ado.RollbackTran();
                    throw;
                }
            }
            return entity;
        }

        public static FMD_CompanyEntity QueryCompanyInfo(IMasterConfiguration account)
        {
            // A CompanyID of 0 or below returns null without opening a connection.
            if (account.CompanyID <= 0) return null;
            using (var db = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                var repository = new FMD_CompanyRepository(db);
                return repository.Query(account.CompanyID);
            }
        }

        internal static FMD_RENSATRASysadminEntity QueryDogInfo(IAccountConfiguration account)
        {
            using (var db = SqlSugerDatabase.Db(account.MasterConnectionString))
            {
                var repository = new FMD_RensatraSysAdminRepository(db);
                // Reads from the database on every call rather than from DogCache.
                return repository.QueryWithCompanyID(account.CompanyID);
            }
        }
    }
}
