/*
 * Serves the page for picking an order BOM to import. Initialize puts the default delivery date
 * range, the paged list source, the BOM tree and a user setting into Context for the page.
 * GetTreeData rebuilds the tree from posted parameters through the same GetData helper that
 * Initialize uses. Once a BOM is chosen, GetBomSideProductAndProcedureFlow returns its side
 * products and procedure rows prepared for saving as new records, and CopyAttachFiles copies its
 * attachment rows separately.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    /// Page that picks an order BOM to import, with a delivery date range, a tree and a paged list.
    /// </summary>
    [NeedLogin]
    public class IntroduceOrderBom : ParamsPagerController<IntroduceOrderBomPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The date range defaults from the month-processing start date through today.
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = DateTime.Now.FormatCN();
            // The list source keeps the page parameters, so paging and filtering run against the
            // same criteria that built the tree below.
            Context["Data"] = new IntroduceOrderBomDataSource(pageParams);
            Context["TreeData"] = GetData(pageParams);

            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

        }
        #region 父类

        [WebMethod]
        public object GetTreeData(IntroduceOrderBomPageParams pageParam)
        {
            // An ajax refresh with new filter parameters gets the tree in the same node format the
            // client received when the page first rendered.
            return TreeView.GetNodeScriptData(GetData(pageParam));
        }

        private DbTreeDataSource GetData(IntroduceOrderBomPageParams pageParam)
        {
            var dataProvider = new IntroduceOrderBomTreeDataSource(pageParam);
            // The column names must match what the tree query returns: fullname is the node label,
            // detailid the node key and pardetailid the parent key.
            var dnf = new DbTreeDataSource(dataProvider.QueryData, "fullname", "detailid", "pardetailid");
            return dnf;
        }

        #endregion

        [WebMethod]
        public bool CopyAttachFiles(int sourcebomid, int targetbomid, string guid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                // With a target id of 0, the delete only removes rows that have BaseId 0 and this
                // guid. With any other id, it removes every BaseType 3 row under the guid,
                // whatever its BaseId.
                var guidstr = targetbomid == 0 ? "BaseId=@targetbomid and BaseGuid=@guid" : "BaseGuid=@guid";
                // The delete and insert run as one batch, so repeated calls replace the copies
                // instead of adding more. The insert takes BaseType 3 rows of the source id, puts
                // them under the target id and guid, stamps them with the current user's EID and
                // keeps their original AttachDate.
                string sql = $@"DELETE FROM Bas_AttachFiles WHERE {guidstr} and BaseType=3;
                             INSERT INTO Bas_AttachFiles ([BaseId],[BaseType],[BaseGuid],[FileName],[FileType],[Size],[Comment],[EID],[AttachDate],[Data]) SELECT @targetbomid,3,@guid,[FileName],[FileType],[Size],[Comment],@eid,[AttachDate],[Data] FROM Bas_AttachFiles WHERE BaseId=@sourcebomid and BaseType=3;";
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@sourcebomid", sourcebomid);
                param.Add("@targetbomid", targetbomid);
                param.Add("@eid", SessionManager.EID);
                param.Add("@guid", guid);
                context.Execute(sql, param);
            }
            // True is returned whenever Execute does not throw; affected row counts are not
            // checked.
            return true;
        }

        [WebMethod]
        public Tuple<object, object> GetBomSideProductAndProcedureFlow(int bomid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bomid", bomid);
                // Ids reset to 0 so the rows insert as new; BomId becomes the requested bom.
                var sideproductlist = context.Query<Core.Application.Base.OrderBom.Dto.OutDto.OrderBomSideProductOutPutDto>("Web_LoadOrderBomSideProduct", parameters, commandType: CommandType.StoredProcedure).ToList();
                foreach (var item in sideproductlist)
                {
                    item.Id = 0;
                    item.BomId = bomid;
                }
                var bomprocedurelist = context.Query<Core.Application.Base.OrderBom.Dto.OutDto.OrderBomProcedureOutPutDto>("Web_LoadOrderBomProcedure", parameters, commandType: CommandType.StoredProcedure).ToList();
                foreach (var item in bomprocedurelist)
                {
                    item.Id = 0;
                    item.BomId = bomid;
                    // File fields are cleared; attachments travel through CopyAttachFiles.
                    item.FileIds = string.Empty;
                    item.ProcedureFileStr = string.Empty;
                    item.FileNames = string.Empty;
                }
                // The client reads Item1 as the side products and Item2 as the procedure flow, so
                // the order of the tuple is fixed.
                return new Tuple<object, object>(sideproductlist, bomprocedurelist);
            }
        }
    }
}
