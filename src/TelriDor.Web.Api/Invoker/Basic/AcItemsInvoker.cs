/*
 * Serves account-item lookups for the API. Execute picks a handler by the lowercased method name.
 * Each handler resolves IAc_ItemsAppService from the container, converts the request body into
 * SaveAcItemsInput and wraps the service result in ApiResultData. That result is serialized and
 * read back as a string-keyed dictionary before it goes into a success response. Any exception is
 * logged and returned as an error response that carries its message. GetAcSubjectList also fills
 * Parid from TypeName through GetParid before it calls the service.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using Newtonsoft.Json;
using JalviTec.Standard;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class AcItemsInvoker : BasicInvoker
    {

        /// <summary>
        /// Lowercasing the method name makes matching case-insensitive, so "GetApiAcItemsList" and
        /// "getapiacitemslist" reach the same handler; an unmatched name returns the initial
        /// ApiCode.NULL response.
        /// </summary>
        protected override ApiResponse Execute(ApiParameter apiParameter) 
        {
            ApiResponse response = new ApiResponse(ApiCode.NULL);

            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "getetypelist":

                    response = this.GetAcItemsList();

                    break;
                case "getacsubjectlist":

                    response = this.GetAcSubjectList();

                    break;
                case "getapiacitemslist":

                    response = this.GetApiAcItemsList();

                    break;

                default:
                    break;

             }

            return response;


        }

        private ApiResponse GetAcItemsList()
        {
            try
            {
                var service = IocManager.Resolve<IAc_ItemsAppService>();
                SaveAcItemsInput input = this.ConvertEntity<SaveAcItemsInput>(ApiParameter.Body);

                var detail = service.GetAcItemsList(input);

                // The JSON round trip turns ApiResultData into a dictionary keyed by its
                // serialized property names, with nested values left as Json.NET tokens.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData { DetailList = detail }));

                return new ApiResponse(ApiCode.SUCCESS, "获取科目列表成功！", data);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取科目列表失败，请确认后重试！失败原因：" + ex.Message);

            }


        }
        private ApiResponse GetApiAcItemsList()
        {
            try
            {
                int intCount = 0;
                var service = IocManager.Resolve<IAc_ItemsAppService>();
                // If conversion gives null, a default input is used so the service still receives
                // an object.
                SaveAcItemsInput input = this.ConvertEntity<SaveAcItemsInput>(ApiParameter.Body)??new SaveAcItemsInput();

                // The service reports the total row count through intCount, which is stored in
                // CountRows alongside the rows.
                var detail = service.GetApiAcItemsList(input,out intCount);

                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData { DetailList = detail ,CountRows = intCount}));

                return new ApiResponse(ApiCode.SUCCESS, "获取科目列表成功！", data);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取科目列表失败，请确认后重试！失败原因：" + ex.Message);

            }


        }
        private ApiResponse GetAcSubjectList() {
            try
            {
                var service = IocManager.Resolve<IAc_ItemsAppService>();
                SaveAcItemsInput input = this.ConvertEntity<SaveAcItemsInput>(ApiParameter.Body);
                // Parid is overwritten from TypeName, so any Parid sent in the body is ignored.
                input.Parid = GetParid(input.TypeName);
                
                var detail = service.GetAcSubjectList(input);

                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData { DetailList = detail }));

                return new ApiResponse(ApiCode.SUCCESS, "获取科目列表成功！", data);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取科目列表失败，请确认后重试！失败原因：" + ex.Message);

            }


        }
        /// <summary>
        /// Maps a one-letter type name to a fixed code by exact, case-sensitive match: "C" gives
        /// "00001" and "L" gives "00002", while a lowercase letter, any other value or null falls
        /// to default and yields string.Empty.
        /// </summary>
        private string GetParid(string TypeName)
        {
            string strParid = string.Empty;
            switch (TypeName)
            {
                case "A":
                    strParid = "00005";
                    break;
                case "C":
                    strParid = "00001";
                    break;
                case "E":
                    strParid = "00004";
                    break;
                case "G":
                    strParid = "00003";
                    break;
                case "H":
                    strParid = "00006";
                    break;
                case "L":
                    strParid = "00002";
                    break;
                default:
                    break;
            }
            return strParid;
        }
    }
}
