/*
 * Refreshes a company's locally stored license record from the remote license service. No call is
 * made when there is no local record, when the record is marked offline, or when its client
 * version is already "4.0". Otherwise the dog number, encrypted register code, UUID and database
 * GUID go to the provider's V20 update endpoint. A success code with sub-code -10000 or -10003
 * clears the local record and calls DogSecuritySettings.Clear. Any other success overwrites the
 * record with the response. Failures come back as the result's code and message, not as
 * exceptions.
 */
using System;

using Galbenia.Web.Script;
using GartaDor.SDK.Util;
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Provider;

namespace GartaDor.SDK.Updates
{
    public class UpdateDogData : IUpdateDogData
    {
        public UpdateDogData() { }

        public SeriesSecurityResult AutoUpdate(ISeriesSecurityConfiguation config,long companyID)
        {
            var result = new SeriesSecurityResult();
            try
            {
                IHashObject hash = null;
                // The read uses its own DbHelper, which is disposed before the network call
                // starts.
                using (var db =new DbHelper(ConnectionHelper.GetConnection(),true))
                {
                    hash = FMD_RENSATRASysadminOper.GetLocalDogInfo(db, companyID);
                }

                if (hash == null)
                    return result.Success();

                // isoffline defaults to 0 when absent, so only an explicit 1 skips the update.
                if (hash.GetValue<int>("isoffline", 0) == 1)
                    return result.Success();
                
                var sysadmin = FMD_RENSATRASysadmin_Helper.ConvertToRENSATRASysadmin(hash);

                // toLocalDogInfo writes "4.0" as the client version, so a record refreshed once is
                // skipped here on every later call.
                if (sysadmin.ClientVersion == "4.0")
                    return result.Success();
                

                var request = new UpdateDogInfo_API_Entity();
                request.DogNumber = sysadmin.DogNumber;
                request.RegisterCode = sysadmin.EncryRegisterCode;
                request.IsNeedEncrypt = true;
                request.UUID = AppIdentity.GetUUID();
                // Any positive value from IsSaas() counts as SaaS when the database GUID is
                // chosen.
                request.DBGuid = AppIdentity.GetDBGuid(config.IsSaas() > 0);
                

                var provider = new APIDefaultProvider(new ApiDefaultConfiguration("YOUR_APP_ID", "YOUR_APP_SECRET"));

                var response = provider.UpdateDogInfo_V20(request);

                // A non-zero code returns the service code and message through result.Info and
                // leaves local data unchanged.
                if (response.Code == 0)
                {
                    if (response.Sub_Code == -10000 || response.Sub_Code == -10003)
                    {
                        //注册码 已取消，清除数据库中加密狗数据
                        using (var db = new DbHelper(ConnectionHelper.GetConnection()))
                        {
                            FMD_RENSATRASysadminOper.ClearRensatraSysAdmin(db, request.DogNumber);
                            DogSecuritySettings.Clear(companyID);
                        }
                        return result.Success();
                    }

                    var localDogInfo = toLocalDogInfo(config,response);
                    using (var db = new DbHelper(ConnectionHelper.GetConnection()))
                    {
                        // Sets the company ID from the argument so the written record belongs to
                        // the company that was read.
                        localDogInfo.CompanyID = companyID;
                        FMD_RENSATRASysadminOper.WriteRensatraSysAdmin(db, localDogInfo);
                    }

                    return result.Success();
                }
                else
                {
                    return result.Info(response.Code, response.Msg);
                }
            }
            catch (AopException ex)
            {
                // Service errors keep their own code and message in the result.
                result.Code = ex.ErrorCode;
                result.Msg = ex.ErrorMsg;
            }
            catch (Exception ex)
            {
                // Any other exception maps to code -1 with its message, and the method still
                // returns normally.
                result.Code = -1;
                result.Msg = ex.Message;
            }
            return result;
        }

        private FMD_RENSATRASysadmin_Model toLocalDogInfo(ISeriesSecurityConfiguation config, DogInfoResponse response)
        {
            // The product tag comes from the SDK configuration, not from the service response.
            string productTag = config.SDKVersion().ProductTag;
            var localDogInfo = FMD_RENSATRASysadmin_Helper.ConvertToRENSATRASysadmin(response, true);
            localDogInfo.ProductTag = productTag;
            localDogInfo.ClientVersion = "4.0";
            return localDogInfo;
        }



    } //end UpdateDogData
}
