/*
 * Supports a batch page for removing materials from several BOMs at once. Initialize hands the
 * comma-separated BomIds from the page params to BindData. BindData lists every material used in
 * those BOMs, together with the codes of the BOMs that contain it, and the result is stored as
 * GridDetail. The deletion itself goes to the BOM app service along with the current user's id,
 * and GetBomIdByBomCode turns a BOM code back into its id.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;


namespace TelriDor.Web.Manufacture.Base.BOM
{
    [Serializable]
    public class StandardBOMMaterialsDelParams: PageBaseParams
    {
        /// <summary>
        /// Holds the chosen BOM ids as one string. BindData splits it on commas, so it must be
        /// comma-separated.
        /// </summary>
        public string BomIds { get; set; }
    }
    public class BomMaterialsDel : ParamsPagerController<StandardBOMMaterialsDelParams>
    {
        private readonly IBomAppService _appService;
        public BomMaterialsDel()
        {
            _appService = Resolve<IBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The grid is filled once, when the page loads.
            Context["GridDetail"] = BindData(pageParams.BomIds);
        }

        /// <summary>
        /// Rows are grouped by PID, so each material shows up once. The inner join to bas_ptype
        /// adds its code, name and typeid, and drops any material that has no row there.
        /// </summary>
        private DataTable BindData(string bomIds)
        {
            // For each material used in the chosen BOMs, lists the distinct BOM codes that use it.
            // STUFF drops the leading comma, for example "a,b" instead of ",a,b".
            string sql = @"select a.PID,a.bomcodes,b.UserCode,b.FullName,b.typeid from (
                        SELECT a.PID, bomcodes = 
                            STUFF((SELECT ',' + b.BomCode from (select distinct c.BomCode
                                   FROM Bas_BomDetail b
                                   inner join Bas_BomIndex c on b.BomID=c.BomID
                                   WHERE b.PID = a.PID and b.BomID in (select a from dbo.f_split(@bomIds,','))) b
                                  FOR XML PATH('')), 1, 1, '')
                        FROM Bas_BomDetail a where a.BomID in (select a from dbo.f_split(@bomIds,','))
                        GROUP BY a.PID) a
                        inner join bas_ptype b on a.PID=b.PID";
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The id string is bound as @bomIds from an anonymous object, so the splitting is
                // done in SQL. A buffered query loads every row before the context is disposed.
                return ctx.QueryDataTable(sql, new { bomIds}, commandType: System.Data.CommandType.Text, buffered: true);
            }

        }

        /// <summary>
        /// 批量删除物料工序
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public object BatchDeleteMaterials(BatchBomMaterialsDelInput input)
        {
            // The current session user's id is passed to the service with the input.
            return _appService.BatchDeleteBomDetail(input, SessionManager.EID);
        }

        [WebMethod]
        public Galbenia.Web.Script.IHashObject  GetBomIdByBomCode(string bomcode)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parm = new SqlDbParameters();
                parm.Add("@bomcode", bomcode);
                // The code is matched exactly through the @bomcode parameter.
                var temp = ctx.Select("select bomid from Bas_BomIndex where bomcode=@bomcode", param: parm, commandType: CommandType.Text);
                // Returns the first match, or null when no BOM has this code.
                if (temp.Count > 0)
                {
                    return temp[0];
                }
                else
                {
                    return null;
                }
             
            }
        }

    }
}
