/*
 * Handles the department API methods on top of the session that BasicInvoker prepares. Execute
 * lowercases the method name and dispatches to one handler; an unknown name returns the
 * ApiCode.NULL response created first. Each handler converts ApiParameter.Body into
 * SaveDepartmentInput and calls IDepartmentAppService. It then serializes the result with Json.NET
 * and reads it back as a dictionary, so it can be sent as response data. Saving also looks up the
 * department's TypeId with a direct query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;
using TelriDor.Web.BasicConfigModules.Application.Services.Department;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class DtypeInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var result = new ApiResponse(ApiCode.NULL);

            // Matching ignores case because the name is lowercased; a null method name throws
            // here, and Invoke turns that into an ExecuteFailed response.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "savedepartment":
                    result = SaveDepartment();
                    break;
                case "getdtypeinfo":
                    result = GetDtypeInfo();
                    break;
                case "getdtypelist":
                    result = GetDtypeList();
                    break;
                case "getapidtypelist":
                    result = GetApiDtypeList();
                    break;
            }
            return result;
        }

        /// <summary>
        /// 保存部门信息
        /// </summary>
        /// <returns></returns>
        private ApiResponse SaveDepartment()
        {
            string opType = "修改";
            var svc = IocManager.Resolve<IDepartmentAppService>();
            var input = ConvertEntity<SaveDepartmentInput>(ApiParameter.Body);
            // An Id of zero or less is treated as a new department: ImportType is set to 1000 and
            // the message says "保存" instead of "修改".
            if (input.Id <= 0)
            {
                input.ImportType = 1000;
                opType = "保存";
            }
            var result = svc.SaveDepartment(input);
            // A positive returned Id counts as saved. The JSON round trip turns the result into a
            // key/value map so that a TypeId entry can be added; on failure that entry is an empty
            // string.
            if (result.Id > 0)
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
                dic.Add("TypeId", GetDtypeIdById(result.Id));
                return new ApiResponse(ApiCode.SUCCESS, "部门" + opType + "成功！", dic);
            }
            else
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
                dic.Add("TypeId", string.Empty);
                return new ApiResponse(ApiCode.SaveDtypeFailed, "部门" + opType + "失败！", dic);
            }
        }


        /// <summary>
        /// 获取部门详情信息
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetDtypeInfo()
        {
            var svc = IocManager.Resolve<IDepartmentAppService>();
            var input = ConvertEntity<SaveDepartmentInput>(ApiParameter.Body);
            // There is no local try/catch, so an error here reaches Invoke and comes back as
            // ExecuteFailed.
            var dtypeInfo = svc.GetDtypeInfo(input);
            var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(dtypeInfo));
            return new ApiResponse(ApiCode.SUCCESS, "获取部门信息成功！", dic);
        }



        /// <summary>
        /// 部门列表获取
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetDtypeList()
        {
            // Errors are caught here and answered with GetBtypeInfoException instead of reaching
            // Invoke's handler.
            try
            {
                var svc = IocManager.Resolve<IDepartmentAppService>();
                var input = ConvertEntity<SaveDepartmentInput>(ApiParameter.Body);
                var paramlist = svc.GetDtypeList(input);
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData() { DetailList = paramlist }));
                return new ApiResponse(ApiCode.SUCCESS, "获取部门列表成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取部门列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        /// <summary>
        /// 部门列表获取(带分页)
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetApiDtypeList()
        {
            try
            {
                int countRow = 0;
                var svc = IocManager.Resolve<IDepartmentAppService>();
                // When the body converts to null, a default input is used. The service reports the
                // total row count through countRow, and that count goes out as CountRows next to
                // the page of rows.
                var input = ConvertEntity<SaveDepartmentInput>(ApiParameter.Body) ?? new SaveDepartmentInput();
                var paramlist = svc.GetApiDtypeList(input, out countRow);
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData() { DetailList = paramlist, CountRows = countRow }));
                return new ApiResponse(ApiCode.SUCCESS, "获取部门列表成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取部门列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }

        /// <summary>
        /// Reads the department's typeId by DID through Create() rather than the master connection
        /// used in Invoke. It returns an empty string when no row matches.
        /// </summary>
        private string GetDtypeIdById(int did)
        {
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@did", did);
                var dtypeInfo = conn.SelectFirstRow("SELECT typeId FROM dbo.Bas_Department WHERE DID=@did", param: param);
                if (dtypeInfo != null)
                {
                    return dtypeInfo.GetValue<string>("typeid");
                }
            }
            return string.Empty;
        }

    }
}
