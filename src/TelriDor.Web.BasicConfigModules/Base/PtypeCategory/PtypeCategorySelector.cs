/*
 * Login-only controller for the product category selection tree. Initialize puts the tree data
 * source, the page params, the add-permission flag and the filter data source into the page
 * context, and both data sources share the same pageParams object. The web methods read tree nodes
 * through the Web_PtypeCategorySelector procedure using the session operator. LoadChilds reads one
 * parent's children and LoadAllChilds reads everything. GetMaxUsercode returns the highest
 * category user code.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;
using TelriDor.Web.Core.Pages;

using TelriDor.Web.FrameWorks;

using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory
{
    using Config;
    /// <summary>
    /// 商品类别选择树管理器
    /// </summary>
    [NeedLogin]
    public partial class PtypeCategorySelector : ParamsPagerController<PtypeCategoryPageParams>
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["dataSource"] = new PtypeCategoryDataSource(pageParams);
            Context["data"] = pageParams;
            Context["EnabelAdd"] = LimitSetting.LIMIT_PTYPE_CATEGORY_ADD;
            // The filter source holds the same pageParams reference, so it queries only when
            // Filter has a value.
            Context["filterSource"] = new PtypeCategoryFilterSource(pageParams);

      
        }

        /// <summary>
        /// 读取子菜单
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList LoadChilds(string typeid)
        {
            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@parid", typeid);
                param.Add("@sort", 1);
                // Only the operator, the parent id and the sort flag are sent. The filter and type
                // parameters that the filter source uses are left out.
                return dct.Select("Web_PtypeCategorySelector", param, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 读取子菜单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList LoadAllChilds()
        {
            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorID", SessionManager.EID);
                // Only the operator is passed, so the procedure applies no parent restriction from
                // this call.
                return dct.Select("Web_PtypeCategorySelector", param, null, null, CommandType.StoredProcedure);
            }
        }

        [WebMethod]
        public string GetMaxUsercode()
        {
            // UserCode is ordered as text, so "9" ranks above "10". The row whose typeid is
            // '00000' is excluded.
            string sql = @"select top 1 UserCode from Bas_PTypeCategory where typeid<>'00000' order by UserCode desc";
            string usercode = "";
            using (IDbContext dct = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = dct.ExecuteScalar<string>(sql);
            }
            // ExecuteScalar yields null when no row matches, and that case is returned as an empty
            // string.
            if (usercode != null)
            {
                return usercode;
            }
            else
            {
                return "";
            }
        }



    }
}
