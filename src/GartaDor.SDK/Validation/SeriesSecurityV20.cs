/*
 * Checks and changes the state of a "dog" through a set of provider classes and a shared API
 * provider, and returns every outcome as a SeriesSecurityResult. Activation, update, clearing and
 * verification each build a new provider from the two fields and call Execute. Status lookup and
 * the date check are done inline. Where errors are caught, an AopException keeps its ErrorCode and
 * ErrorMsg, and any other exception becomes code -1 with its message.
 */
using Galbenia.Logging;
using Galbenia.Web.Script;
using GartaDor.SDK.Application;
using GartaDor.SDK.Domain;
using GartaDor.SDK.Util;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;
using System;

namespace GartaDor.SDK.Validation
{
    public class SeriesSecurityV20 : ISeriesSecurity
    {

        /// <summary>
        /// Set once in the constructor and handed to every provider this class builds.
        /// </summary>
        ISeriesSecurityConfiguation configuation;

        IAPIProvider apiService;

        public SeriesSecurityV20(ISeriesSecurityConfiguation config)
        {
            configuation = config;
            // Built once per instance with fixed credentials, so all calls on this instance share
            // one API provider.
            apiService = new APIDefaultProvider(new ApiDefaultConfiguration(
                  "YOUR_APP_ID", "YOUR_APP_SECRET"));
        }




        /// <summary>
        /// This method has no try/catch, so an exception from the provider reaches the caller;
        /// UpdateDogInfo and ClearDogIdentity behave the same way.
        /// </summary>
        public SeriesSecurityResult ActiveDog(DogInfoEntity_ActiveDto entity)
        {
            return new ActiveDogProvider(configuation, apiService).Execute(entity);
        }

        public SeriesSecurityResult UpdateDogInfo(UpdateDogInfo_Dto dto)
        {
            return new UpdateDogProvider(configuation, apiService).Execute(dto);
        }

        public SeriesSecurityResult ClearDogIdentity(ClearDogIdentity_Dto dto)
        {
            return new ClearDogProvider(configuation, apiService).Execute(dto);
        }

        public SeriesSecurityResult DogInfoStatus(DogInfoStatus_Dto dto)
        {
            SeriesSecurityResult r = new SeriesSecurityResult();
            // Code 0 means success and stays 0 unless the API reports an error.
            r.Code = 0;
            try
            {

                var apiDto = new DogInfoStatus_API_Entity();
                apiDto.DogNumber = dto.DogNumber;
                apiDto.RegisterCode = dto.RegisterCode;

                DogInfoStatus_Response response =  apiService.DogInfoStatus(apiDto);

               // A nonzero API code is passed on together with its message. On success, Msg
               // carries the Status text, so callers read the status from Msg.
               if (response.Code != 0)
                {
                    r.Code = response.Code;
                    r.Msg = response.Msg;

                }
                else
                {
                    r.Msg = response.Status;
                }

                return r;


            }
            catch (AopException aope)
            {
                return new SeriesSecurityResult().Info(aope.ErrorCode, aope.ErrorMsg);
            }
            catch (Exception ex)
            {
                return new SeriesSecurityResult().Info(-1, ex.Message);
            }
        }

        public SeriesSecurityResult VerificaDogInfo(VerificaDogInfoDto dto)
        {
            try
            {

                return new VerificaDogProvider(configuation, apiService).Execute(dto); ;

            }
            catch (AopException aope)
            {
                // Logs the exception before turning it into a result, unlike the other catch
                // blocks in this class.
                Log.Error("加密狗返回：", aope);
                return new SeriesSecurityResult().Info(aope.ErrorCode, aope.ErrorMsg);
            }
            catch (Exception ex)
            {
                Log.Error("加密狗返回：", ex);
                return new SeriesSecurityResult().Info(-1, ex.Message);
            }

        }

        /// <summary>
        /// 操作员登录时的软狗日期检查：本地记录验签不过、产品授权或云服务器到期时不通过；没有本地记录时不检查。
        /// </summary>
        public SeriesSecurityResult DogInfoCheckDaysOutOfDateRange(string productTag, long companyID, ISeriesSecurityConfiguation config)
        {
            try
            {
                IHashObject hash;
                // The connection is used only to read the local record and is disposed before the
                // model is loaded.
                using (var db = ConnectionHelper.CreateMaster(false))
                {
                    hash = FMD_RENSATRASysadminOper.GetLocalDogInfo(db, companyID);
                }
                // With no local record the check passes without looking at any dates.
                if (hash == null)
                {
                    return new SeriesSecurityResult().Success();
                }
                DogInfoModel dogModel = DogSecuritySettings.LoadModel(companyID);
                if (dogModel == null)
                {
                    return new SeriesSecurityResult().Info((int)DogsCode.CONTENT_DENCRYPT_EMPTY, "系统检测到您绑定的加密狗信息发生异常，请重新登录软件后重试！");
                }
                // Compared with local time, so an EndDate of yesterday fails with code -1.
                if (dogModel.EndDate < DateTime.Now)
                {
                    return new SeriesSecurityResult().Info(-1, "系统检测到您绑定的加密狗【产品授权】已经过期，请尽快续费！");
                }
                // Uses the config parameter, not the field. Server expiry is checked only when
                // IsSaas() returns more than 0.
                if (config.IsSaas() > 0 && dogModel.ServerExpiringTime < DateTime.Now)
                {
                    return new SeriesSecurityResult().Info(-1, "系统检测到您绑定的加密狗【云服务器】已经过期，请尽快进行充值续费！");
                }
                return new SeriesSecurityResult().Success();
            }
            catch (AopException aope)
            {
                return new SeriesSecurityResult().Info(aope.ErrorCode, aope.ErrorMsg);
            }
            catch (Exception ex)
            {
                return new SeriesSecurityResult().Info(-1, ex.Message);
            }
        }
    }
}
