/*
 * Drives a flat list page of Btype records that serves either customers or suppliers, chosen by
 * the first five characters of Parid: "00001" means customer, any other prefix is treated as
 * supplier. Initialize copies the page parameters, titles and permission flags into Context and
 * attaches a pager data source, while InitConfigId picks the layout configuration from the same
 * prefix. The web methods cover status changes, deletion (single, batch and whole category
 * subtrees), code and path lookups, stop/start and batch modification. Some of them open their own
 * database context for raw SQL or stored procedures; the rest delegate to btypeAppService, which
 * the constructor resolves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using JalviTec.ORM;
using System.Linq;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.Logger;
using JalviTec.Standard;
using TelriDor.Versions;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// 客户列表表页面的控制器。
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BtypeLimitValidator), BtypePagePowerItemC.SeePage)]
    public class BtypeLine : ParamsPagerController<BtypeLinePageParams>
    {
        /// <summary>
        /// Resolved once in the constructor, so every web method that delegates to the application
        /// service shares this instance.
        /// </summary>
        private IBtypeAppService btypeAppService;

        /// <summary>
        /// Explicit values fix the integer behind each name, so casts to or from int keep their
        /// meaning even if the members are reordered.
        /// </summary>
        protected enum ModifyField {
            areaid = 0, eid = 1, buyprice = 2,  salepricetype = 3,
            ckarlimittime = 4, ckpaymentltime = 5, cqdays = 6, fkcqdays = 7, dzwarningday = 8,
            fkdzwarningdays = 9, dzdays = 10, fkdzdays = 11, chkskmonthday = 12, chkfkmonthday = 13,
            pricetrackenable = 14, salediscount = 15, buydiscount = 16, comment = 17,isoutsourcing =18,
            credit = 19,expcmp =20
        }

        /// <summary>
        /// 默认注册dp
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// bty控制器
        /// </summary>
        public BtypeLine()
        {
            // Resolving the service here makes it available before any web method runs on this
            // controller.
            btypeAppService = Resolve<IBtypeAppService>();
        }
        /// <summary>
        /// 初始化。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["chvcode"] = pageParams.UserCode;
            Context["chvname"] = pageParams.FullName;
            Context["chvstartdate"] = pageParams.StartDate;
            Context["chvenddate"] = pageParams.EndDate;
            Context["ShowPath"] = pageParams.ShowPath == 1;
            Context["tel1"] = pageParams.Tel1;
            Context["tel2"] = pageParams.Tel2;
            Context["tel3"] = pageParams.Tel3;
            Context["BtypeType"] = pageParams.BtypeType;

            Context["parid"] = pageParams.Parid;

            // Substring(0, 5) throws if Parid is null or shorter than five characters. For
            // example, Parid "0000100003" gives the customer title and "0000200001" gives the
            // supplier title; any prefix other than "00001" also falls to supplier.
            Context["title"] = pageParams.Parid.Substring(0, 5) == "00001" ? "客户" : "供货商";
            Context["isCustomer"] = pageParams.Parid.Substring(0, 5) == "00001";
            // Type 1 builds the query title, and any other value builds the archive list title.
            // For example, a customer page with Type 1 gets "客户查询".
            Context["alltitle"] = pageParams.Type == 1 ? Context["title"].ToString()+"查询" : Context["title"].ToString() + "档案线性表";

            Context["usedthirdpartypay"] = UserConfigSetting.UsedThirdPartyPay;
            // True only when the list uses the 类别并列 layout and the system setting is "1" or "999";
            // any other setting hides it.
            Context["ProdcutClassify"] = pageParams.BtypeType == Config.BtypeType.类别并列 && (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");

            #region 权限设置

            // This compares against the literal set at 84, so every non-"00001" prefix gets the
            // supplier limit set.
            if (Context["title"].ToString() == "客户")
            {
                Context["isAdd"] = LimitSetting.LIMIT_CLIENT_BASE_ADD;
                Context["isModify"] = LimitSetting.LIMIT_CLIENT_BASE_MODIFY;
                Context["isStop"] = LimitSetting.LIMIT_CLIENT_BASE_STOP;
                Context["isDelete"] = LimitSetting.LIMIT_CLIENT_BASE_DELETE;
                Context["isPrint"] = LimitSetting.LIMIT_CLIENT_BASE_PRINT;
                Context["isBatchModify"] = LimitSetting.LIMIT_BATCH_MODIFY_BTYPE_KH_INFO;
                Context["isExport"] = LimitSetting.LIMIT_CLIENT_BASE_EXPORT;
            }
            else
            {
                Context["isAdd"] = LimitSetting.LIMIT_SUPPLY_BASE_ADD;
                Context["isModify"] = LimitSetting.LIMIT_SUPPLY_BASE_MODIFY;
                Context["isStop"] =LimitSetting.LIMIT_SUPPLY_BASE_STOP;
                Context["isDelete"] = LimitSetting.LIMIT_SUPPLY_BASE_DELETE;
                Context["isPrint"] = LimitSetting.LIMIT_SUPPLY_BASE_PRINT;
                Context["isBatchModify"] = LimitSetting.LIMIT_BATCH_MODIFY_BTYPE_GHS_INFO;
                Context["isExport"] = LimitSetting.LIMIT_SUPPLY_BASE_EXPORT;
            }

            // These flags are set to true unconditionally here; the per-action limits are carried
            // by the isAdd to isExport keys above.
            Context["PermitedToView"] = true;
            Context["PermitedToModify"] = true;
            Context["PermitedToStop"] = true;
            Context["PermitedToDelete"] = true;
            Context["PermitedToImport"] = true;
            Context["PermitedToBatchRevise"] = true;
            Context["IsCustom"] = UserInfoSetting.IsAdmin;

            // The carrier column appears only when transport is enabled and the page is not the
            // customer list.
            Context["isshowcarrier"] = UserConfigSetting.UseTransport && pageParams.Parid.Substring(0, 5) != "00001";
            #endregion
            // The data source receives the same pageParams, so its filters match the values placed
            // in Context above.
            Context["Btypes"] = new BtypeLinePagerDataSource(pageParams);

            Context["PermitedToBatchDelete"] = true;

        }

        /// <summary>
        /// 根据点击的树的类别来选择配置项的Id。
        /// </summary>
        /// <returns></returns>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base id survives only when the prefix is neither "00001" nor "00002". The "_0"
            // suffix is always added; for example, Parid "00002..." yields "Supplier_Line_0".
            string strConfigId = base.InitConfigId(entity);

            if (pageParams.Parid.Substring(0, 5) == "00001")
            {
                strConfigId = "Customer_Line";
            }

            if (pageParams.Parid.Substring(0, 5) == "00002")
            {
                strConfigId = "Supplier_Line";
            }
            return string.Format("{0}_0", strConfigId);
        }



        /// <summary>
        /// 更新状态
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public string UpdateStatus(HashObject data)
        {
            // Both the permission check and the updates run on this one context; the updates are
            // reached only if the check passes.
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var limitParameters = new SqlDbParameters();
                // bids is a comma-separated list of BID values. f_split turns it into rows joined
                // on column a, so the same list drives the check and both updates.
                limitParameters.Add("@bids", data.GetValue<string>("bids"));
                limitParameters.Add("@clientStop", LimitSetting.LIMIT_CLIENT_BASE_STOP ? 1 : 0);
                limitParameters.Add("@supplyStop", LimitSetting.LIMIT_SUPPLY_BASE_STOP ? 1 : 0);
                // This counts selected rows the operator may not stop: customer rows when the
                // client stop limit is off, and all other rows when the supply stop limit is off.
                // For example, bids "1,2" where 1 is a customer and clientStop is 0 gives a count
                // of 1, so the method throws and nothing is updated.
                var deniedCount = dbCtx.ExecuteScalar<int>(
                    @"select count(1) from bas_Btype b inner join f_split(@bids,',')f on b.BID=f.a
                    where (left(b.typeid,5)='00001' and @clientStop=0) or (left(b.typeid,5)<>'00001' and @supplyStop=0)",
                    limitParameters
                );
                if (deniedCount > 0)
                    throw new Exception("没有停用权限");

                // The incoming "type" value is written as-is into the deleted column as the new
                // status.
                var parameters = new SqlDbParameters();
                parameters.Add("@status", data.GetValue<int>("type"));
                parameters.Add("@bids", data.GetValue<string>("bids"));
                parameters.Add("@OperatorEID", SessionManager.EID);

                // The first statement changes the status in bas_Btype, and the second stamps the
                // operator and the current server time on the matching Bas_BType_Assist rows.
                dbCtx.Execute(
                    $@"update b set b.deleted=@status from bas_Btype b inner join f_split(@bids,',')f on b.BID=f.a;
                    update b set b.reviser = @OperatorEID,b.lastupdatetime =getdate() from Bas_BType_Assist b inner join f_split(@bids,',')f on b.BID=f.a; ",
                    parameters
                );
            }

            // Success returns an empty string; a refusal reaches the caller only as the exception
            // thrown above.
            return "";
        }

        /// <summary>
        /// 检测是否有增加复制权限
        /// </summary>
        /// <param name="parid">上级编码</param>
        /// <param name="typeName">类型名称</param>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName,int type)
        {
            // Nothing is read back from the procedure, so the caller sees only whether the call
            // completes or throws.
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@parid", parid);
                parameters.Add("@baseType", typeName);
                parameters.Add("@Type", type);
                parameters.Add("@OperatorID", SessionManager.EID);
                dbCtx.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", parameters);
            }
        }

        /// <summary>
        /// 获取用户编号
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Ordering is on the UserCode text, so the highest code is found by string comparison.
            // For example, "010" beats "009", but "9" would beat "10".
            string strSql = $@"select top 1 UserCode from Bas_BType where ParId=@partypeId order by UserCode desc";
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@partypeId", partypeId);
            string strCode = "";
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
                strCode = dbCtx.ExecuteScalar<string>(strSql, dbParameters);
            // ExecuteScalar gives null when the parent has no children; that case returns an empty
            // string instead.
            if (strCode != null)
                return strCode;
            return "";
        }

        /// <summary>
        /// 获取品类分类完整路径
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@operaterid", SessionManager.EID);
                parameters.Add("@typeid", typeid);
                parameters.Add("@flag", 2);
                var lst = dbCtx.Select("Web_GetParentPath", parameters);
                // Returns null when the procedure yields no list or no rows; otherwise it returns
                // the path column of the first row.
                return lst?.FirstOrDefault()?.GetValue<string>("path");
            }
        }

        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool Stop(string typeID)
        {
            // Stop and Start only wrap the id in an input object; the result comes entirely from
            // the service.
            return btypeAppService.Stop(new BtypeStopInput() { TypeId = typeID});
        }

        /// <summary>
        /// 启用
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool Start(string typeID)
        {
            return btypeAppService.Start(new BtypeStartInput() {TypeId = typeID});
        }

        /// <summary>
        /// 删除所有选中项
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            // Each selected row is expanded to the leaf records under its typeid, and those are
            // deleted in one call, giving one result entry per selected row.
            var deleteNumbers = new List<BatchHandleOutput>();
            foreach (IHashObject list in data)
            {
                // A missing typeid falls back to an empty string before the subtree lookup in
                // Bas_BType.
                var typeIds = BaseUtils.GetSubLeafs(list.GetValue<string>("typeid", string.Empty), "Bas_BType").Select(item => item.GetValue<string>("typeid")).ToList();            
            
                var outResponse = DeleteNew(typeIds, isDeleteCategory: true);
                // Total is the number of leaves found, while Failed, Message and Id come straight
                // from the service response for that row.
                deleteNumbers.Add(new BatchHandleOutput
                {
                    Total = typeIds.Count,
                    Failed = outResponse.Failed,
                    Message = outResponse.Message,
                    Id = outResponse.Id,
                    FullName = list.GetValue<string>("fullname", ""),
                });
            }
            return deleteNumbers;
        }

        [WebMethod]
        public DeleteBtypeOut DeleteNew(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // The operator id is passed as the session EID in string form, and the delete time is
            // the server's local clock.
            var deleteRuslt = btypeAppService.DeleteBtype(new DeleteBtypeInput()
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now,
            });
            return deleteRuslt;
        }
    
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod]
        public List<HashObject> BatchDeleted(HashObjectList list)
        {
            // Only failures are collected, so an empty list means every row was deleted.
            var result = new List<HashObject>();
            foreach (IHashObject hashObject in list)
            {
                try
                {
                    var typeID = hashObject.GetValue<string>("typeid", string.Empty);
                    var res = btypeAppService.Delete(new BtypeDeleteInput { TypeId = typeID });
                    // A negative Id from the service counts as a failure and is reported with that
                    // row's fullname.
                    if (res.Id < 0)
                        result.Add(new HashObject { { "error", "删除失败" + res.Message }, { "fullname", hashObject.GetValue<string>("fullname", string.Empty) } });
                }
                catch (Exception ex)
                {
                    // Exceptions are caught per row, so one failing item does not stop the
                    // remaining deletions.
                    result.Add(new HashObject { { "error", ex.Message }, { "fullname", hashObject.GetValue<string>("fullname", string.Empty) } });
                }
                
            }
            return result;
        }


        /// <summary>
        /// 删除类别
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        [WebMethod]
        public DeleteBtypeOut Delete(string typeID)
        {
            return btypeAppService.Delete(new BtypeDeleteInput { TypeId = typeID });
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [WebMethod]
        public DeleteBtypeOut BatchDelete(string typeId)
        {
            // Behaves exactly like Delete for a single id.
            return Delete(typeId);
        }

        /// <summary>
        /// 获取具体客户停用信息
        /// </summary>
        /// <param name="parid"></param>
        [WebMethod]
        public DataTable QueryStopInfo(string parid)
        {
            const string sql = @"Web_BaseInfo_QueryBtype";
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@ParId", parid);
                parameters.Add("@EID", SessionManager.EID);
                // The procedure receives the fixed value 2 for showDisable, along with the
                // application root path and the current account.
                parameters.Add("@showDisable", 2);
                parameters.Add("@rootURL", WebUtils.AppRootPath);
                parameters.Add("@AccountID", SessionManager.AccountId());
                return dbCtx.QueryDataTable(sql, parameters);
            }
        }

        /// <summary>
        /// 批量修改客户
        /// </summary>
        /// <param name="dto">Dto</param>
        [WebMethod]
        public void BatchModify(BatchModifyDto dto)
        {
            // All validation and saving for the batch change happen inside the application
            // service.
            btypeAppService.BatchModify(dto);
        }
    }
}
