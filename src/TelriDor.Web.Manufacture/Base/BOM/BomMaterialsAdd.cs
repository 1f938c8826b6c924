/*
 * Backs the page for adding materials to BOMs. QueryPtypeInfo reads a product's descriptive fields
 * and base unit name straight from the database. BatchSaveMaterials hands a batch of new BOM
 * detail rows, with the current user's id, to the BOM application service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    public class BomMaterialsAdd : PageController
    {
        private readonly IBomAppService _appService;
        public BomMaterialsAdd()
        {
            _appService = Resolve<IBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            // The inner join drops a product whose base unit has no row in Bas_PType_Unit, so such
            // a product returns no data, just like an unknown pid.
            string v = @"SELECT a.Standard, a.type, b.FullName AS ufullname, a.ItemTypeid,Iscombinationproduct,a.usercode,a.fullname FROM dbo.Bas_PType A JOIN dbo.Bas_PType_Unit b ON a.BaseUnitId=b.UId WHERE a.PID=@pid";
            PtypeInfoDto data;
            var parm = new SqlDbParameters();
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                parm.Add("@pid", pid);
                data = ctx.QueryFirstOrDefault<PtypeInfoDto>(v, parm);
            }
            return data;
        }

        /// <summary>
        /// 批量保存Bom物料工序
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public object BatchSaveMaterials(BatchBomMaterialsAddInput input)
        {
            return _appService.BatchInsertBomDetail(input, SessionManager.EID);
        }


    }
}
