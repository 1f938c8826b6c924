/*
 * Serves the BOM edit page. Initialize picks the BOM to show from the page parameters and puts it
 * in Context with permission and configuration flags. The BOM is either a copy of an existing one,
 * an existing one, one restored from a log entry, or a blank new one. The WebMethods answer later
 * client calls to load, save and delete a BOM, step to a neighbouring record and read procedures.
 * Most data work goes through the IBomAppService resolved in the constructor; only
 * GetBomProcedures queries the database itself.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BomOperateLog;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [NeedLogin]
    public class BomEdit : BillBaseController<BomEditPageParams>
    {
        /// <summary>
        /// Resolved once per controller instance and used by Initialize and every WebMethod except
        /// GetBomProcedures.
        /// </summary>
        private readonly IBomAppService _appService;

        public BomEdit()
        {
            _appService = Resolve<IBomAppService>();
        }

        public override void Initialize()
        {
            // Default production quantity for the copy branch and the blank-BOM branch;
            // GetNewBillData starts Qty as null instead.
            const int num = 1;

            base.Initialize();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["isPrint"] = LimitSetting.LIMIT_BOM_BASE_PRINT;
            // Type 2 copies an existing BOM: it is loaded and then stripped of its identity, so
            // saving creates a new record with the current user as maker.
            if (this.pageParams.Type == 2)
            {
                var data = Load(pageParams.BomId);
                data.Maker = SessionManager.EID;
                data.MakerName = SessionManager.UserName;
                data.Qty = num; //产量默认为1
                // -1 marks the BOM, and below each procedure, as unsaved; attached files are
                // dropped and each procedure's file cell becomes a bare upload button.
                data.BomId = -1;
                data.WithFile = false;
                foreach (var bomProcedureOutPutDto in data.Procedures)
                {
                    bomProcedureOutPutDto.Id = -1;
                    bomProcedureOutPutDto.BomId = -1;
                    bomProcedureOutPutDto.FileIds = "";
                    bomProcedureOutPutDto.FileNames = "";
                    bomProcedureOutPutDto.ProcedureFileStr = "<button class='Button dselect' style='height:24px;line-height:24px'>上传</button>";
                }
                Context["BomSource"] = data;
                // Cleared after loading so the rest of the page treats the bill as new rather than
                // as the source BOM.
                pageParams.BomId = -1;

            }
            else if (pageParams.BomId > 0)
            {

                var data = Load(pageParams.BomId);
                Context["BomSource"] = data;
            }
            else if (pageParams.LogId > 0)
            {
                // Reached only when Type is not 2 and BomId is not positive; loads the BOM stored
                // with that log entry so it can be restored.
                Context["BomSource"] = _appService.LoadLogBom(pageParams.LogId);
            }
            else
            {
                // When codes come from the product the code stays empty; otherwise a supplied
                // BomCode is kept and a missing or whitespace one becomes CB00000001. A BomTypeId
                // of 1 becomes 2, while for example 5 stays 5.
                Context["BomSource"] = new BomIndexOutPutDto
                {
                    BomCode = UserConfigSetting.StandardBomUsercodeByProduct
                            ? ""
                            : (string.IsNullOrWhiteSpace(pageParams.BomCode)
                                ? "CB00000001"
                                : pageParams.BomCode),
                    BomTypeId = pageParams.BomTypeId == 1 ? 2 : pageParams.BomTypeId, //默认编辑、新增时BOM分类ID给2
                    Qty = num, //产量默认为1
                    FixedTime = null, //定额工时默认为null
                    Maker = SessionManager.EID,
                    MakerName = SessionManager.UserName
                };
            }

            Context["BomTypeList"] = _appService.GetBomType(false, true);
            Context["isallowprocessfunction"] = UserConfigSetting.allowprocessfunction;
            Context["isallowsideproductfunction"] = UserConfigSetting.allowsideproductfunction;

            // Type 3 is checked against the modify permission; every other type, copy included,
            // against the add permission.
            Context["isSaveLimit"] = pageParams.Type == 3 ? LimitSetting.LIMIT_BOM_BASE_MODIFY : LimitSetting.LIMIT_BOM_BASE_ADD;
            Context["isAuditLimit"] = LimitSetting.LIMIT_AUDIT_STANDARDBOM;

            //标准Bom对应打印的网格
            var gridPrint = "grid";
            // Grid names form a comma-separated list: with both features on the result is
            // grid,gridproceduretype,gridsideproduct; with neither it is just grid.
            if (UserConfigSetting.allowprocessfunction)
            {
                gridPrint += ",gridproceduretype";
            }
            if (UserConfigSetting.allowsideproductfunction)
            {
                gridPrint += ",gridsideproduct";
            }
            Context["GridPrint"] = gridPrint;

        }

        [WebMethod]
        public BomIndexOutPutDto Load(int bomId)
        {
            // A missing BOM yields an empty DTO rather than null, so Initialize can set fields on
            // the result directly. For a non-positive id the current user is filled in as maker.
            var result = _appService.Load(bomId) ?? new BomIndexOutPutDto();
            if (bomId <= 0)
            {
                result.Maker = SessionManager.EID;
                result.MakerName = SessionManager.UserName;
            }
            return result;
        }

        [WebMethod]
        public BillResultOutput Delete(string bomId)
        {
            return _appService.Delete(bomId);
        }

        [WebMethod]
        [BomOperationLog(BomOperationType.Modify)]
        public BillResultOutput Save(BomIndexInPutDto inPut)
        {
            try
            {
                // Validation failures come back as a result instead of an exception; any other
                // exception propagates to the caller.
                return _appService.Save(inPut);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {

                // Gathers the errors of every invalid object into one flat list and wraps it as
                // the returned BillResultOutput.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }

        [WebMethod]
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            return _appService.QueryPtypeInfo(pid);
        }

        [WebMethod]
        public BomIndexOutPutDto GetNewBillData(HashObject param)
        {
            // Unlike the blank branch of Initialize, the code comes from GetMaxUsercode and Qty
            // starts as null.
            return new BomIndexOutPutDto
            {
                BomCode = UserConfigSetting.StandardBomUsercodeByProduct ? "" : GetMaxUsercode(),
                BomTypeId = pageParams.BomTypeId == 1 ? 2 : pageParams.BomTypeId, //默认编辑、新增时BOM分类ID给2
                Qty = null, //产量默认为null
                FixedTime = null, //定额工时默认为null
                Maker = SessionManager.EID,
                MakerName = SessionManager.UserName
            };
        }


        /// <summary>
        /// 获取最大BOM编码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode()
        {
            return _appService.GetMaxUsercode();
        }

        /// <summary>
        /// 获取上/下一条Bom信息  falg:获取的方向,-1:上一条记录, 1:下一条记录
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param, StandardBOMPageParams pageparams)
        {
            // Missing keys default to bomid -1 and falg 1 (next record); a null pageparams is
            // replaced by a default instance before the service call.
            var bomid = param.GetValue<int>("bomid", -1);
            var falg = param.GetValue<int>("falg", 1);
            return _appService.GetLastOrNextBillInfo(bomid, falg, pageparams ?? new StandardBOMPageParams());
        }

        [WebMethod]
        public object GetBomProcedures(int pid)
        {
            // The context is disposed when the block ends, after the buffered query has filled the
            // DataTable.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // One row per procedure step of every audited BOM (IfAudit = 1) of the product.
                // The left join keeps procedures without a work group, giving a null
                // WorkGroupName. Ordering by BomID then ShowOrder keeps each BOM's steps together
                // and in sequence.
                var sql = @"select A.BomID,C.*,W.FullName as WorkGroupName from bas_bomdetail_procedureflow A
                                inner join bas_bomindex B ON A.BomID = B.BomID
                                inner join Bas_Procedure C ON A.ProcedureID = C.ProcedureID 
                                left join Bas_WorkGroup W ON W.WorkGroupID = C.WorkGroupID
                                where B.PID = @PID AND B.IfAudit = 1 
                                order by A.BomID,A.ShowOrder ";
                var parm = new SqlDbParameters();
                parm.Add("@PID", pid);
                return ctx.QueryDataTable(sql, parm, commandType: System.Data.CommandType.Text, buffered: true);
            }
        }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomEditPageParams : IPageParams
    {
        public int BomId { get; set; }
        public string BomCode { get; set; }

        /// <summary>
        /// Defaults to 2, the same value Initialize substitutes when 1 is passed.
        /// </summary>
        public int BomTypeId { get; set; } = 2; //BOM分类ID
        /// <summary>
        /// Initialize treats 2 as copy and checks 3 against the modify permission; other values
        /// fall to the BomId, LogId or blank-BOM branches.
        /// </summary>
        public int Type { get; set; } //brower,add,edit


        public int LogId { get; set; } //用于还原的参数
    }
}
