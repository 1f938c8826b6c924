/*
 * Serves the quality-inspection item list page and its category tree. Initialize runs the base
 * setup, then fills Context with permission flags, the classify switch, a pager data source over
 * pageParams and a tree built from bas_pqitems. AJAX methods return the tree again, the highest
 * code under a parent, a category's full path and the outcome of a stored-procedure category
 * check. They also delete whole categories by expanding them to leaf type IDs. Saving, stopping
 * and single deletes are inherited from QcItemPage.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Services.QcItem;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.QcItem.DataSources;
using TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.QcItem.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using Newtonsoft.Json;
using TelriDor.Versions;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    /// <summary>
    /// 品检项目维护
    /// </summary>
    [NeedLogin]
    [AuthorityProviderAttribute(typeof(QcItemLimitValidator), QcItemPagePowerItem.SeePage)]
    public class QcItemList : QcItemPage<QcItemListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Context is filled only after the base setup has run.
            InitContext();
        }

        /// <summary>
        /// Each isX entry copies one LimitSetting flag, matching the powers QcItemLimitValidator
        /// checks apart from SeePage, which the page attribute already enforces.
        /// </summary>
        private void InitContext()
        {
            Context["isAdd"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_ADD;
            Context["isModify"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_PRINT;

            Context["isImport"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_EXPORT;
            // Same rule as on the line page: the system setting must be "1" or "999" and at least
            // one QC kind must be allowed for the user.
            Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                && (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC);
            Context["dataSourceA"] = new QcItemListPagerDataSource(pageParams);
            // The tree is read from type "00001" in bas_pqitems with the fullname, typeid and
            // parid columns and "root" as the last argument; TreeView builds the same source when
            // the client reloads it.
            Context["tre1"] = new DbTreeDataSource(TelriDor.Web.BasicConfigModules.Base.Common.BaseUtils.GetTreeViewData("00001", "bas_pqitems", 0), "fullname", "typeid", "parid", "root");
            Context["IsShowTree"] = BaseUtils.GetTreeIsShow(";");
        }

        #region 页面功能
        /// <summary>
        /// 初始化配置ID
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string cid = base.InitConfigId(entity);
            // The base ID is computed and then replaced, so every entity gets "QcitemsList_0".
            cid = "QcitemsList";
            return $"{cid}_0";
        }

        #endregion

        #region ajax调用的方法

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Sorting descending makes the first row the highest UserCode in the column's sort
            // order, and only direct children of partypeId are searched.
            var sqlmax = "select top 1 UserCode from bas_pqitems where ParId=@partypeId order by UserCode desc";
            var param = new SqlDbParameters();
            param.Add("@partypeId", partypeId);
            string maxusercode = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxusercode = db.ExecuteScalar<string>(sqlmax, param);
            }

            // A null scalar is returned as an empty string, so the client always receives a
            // string.
            if (maxusercode != null)
            {
                return maxusercode;
            }
            return "";
        }

        [WebMethod()]
        public object TreeView()
        {
            // Rebuilds the tree with the same arguments as tre1 and returns it as TreeView node
            // script data, so the client can refresh the tree without reloading the page.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(new DbTreeDataSource(TelriDor.Web.BasicConfigModules.Base.Common.BaseUtils.GetTreeViewData("00001", "Bas_PQItems", 0), "fullname", "typeid", "parid", "root"));
        }


        /// <summary>
        /// 获取项目分类完整路径
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // Web_GetParentPath receives the current session user, the requested type ID and
                // the flag 18 exactly as passed here.
                param.Add("@operaterid", SessionManager.EID);
                param.Add("@typeid", typeid);
                param.Add("@flag", 18);
                // Only the first row's path column is read; with no rows the null-conditional
                // chain yields null instead of throwing.
                var path = db.Select("Web_GetParentPath", param, null, null, CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
                return path;
            }
        }

        /// <summary>
        /// 基础资料——品检项目分类检查
        /// </summary>
        /// <param name="obj">上级分类代码(parid)与操作类型(type)</param>
        /// <returns></returns>
        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var param = new SqlDbParameters();
                    // A missing parid or type is sent as an empty string.
                    param.Add("@parid", obj.GetValue<string>("parid", ""));
                    param.Add("@type", obj.GetValue<string>("type", ""));
                    // The check's verdict is whether the procedure completes: a normal return
                    // means the check passed.
                    db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", param);
                    return "";
                }
                catch (Exception ex)
                {
                    // Any exception, including a database error, becomes its message, so the
                    // caller gets text rather than an error, and an empty string means the check
                    // passed.
                    return ex.Message;
                }
            }
        }

        [WebMethod()]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var list = new List<BatchHandleOutput>();
            foreach (var item in data)
            {
                // Each submitted category is expanded to its leaf type IDs in Bas_PQItems and
                // deleted as a category.
                var typeids = BaseUtils.GetSubLeafs(item.GetValue("typeid", string.Empty), "Bas_PQItems").Select(i => i.GetValue<string>("typeid")).ToList();
                var output1 = Delete(typeids, true);

                // Total is the number of expanded type IDs, paired with the service's Failed count
                // and the submitted fullname.
                list.Add(new BatchHandleOutput()
                {
                    Total = typeids.Count,
                    Failed = output1.Failed,
                    Message = output1.Message,
                    Id = output1.Id,
                    FullName = item.GetValue("fullname", "")
                });
            }
            return list;
        }
        #endregion

    }
}
