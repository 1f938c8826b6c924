/*
 * Handles customer/supplier API calls. The lower-cased method name picks one of four handlers.
 * Each handler resolves IBtypeAppService from the IoC container, converts ApiParameter.Body into a
 * SaveBtypeInput and wraps the service result in an ApiResponse. Results are serialized to JSON
 * and read back as a string-keyed dictionary, so extra keys can be added before returning. After a
 * successful save, a separate query reads typeId from dbo.Bas_BType for the returned Id and adds
 * it as "TypeId". Every handler logs an exception's message and returns an error ApiResponse
 * carrying that message instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using Newtonsoft.Json;
using ApiResultData = TelriDor.Web.Api.OtherParameterTask.ApiResultData;
using System.Data;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class BtypeInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // If the method name matches no case, this ApiCode.NULL response is returned
            // unchanged.
            ApiResponse rsp = new ApiResponse(ApiCode.NULL);
            // Lower-casing makes matching case-insensitive, so "GetBtypeList" and "getbtypelist"
            // reach the same handler.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    rsp = Save();
                    break;
                case "getbtypeinfo":
                    rsp = GetBtypeInfo();
                    break;
                case "getbtypelist":
                    rsp = GetBtypeList();
                    break;
                case "getapibtypelist":
                    rsp = GetApiBtypeList();
                    break;
            }

            return rsp;
        }


        private ApiResponse Save()
        {
            // msg starts as the update wording and switches to the save wording for a new record,
            // so each message names the operation that ran.
            var msg = "修改";
            try
            {
                var btypeAppService = IocManager.Resolve<IBtypeAppService>();
                var saveBtypeInput = ConvertEntity<SaveBtypeInput>(ApiParameter.Body);
                // A BID of zero or less marks a new record. Only then are ImportType 1000, the
                // current time and ArLimit "-1" filled in, so an update keeps whatever the caller
                // sent for these fields.
                if (saveBtypeInput.BID <= 0)
                {
                    saveBtypeInput.ImportType = 1000;
                    saveBtypeInput.Createdate = DateTime.Now;
                    saveBtypeInput.ArLimit = "-1";
                    msg = "保存";
                }
                var saveBtypeOutput = btypeAppService.Save(saveBtypeInput);
                // Success is decided by the output's Code string equalling "SUCCESS" exactly. The
                // Etype and Ktype invokers test Id > 0 instead.
                if (saveBtypeOutput.Code == "SUCCESS")
                {
                    // The JSON round trip turns the typed output into a mutable dictionary. If the
                    // output already serializes a "TypeId" key, Dictionary.Add throws, and the
                    // catch below reports SaveBtypeException.
                    var vv = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(saveBtypeOutput));
                    // GetBtypeIdById opens its own database context after the save has returned.
                    vv.Add("TypeId", GetBtypeIdById(saveBtypeOutput.Id));
                    return new ApiResponse(ApiCode.SUCCESS, "客户/供货商" + msg + "成功！", vv);
                }
                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(saveBtypeOutput));
                // The failure payload still carries a TypeId key, set to an empty string, so
                // callers get the same shape on both paths.
                obj.Add("TypeId", string.Empty);
                return new ApiResponse(ApiCode.SaveBtypeFailed, "客户/供货商" + msg + "失败！", obj);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.SaveBtypeException, "客户/供货商" + msg + "调用异常，请确认后重试！失败原因：" + ex.Message);
            }
        }

        private ApiResponse GetBtypeInfo()
        {
            try
            {
                var btypeAppService = IocManager.Resolve<IBtypeAppService>();
                // SaveBtypeInput doubles as the lookup filter. Unlike GetApiBtypeList, there is no
                // fallback when the body converts to null.
                var getbtypeInput = ConvertEntity<SaveBtypeInput>(ApiParameter.Body);
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(btypeAppService.GetBtypeInfo(getbtypeInput)));
                return new ApiResponse(ApiCode.SUCCESS, "获取客户/供货商信息成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取客户/供货商信息失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        private ApiResponse GetBtypeList()
        {
            try
            {
                var btypeAppService = IocManager.Resolve<IBtypeAppService>();
                var getbtypeInput = ConvertEntity<SaveBtypeInput>(ApiParameter.Body);
                // This uses the GetApiBtypeList overload without a row count, so the result below
                // carries only DetailList.
                var list = btypeAppService.GetApiBtypeList(getbtypeInput);

                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData
                {
                    DetailList = list
                }));
                return new ApiResponse(ApiCode.SUCCESS, "查询往来单位列表成功！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "查询往来单位列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        private ApiResponse GetApiBtypeList()
        {
            try
            {
                // countRows is filled by the service through the out parameter and returned as
                // CountRows.
                int countRows = 0;
                var btypeAppService = IocManager.Resolve<IBtypeAppService>();
                // If the body converts to null, an empty SaveBtypeInput is used, so the query runs
                // with default filter values.
                var getbtypeInput = (SaveBtypeInput)ConvertEntity<SaveBtypeInput>(ApiParameter.Body) ?? new SaveBtypeInput();
                var list = btypeAppService.GetApiBtypeList(getbtypeInput, out countRows);

                var obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData
                {
                    DetailList = list,
                    CountRows = countRows
                }));
                return new ApiResponse(ApiCode.SUCCESS, "查询往来单位列表成功！", obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "查询往来单位列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 获取客户/供货商类型ID 
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        private string GetBtypeIdById(int bid)
        {
            // Each lookup creates its own context, and the using block disposes it.
            using (IDbContext db = IocManager.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@bid", bid);
                // The BID is passed as the @bid parameter. When no row matches, queryResult is
                // null and the method falls through to return an empty string.
                var queryResult = db.SelectFirstRow($@"SELECT typeId FROM dbo.Bas_BType WHERE BID=@bid", param);
                if (queryResult != null)
                {
                    return queryResult.GetValue<string>("typeid");
                }
            }
            return string.Empty;
        }
    }
}
