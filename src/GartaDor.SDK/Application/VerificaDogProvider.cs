/*
 * Verifies a company's licence with the service and refreshes the local record. It reads the
 * existing local record for its dog number and encrypted registration code, then sends these with
 * product details, machine UUID and database GUID. Before anything is stored, the reply must be
 * accepted, its content must pass the sign check and decrypt, its token must validate against the
 * database GUID, and its end date must not be past. Only then does it write the record, update
 * account info and evict the cache. Any earlier failure throws and leaves all three as they were.
 */
using System;
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;
using GartaDor.SDK.Sign;
using GartaDor.SDK.Util;

namespace GartaDor.SDK.Application
{
    /// <summary>
    /// 验证软狗：以本地授权记录向授权服务验证，通过后以服务端的答复更新本地记录
    /// </summary>
    internal class VerificaDogProvider : DogAppBaseProvider<VerificaDogInfoDto>
    {
        public VerificaDogProvider(ISeriesSecurityConfiguation configuation, IAPIProvider apiService)
            : base(configuation, apiService)
        {
        }

        /// <summary>
        /// No local record, a refusal of the server, an answer whose sign or token does not check, or an
        /// expired licence throws; nothing here grants a licence by itself.
        /// </summary>
        public override SeriesSecurityResult Execute(VerificaDogInfoDto dto)
        {
            if (dto == null)
            {
                throw new DogsException(DogsCode.MSG_NULL);
            }
            FMD_RENSATRASysadmin_Model local;
            // The connection is only read from and is closed before the service call, so none is
            // held during the network request.
            using (var db = ConnectionHelper.CreateMaster(false))
            {
                var hash = FMD_RENSATRASysadminOper.GetLocalDogInfo(db, dto.CompanyID);
                // A company with no local record throws ARGS_ERROR without contacting the service.
                if (hash == null)
                {
                    throw new DogsException(DogsCode.ARGS_ERROR);
                }
                local = FMD_RENSATRASysadmin_Helper.ConvertToRENSATRASysadmin(hash);
            }
            var request = new DogInfo_VerificaApi_Entity();
            request.DogNumber = local.DogNumber;
            // The registration code is sent in the encrypted form it is stored in.
            request.RegisteCode = local.EncryRegisterCode;
            request.ProductTag = dto.ProductTag;
            request.ProductInfo = dto.ProductInfo;
            request.ProductVersion = configuation.SDKVersion().ProductVersion;
            request.UUID = AppIdentity.GetUUID();
            // The GUID is kept on the request because the same value later validates the token.
            request.DBGuid = AppIdentity.GetDBGuid(configuation.IsSaas() > 0);
            DogInfoResponse response = apiService.VerificaDogInfo_20(request);
            if (response.IsError)
            {
                throw new DogsException(DogsCode.DOG_SERVER_CONTENT_ERROR, response.Msg);
            }
            // The record is built here but nothing is persisted until every check below passes.
            var model = FMD_RENSATRASysadmin_Helper.ConvertToRENSATRASysadmin(response, true);
            model.ProductTag = dto.ProductTag;
            model.CompanyID = dto.CompanyID;
            model.ClientVersion = configuation.SDKVersion().version;

            // The answer's content must check against the server's sign and decrypt, and its token must
            // sign this machine and database, before anything is stored.
            string sContent;
            string redisStr;
            // An empty result means the sign check or decryption failed, and it throws
            // DogsAboutException rather than DogsException.
            Signature.Content_CheckSignAndReturn(model, out sContent, out redisStr);
            if (string.IsNullOrWhiteSpace(sContent))
            {
                throw new DogsAboutException(DogsCode.CONTENT_DENCRYPT_EMPTY);
            }
            DogInfoModel dogModel = FMD_RENSATRASysadmin_Helper.ConvertToDogInfoModel(sContent);
            if (!SignContent.Validate(dogModel.Token, request.DBGuid, dogModel, model.ApiVersion))
            {
                throw new DogsException(DogsCode.DOG_SERVER_CONTENT_ERROR, "软狗令牌校验失败");
            }
            // Compared with the local clock using strict less-than, so an end date equal to now
            // still passes.
            if (dogModel.EndDate < DateTime.Now)
            {
                throw new DogsException(DogsCode.DOG_SERVER_CONTENT_ERROR, "软狗【产品授权】已经过期");
            }
            // The licence type comes from the decrypted content, overriding whatever the
            // conversion of the reply set.
            model.LicenseType = dogModel.LicenseType;
            using (var db = ConnectionHelper.CreateMaster(false))
            {
                FMD_RENSATRASysadminOper.WriteRensatraSysAdmin(db, model);
            }
            // Account info is written only after the master record, and it receives both the
            // stored record and the decrypted content.
            AccountInfoUtils.WriteAccountInfo(dto.ProductTag, configuation.AccountConnectionString(), model, dogModel);
            DogSecuritySettings.Clear(dto.CompanyID);
            return new SeriesSecurityResult().Success();
        }
    }
}
