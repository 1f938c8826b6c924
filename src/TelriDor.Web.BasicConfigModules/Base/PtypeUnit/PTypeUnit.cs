/*
 * Serves the product unit list page, which requires login. Initialize stores a fresh PtypeUnitDs
 * with default list parameters in Context, along with the add, modify, delete, print, export and
 * import limit settings. The delete web methods pass their DTOs to PtypeUnitHelper. GetMaxUsercode
 * reads the highest unit code directly from Bas_PType_Unit.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.BasicConfigModules.Base;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using System.Data.SqlClient;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using Galbenia.Web.Script.UI;
using System.Linq;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageAction;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit
{
    [NeedLogin]
    public class PtypeUnit : OperatorPage<PtypeUnitPageAction>
    {
        public override void Initialize()
        {
            base.Initialize();
            #region login info information
            // A new data source with default parameters is created on every Initialize and stored
            // under "dataSource".
            PtypeUnitDs ds = new PtypeUnitDs(new PTypeUnitListPageParams());

            Context["dataSource"] = ds;

            //授权功能直接对应到页面的具体功能
            Context["isAdd"] = LimitSetting.LIMIT_PTYPE_UNIT_ADD;
            Context["isModify"] = LimitSetting.LIMIT_PTYPE_UNIT_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_PTYPE_UNIT_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_UNIT_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_UNIT_EXPORT;
            Context["isImport"] = LimitSetting.LIMIT_PTYPE_UNIT_IMPORT;

           
            #endregion

        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configId = base.InitConfigId(entity);
            // The base result is overwritten, so the config id is always "PtypeUnit_0", whatever
            // the entity holds.
            configId = "PtypeUnit";
            configId = string.Format("{0}_0", configId);
            return configId;
        }
        #region 相关操作
        /// <summary>
        /// 删除商品单位
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        public void DoDelete(PtypeUnitDto dto)
        {
            PtypeUnitHelper.DoDelete(dto);

        }
        /// <summary>
        /// 批量删除商品单位
        /// </summary>
        /// <param name="list"></param>
        [WebMethod]
        public List<HashObject> DeleteAll(List<PtypeUnitDto> list)
        {
  
            // Returns only the failures, one entry per unit that could not be deleted. An empty
            // list means every delete succeeded.
            return PtypeUnitHelper.DeleteAll(list);

        }
        #endregion

        #region 获取最大的单位编码       

        /// <summary>
        /// 获取最大的单位编码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode()
        {
            // Top 1 with a descending order returns the largest code under the column's sort
            // order. For text codes that order is lexical, so "9" ranks above "10".
            string sql = @"select top 1 UserCode from Bas_PType_Unit order by UserCode desc";

            string i = "";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                i = dbContext.ExecuteScalar<string>(sql, null);
            }
            // A null scalar becomes an empty string, so the caller always gets a string.
            if (i != null)
            {
                return i;
            }
            else
            {
                return "";
            }
        }
        #endregion
    }
}
