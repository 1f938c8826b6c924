/*
 * Handles warehouse (stock) API calls. The lower-cased method name selects a handler; "savestock"
 * maps to Save. Each handler resolves IStockAppService, converts the body into SaveStockInput and
 * flattens the result to a dictionary via JSON. A save is successful when the returned Id is
 * positive; then typeId is read from dbo.Bas_Stock by KID and added as "TypeId". Every handler
 * catches exceptions, logs the message and returns an error response built from Ptype- and
 * Btype-named ApiCodes.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;
using Newtonsoft.Json;
using ApiResultData = TelriDor.Web.Api.OtherParameterTask.ApiResultData;
using System.Data;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class KtypeInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // If the method name matches no case, this ApiCode.NULL response is returned.
            ApiResponse rsp = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "savestock":
                    rsp = Save();
                    break;
                case "getktypeinfo":
                    rsp = GetKtypeInfo();
                    break;
                case "getktypelist":
                    rsp = GetKtypeList();
                    break;
                case "getapiktypelist":
                    rsp = GetApiKtypeList();
                    break;
            }

            return rsp;
        }


        private ApiResponse Save()
        {
            // msg starts with the update wording and becomes the save wording for a new warehouse.
            var msg = "修改";
            try
            {
                var kTypeAppService = IocManager.Resolve<IStockAppService>();
                var saveKtypeInput = ConvertEntity<SaveStockInput>(ApiParameter.Body);
                // A KID of zero or less marks a new warehouse. Only then is ImportType set to
                // 1000.
                if (saveKtypeInput.KID <= 0)
                {
                    saveKtypeInput.ImportType = 1000;
                    msg = "保存";
                }
                // The service receives the key through Id, so KID is copied into it. A new record
                // sends Id 0, and an existing one with KID 7 sends Id 7.
                saveKtypeInput.Id = saveKtypeInput.KID;
                var saveKtypeOutput = kTypeAppService.SaveStock(saveKtypeInput);
                // A positive returned Id is treated as success; zero or less falls through to the
                // failure payload below.
                if (saveKtypeOutput.Id > 0)
                {
                    var vv = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(saveKtypeOutput));
                    // The warehouse's typeId is looked up with a separate query after the save and
                    // appended to the flattened output.
                    vv.Add("TypeId", GetKtypeIdById(saveKtypeOutput.Id));
                    return new ApiResponse(ApiCode.SUCCESS, "仓库" + msg + "成功！", vv);
                }
                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(saveKtypeOutput));
                // The failure payload keeps a TypeId key, set to an empty string, so both outcomes
                // have the same shape.
                obj.Add("TypeId", string.Empty);
                // A failed warehouse save is reported with ApiCode.SavePtypeFailed; an exception
                // is reported with SavePtypeException below.
                return new ApiResponse(ApiCode.SavePtypeFailed, "仓库" + msg + "失败！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.SavePtypeException, "仓库" + msg + "调用异常，请确认后重试！失败原因：" + ex.Message);
            }
        }

        private ApiResponse GetKtypeInfo()
        {
            try
            {
                var kTypeAppService = IocManager.Resolve<IStockAppService>();
                var getKtypeInput = ConvertEntity<SaveStockInput>(ApiParameter.Body);
                // SaveStockInput is reused as the lookup filter and is not replaced when the body
                // converts to null.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(kTypeAppService.GetKtypeInfo(getKtypeInput)));
                return new ApiResponse(ApiCode.SUCCESS, "获取仓库信息成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // Failed lookups return ApiCode.GetPtypeInfoException with the exception message
                // appended.
                return new ApiResponse(ApiCode.GetPtypeInfoException, "获取仓库信息失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        private ApiResponse GetKtypeList()
        {
            try
            {
                var kTypeAppService = IocManager.Resolve<IStockAppService>();
                var getKtypeInput = ConvertEntity<SaveStockInput>(ApiParameter.Body);
                // The list is wrapped in ApiResultData with only DetailList; no row count is
                // returned.
                var list = kTypeAppService.GetKtypeList(getKtypeInput);

                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData
                {
                    DetailList = list
                }));
                return new ApiResponse(ApiCode.SUCCESS, "获取仓库列表成功！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取仓库列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }


        private ApiResponse GetApiKtypeList()
        {
            try
            {
                int countRows = 0;
                var kTypeAppService = IocManager.Resolve<IStockAppService>();
                // If conversion yields null, an empty SaveStockInput stands in, so the query runs
                // with default filters.
                var getKtypeInput = (SaveStockInput)ConvertEntity<SaveStockInput>(ApiParameter.Body) ?? new SaveStockInput();
                // countRows comes back through the out parameter and is returned as CountRows.
                var list = kTypeAppService.GetApiKtypeList(getKtypeInput, out countRows);

                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData
                {
                    DetailList = list,
                    CountRows = countRows
                }));
                return new ApiResponse(ApiCode.SUCCESS, "获取仓库列表成功！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取仓库列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }
        /// <summary>
        /// 获取仓库类型ID 
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        private object GetKtypeIdById(int kid)
        {
            // Each lookup creates its own context, and the using block disposes it.
            using (IDbContext db = IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@kid", kid);
                // When no Bas_Stock row has this KID, queryResult is null and an empty string is
                // returned.
                var queryResult = db.SelectFirstRow($@"SELECT typeId FROM dbo.Bas_Stock WHERE KID=@kid", param);
                if (queryResult != null)
                {
                    // The object return type makes no difference to the caller, since the value is
                    // stored in a Dictionary<string, object> either way.
                    return queryResult.GetValue<string>("typeid");
                }
            }
            return string.Empty;
        }
    }
}
