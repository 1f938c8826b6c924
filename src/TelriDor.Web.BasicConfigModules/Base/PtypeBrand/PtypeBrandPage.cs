/*
 * Generic base controller for the brand pages that resolves IPtypeBrandAppService at construction.
 * Its Ajax methods save, start, stop and delete brands, read custom values, list brands,
 * bulk-assign a brand to products and count brand rows. Every write that goes through the app
 * service clears the whole script cache afterwards; the cache is not cleared when the service
 * throws. The bulk assignment instead runs GP_BatchSetPtypeBrand directly, then refreshes the
 * base-info cache of each affected product and, when asked, of its sub-products. Database work
 * opens a fresh context per call from the resolved IDbContextFactory and disposes it on exit.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Application.Services.PtypeBrand;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Config.BaseInfoCache;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    /// <summary>
    /// P is the page parameter type; PtypeBrandList uses PtypeBrandListPageParams.
    /// </summary>
    public class PtypeBrandPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;
        public IPtypeBrandAppService PtypeBrandAppService { get; }
        /// <summary>
        /// Defaults to IocInstance.Log but is settable, so a different logger can be assigned after
        /// construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        public PtypeBrandPage()
        {
            // Resolved once per page instance, and every service-backed Ajax method below uses
            // this same instance.
            PtypeBrandAppService = Resolve<IPtypeBrandAppService>();
        }

        #region Ajax方法

        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="dto">SavePtypeBrandInput实体</param>
        /// <returns>SavePtypeBrandOutput实体</returns>
        [WebMethod]
        public SavePtypeBrandOutPut Save(SavePtypeBrandInPut dto)
        {
            // Every save from these pages overwrites ImportType with -999 before the service call,
            // whatever the client sent.
            dto.ImportType = -999;
            var result = PtypeBrandAppService.SavePtypeBrand(dto);
            // Reached only when SavePtypeBrand returns normally.
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();//清除缓存
            return result;
        }
        /// <summary>
        /// 启用品牌操作
        /// </summary>
        /// <param name="startedorstopedTypeIds">typeId</param>
        /// <returns>影响行数</returns>
        [WebMethod, NeedSyncProxy, IgnoreValidation]
        public int Start(string startedorstopedTypeIds)
        {

            // Start and Stop differ only in IsStart, which is 1 here and 0 in Stop. The id string
            // is passed to the service unparsed, and the service's count is returned.
            var result = PtypeBrandAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 1
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return result;
        }

        /// <summary>
        /// 停止品牌操作
        /// </summary>
        /// <param name="startedorstopedTypeIds">typeId</param>
        /// <returns>影响行数</returns>
        [WebMethod, NeedSyncProxy, IgnoreValidation]
        public int Stop(string startedorstopedTypeIds)
        {

            var result = PtypeBrandAppService.StopOrStart(new StartOrStopInput()
            {
                StartedOrStopedTypeIds = startedorstopedTypeIds,
                IsStart = 0
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();//清除缓存
            return result;
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="deletedTypeIds">选中的typeIds</param>
        /// <param name="isDeleteCategory">是否存在子节点，不支持删除带子节点的对象</param>
        /// <returns>DeletePtypeBrandOutput实体</returns>
        [WebMethod]
        public DeletePtypeBrandOutput Delete(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // The operator EID as a string and the current server time are recorded with the
            // deletion; isDeleteCategory defaults to false, while the batch deletes in
            // PtypeBrandList pass true.
            var result = PtypeBrandAppService.DeletePtypeBrand(new DeletePtypeBrandInPut()
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();//清除缓存
            return result;
        }

        /// <summary>
        /// 通过id获取CustomValueDto
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>CustomValueDto实体</returns>
        [WebMethod]
        public CustomValueDto GetCustomValueDto(int id)
        {
            return PtypeBrandAppService.GetCustomValueDto(id);
        }

        #endregion

        /// <summary>
        ///禁用的商品信息查询
        /// </summary>
        /// <returns>DataTable对象</returns>
        [WebMethod]
        public DataTable QueryStopInfo()
        {
            // Calls the same procedure as PtypeBrandLinePagerDataSource.Query, using fixed values
            // that match the PtypeBrandLinePageParams defaults: empty code and name, ParId
            // "00000", ifDeleted -1, DiscountType 0 and a null SaleDiscount.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@UserCode", "");
                parameters.Add("@FullName", "");
                parameters.Add("@ParId", "00000");
                parameters.Add("@ifDeleted", -1);
                parameters.Add("@DiscountType", 0);
                parameters.Add("@SaleDiscount", null);
                parameters.Add("@rootURL", Galbenia.Web.Common.WebUtils.AppRootPath);
                parameters.Add("@AccountID", SessionManager.AccountId());
                return context.QueryDataTable("Web_SearchPtypeBrandLine", parameters, commandType: CommandType.StoredProcedure);
            }
           
        }

        /// <summary>
        /// 批量设置商品品牌
        /// </summary>
        /// <param name="PidS">商品的ID</param>
        /// <param name="BrandID">品牌ID</param>
        /// <param name="IncludeAll">是否覆盖已设置过的商品</param>
        /// <returns>SUCCESS</returns>
        [WebMethod]
        public string SaveBrand_Ptype(string PidS, int BrandID, bool IncludeAll)
        {

            // The split array is used only for cache refresh, while the procedure receives the
            // original string whole; "12,15" goes to GP_BatchSetPtypeBrand as is and yields PIDs
            // ["12", "15"] here. A null PidS throws before any database work.
            string[] PIDs = PidS.Split(',');
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PIDS", PidS);
                    param.Add("@OperatorID", SessionManager.EID);
                    param.Add("@BrandID", BrandID);
                    param.Add("@IncludeAll", IncludeAll);
                    // The batch update runs before any cache refresh, so the refreshed entries
                    // read the new brand.
                    context.Execute("GP_BatchSetPtypeBrand", param, commandType: CommandType.StoredProcedure);

                    // Each listed product's bas_ptype cache entry is refreshed after its
                    // descendants, whether or not IncludeAll is set.
                    for (int i = 0; i < PIDs.Length; i++)
                    {
                        //设置下级商品
                        if (IncludeAll)
                        {
                            SqlDbParameters param2 = new SqlDbParameters();
                            param2.Add("@PID", PIDs[i]);
                            // Finds non-deleted products whose ParId starts with the typeId of
                            // this PID; with typeId "00001", ParIds "00001" and "0000100002" both
                            // match. One such query runs per PID.
                            string strSQL = "SELECT PID FROM Bas_PType WHERE deleted=0 AND ParId LIKE (SELECT  typeId FROM Bas_PType WHERE PID=@PID)+'%'";
                            DataTable tb = context.QueryDataTable(strSQL, param2, commandType: CommandType.Text);
                            if (tb != null)
                            {
                                for (int j = 0; j < tb.Rows.Count; j++)
                                {
                                    BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", tb.Rows[j]["PID"].ToString());
                                }
                            }

                        }

                        //刷新商品品牌缓存
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", PIDs[i].ToString());
                    }

                }
                catch (Exception ex)
                {
                    // Logs the message and rethrows a plain Exception with the same message, so
                    // callers see the text but not the original exception type.
                    Logger.Error("批量设置商品品牌异常：" + ex.Message);
                    throw new Exception(ex.Message);
                }
            }
            // Returned only when the procedure and all cache refreshes succeed.
            return "SUCCESS";
        }

        /// <summary>
        /// 检查商品品牌表里的数据
        /// </summary>
        /// <param name="BrandID">品牌ID</param>
        /// <returns>数据总量</returns>
        [WebMethod]
        public int CheckPtypeBrand(int BrandID)
        {
            // Counts Bas_Brand rows with this BrandID, so 0 means there are none.
            int count = 0;
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BrandID", BrandID);
                    string sql = @"SELECT COUNT(*) FROM Bas_Brand WHERE BrandID = @BrandID";
                    count = context.ExecuteScalar<int>(sql, param);
                }
                catch (Exception ex)
                {
                    Logger.Error("检查商品品牌数据异常：" + ex.Message);
                    // The error detail goes only to the log, and the caller receives a fixed retry
                    // message.
                    throw new Exception("检查数据失败，请确认后重试！");
                }
            }
            return count;

        }

    }
}
