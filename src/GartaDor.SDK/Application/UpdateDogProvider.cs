/*
 * Refreshes the local dog record. It asks the service for dog data using the dog number,
 * registration code, machine UUID and a database GUID, converts the reply into a record, and
 * stamps it with product tag, company and client version. It then writes the record to the master
 * database and evicts the company's cached licence. Unlike VerificaDogProvider, no sign, token or
 * expiry check happens here before the write.
 */
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;
using GartaDor.SDK.Util;

namespace GartaDor.SDK.Application
{
    /// <summary>
    /// 更新软狗数据：向授权服务取回软狗信息，写入本地授权记录
    /// </summary>
    internal class UpdateDogProvider : DogAppBaseProvider<UpdateDogInfo_Dto>
    {
        public UpdateDogProvider(ISeriesSecurityConfiguation configuation, IAPIProvider apiService)
            : base(configuation, apiService)
        {
        }

        /// <summary>
        /// A refusal of the server throws and leaves the local record as it was.
        /// </summary>
        public override SeriesSecurityResult Execute(UpdateDogInfo_Dto dto)
        {
            if (dto == null)
            {
                throw new DogsException(DogsCode.MSG_NULL);
            }
            var request = new UpdateDogInfo_API_Entity();
            request.DogNumber = dto.DogNumber;
            request.RegisterCode = dto.RegisterCode;
            request.IsNeedEncrypt = true;
            request.UUID = AppIdentity.GetUUID();
            // A positive IsSaas() result is treated as true when the database GUID is chosen.
            request.DBGuid = AppIdentity.GetDBGuid(configuation.IsSaas() > 0);
            DogInfoResponse response = apiService.UpdateDogInfo_V20(request);
            if (response.IsError)
            {
                throw new DogsException(DogsCode.DOG_SERVER_CONTENT_ERROR, response.Msg);
            }
            // The record is stamped with the DTO's product tag and company and the SDK version
            // before it is stored.
            var model = FMD_RENSATRASysadmin_Helper.ConvertToRENSATRASysadmin(response, true);
            model.ProductTag = dto.ProductTag;
            model.CompanyID = dto.CompanyID;
            model.ClientVersion = configuation.SDKVersion().version;
            using (var db = ConnectionHelper.CreateMaster(false))
            {
                FMD_RENSATRASysadminOper.WriteRensatraSysAdmin(db, model);
            }
            // Eviction follows the write, so the next DogInfoCache read loads the new record.
            DogSecuritySettings.Clear(dto.CompanyID);
            return new SeriesSecurityResult().Success();
        }
    }
}
