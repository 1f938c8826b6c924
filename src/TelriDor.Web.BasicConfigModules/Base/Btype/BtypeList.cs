/*
 * Runs the list page for trading units (往来单位), which are customers or suppliers, and the web
 * methods that page calls. Initialize reads pageParams and resolves a parent id through ParID. It
 * then fills Context with the title, limit flags, feature switches, an optional category tree and
 * a paged data source for the grid. The check methods run stored procedures and return the error
 * text, or an empty string when the check passes. Delete, stop and start go through the
 * IBtypeAppService resolved in the constructor, and DeleteAll expands each selected node into the
 * ids beneath it before calling DeleteNew.
 */
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    /// <summary>
    /// 往来单位列表
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BtypeLimitValidator), BtypePagePowerItemC.SeePage)]
    public class BtypeList : ParamsPagerController<BtypeListPageParams>
    {
        /// <summary>
        /// 往来单位应用层服务
        /// </summary>
        IBtypeAppService btypeAppService;

        /// <summary>
        /// Protected so a derived page can replace it; each instance starts with
        /// BasicConfigModuleDependencyProvider.Default.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// 构造函数 
        /// </summary>
        public BtypeList()
        {
            // Resolved once per page instance; DeleteAll, DeleteNew, Delete, BatchDelete, Stop and
            // Start all reach the database through this service.
            btypeAppService = Resolve<IBtypeAppService>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs before any entry is written here, so the values set below
            // replace any the base may have put under the same keys.
            base.Initialize();
            Context["BtypeType"] = pageParams.BtypeType;
            // When the request carries no Parid, this falls back to the explain text of the
            // BtypeType enum value; see ParID.
            Context["parid"] = ParID(pageParams);
            Context["title"] = EnumDescriptionAttribute.GetFieldText(pageParams.BtypeType);
            // The branch depends on the display text of BtypeType. Only a title of exactly 客户
            // takes the client limit settings; every other type gets the supply limits.
            if (Context["title"].ToString() == "客户")
            {
                Context["isAdd"] = LimitSetting.LIMIT_CLIENT_BASE_ADD;
                Context["isModify"] = LimitSetting.LIMIT_CLIENT_BASE_MODIFY;
                Context["isClassify"] = LimitSetting.LIMIT_CLIENT_BASE_CLASSIFY;
                Context["isStop"] = LimitSetting.LIMIT_CLIENT_BASE_STOP;
                Context["isDelete"] = LimitSetting.LIMIT_CLIENT_BASE_DELETE;
                Context["isPrint"] = LimitSetting.LIMIT_CLIENT_BASE_PRINT;
                Context["isImport"] = LimitSetting.LIMIT_CLIENT_BASE_IMPORT;
                Context["isExport"] = LimitSetting.LIMIT_CLIENT_BASE_EXPORT;
                Context["isCustomer"] = true;
            }
            else
            {
                Context["isAdd"] = LimitSetting.LIMIT_SUPPLY_BASE_ADD;
                Context["isModify"] = LimitSetting.LIMIT_SUPPLY_BASE_MODIFY;
                Context["isClassify"] = LimitSetting.LIMIT_SUPPLY_BASE_CLASSIFY;
                Context["isStop"] = LimitSetting.LIMIT_SUPPLY_BASE_STOP;
                Context["isDelete"] = LimitSetting.LIMIT_SUPPLY_BASE_DELETE;
                Context["isPrint"] = LimitSetting.LIMIT_SUPPLY_BASE_PRINT;
                Context["isImport"] = LimitSetting.LIMIT_SUPPLY_BASE_IMPORT;
                Context["isExport"] = LimitSetting.LIMIT_SUPPLY_BASE_EXPORT;
                Context["isCustomer"] = false;
            }
            // True only on a supplier page and only when the system setting is "1" or "999"; a
            // customer page always gets false.
            Context["ProdcutClassify"] = pageParams.BtypeType == BtypeType.Supplier && (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");
            Context["usedthirdpartypay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["isexpresssettings"] = UserConfigSetting.UseBillelectronicsPrint;
            // The PermitedTo* entries are fixed to true here, except import, which is chosen
            // below. The add, modify, stop and delete limits reach the view through the is*
            // entries set above.
            Context["PermitedToAdd"] = true;
            Context["PermitedToReplcate"] = true;
            Context["PermitedToModify"] = true;
            Context["PermitedToCategory"] = true;
            Context["PermitedToStop"] = true;
            Context["PermitedToDelete"] = true;
            // Unlike the title branch, import permission follows the resolved parent id: "00001"
            // uses the client import limit and any other id uses the supply limit.
            if (ParID(pageParams).Equals("00001"))
            {
                Context["PermitedToImport"] = LimitSetting.LIMIT_CLIENT_BASE_IMPORT;

            }
            else
            {
                Context["PermitedToImport"] = LimitSetting.LIMIT_SUPPLY_BASE_IMPORT;
            }
            Context["PermitedToBatchDelete"] = true;
            // Starts from the transport setting, but parent "00001" forces it to false, so only
            // other parents can show the carrier option.
            Context["isshowcarrier"] = UserConfigSetting.UseTransport;
            Context["usedthirdpartypay"] = UserConfigSetting.UsedThirdPartyPay;
            if (ParID(pageParams).Equals("00001"))
            {
                // Tree visibility is stored per list, under key "btype1" for parent "00001" and
                // "btype2" otherwise.
                Context["IsShowTree"] = BaseUtils.GetTreeIsShow("btype1");
                Context["isshowcarrier"] = false;
            }
            else
            {
                Context["IsShowTree"] = BaseUtils.GetTreeIsShow("btype2");

            }
            // The tree source is built only when the tree is shown; otherwise Categories is null.
            // Its columns are fullname for the text, typeid for the key and parid for the parent
            // link, with "00000" as the root id.
            Context["Categories"] = Convert.ToBoolean(Context["IsShowTree"]) ? new DbTreeDataSource(BaseUtils.GetTreeViewData(ParID(pageParams), "bas_btype", 0), "fullname", "typeid", "parid", "00000") : null;
            // The grid source receives the raw pageParams, not the parent id resolved by ParID.
            Context["Btypes"] = new BtypeListPagerDataSource(pageParams);
        }

        /// <summary>
        /// Returns "&lt;primary&gt;_0". The base id is kept unless the parent is "00001" or
        /// "00002", which become "Customer" and "Supplier"; for example, parent "00002" gives
        /// "Supplier_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var primary = base.InitConfigId(entity);
            if (ParID(pageParams).Equals("00001"))
            {
                primary = "Customer";
            }
            if (ParID(pageParams).Equals("00002"))
            {
                primary = "Supplier";
            }
            return string.Format("{0}_{1}", primary, 0);
        }
        /// <summary>
        /// 检查添加、修改、复制权限
        /// </summary>
        /// <param name="parid"></param>
        /// <param name="typeName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // Only failures inside the try block turn into returned text. An error while creating
            // the context propagates to the caller. The operator sent is always the session EID,
            // never a client value.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    SqlDbParameters paras = new SqlDbParameters();
                    paras.Add("@parid", parid);
                    paras.Add("@baseType", typeName);
                    paras.Add("@Type", type);
                    paras.Add("@OperatorID", SessionManager.EID);
                    context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", paras);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }

            }
        }

        /// <summary>
        /// 获得客户往来单位最大usercode
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [WebMethod]
        public String GetMaxUsercode(string partypeId)
        {

            // Picks the highest UserCode among the direct children of the given parent. When no
            // row comes back the scalar is null, and the method returns an empty string instead.
            string sql = "select top 1 UserCode from Bas_BType where ParId=@partypeId order by UserCode desc";
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@partypeId", partypeId);
            String maxadd = "";
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                maxadd = context.ExecuteScalar<string>(sql, paras);
            }
            if (maxadd != null)
            {
                return maxadd;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 返回ParID
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        private String ParID(BtypeListPageParams par)
        {
            // Recomputed on every call, and Initialize and InitConfigId call it several times. A
            // null or empty Parid falls back to the enum's explain text, so a list opened by type
            // alone still gets a parent id.
            var parid = par.Parid;
            if (parid.IsNullOrEmpty())
            {
                return EnumDescriptionAttribute.GetFieldExplain(par.BtypeType);
            }
            else
            {
                return parid;
            }
        }

        /// <summary>
        /// 获取树路径
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public String GetCategoryPath(string typeid)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@operaterid", SessionManager.EID);
                paras.Add("@typeid", typeid);
                paras.Add("@flag", 2);
                // Takes the path column of the first row returned by Web_GetParentPath, called
                // with flag 2. The null-conditional calls make the result null, not an exception,
                // when there is no result set or no row.
                var pagedata = context.Select("Web_GetParentPath", paras, null, null, CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
                return pagedata;
            }
        }

        /// <summary>
        /// 往来单位、分类集体删除
        /// </summary>
        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            // One output entry is added per selected item, in input order, whatever the outcome of
            // that item's deletion.
            var result = new List<BatchHandleOutput>();
            foreach (IHashObject item in data)
            {
                // 当前选择项下所有子节点
                var typeids = BaseUtils.GetSubLeafs(item.GetValue("typeid", string.Empty), "Bas_BType").Select(o => o.GetValue<string>("typeid")).ToList();
                // The ids found under the selected node go to DeleteNew as one set, with
                // isDeleteCategory true. Total counts the ids sent, while Failed, Message and Id
                // come from the service's answer.
                var output = DeleteNew(typeids, true);
                // 删除处理
                result.Add(new BatchHandleOutput
                {
                    Total = typeids.Count,
                    Failed = output.Failed,
                    Message = output.Message,
                    Id = output.Id,
                    FullName=item.GetValue("fullname","")
                });
            }
            return result;
        }

        /// <summary>
        /// 删除往来单位
        /// </summary>
        [WebMethod]
        public DeleteBtypeOut DeleteNew(List<string> deletedTypeIds, bool isDeleteCategory = false)
        {
            // Each request is stamped with the session operator and the current local time. Called
            // directly from the page, isDeleteCategory defaults to false; DeleteAll passes true.
            return btypeAppService.DeleteBtype(new DeleteBtypeInput
            {
                DeletedTypeIds = deletedTypeIds,
                IsDeleteCategory = isDeleteCategory,
                UserId = SessionManager.EID.ToString(),
                DeleteTime = DateTime.Now
            });
        }

        /// <summary>
        /// 删除往来单位
        /// </summary>
        [WebMethod]
        public DeleteBtypeOut Delete(string typeID)
        {
            // Sends only the TypeId. Unlike DeleteNew, no operator or time travels in this input.
            return btypeAppService.Delete(new BtypeDeleteInput
            {
                TypeId = typeID
            });
        }

        /// <summary>
        /// 批量删除往来单位
        /// </summary>
        [WebMethod]
        public DeleteBtypeOut BatchDelete(string typeId)
        {
            // Takes a single id and returns exactly what Delete returns.
            return Delete(typeId);
        }

        /// <summary>
        /// 停用往来单位
        /// </summary>
        /// <param name="typeID"></param>
        [WebMethod]
        public bool Stop(string typeID)
        {
            // The service's boolean is returned unchanged.
            return btypeAppService.Stop(new BtypeStopInput()
            {
                TypeId = typeID
            });
        }

        /// <summary>
        /// 启用往来单位
        /// </summary>
        /// <param name="typeID"></param>
        [WebMethod]
        public bool Start(string typeID)
        {
            // Mirrors Stop: one TypeId goes in and the service's boolean comes back.
            return btypeAppService.Start(new BtypeStartInput()
            {
                TypeId = typeID
            });
        }

        /// <summary>
        /// 启用禁用信息
        /// </summary>
        /// <param name="parid"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryStopInfo(string parid)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@ParId", parid);
                paras.Add("@EID", SessionManager.EID);
                paras.Add("@showDisable", 2);
                paras.Add("@rootURL", WebUtils.AppRootPath);
                paras.Add("@AccountID", SessionManager.AccountId());

                // Runs Web_BaseInfo_QueryBtype for the parent, with showDisable fixed at 2, the
                // session EID and account id, and the application root path. The rows come back as
                // a DataTable.
                return context.QueryDataTable("Web_BaseInfo_QueryBtype", paras, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 往来分类
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@parid", obj.GetValue<string>("parid", ""));
                paras.Add("@type", obj.GetValue<string>("type", ""));
                // Follows the same convention as CheckLimitAddCopyCategory: an error from the
                // procedure becomes the returned message, and an empty string means success.
                // Missing parid or type keys are sent as empty strings.
                try
                {
                    context.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", paras);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 获取当前往来单位所有下级
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public IHashObjectList GetSubLeafs(string typeid)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Matches every typeid that starts with the given id, the id itself included,
                // ordered longest first so descendants come before their ancestors. For "00001",
                // the row "0000100001" comes before "00001". An empty typeid matches every row.
                var sql = "SELECT typeid  FROM Bas_Btype WHERE typeid like @typeid + '%'  ORDER BY LEN(typeId) DESC ";
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@typeid", typeid);
                return context.Select(sql, paras);
            }
        }

        /// <summary>
        /// 树
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object TreeView(string parid)
        {
            // Builds the same kind of tree as Initialize's Categories, but for any parid the
            // client asks for, and returns it as the script data the TreeView control uses.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(new DbTreeDataSource(BaseUtils.GetTreeViewData(parid, "Bas_BType", 0), "fullname", "typeid", "parid", "00000"));
        }
    }
}
