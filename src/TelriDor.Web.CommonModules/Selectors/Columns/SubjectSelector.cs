/*
 * Serves the account subject selector: Initialize builds a tree from GetTreeData and a paged list
 * from SubjectSelectorDataProvider, with five numeric pager buttons.
 */
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System.Data.Common;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class SubjectSelector : ParamsPagerController<SubjectSelectorPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();

            // Tree nodes show FullName, are keyed by TypeId and linked through ParId, starting
            // from the root key 00000.
            Context["dataTableTree"] = new DbTreeDataSource(GetTreeData(), "FullName", "TypeId", "ParId", "00000");
            Context["PagerDataSource"] = new SubjectSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
        }




        #region 数据库读取
        public DataTable GetTreeData()
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@sid", 2);
            // The query returns a synthetic root node (TypeId 00000, parent -1), an "all" node
            // under it (TypeId 99999), and each account with the given Sid whose SonNum is above
            // zero.
            string sql = "select '全部' as FullName,'全部' as UserCode,-1 as id,'99999' as TypeId,'00000' as ParId union all select FullName,UserCode,id,TypeId,ParId  from Ac_Bas_Account where Sid=@sid and SonNum>0\r\nunion all  select '根节点','根节点',-2,'00000','-1'";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable(sql, dbParams);
            }
        } 
        #endregion


    }
}
