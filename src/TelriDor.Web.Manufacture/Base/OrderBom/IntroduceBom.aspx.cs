/*
 * Serves a page that lists standard BOMs beside a BOM tree. It also copies one BOM's attachments
 * onto a target and returns a BOM's side product and procedure rows. Initialize fills the page
 * Context with the BOM type tree from the app service, a list data source and a tree data source,
 * all driven by the same page parameters. GetTreeData rebuilds the tree when the client sends new
 * filters. CopyAttachFiles and GetBomSideProductAndProcedureFlow each open their own database
 * context and dispose it before returning.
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
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [NeedLogin]
    public class IntroduceBom : ParamsPagerController<IntroduceBomPageParams>
    {
        /// <summary>
        /// Resolved once in the constructor; Initialize reads the BOM type tree from it.
        /// </summary>
        public IStandardBomAppService Service { get; }

        public IntroduceBom()
        {
            Service = Resolve<IStandardBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The request is built with default values, so no filter is applied to the type tree.
            var dfas = Service.GetBomTreeExt(new StandardBomPageRequest());
            Context["BomTypeList"] = dfas;
            Context["Data"] = new IntroduceBomDataSource(pageParams);
            // Uses the same builder as GetTreeData, so the first render and later refreshes share
            // one tree shape.
            Context["TreeData"] = GetData(pageParams);
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

        }
        #region 父类

        [WebMethod]
        public object GetTreeData(IntroduceBomPageParams pageParam)
        {
            // Re-queries with the client's parameters and converts the tree into the script form
            // that TreeView produces.
            return TreeView.GetNodeScriptData(GetData(pageParam));
        }

        private DbTreeDataSource GetData(IntroduceBomPageParams pageParam)
        {
            var dataProvider = new IntroduceBomTreeDataSource(pageParam);
            // The tree is built from the provider's QueryData with fullname, detailid and
            // pardetailid as the column names, so the stored procedure's result must contain these
            // columns.
            var dnf = new DbTreeDataSource(dataProvider.QueryData, "fullname", "detailid", "pardetailid");
            return dnf;
        }

        #endregion


        [WebMethod]
        public bool CopyAttachFiles(int sourcebomid,int targetbomid,string guid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                // A target id of 0 identifies the target attachments by BaseId 0 and the guid; any
                // other id identifies them by the guid.
                var guidstr = targetbomid == 0 ? "BaseId=@targetbomid and BaseGuid=@guid" : "BaseGuid=@guid";
                // The delete runs before the insert in one batch, so a repeated call replaces the
                // target's attachments instead of duplicating them. Source rows are matched by
                // BaseId and BaseType 2. They are copied as BaseType 3 under the target id and
                // guid and stamped with the session EID.
                string sql = $@"DELETE FROM Bas_AttachFiles WHERE {guidstr} and BaseType=3;
                             INSERT INTO Bas_AttachFiles ([BaseId],[BaseType],[BaseGuid],[FileName],[FileType],[Size],[Comment],[EID],[AttachDate],[Data]) SELECT @targetbomid,3,@guid,[FileName],[FileType],[Size],[Comment],@eid,[AttachDate],[Data] FROM Bas_AttachFiles WHERE BaseId=@sourcebomid and BaseType=2;";
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@sourcebomid", sourcebomid);
                param.Add("@targetbomid", targetbomid);
                param.Add("@eid", SessionManager.EID);
                param.Add("@guid", guid);
                context.Execute(sql, param);
            }
            // Returns true whenever Execute does not throw; no row counts are checked.
            return true;
        }

        [WebMethod]
        public Tuple<object,object> GetBomSideProductAndProcedureFlow(int bomid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bomid", bomid);
                var sideproductlist = context.Query<Core.Application.Base.BOM.Dto.OutDto.BomSideProductOutPutDto>("Web_LoadBomSideProduct", parameters, commandType: CommandType.StoredProcedure).ToList();
                foreach(var item in sideproductlist)
                {
                    // Every returned side product row gets Id 0 and BomId set to the requested id.
                    item.Id = 0;
                    item.BomId = bomid;
                }
                var bomprocedurelist= context.Query<Core.Application.Base.BOM.Dto.OutDto.BomProcedureOutPutDto>("Web_LoadBomProcedure", parameters, commandType: CommandType.StoredProcedure).ToList();
                foreach (var item in bomprocedurelist)
                {
                    item.Id = 0;
                    item.BomId = bomid;
                    // Procedure rows also come back with empty file id, file string and file name
                    // fields.
                    item.FileIds = string.Empty;
                    item.ProcedureFileStr = string.Empty;
                    item.FileNames = string.Empty;
                }
                // Both lists are typed as object in the tuple, with side products in Item1 and
                // procedures in Item2.
                return new Tuple<object, object>(sideproductlist, bomprocedurelist);
            }
        }
    }
}
