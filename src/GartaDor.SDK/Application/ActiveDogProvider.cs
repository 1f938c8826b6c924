/*
 * Activates a software dog for a company. Execute checks the request and network connectivity,
 * then submitServerActiveDog sends the dog number and registration code to the server.
 * UpdateLocalDogInfo then checks and decrypts the server's response and stores it in the master
 * database. After a successful store, DogSecuritySettings.Clear is called for the company.
 * Exceptions from any step are caught in Execute and turned into a SeriesSecurityResult code and
 * message, so callers must inspect the result rather than expect a throw.
 */
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;
using GartaDor.SDK.Util;
using System;
using Galbenia.Web.Script;

namespace GartaDor.SDK.Application
{
    /// <summary>
    /// 激活软狗操作
    /// </summary>
    internal class ActiveDogProvider : DogAppBaseProvider<DogInfoEntity_ActiveDto>
    {
        public ActiveDogProvider(ISeriesSecurityConfiguation configuation, IAPIProvider apiService)
            : base(configuation, apiService)
        {
        }
        /// <summary>
        /// Writes one debug line tagged with the source name, the given message and the current
        /// local time.
        /// </summary>
        void LogDebugWrite(string msg)
        {
            LogUtils.Debug(string.Format("来源：{0}，激活软狗，{1},执行时间:{2}", "SeriesSecurity", msg, DateTime.Now), null);
        }

