/*
 * Serves the stock list page and its ajax calls, plus a helper that assembles stock edit-form
 * data. StockList.Initialize publishes permission flags, a list data source built from pageParams,
 * the stock category tree, the tree-visibility setting and the title into Context. Its web methods
 * look up category paths and the highest user code, rebuild the category tree, delete whole
 * category subtrees through Delete, and run category checks whose stored-procedure errors come
 * back as message strings, with "" meaning success. StockPageHelper.GetEditData loads a bas_Stock
 * row, from a copy source when one is given, and then stamps the requested typeid and parid onto
 * it.
 */
using Galbenia.Web;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Base.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using TelriDor.Web.BasicConfigModules.Base.StockWarning;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;
using System.Web;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Base.Stock.Services;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Stock.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Stock.DataSources;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    [NeedLogin]
    [AuthorityProvider(typeof(StockLimitValidator), StockPagePowerItem.SeePage)]
    public class StockList : StockPage<StockListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The stock permission settings are exposed under these Context keys, each value taken
            // straight from LimitSetting.
            Context["isAdd"] = LimitSetting.LIMIT_STOCK_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_STOCK_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_STOCK_BASE_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_STOCK_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_STOCK_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_STOCK_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_STOCK_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_STOCK_BASE_EXPORT;

            Context["list"] = new StockListPagerDataSource(pageParams);
            // The tree uses fullname as the label, typeid as the key and parid as the parent,
            // under the root "root"; GetTreeData rebuilds the same tree.
            Context["Categories"] = new DbTreeDataSource(BaseUtils.GetTreeViewData("", TableWithKey.Bas_Stock.ToString(), 0), "fullname", "typeid", "parid", "root");
            Context["IsShowTree"] = BaseUtils.GetTreeIsShow(TableWithKey.Bas_Stock.ToString());
            Context["title"] = "仓库";
        }

        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base result is discarded, so the id is always "StockList_0".
            var configId = base.InitConfigId(entity);
            configId = "StockList";
            return string.Format("{0}_{1}", configId, 0);
        }

        /// <summary>
        /// 获取仓库类别
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetCategoryPath(string typeid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                parms.Add("@operaterid", SessionManager.EID);
                parms.Add("@typeid", typeid);
                parms.Add("@flag", 5);
                // Web_GetParentPath is called with flag 5; the result is the path column of the
                // first row, or null when the call returns nothing or no rows.
                var ds = db.Select("Web_GetParentPath", parms, null, null, CommandType.StoredProcedure);
                return ds?.FirstOrDefault()?.GetValue<string>("path");
            }
        }


        /// <summary>
        /// 获取最大Usercode
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // UserCode is ordered as text, so of "9" and "10" the query returns "9", while the
            // zero-padded codes "009" and "010" give "010".
            String querySql = @"select top 1 UserCode from Bas_Stock where ParId=@partypeId order by UserCode desc";

            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@partypeId", partypeId);
            string maxusercode = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxusercode = db.ExecuteScalar<string>(querySql, parms);
            }

            // A parent with no stock rows yields "" instead of null.
            return maxusercode ?? "";

        }

        /// <summary>
        /// 仓库模块左边类别树
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public object GetTreeData()
        {
            return TreeView.GetNodeScriptData(new DbTreeDataSource(BaseUtils.GetTreeViewData("", TableWithKey.Bas_Stock.ToString(), 0), "fullname", "typeid", "parid", "root"));
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BatchHandleOutput BatchDelete(string typeId)
        {
            // The given category is expanded to all its sub-leaf type ids in Bas_Stock, and Total
            // reports that expanded count rather than one; the whole script cache is cleared after
            // deleting.
            var typeIds = BaseUtils.GetSubLeafs(typeId, "Bas_Stock").Select(item => item.GetValue<string>("typeid")).ToList();
            var result = this.Delete(typeIds, true);
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            return new BatchHandleOutput
            {
                Total = typeIds.Count,
                Failed = result.Failed,
                Message = result.Message,
                Id = result.Id
            };
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var deleteOutput = new List<BatchHandleOutput>();
            foreach (var item in data)
            {
                // Each item is expanded the same way as in BatchDelete, with a missing typeid
                // treated as ""; unlike BatchDelete, this loop does not clear the cache.
                var typeIds = BaseUtils.GetSubLeafs(item.GetValue<string>("typeid", string.Empty), "Bas_Stock").Select(it => it.GetValue<string>("typeid")).ToList();
                var result = this.Delete(typeIds, true);
                deleteOutput.Add(new BatchHandleOutput
                {
                    Total = typeIds.Count,
                    Failed = result.Failed,
                    Message = result.Message,
                    Id = result.Id,
                    FullName = item.GetValue<string>("fullname", "")
                });
            }
            return deleteOutput;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sdp = new SqlDbParameters();
                sdp.Add("@parid", obj.GetValue<string>("parid", ""));
                sdp.Add("@type", obj.GetValue<string>("type", ""));

                try
                {
                    // Any exception from Gp_BaseInfoCategoryCheck is turned into its message text,
                    // so callers read "" as a passed check.
                    db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", sdp);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 单位类别新增或复制时确认是否建立新权限
        /// </summary>
        /// <param name="parid"></param>
        /// <param name="typeName"></param>
        /// <param name="type"> 类别操作类型：0 新增，1 复制</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var sdp = new SqlDbParameters();
                    sdp.Add("@parid", parid);
                    sdp.Add("@baseType", typeName);
                    sdp.Add("@Type", type);
                    sdp.Add("@OperatorID", SessionManager.EID);
                    // Follows the same pattern as BaseInfoCategoryCheck: success returns "", and a
                    // procedure error returns its message.
                    db.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sdp);
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

    }
    [Serializable]
    public class StockPageHelper
    {
        /// <summary>
        /// 获取单位编辑数据
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        public static IHashObject GetEditData(IHashObject pageParams)
        {
            // typeid1 names the row to copy from and takes precedence over typeid.
            var typeId = pageParams.GetValue<string>("typeid", "");
            var parId = pageParams.GetValue<string>("parid", "");
            var copyTypeId = pageParams.GetValue<string>("typeid1", "");

            IHashObject data = new HashObject();

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                if (copyTypeId != "")
                {
                    parms.Add("@typeidCopy", copyTypeId);
                    data = db.SelectFirstRow("select * from bas_Stock where typeid=@typeidCopy", parms);
                }
                else
                {
                    parms.Add("@typeid", typeId);
                    data = db.SelectFirstRow("select * from bas_Stock where typeid=@typeid", parms);
                    // Only the edit path fails on a missing row, and only when a typeid was given;
                    // a missing copy source just leads to an empty record.
                    ApplicationUtil.CheckError(typeId != "" && data == null, "仓库已被删除！");
                }
                // With an empty typeid no row is found, and an empty HashObject is used.
                if (data == null)
                {
                    data = new HashObject();
                }
                // Both keys are overwritten after loading, so a copy from typeid1 "0001" with
                // typeid "" keeps the copied fields but carries typeid "" and the requested parid.
                data["typeid"] = typeId;
                data["parid"] = parId;
                return data;
            }
        }
    }
}
