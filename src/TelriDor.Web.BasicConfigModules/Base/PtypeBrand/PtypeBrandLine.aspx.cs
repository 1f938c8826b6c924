/*
 * Serves the brand line-list page. Initialize publishes the user's add, modify, delete, stop,
 * print and export permissions, a line pager data source built from the page parameters, and a
 * title chosen by From. The web methods delete brands in bulk through PtypeBrandAppService, run a
 * category-code check stored procedure, and return the highest sibling user code under a parent.
 * Each database call opens and disposes its own context.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    [NeedLogin]
    [AuthorityProvider(typeof(PtypeBrandPageLimitValidator), PtypeBrandPagePowerItem.SeePage)]
    public class PtypeBrandLine : PtypeBrandPage<PtypeBrandLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            //判断当前用户是否有添加权限
            Context["isAdd"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_ADD;
            //判断当前用户是否有修改权限
            Context["isModify"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_MODIFY;
            //判断当前用户是否有删除权限
            Context["isDelete"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_DELETE;
            //判断当前用户是否有停用权限
            Context["isStop"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_STOP;
            //判断当前用户是否有打印权限
            Context["isPrint"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_PRINT;
            //判断当前用户是否有导出权限
            Context["isExport"] = LimitSetting.LIMIT_PTYPEBRAND_BASE_EXPORT;

            // The edit page reads this data source type back through GetPagerDataSource when it is
            // opened with FromPage "line".
            Context["List"] = new PtypeBrandLinePagerDataSource(pageParams);
            // From == 1 selects the brand line-table title; any other value selects the brand
            // query title.
            Context["Title"] = pageParams.From == 1 ? "商品品牌线性表" : "品牌查询";
            Context["showPath"] = pageParams.ShowPath;


        }

        /// <summary>
        /// The base implementation still runs, but its result is replaced, so the config id is
        /// always "PtypeBrandLine_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var id = base.InitConfigId(entity);
            id = "PtypeBrandLine";
            return string.Format("{0}_0", id);
        }

        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList data)
        {
            return PtypeBrandAppService.DeleteAll(data);
        }

        #region  验证 分类编码统一且唯一
        [WebMethod]
        public void BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@parid", obj.GetValue<string>("parid", ""));
                sqlParams.Add("@type", obj.GetValue<string>("type", ""));
                db.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", sqlParams);
            }
        }
        #endregion


        /// <summary>
        /// 根据上级节点，获取同级别下的最大编码
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // The ordering compares UserCode as text, so "9" ranks above "10".
            string sql = "select top 1 UserCode from Bas_Brand where ParId=@partypeId order by UserCode desc";
            SqlDbParameters sqlParams = new SqlDbParameters();
            sqlParams.Add("@partypeId", partypeId);
            string usercode = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                usercode = db.ExecuteScalar<string>(sql, sqlParams);
            }
            // ExecuteScalar gives null when the parent has no children, and that case is returned
            // as an empty string.
            if (usercode != null)
            {
                return usercode;
            }
            return "";
        }
    }
}
