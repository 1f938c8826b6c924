/*
 * Builds the data for an account-category picker: it sets up a paging data provider and a
 * one-level tree of top-level accounts for a store type. GetCategories first looks up a VerifyID
 * from Bas_SType for the requested SIDs. It then uses that ID to load the root accounts linked to
 * it, in a fixed category order. Initialize puts the tree, the provider and the multi-select flag
 * into Context for the page.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using NPOI.SS.Formula.Functions;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class AcTypeSelector :
            ParamsPagerController<AcTypeSelectorPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The tree is built before the provider. Each of them reads only pageParams, so their
            // order does not affect either result.
            this.Context["Categories"] = this.GetCategories(this.pageParams.Sid);

            this.Context["PagerDataSource"] = new AcTypeSelectorDataProvider(this.pageParams);

            this.Context["IfMult"] = pageParams.IfMult;
        }

        public TreeNodeData GetCategories(string sids)
        {
            // ShowFirstLevel ignores the caller's SID list and always looks up SID "1".
            if (this.pageParams.ShowFirstLevel)
            {
                sids = "1";
            }
            // The SID argument is a comma-separated list that f_split breaks apart. Only one
            // VerifyID is taken from the matching rows.
            string strSql = "SELECT top 1 VerifyID FROM dbo.Bas_SType WHERE SID in (select a from f_split(@Sids, ','))";
            var VerifyID = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sidParameters = new SqlDbParameters();
                // A null SID list is sent as an empty string instead of a database null.
                sidParameters.Add("@Sids", sids ?? string.Empty);
                VerifyID = dbContext.ExecuteScalar<int>(strSql, sidParameters, null, null, null);
            }

            // ORDERCOL puts the six fixed category names in positions 1 to 6. Any other name gets
            // NULL, which SQL Server sorts first in ascending order. The checklist column is 1
            // only for the 资产 row, so only that category starts checked. ParId '00000' keeps the
            // result to root-level accounts.
            string strSqlTree = @" SELECT FullName,TypeId,CASE  WHEN FullName='资产' THEN 1 ELSE  0  END AS  checklist,
									CASE WHEN FullName='资产' THEN 1
					                WHEN FullName='负债' THEN 2
					                WHEN FullName='共同' THEN 3
					                WHEN FullName='权益' THEN 4
					                WHEN FullName='成本' THEN 5
					                WHEN FullName='损益' THEN 6
				                END AS ORDERCOL  
                                FROM  Ac_Account Ac INNER JOIN dbo.Ac_Account_SType Acs ON AC.AFID=Acs.AFID  WHERE Acs.SID=@SID AND ParId='00000'  ORDER BY ORDERCOL";

 
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlparameters = new SqlDbParameters();
                sqlparameters.Add("@SID", VerifyID);
                IHashObjectList list =  dbContext.Select(strSqlTree, sqlparameters, null, null, System.Data.CommandType.Text);
                // The returned root node has no text of its own. Each account row becomes one
                // child under it, so the tree is one level deep.
                TreeNodeData data = new TreeNodeData();

                foreach (var item in list)
                {
                    var checkNode = new TreeNodeData();
                    // The integer flag is replaced by a bool in the row itself, so the page gets
                    // true or false instead of 1 or 0.
                    item["checklist"] = (item.GetValue<int>("checklist") == 0 ? false : true);

                    checkNode.Data = item;
                    checkNode.Text = item["fullname"].ToString();
                    data.AddChild(checkNode);
                }
                return data;
            };
        }


 
    }
}
