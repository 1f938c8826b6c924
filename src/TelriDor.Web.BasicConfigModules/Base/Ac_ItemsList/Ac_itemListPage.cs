/*
 * Shared base for the account item pages: it resolves the item application service on construction
 * and provides Context helpers and AJAX row operations. The helpers set field enablement, list
 * column visibility and page titles from the product version, the accounting-system user setting,
 * and the selected parent id or type code. Start, Stop and Delete expand the selected ids through
 * BaseUtils.GetSubLeafs and make one service call that differs only in IsStart. Save persists
 * through the service and, when the all-channel setting is on, pushes change messages.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.PushMessageSDK;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList
{
    public class Ac_itemListPage<P> : ParamsPagerController<P> where P : PageBaseParams
    {
        /// <summary>
        /// 科目接口应用服务
        /// </summary>
        protected IAc_ItemsAppService Ac_ItemsAppService { get; }

        /// <summary>
        /// 科目接口应用服务提供者
        /// </summary>
        protected IDependencyProvider Dependencies = BasicConfigModuleDependencyProvider.Default;

        public Ac_itemListPage()
        {
            // Resolved once per page instance; every row operation below except QueryStopInfo goes
            // through it.
            Ac_ItemsAppService = Resolve<IAc_ItemsAppService>();
        }
        /// <summary>
        /// 根据版本设置界面字段的可用状态
        /// </summary>
        /// <param name="Context"></param>
        public ScriptContext GetControlEnable(ScriptContext Context, Ac_itemsEditPageParams data)
        {
            Context["hpanelenabled"] = true;
            Context["stypeenabled"] = true;
            Context["atypeenabled"] = true;

            string ProductTag = VersionInfo.ProductTag.ToString();
            bool IsUseAcSystem = UserConfigSetting.isuseacsystem;
            Context["version"] = ProductTag;

            // S6 without the accounting system hides the panel; S6 with it disables stype; S9
            // without it disables atype; S1 or S3 hides the panel whatever the setting is.
            if (VersionInfo.IsS6Version() && !IsUseAcSystem)
            {
                Context["hpanelenabled"] = false;
            }
            else if (VersionInfo.IsS6Version() & IsUseAcSystem)
            {
                Context["stypeenabled"] = false;
            }
            else if (VersionInfo.IsS9Version() && !IsUseAcSystem)
            {
                Context["atypeenabled"] = false;
            }
            else if (VersionInfo.IsS1OrS3Version())
            {
                Context["hpanelenabled"] = false;
            }
            return Context;
        }
        /// <summary>
        /// 根据选择项目层级显示不同标题
        /// </summary>
        /// <param name="PageParams"></param>
        public void GetPageName(Ac_itemsListPageParams PageParams)
        {
            // Parent codes 00001 to 00006, plus 00000 or root, select a type code, a title and the
            // parent id written back to PageParams.ParId. 00006 maps to type B but reuses parent
            // 00001. Any other ParId leaves all three empty, so PageParams.ParId is overwritten
            // with an empty string.
            string ParID = PageParams.ParId;
            string sparid = "";
            string typename = "";
            string title = "";
            if (ParID == "00001")
            {
                typename = "C";
                title = "资产项";
                sparid = "00001";
            }
            else if (ParID == "00002")
            {
                typename = "L";
                title = "负债项";
                sparid = "00002";
            }
            else if (ParID == "00003")
            {
                typename = "G";
                title = "其他收入";
                sparid = "0000300003";
            }
            else if (ParID == "00004")
            {
                typename = "E";
                title = "费用类型";
                sparid = "0000400003";
            }
            else if (ParID == "00005")
            {
                typename = "A";
                title = "所有者权益";
                sparid = "00005";
            }
            else if (ParID == "00006")
            {
                typename = "B";
                title = "资金类";
                sparid = "00001";
            }
            else if (ParID == "00000" || ParID == "root")
            {
                typename = "root";
                title = "所有项目";
                sparid = "00000";
            }
            Context["title"] = title;
            Context["typename"] = typename;
            Context["nparid"] = sparid;
            PageParams.TypeName = typename;
            PageParams.ParId = sparid;
            Context["caption1"] = typename == "F" ? title : "";

        }
        /// <summary>
        /// 根据选择项目层级显示不同标题
        /// </summary>
        /// <param name="PageParams"></param>
        public void GetListPageName(Ac_itemsListPageParams PageParams)
        {
            // The title comes from the type code. The all-items fallback is checked last, so a
            // known TypeName wins even when ParId is 00000. An unknown, non-empty TypeName with
            // any other ParId leaves the title empty.
            string TypeName = PageParams.TypeName;
            string ParID = PageParams.ParId;
            string title = "";
            if (TypeName == "C")
            {
                title = "资产项";
            }
            else if (TypeName == "L")
            {
                title = "负债项";
            }
            else if (TypeName == "G")
            {
                title = "其他收入";
            }
            else if (TypeName == "E")
            {
                title = "费用类型";
            }
            else if (TypeName == "F")
            {
                title = "固定资产";
            }
            else if (TypeName == "B")
            {
                title = "银行账户";
            }
            else if (TypeName == "A")
            {
                title = "所有者权益";
            }
            else if (TypeName == "" || ParID == "00000")
            {
                title = "所有项目";
            }
            // pageName carries the category title while title is fixed. caption shortens the
            // all-items title to 项目 and otherwise repeats the category title.
            Context["pageName"] = title;
            Context["title"] = "所有项目线性表";
            Context["caption"] = title == "所有项目" ? "项目" : title;
            Context["typename"] = TypeName;
            PageParams.TypeName = TypeName;
            Context["caption1"] = TypeName == "F" ? title : "";
        }
        /// <summary>
        /// 根据版本设置列表字段是否显示
        /// </summary>
        /// <param name="Context"></param>
        public void GetItemListVisible(ScriptContext Context)
        {
            // All visibility flags start true. S6 hides stype with the accounting system and hides
            // details without it. S1 or S3 hides details. S9 without the accounting system clears
            // atypeVisible, depVisible and disVisible.
            string ProductTag = VersionInfo.ProductTag.ToString();
            bool IsUseAcSystem = UserConfigSetting.isuseacsystem;
            Context["isUseAcSystem"] = IsUseAcSystem;
            Context["stypeVisible"] = true;
            Context["atypeVisible"] = true;
            Context["depVisible"] = true;
            Context["disVisible"] = true;
            Context["DetailsVisible"] = true;
            if (VersionInfo.IsS6Version())
            {
                if (IsUseAcSystem)
                {
                    Context["stypeVisible"] = false;
                }
                else
                {
                    Context["DetailsVisible"] = false;
                }
            }
            else if (VersionInfo.IsS1OrS3Version())
            {
                Context["DetailsVisible"] = false;
            }
            else if (VersionInfo.IsS9Version() && !IsUseAcSystem)
            {
                Context["atypeVisible"] = false;
                Context["depVisible"] = false;
                Context["disVisible"] = false;
            }
        }
        #region 科目列表页面针对行操作

        /// <summary>
        /// 对已选择的类型做启用操作
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        public int Start(string startedorstopedTypeIds)
        {            
           // Turns the selected id string into rows with BaseUtils.GetSubLeafs against Ac_Items
           // and keeps each row's typeid. IsStart 1 selects the start operation, and the service's
           // int result goes back to the page.
           List<string> deletedTypeIdList = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Ac_Items").Select(item => { return item.GetValue<string>("typeid"); }).ToList();
            int result = Ac_ItemsAppService.StopOrStartOrDelete(new StartOrStopOrDeleteInput
            {
                StartedOrStopedTypeIds = deletedTypeIdList,
                IsStart = 1
            });
            return result;
        }

        /// <summary>
        ///  对已选择的类型做禁用操作 
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        public int Stop(string startedorstopedTypeIds)
        {            
            // Same expansion as Start; IsStart 2 selects the stop operation.
            List<string> deletedTypeIdList = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Ac_Items").Select(item => { return item.GetValue<string>("typeid"); }).ToList();
            int result = Ac_ItemsAppService.StopOrStartOrDelete(new StartOrStopOrDeleteInput
            {
                StartedOrStopedTypeIds = deletedTypeIdList,
                IsStart = 2
            });
            return result;
        }

        /// <summary>
        /// 获取被禁用的类别数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList QueryStopInfo()
        {
            // The using block disposes the context even if the query throws.
            using (IDbContext con = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The operator id comes from the session and is bound as one parameter shared by
                // all six table functions.
                param.Add("@OpertiorId", SessionManager.EID);
                // Combines the Deleted=1 rows of six table functions with union all, so a type id
                // returned by more than one function appears more than once.
                string sql = @"select TypeId,FullName from F_AlltreeInDebtT(@OpertiorId) where Deleted=1
union all
select TypeId,FullName from F_AllTreeIncomeC(@OpertiorId) where Deleted=1
union all
select TypeId,FullName from F_AllTreeExpenseC(@OpertiorId) where Deleted=1
union all
select TypeId,FullName from F_AllTreeAssetsT(@OpertiorId) where Deleted=1
union all 
select TypeId,FullName from F_AllTreeOwnerEquityT(@OpertiorId) where Deleted=1
union all
select TypeId,FullName from F_AllTreeOwnerCostT(@OpertiorId) where Deleted=1";
                IHashObjectList data = con.Select(sql, param);
                return data;
            }
        }

        /// <summary>
        ///  对已选择的类型做删除操作 
        /// </summary>
        /// <param name="startedorstopedTypeIds"></param>
        /// <returns></returns>
        [WebMethod]
        public int Delete(string startedorstopedTypeIds)
        {
            // Same expansion as Start; IsStart 3 selects deletion in the shared service call.
            List<string> deletedTypeIdList = BaseUtils.GetSubLeafs(startedorstopedTypeIds, "Ac_Items").Select(item => { return item.GetValue<string>("typeid"); }).ToList();
            int result = Ac_ItemsAppService.StopOrStartOrDelete(new StartOrStopOrDeleteInput
            {
                StartedOrStopedTypeIds = deletedTypeIdList,
                IsStart = 3
            });
            return result;
        }

        /// <summary>
        /// 编辑保存使用
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        public SaveAcItemsOutput Save(SaveAcItemsInput dto)
        {
            // Saves first; push messages follow only when isallchannel is on.
            SaveAcItemsOutput result = Ac_ItemsAppService.SaveAcItems(dto);

            if (UserConfigSetting.isallchannel)
            {
                SendPostMessage sendPost = new SendPostMessage();
                // A positive incoming AId marks an edit and sends one update message for that id.
                if (dto.AId > 0)
                {
                    sendPost.QQDSendMessage(dto.AId, "finance", "update", 0, 0, 0);
                }
                else if (result.AId > 0)
                {
                    // For a new item the id comes from the save result, so nothing is sent unless
                    // the save returns a positive AId. After the add message, the parent's type id
                    // is looked up from dto.Parid. If any id comes back, an update is also sent
                    // for the first one.
                    sendPost.QQDSendMessage(result.AId, "finance", "add", 0, 0, 0);
                    List<StartOrStopEntity> entitys = new List<StartOrStopEntity>();
                    entitys.Add(new StartOrStopEntity { Typeid = dto.Parid, IsStart = 0 });
                    List<int> typeids = Ac_ItemsAppService.GetAcItemstypeId(entitys, false);

                    if (typeids.Count > 0)
                      sendPost.QQDSendMessage(typeids[0], "finance", "update", 0, 0, 0);
                }
            }
            return result;
        }

        /// <summary>
        /// 批量删除项目
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Hands the list straight to the service and returns its result list unchanged.
            return Ac_ItemsAppService.DeleteAll(list);
        }
        #endregion
    }
}
