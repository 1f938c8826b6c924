/*
 * Handles employee API calls in the same way as the other basic invokers. Requests are routed by
 * lower-cased method name to handlers that resolve IETypeAppService, convert the body into
 * SaveEtypeInput and flatten results to dictionaries via JSON. SaveEtype and GetEtypeInfo have no
 * try/catch, so their exceptions propagate to the caller. The two list handlers log the exception
 * and return an error response. A save counts as successful when the returned Id is positive; then
 * typeId is read from dbo.Bas_Employee by EID and added as "TypeId".
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Etype;
using TelriDor.Web.BasicConfigModules.Application.Services.Etype;
using Newtonsoft.Json;
using System.Data;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class EtypeInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // If the method name matches no case, this ApiCode.NULL response is returned.
            ApiResponse rsp = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "saveetype":
                    rsp = SaveEtype();
                    break;
                case "getetypeinfo":
                    rsp = GetEtypeInfo();
                    break;
                case "getetypelist":
                    rsp = GetEtypeList();
                    break;
                case "getapietypelist":
                    rsp = GetApiEtypeList();
                    break;
            }

            return rsp;
        }


        private ApiResponse SaveEtype()
        {
            // msg holds the update wording and switches to the save wording only for a new
            // employee.
            var msg = "修改";
            var etypeAppService = IocManager.Resolve<IETypeAppService>();
            var saveetypeInput = ConvertEntity<SaveEtypeInput>(ApiParameter.Body);
            // An Id of zero or less marks a new record. Only ImportType is set to 1000 here; no
            // creation date is filled in.
            if (saveetypeInput.Id <= 0)
            {
                saveetypeInput.ImportType = 1000;
                msg = "保存";
            }

            SaveEtypeOutput saveetypeOutput = etypeAppService.SaveEtype(saveetypeInput);
            // A positive returned Id means success. For example, a new employee saved as Id 42
            // triggers a lookup with EID=42, while Id 0 takes the failure path with an empty
            // TypeId.
            if (saveetypeOutput.Id > 0)
            {
                // The JSON round trip yields a dictionary so that TypeId can be appended to the
                // service output.
                var vv = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(saveetypeOutput));
                vv.Add("TypeId", GetEtypeIdById(saveetypeOutput.Id));
                return new ApiResponse(ApiCode.SUCCESS, "职员" + msg + "成功！", vv);
            }
            var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(saveetypeOutput));
            obj.Add("TypeId", string.Empty);
            return new ApiResponse(ApiCode.SaveEtypeFailed, "职员" + msg + "失败！", obj);
        }

        private ApiResponse GetEtypeInfo()
        {
            var etypeAppService = IocManager.Resolve<IETypeAppService>();
            // No null fallback is applied here, and any exception from conversion or the service
            // escapes this method.
            var geteetypeInput = ConvertEntity<SaveEtypeInput>(ApiParameter.Body);
            var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(etypeAppService.GetEtypeInfo(geteetypeInput)));
            return new ApiResponse(ApiCode.SUCCESS, "获取职员信息成功！", data);
        }

        private ApiResponse GetEtypeList()
        {
            try
            {
                var etypeAppService = IocManager.Resolve<IETypeAppService>();
                var geteetypeInput = ConvertEntity<SaveEtypeInput>(ApiParameter.Body);
                // The result is wrapped in ApiResultData with DetailList only; no row count is
                // returned.
                var list = etypeAppService.GetEtypeList(geteetypeInput);

                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData
                {
                    DetailList = list
                }));
                return new ApiResponse(ApiCode.SUCCESS, "获取职员列表成功！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // List errors are reported with ApiCode.GetBtypeInfoException, the same code the
                // other invokers use for their list failures.
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取职员列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        private ApiResponse GetApiEtypeList()
        {
            try
            {
                int countRows = 0;
                var etypeAppService = IocManager.Resolve<IETypeAppService>();
                // If the body converts to null, an empty input is used, so the paged query still
                // runs with default values.
                var getKtypeInput = (SaveEtypeInput)ConvertEntity<SaveEtypeInput>(ApiParameter.Body) ?? new SaveEtypeInput();
                // countRows is set by the service and returned as CountRows next to the list.
                var list = etypeAppService.GetApiEtypeList(getKtypeInput, out countRows);

                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData
                {
                    DetailList = list,
                    CountRows = countRows
                }));
                return new ApiResponse(ApiCode.SUCCESS, "获取职员列表成功！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取职员列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 获取职员类型ID 
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        private string GetEtypeIdById(int eid)
        {
            // Each lookup creates a context of its own, and the using block disposes it.
            using (IDbContext db = IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@eid", eid);
                // When no employee row matches @eid, queryResult is null and an empty string is
                // returned.
                var queryResult = db.SelectFirstRow($@"SELECT typeId FROM dbo.Bas_Employee WHERE EID=@eid", param);
                if (queryResult != null)
                {
                    return queryResult.GetValue<string>("typeid");
                }
            }
            return string.Empty;
        }
    }
}
