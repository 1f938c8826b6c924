/*
 * Serves the quality-inspection item line page. Initialize fills the page Context with the current
 * user's permission flags, display switches and a pager data source built from the query
 * parameters, and AJAX web methods then act on Bas_PQItems. Deleting a category first expands it
 * to its leaf type IDs and then calls the inherited Delete. Status changes and highest-code
 * lookups run SQL directly through a DbContext resolved from the IoC container, while batch modify
 * and list delete go to the application service. Save, Start, Stop and the other shared operations
 * come from QcItemPage.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Services.QcItem;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.QcItem.DataSources;
using TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;


namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    /// <summary>
    /// 品檢項目維護
    /// </summary>
    [NeedLogin]
    [AuthorityProviderAttribute(typeof(QcItemLimitValidator), QcItemPagePowerItem.SeePage)]
    public class QcItemLine : QcItemPage<QcItemLinePageQueryParams>
    {
        protected IDependencyProvider Dependecies => BasicConfigModuleDependencyProvider.Default;

        public override void Initialize()
        {
            // Base setup runs before any Context entries are written.
            base.Initialize();

            //权限
            Context["isAdd"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_ADD;
            Context["isModify"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_EXPORT;
            Context["isStop"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_STOP;
            Context["isBatchModify"] = LimitSetting.LIMIT_PTYPE_QC_PROJECT_MODIFY;/*设置批量修改权限与修改权限一致*/
            // True only when the system product-classify setting is "1" or "999" and the user may
            // keep at least one of the buy, self-made or subcontract QC kinds.
            Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                && (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC);
            Context["showpath"] = pageParams.ShowPath;
            // When Deleted is 0 the toggle is titled to show stopped records; any other value
            // titles it to hide them.
            Context["ShowStopTitle"] = (pageParams.Deleted == 0 ? "显示停用资料" : "不显示停用资料");
            // The data source is given pageParams itself, so the grid query uses the same filters
            // the page was opened with.
            Context["list"] = new QcItemLinePagerDataSource(pageParams);
        }

        [WebMethod]
        public List<BatchHandleOutput> DeleteAll(HashObjectList data)
        {
            var list = new List<BatchHandleOutput>();
            foreach (var item in data)
            {
                // GetSubLeafs expands the item's typeid within Bas_PQItems, and a missing typeid
                // is passed as an empty string. Each returned row adds its typeid to the delete
                // list.
                var typeids = BaseUtils.GetSubLeafs(item.GetValue("typeid", string.Empty), "Bas_PQItems").Select(i => i.GetValue<string>("typeid")).ToList();
                // Passing true marks the deletion as a category delete.
                var output1 = Delete(typeids, true);

                // Total counts the expanded type IDs, not the submitted items. For example, one
                // category with 4 leaves reports Total 4 together with the service's Failed count,
                // tagged with the submitted fullname.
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

        [WebMethod]
        public List<HashObject> DeleteAll(List<HashObject> list)
        {
            // The rows are passed to the application service unchanged, and its result is returned
            // as is.
            return QcItemAppService.DeleteAll(list);
        }

        /// <summary>
        /// 初始化配置Id
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base ID is computed and then replaced, so every entity gets "QcitemLine_0".
            string cid = base.InitConfigId(entity);
            cid = "QcitemLine";
            return $"{cid}_0";
        }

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

        /// <summary>
        /// 修改数据状态
        /// </summary>
        /// <param name="data">{ type: '屏蔽状态', pqids: pqstr, }</param>
        /// <returns></returns>
        [WebMethod]
        public string UpdateStatus(HashObject data)
        {
            // The permission is checked before any database work, so a user without stop
            // permission changes nothing and gets an exception.
            if (!LimitSetting.LIMIT_PTYPE_QC_PROJECT_STOP)
            {
                throw new UnauthorizedAccessException("没有停用权限");
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@status", data.GetValue<int>("type"));
                param.Add("@pqids", data.GetValue<string>("pqids"));
                // pqids is a comma-separated list split by f_split and joined on its column a, and
                // every matching item gets deleted set to the type value. For example, type 1 with
                // "3,7" updates items 3 and 7.
                db.Execute("update p set p.deleted=@status from bas_pqitems p inner join f_split(@pqids,',')f on p.pqid=f.a", param);
            }
            // Success returns an empty string; errors surface as exceptions.
            return "";
        }

        /// <summary>
        /// 批量修改品检项目
        /// </summary>
        /// <param name="dto">forms</param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo BatchModify(BatchModifyDto dto)
        {
            // Forwards the form DTO to the application service and returns its ResultInfo
            // unchanged.
            return QcItemAppService.BatchModify(dto);
        }
    }
}
