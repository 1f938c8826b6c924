/*
 * Unbinds a dog. It builds a request from the DTO plus this machine's UUID and sends it to the
 * service. Only when the service accepts does it remove the local record from the master database
 * and evict the company's cached licence, so a refusal throws before any local state changes.
 */
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;
using GartaDor.SDK.Util;

namespace GartaDor.SDK.Application
{
    /// <summary>
    /// 解除软狗绑定：授权服务解除后清除本地授权记录
    /// </summary>
    internal class ClearDogProvider : DogAppBaseProvider<ClearDogIdentity_Dto>
    {
        public ClearDogProvider(ISeriesSecurityConfiguation configuation, IAPIProvider apiService)
            : base(configuation, apiService)
        {
        }

        public override SeriesSecurityResult Execute(ClearDogIdentity_Dto dto)
        {
            // A null DTO throws DogsException with MSG_NULL before any call is made.
            if (dto == null)
            {
                throw new DogsException(DogsCode.MSG_NULL);
            }
            var request = new ClearDogIdentity_API_Entity();
            request.DogNumber = dto.DogNo;
            request.RegisterCode = dto.RegisteCode;
            request.ProductTag = dto.ProductTag;
            request.UUID = AppIdentity.GetUUID();
            ClearDogIdentity_Response response = apiService.ClearDogIdentity(request);
            if (response.IsError)
            {
                throw new DogsException(DogsCode.DOG_SERVER_CONTENT_ERROR, response.Msg);
            }
            using (var db = ConnectionHelper.CreateMaster(false))
            {
                // The local record is cleared by dog number, while the cache below is cleared by
                // CompanyID.
                FMD_RENSATRASysadminOper.ClearRensatraSysAdmin(db, dto.DogNo);
            }
            // Evicting after the database change makes the next DogInfoCache read reload the
            // current state.
            DogSecuritySettings.Clear(dto.CompanyID);
            return new SeriesSecurityResult().Success();
        }
    }
}
