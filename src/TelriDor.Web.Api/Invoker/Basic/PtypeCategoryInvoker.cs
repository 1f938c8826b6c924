/*
 * Handles the product category API methods. Execute dispatches on the lowercased method name to
 * save, list or delete, and unknown names return the ApiCode.NULL response. Save and delete go
 * through PtypeCategoryHelper with a PtypeCategoryDto built from the body. Two
 * GetPtypeCategoryDetail overloads read the data. One returns the filtered list through the
 * Web_PtypeCategorySelector stored procedure. The other returns one row matched by exact full
 * name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Configuration;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.MasterDB;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    /// <summary>
    /// 商品类别API
    /// </summary>
    public class PtypeCategoryInvoker : BasicInvoker
    {
        /// <summary>
        /// api:商品类别
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var retult = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "saveptypecategory":
                    retult = SavePtypeCategory();
                    break;
                case "getptypecategorylist":
                    retult = GetPtypeCategory();
                    break;
                case "deleteptypecategory":
                    retult = DeletePtypeCategory();
                    break;
            }
            return retult;
        }

        /// <summary>
        /// 保存商品类别
        /// </summary>
        /// <returns></returns>
        private ApiResponse SavePtypeCategory()
        {
            string opType = "修改";

            var dto = ConvertEntity<PtypeCategoryDto>(ApiParameter.Body);
            // OpType "a" marks an add; any other value is reported as an edit.
            if (dto.OpType == "a")
            {
                opType = "新增";
            }

            var resultmsg = PtypeCategoryHelper.DoSave(dto);

            // DoSave returns a string, and only "1" counts as success; any other string is sent
            // back as the response data.
            if (resultmsg == "1")
            {
                // After an add, the new row is read back by its FullName and returned as data.
                // When several rows share the name the first is used, and when none matches the
                // data is null.
                if (dto.OpType == "a")
                {
                    var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(GetPtypeCategoryDetail(dto.FullName)));
                    return new ApiResponse(ApiCode.SUCCESS, "商品类别" + opType + "成功！", dic);
                }
                else
                {
                    return new ApiResponse(ApiCode.SUCCESS, "商品类别" + opType + "成功！");
                }
            }
            else
            {
                return new ApiResponse(ApiCode.SUCCESS, "商品类别" + opType + "失败！", resultmsg);
            }
        }

        /// <summary>
        /// 删除商品类别
        /// </summary>
        /// <returns></returns>
        private ApiResponse DeletePtypeCategory()
        {
            var dto = ConvertEntity<PtypeCategoryDto>(ApiParameter.Body);
            // The boolean from DoDelete only chooses the message text, and no data is returned.
            var flag = PtypeCategoryHelper.DoDelete(dto);

            if (flag)
            {
                return new ApiResponse(ApiCode.SUCCESS, "商品类别删除成功！");
            }
            else
            {
                return new ApiResponse(ApiCode.SUCCESS, "商品类别删除失败！");
            }
        }

        /// <summary>
        /// 获取商品类别
        /// </summary>
        /// <returns></returns>
        private ApiResponse GetPtypeCategory()
        {
            // Filter and DataVersion from the body are passed on to the stored procedure.
            var pageParams = ConvertEntity<PtypeCategoryPageParams>(ApiParameter.Body);
            var dtypeList = GetPtypeCategoryDetail(pageParams.Filter, pageParams.DataVersion);

            var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(new ApiResultData() { DetailList = dtypeList }));
            return new ApiResponse(ApiCode.SUCCESS, "获取商品类别成功！", dic);
        }

        /// <summary>
        /// 获取商品类别数据
        /// </summary>
        /// <returns></returns>
        private List<PtypeCategoryDto> GetPtypeCategoryDetail(string fullname, long dataVersion)
        {
            // The operator parameter is SessionManager.EID, so the list depends on the current
            // session user as well as on the filter and data version.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@OperatorID", SessionManager.EID);
                parameter.Add("@Filter", fullname);
                parameter.Add("@dataVersion", dataVersion);

                return conn.Query<PtypeCategoryDto>("Web_PtypeCategorySelector", parameter, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// 获取商品类别数据
        /// </summary>
        /// <returns></returns>
        private PtypeCategoryDto GetPtypeCategoryDetail(string fullname)
        {
            // A parameterized select on the exact fullname; FirstOrDefault yields null when
            // nothing matches.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@fullname", fullname);
                var sql = "select PCID,UserCode,FullName,Parid,TypeId,Comment from Bas_PTypeCategory where fullname = @fullname";
                return conn.Query<PtypeCategoryDto>(sql, parameter).FirstOrDefault();
            }
        }
    }
}
