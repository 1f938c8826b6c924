/*
 * Answers the getunitlist API method. It converts the body to PtypeUnitInput, passes it to
 * IPTypeAppService.GetPtypeUnitList and returns the units as DetailList data. Other method names
 * get the ApiCode.NULL response.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class UnitInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var result = new ApiResponse(ApiCode.NULL);

            // Matching ignores case, so "GetUnitList" and "getunitlist" both reach GetUnitList.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "getunitlist":
                    result = GetUnitList();
                    break;
            }
            return result;
        }

        private ApiResponse GetUnitList()
        {
            // Failures are logged and answered here with GetBtypeInfoException, so Invoke's
            // ExecuteFailed path is not used for them.
            try
            {
                var svc = IocManager.Resolve<IPTypeAppService>();
                var param = ConvertEntity<PtypeUnitInput>(ApiParameter.Body);
                var paramlist = svc.GetPtypeUnitList(param);
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData() { DetailList = paramlist }));
                return new ApiResponse(ApiCode.SUCCESS, "获取计量单位列表成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取计量单位列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }
    }
}
