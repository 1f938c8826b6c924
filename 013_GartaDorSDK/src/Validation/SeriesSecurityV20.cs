using Galbenia.Logging;
using GartaDor.SDK.Application;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;
using System;

namespace GartaDor.SDK.Validation
{
    public class SeriesSecurityV20 : ISeriesSecurity
    {

        ISeriesSecurityConfiguation configuation;

        IAPIProvider apiService;

        public SeriesSecurityV20(ISeriesSecurityConfiguation config)
        {
            configuation = config;
            // One API provider is built per instance and shared by every operation, each of which
            // creates a fresh provider around it.
            apiService = new APIDefaultProvider(new ApiDefaultConfiguration(
                  "YOUR_APP_ID", "YOUR_APP_SECRET"));
        }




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
            r.Code = 0;
            try
            {

                var apiDto = new DogInfoStatus_API_Entity();
                apiDto.DogNumber = dto.DogNumber;
                apiDto.RegisterCode = dto.RegisterCode;

                DogInfoStatus_Response response =  apiService.DogInfoStatus(apiDto);

               // A non-zero service code is passed through with its message; only on zero does the
               // status text become Msg, while Code stays 0.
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
                // Service errors keep the service's own code and message; every other exception
                // maps to -1 with its message.
                return new SeriesSecurityResult().Info(aope.ErrorCode, aope.ErrorMsg);
            }
            catch (Exception ex)
            {
                return new SeriesSecurityResult().Info(-1, ex.Message);
            }
        }

        /// <summary>
        /// Unlike ActiveDog, UpdateDogInfo and ClearDogIdentity, this wraps the provider call so
        /// that an AopException or any other exception comes back as a result code instead of
        /// propagating, and the error is logged first.
        /// </summary>
        public SeriesSecurityResult VerificaDogInfo(VerificaDogInfoDto dto)
        {
            try
            {

                return new VerificaDogProvider(configuation, apiService).Execute(dto); ;

            }
            catch (AopException aope)
            {
                Log.Error("加密狗返回：", aope);
                return new SeriesSecurityResult().Info(aope.ErrorCode, aope.ErrorMsg);
            }
            catch (Exception ex)
            {
                Log.Error("加密狗返回：", ex);
                return new SeriesSecurityResult().Info(-1, ex.Message);
            }

        }

    }
}
