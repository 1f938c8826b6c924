/*
 * Reports this installation's dongle and account state to a remote licensing API, then applies the
 * signed reply to the local license data. Auto reads the company's dongle record from the master
 * database and sends the account counts and the stored encrypted register code. Execute takes a
 * dongle number and register code from the caller and sends an update request. Both build the API
 * configuration from defaults plus an optional override, check the reply's success and signature,
 * then pass it to DogService.UpdateLinceseInfo. Expected errors come back as a ResultInfo carrying
 * the exception's code and message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SqlSugar;
using JalviTec.DogClient.Constants;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Entitys;
using JalviTec.DogClient.Repositorys;
using JalviTec.DogClient.Utils;
using JalviTec.DogSdk;
using JalviTec.DogSdk.Dtos;
using JalviTec.Standard;
using JalviTec.Standard.Exceptions;
using JalviTec.Standard.Extensions;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient
{
    public class DogUpdate
    {
        #region Private Methods

        /// <summary>
        /// 请求服务器
        /// </summary>
        /// <param name="account">系统账套</param>
        /// <param name="dogConfig">加密狗Api配置</param>
        /// <param name="dto">加密狗实体</param>
        /// <returns>加密狗请求应答</returns>
        private static ApiModel<DogResponse> ServerReuqest(IAccountConfiguration account, APIConfiguration dogConfig, AutoUpdateDto dto)
        {
            // appIdentifier supplies the current UUID and database GUID attached to the request.
            var appIdentifier = AppIDentity.GetInfo(account);

            //用户UUID与Win用户硬件信息都需取得，重装的时候如果有一个一样则通过
            var uuidHistory = GetHistoryUUID(account);
            // The dto is changed in place, so the caller's AutoUpdateDto also holds these three
            // values after the call.
            dto.OldUUID = uuidHistory;
            dto.UUID = appIdentifier.UUID;
            dto.DBGuid = appIdentifier.DBGuid;

            // A new DogRequestApi is built for each call with the resolved configuration, and its
            // reply may be null, which Auto checks.
            return new DogRequestApi(dogConfig).AutoUpdate(dto);
        }


        /// <summary>
        /// 通过公司编号获取狗的信息
        /// </summary>
        /// <param name="masterDB">主库实例</param>
        /// <param name="companyID">公司ID</param>
        /// <returns>加密狗的实体</returns>
        private static FMD_RENSATRASysadminEntity GetDogInfo(ISqlSugarClient masterDB, long companyID)
        {
            var repository = new FMD_RensatraSysAdminRepository(masterDB);

            // A null result here makes Auto return success without contacting the server.
            return repository.QueryWithCompanyID(companyID);
        }
        /// <summary>
        /// 获取历史UUID数据
        /// </summary>
        /// <param name="account">系统账套</param>
        /// <returns>历史UUID数据列表</returns>
        private static List<string> GetHistoryUUID(IAccountConfiguration account)
        {
            // Either check is enough: OsIdentifier.GetOs() passing ToLowerEquals against
            // "Windows", or the runtime reporting the Windows platform.
            var isWin = OsIdentifier.GetOs().ToLowerEquals("Windows") || RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            var history = new List<string>();

            // The application UUID is always added first, so the list has one entry off Windows
            // and two on Windows.
            history.Add(AppIDentity.UUID(account));

            if (isWin)
                history.Add(WinComputerInfo.Instance.UUID);

            return history;
        }


        #endregion

        public static ResultInfo Auto(IAccountConfiguration account, Func<APIConfiguration, APIConfiguration> apiConfiguration = null)
        {
            try
            {
                // The checks run in order, so a null account stops here before its connection
                // strings are read.
                Ex.Throw(account == null, "参数不能为空");
                Ex.Throw(account.AccountConnectionString.IsNullOrWhiteSpace(), "账套连接参数错误");
                Ex.Throw(account.MasterConnectionString.IsNullOrWhiteSpace(), "主库连接参数错误");

                AccountSummary accountSummary = new AccountSummary();
                FMD_RENSATRASysadminEntity dogInfo = null;

                // The master connection is disposed when this block ends, before the network
                // request, so no database connection stays open while waiting on the server.
                using (var masterDB = SqlSugerDatabase.Db(account.MasterConnectionString))
                {
                    dogInfo = GetDogInfo(masterDB, account.CompanyID);//获取狗信息

                    if (dogInfo == null)
                        return new ResultInfo().ToSuccess();

                    // Only records whose ClientVersion passes VersionEqIsSmall against "7.3" go on
                    // to the update; the others end with success and no server call.
                    if (!dogInfo.ClientVersion.VersionEqIsSmall("7.3"))
                    {
                        return new ResultInfo().ToSuccess();
                    }

                    // Account counts are read only after the record and version checks pass.
                    accountSummary = DBInfo.GetAccountCount(masterDB, account.CompanyID);//获取账套个数，已激活的账套个数
                }



                var historyUUID = GetHistoryUUID(account);


                AutoUpdateDto autoUpdateDto = new AutoUpdateDto()
                {
                    AccountNum = accountSummary.SumCount,
                    ActiveNum = accountSummary.ActiveCount,
                    DogNo = dogInfo.DogNumber,
                    IsSaas = account.IsSaas,
                    ProductInfo = $"{account.Version}-{account.ReleaseDate}",
                    ProductTag = account.ProductTag,
                    RegisterCode = dogInfo.EncryRegisterCode
                };

                // The delegate receives DefaultApiConfig and may return a changed configuration;
                // if the delegate is absent or returns null, the default is used.
                var dogConfig = apiConfiguration?.Invoke(DogClientConstants.DefaultApiConfig) ?? DogClientConstants.DefaultApiConfig;
                var apiModel = ServerReuqest(account, dogConfig, autoUpdateDto);
                Ext.Throw(apiModel == null, ErrorCodes.Request_Error);

                // A failure reported by the server is returned with the server's own code and
                // message rather than thrown.
                if (!apiModel.IsSuccess())
                    return new ResultInfo(apiModel.Code, apiModel.Msg);

                // The signature on Data is checked against Sign before the content is checked or
                // saved.
                apiModel.Data.VerifyData(apiModel.Sign);

                Ext.Throw(apiModel?.Content == null, ErrorCodes.Content_IS_ERROR);

                // The local license update runs only after the success, signature and content
                // checks.
                DogService.UpdateLinceseInfo(account, apiModel);

                return new ResultInfo().ToSuccess();
            }
            catch (MessageException ex)
            {
                // Exceptions of this type already carry a code, which is returned as-is without
                // logging.
                return new ResultInfo(ex.Code, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its details, and its message is returned as
                // an error result.
                LogFactory.Instance.Error("狗：执行DogUpdate.Auto时异常", ex);
                return new ResultInfo().ToError(ex.Message);
            }
        }

        public static ResultInfo Execute(IAccountConfiguration account, DogModel dogModel, Func<APIConfiguration, APIConfiguration> apiConfiguration = null)
        {
            try
            {
                // A null dogModel is replaced by an empty one, so the next check reports
                // Dog_Number_IsEmpty instead of failing on a null reference.
                dogModel = dogModel ?? new DogModel();
                Ext.Throw(dogModel.DogNo.IsNullOrWhiteSpace(), ErrorCodes.Dog_Number_IsEmpty);

                Ex.Throw(account == null, "参数不能为空");
                Ex.Throw(account.MasterConnectionString.IsNullOrWhiteSpace(), "主库连接参数错误");

                var dogNo = dogModel.DogNo;

                var registerCode = dogModel.RegisterCode;
                var encryptRegisterCode = string.Empty;
                var isNeedEncrypt = false;

                AccountSummary accountSummary = new AccountSummary();//账套信息
                SysConfigDto sysConfig = new SysConfigDto();//系统配置

                using (var masterDB = SqlSugerDatabase.Db(account.MasterConnectionString))
                {
                    accountSummary = DBInfo.GetAccountCount(masterDB, account.CompanyID);//获取账套个数，已激活的账套个数
                    sysConfig = DBInfo.GetMasterConfig(masterDB);
                    // The stored encrypted code is looked up only when the caller gave no register
                    // code; isNeedEncrypt then becomes true exactly when a non-blank stored code
                    // is found.
                    if (string.IsNullOrWhiteSpace(dogModel.RegisterCode))
                    {
                        var dogInfo = DBInfo.GetRensatraSysAdmin(masterDB, dogModel.DogNo);
                        // A missing record gives an empty entity, so reading EncryRegisterCode
                        // does not fail.
                        encryptRegisterCode = (dogInfo ?? new FMD_RENSATRASysadminEntity()).EncryRegisterCode;
                        isNeedEncrypt = encryptRegisterCode.IsNotNullOrWhiteSpace();
                    }
                }

                // At least one source is required. For example, a blank caller code with no stored
                // row fails with Dog_RegisterCode_IsEmpty.
                Ext.Throw(registerCode.IsNullOrWhiteSpace() && encryptRegisterCode.IsNullOrWhiteSpace(), ErrorCodes.Dog_RegisterCode_IsEmpty);

                // When the caller supplied the code, the value from ToAesRegisterCode is sent as
                // EncryptRegisterCode alongside the plain code, and isNeedEncrypt stays false.
                if (encryptRegisterCode.IsNullOrWhiteSpace())
                    encryptRegisterCode = registerCode.ToAesRegisterCode();

                var dogConfig = apiConfiguration?.Invoke(DogClientConstants.DefaultApiConfig) ?? DogClientConstants.DefaultApiConfig;

                var request = new DogRequestApi(dogConfig);

                var appIdentifier = AppIDentity.GetInfo(account);

                // Unlike the automatic path, this request carries no history UUID list.
                var dto = new UpdateDogDto()
                {
                    UUID = appIdentifier.UUID,
                    DBGuid = appIdentifier.DBGuid,

                    DogNo = dogModel.DogNo,
                    IsSaas = account.IsSaas,
                    RegisterCode = registerCode,
                    EncryptRegisterCode = encryptRegisterCode,
                    IsNeedEncrypt = isNeedEncrypt,
                    ProductInfo = $"{account.Version}-{account.ReleaseDate}",
                    ProductTag = account.ProductTag,
                    AccountNum = accountSummary.SumCount,
                    ActiveNum = accountSummary.ActiveCount
                };

                var model = request.Update(dto);

                Ext.Throw(model == null, ErrorCodes.Request_Error);

                if (!model.IsSuccess())
                    return new ResultInfo(model.Code, model.Msg);

                // As in Auto, the signature is verified before the content check and the license
                // update.
                model.Data.VerifyData(model.Sign);

                Ext.Throw(model?.Content == null, ErrorCodes.Content_IS_ERROR);

                DogService.UpdateLinceseInfo(account, model);
            }
            catch (MessageException ex)
            {
                return new ResultInfo(ex.Code, ex.Message);
            }
            catch (Exception ex)
            {
                LogFactory.Instance.Error("狗：执行DogUpdate.Auto时异常", ex);
            }

            return new ResultInfo().ToSuccess();
        }
    }
}
