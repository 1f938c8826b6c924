/*
 * Handles the product brand API methods. Execute dispatches on the lowercased method name, and
 * unknown names return the ApiCode.NULL response. Saving goes through IPtypeBrandAppService.
 * Listing calls the Web_SearchPtypeBrandLine stored procedure directly, with the account ID taken
 * from SessionManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Application.Services.PtypeBrand;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class PtypeBrandInvoker : BasicInvoker
    {
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var retult = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "saveptypebrand":
                    retult = SavePtypeBrand();
                    break;
                case "getptypebrandlist":
                    retult = GetPtypeBrandList();
                    break;
            }
            return retult;
        }

        private ApiResponse SavePtypeBrand()
        {
            string opType = "新增";
            var svc = IocManager.Resolve<IPtypeBrandAppService>();
            var input = ConvertEntity<SavePtypeBrandInPut>(ApiParameter.Body);
            // A positive Id means an existing brand, so the message reads "修改"; otherwise it stays
            // "新增".
            if (input.Id > 0)
            {
                opType = "修改";
            }
            var result = svc.SavePtypeBrand(input);
            // A save counts as done only when the returned Id is positive. Otherwise the service
            // result is sent back as data under the failure code.
            if (result.Id > 0)
            {
                return new ApiResponse(ApiCode.SUCCESS, "商品品牌" + opType + "成功！");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(result));
            return new ApiResponse(ApiCode.SavePtypeFailed, "商品品牌" + opType + "失败！", dic);
        }

        private ApiResponse GetPtypeBrandList()
        {
            try
            {
                var model = ConvertEntity<SavePtypeBrandInPut>(ApiParameter.Body);
                // When the body converts to null, a default input is used so that the list query
                // still runs.
                if (model == null)
                {
                    model = new SavePtypeBrandInPut();
                }
                var paramlist = GetPtypeBrandList(model);
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData() { DetailList = paramlist }));
                return new ApiResponse(ApiCode.SUCCESS, "获取商品品牌列表成功！", dic);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取商品品牌列表失败，请确认后重试！失败原因：" + ex.Message);
            }
        }



        /// <summary>
        /// Reads only its input and session state, not ApiParameter. UserCode and FullName go
        /// through AsEmptyIfNull, and SaleDiscount and DataVersionType come from the input. ParID,
        /// ifDeleted, DiscountType and rootURL are fixed values. The factory is resolved through
        /// IocInstance, not IocManager.
        /// </summary>
        public List<ApiPtypeBrandOutPut> GetPtypeBrandList(SavePtypeBrandInPut input)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@UserCode", input.UserCode.AsEmptyIfNull());
                parameters.Add("@FullName", input.FullName.AsEmptyIfNull());
                parameters.Add("@ParID", "00000");
                parameters.Add("@ifDeleted", -1);
                parameters.Add("@DiscountType", 0);
                parameters.Add("@SaleDiscount", input.SaleDiscount);
                parameters.Add("@rootURL", "/");
                parameters.Add("@AccountID", SessionManager.AccountId());
                parameters.Add("@DataVersion", input.DataVersionType);
                // Rows from the stored procedure are mapped onto ApiPtypeBrandOutPut and listed
                // before the connection is disposed.
                return conn.Query<ApiPtypeBrandOutPut>("Web_SearchPtypeBrandLine", parameters, null, commandType: CommandType.StoredProcedure).ToList();
            }
        }
    }
}