        public override SeriesSecurityResult Execute(DogInfoEntity_ActiveDto entity)
        {
            // Only the catch blocks set Code and Msg, so a result returned unchanged marks a
            // successful activation.
            SeriesSecurityResult result = new SeriesSecurityResult();
            try
            {
                // Each stage appends a ※-prefixed timestamp here, and the whole string is logged
                // in one line only when activation reaches the end. A failure logs only the short
                // LogDebugWrite message.
                string debugMsg = "";
                debugMsg += "※" + string.Format("激活软件狗开始：{0}", DateTime.Now);
                if (entity == null)
                {
                    LogDebugWrite("DogsCode.ARGS_ERROR");
                    throw new DogsException(DogsCode.MSG_NULL);
                }

                debugMsg += "※" + string.Format("网络查找开始：{0}", DateTime.Now);
                // Checked before contacting the server, so an offline machine fails with
                // DOG_SERVER_NETWORKS_ERROR.
                if (!AppUtils.getIsConnect())
                {
                    LogDebugWrite("DogsCode.DOG_SERVER_NETWORKS_ERROR");
                    throw new DogsException(DogsCode.DOG_SERVER_NETWORKS_ERROR);
                }
                debugMsg += "※" + string.Format("网络查找结束：{0}", DateTime.Now);

                debugMsg += "※" + string.Format("获取服务器软件狗数据开始：{0}", DateTime.Now);

                DogInfoResponse response = submitServerActiveDog(entity);
           
                debugMsg += string.Format("获取服务器软件狗数据结束：{0}", DateTime.Now);
                // A server-side rejection passes its own response.Msg to the exception along with
                // the code.
                if (response.IsError)
                {
                    LogDebugWrite("DogsCode.DOG_SERVER_CONTENT_ERROR");
                    throw new DogsException(DogsCode.DOG_SERVER_CONTENT_ERROR, response.Msg);
                }
                // Local storage runs before the settings are cleared, so if storing throws, the
                // clear is skipped.
                UpdateLocalDogInfo(entity.ProductTag, entity.CompanyID, response);
                DogSecuritySettings.Clear(entity.CompanyID);

                debugMsg += "※" + string.Format("激活软件狗结束：{0}", DateTime.Now);
                LogUtils.Debug(string.Format("来源：{0}，激活软狗，{1},执行时间:{2}", "SeriesSecurity", debugMsg, DateTime.Now), null);
            }
            catch (AopException ex)
            {
                // An AopException's own code and message are copied as they are.
                result.Code = ex.ErrorCode;
                result.Msg = ex.ErrorMsg;
            }
            catch (Exception ex)
            {
                // Any other exception is reported with code -1 and its Message text.
                result.Code = -1;
                result.Msg = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Builds the local FMD_RENSATRASysadmin record from the server response and checks its
        /// signature while decrypting its content. It then writes the record and the company
        /// licence fields in one transaction. It returns the record with LicenseType and DogModel
        /// filled in.
        /// </summary>
        FMD_RENSATRASysadmin_Model UpdateLocalDogInfo(string proTag,long companyID, DogInfoResponse response)
        {
            FMD_RENSATRASysadmin_Model rensatraSysAdminModel = new FMD_RENSATRASysadmin_Model();
            rensatraSysAdminModel.CompanyID = companyID;
            rensatraSysAdminModel.ProductTag = proTag;
            rensatraSysAdminModel.DogNumber = response.DogNumber;
            rensatraSysAdminModel.EncryRegisterCode = response.EncryptRegisterCode;
            rensatraSysAdminModel.Token = response.Token;
            rensatraSysAdminModel.Content = response.Content;
            rensatraSysAdminModel.Aes = response.AesKey;
            rensatraSysAdminModel.Body = response.Body;
            rensatraSysAdminModel.Sign = response.Sign;
            rensatraSysAdminModel.ApiVersion = response.ApiVersion;
            // Activation through this path always records a non-trial licence.
            rensatraSysAdminModel.IsTryOut = 0;
            rensatraSysAdminModel.CreateUtcTime = DateTime.UtcNow;
            rensatraSysAdminModel.ClientVersion = configuation.SDKVersion().version;


            string sContent = "";
            string redisStr = "";
            // sContent receives the decrypted content. An empty value stops the update before the
            // database is touched.
            Signature.Content_CheckSignAndReturn(rensatraSysAdminModel, out sContent, out redisStr);
            if (string.IsNullOrWhiteSpace(sContent))
            {
                throw new DogsAboutException(DogsCode.CONTENT_DENCRYPT_EMPTY);
            }
            // LicenseType comes from the decrypted content, not from the response, so it is set
            // only after decryption succeeds.
            DogInfoModel dogModel = FMD_RENSATRASysadmin_Helper.ConvertToDogInfoModel(sContent);
            rensatraSysAdminModel.LicenseType = dogModel.LicenseType;
            rensatraSysAdminModel.DogModel = dogModel;

            // The company licence fields and the FMD_RENSATRASysadmin record are written in one
            // transaction, so neither is kept without the other.
            using (DbHelper db = ConnectionHelper.CreateMaster(false))
            {
                try
                {
                    db.BeginTransaction();

                    FMD_CompanyOper.UpdateLinceseInfo(db, companyID, dogModel);
                    FMD_RENSATRASysadminOper.WriteRensatraSysAdmin(db, rensatraSysAdminModel);

                    db.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Rolling back undoes a company update whose record write failed. The caught
                    // exception is kept inside the PROGRAM_LOCAL_UPDATEDOGINFO_ERROR exception.
                    db.RollbackTransaction();
                    throw new DogsAboutException(DogsCode.PROGRAM_LOCAL_UPDATEDOGINFO_ERROR, ex);
                }
            }
            return rensatraSysAdminModel;
        }

        /// <summary>
        /// Copies the caller's DTO onto the API entity and adds this machine's UUID and database
        /// GUID before calling ActiveDog_V20.
        /// </summary>
        DogInfoResponse submitServerActiveDog(DogInfoEntity_ActiveDto dto)
        {
            // Any positive configured SaaS type counts as SaaS. For example, IsSaas() returning 2
            // passes true to GetDBGuid.
            bool isSaaS = configuation.IsSaas() > 0 ? true : false;
            DogInfo_ActiveApi_Entity item = new DogInfo_ActiveApi_Entity();
            item.DogNumber = dto.DogNumber;
            item.RegisteCode = dto.RegisteCode;
            item.AccountNumber = 0; //服务端 对  DogInfoEntity_ActiveDto 已封装
            item.ProductInfo = dto.ProductInfo;
            item.ProductTag = dto.ProductTag;
            item.UUID = AppIdentity.GetUUID();
            item.DBGuid = AppIdentity.GetDBGuid(isSaaS);
            // This flag is copied from the request DTO, while the GUID choice above uses the
            // configuration, so the two can differ.
            item.IsSaas = dto.IsSaas;

            return apiService.ActiveDog_V20(item);
        }
    }
}
