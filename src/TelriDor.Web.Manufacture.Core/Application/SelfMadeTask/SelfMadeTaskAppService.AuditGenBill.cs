/*
 * Turns selected rows of self-made task bills into draft downstream bills: pick (PQSend) bills,
 * material-out bills and material-back bills. Each public method follows the same path. It loads
 * the chosen detail rows by dto.DetailIDs, keeps the rows that pass its own filter, and resolves
 * their task bill IDs through a SelfMadeTaskTo… mapping query. It checks that product rows exist,
 * builds a GenSaveDto of draft detail rows, and hands it to the matching app service resolved from
 * ApplicationContainer. The "2" variants group material rows under the product row they refer to.
 * The two private helpers build SQL text for quantities already pushed from a task row.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Repository.Entitys;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 自制单（任务单）
    /// </summary>
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
        /// <summary>
        /// 审核下推自制领料
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<GenBillOutputPro> AuditGenBill_SelfMadePQSend(GenBill_SelfMadePQSendInputDto dto)
        {
            // Builds the SQL that loads the selected task detail rows as
            // SelfMadeTaskBill_Product_LoadBillDto. Each row carries both its task quantities and
            // its pushed quantities, such as PQReachQty.
            var sql = DtoHelper.GenLoadOrignBillSql<SelfMadeTaskBill_Product_LoadBillDto>(dto.DetailIDs, false);

            // Runs the load directly through the Ado layer, so the result is a plain list of DTOs
            // rather than tracked entities.
            var list = await this.SqlSugarClient.Ado.SqlQueryAsync<SelfMadeTaskBill_Product_LoadBillDto>(sql);

            // An empty selection, or IDs that match nothing, stop the push with a 404 before any
            // mapping query or save runs.
            if (list == null || list.Count == 0) throw new System.Web.HttpException(404, "..");

            // A row qualifies only if it is not stopped, is a product procedure row, has PQType of
            // either pick kind, and still has quantity left. For example, Qty 10 with PQReachQty
            // 10 gives 0, so that row is dropped. Only the distinct BillNumberIDs of qualifying
            // rows go into the mapping query.
            var ids = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品 && (d.PQType == (int)PQType.pq_领料 || d.PQType == (int)PQType.pq_领料兼退料) && (d.Qty - d.PQReachQty) > 0).Select(d => d.BillNumberID).Distinct().ToArray();
            // Loads the task-to-PQSend mapping rows by splicing the joined IDs into an IN clause
            // under the alias t1. The IDs are concatenated as text, not bound as parameters.
            var list_task = DtoHelper.GenBillTableType_AdoSql<SelfMadeTaskToSelfMadePQSendDetail>("t1", " BillNumberID in (" + ids.Joint2() + ")");
            // Keys mapping rows by ID and keeps the first row for each key. Duplicate IDs in the
            // mapping query therefore collapse silently instead of throwing in ToDictionary.
            var dic = list_task.GroupBy(g => g.ID).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            // Applies the same filter as above, then translates each row's ID into the
            // BillNumberID found in the mapping dictionary. The distinct result is the set of task
            // bills whose product lists are read next.
            var detailIDs = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品 && (d.PQType == (int)PQType.pq_领料 || d.PQType == (int)PQType.pq_领料兼退料) && (d.Qty - d.PQReachQty) > 0).Select(d =>
            {
                // A qualifying row whose ID is absent from the mapping result throws
                // KeyNotFoundException here and aborts the whole push.
                return (decimal)dic[d.ID].BillNumberID;
            }).Distinct().ToList();

            //获取物料清单
            var list_task_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product>().Where(d => detailIDs.Contains(d.BillNumberID) && d.ProcedureType == (int)ProcedureType.ipt_产品).ToListAsync();

            // The push is refused with a 404 when none of the resolved task bills has a product
            // procedure row.
            if (list_task_detail == null || list_task_detail.Count == 0) throw new System.Web.HttpException(404, "..");

            //关联物料阅读
            var detailIDs2 = list_task_detail.Select(d => d.ID).ToList();
            var list_material_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product_SelfMadeMaterial>().Where(d => detailIDs2.Contains(d.BillNumberID)).ToListAsync();

            // Builds one pick detail per row passing the same four-part filter. The Select index
            // becomes __RowIndex, so rows are numbered 0, 1, 2… in load order after filtering.
            var genDto = new SelfMadePQSendBill_GenSaveDto(list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品 && (d.PQType == (int)PQType.pq_领料 || d.PQType == (int)PQType.pq_领料兼退料) && (d.Qty - d.PQReachQty) > 0).Select((d, index) =>
            {
                // Qty and FloatQty carry only the unpushed remainder. For example, Qty 10 with
                // PQReachQty 4 gives 6, and FloatQty 5 with PQReachFloatQty 2 gives 3. The From…
                // and Task… fields both point at the same source row, and Draft is set so the
                // generated bill starts unaudited.
                var _d = new SelfMadePQSendBillDetail_SaveDto
                {
                    PID = d.PID,
                    BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                    __RowIndex = index,
                    UserCode = d.UserCode,
                    FullName = d.FullName,
                    Qty = d.Qty - d.PQReachQty,
                    PQType = d.PQType,
                    PQRatio = d.PQRatio,
                    ItemID = d.ItemID,
                    GoodsNumber = d.GoodsNumber,

                    ProduceDate = "",
                    ValidDate = "",

                    FloatUID = d.FloatUID,
                    FloatUnitRate = d.FloatUnitRate,
                    FloatQty = d.FloatQty - d.PQReachFloatQty,
                    Draft = true,
                    FromBillNumberID = d.BillNumberID,
                    FromBillType = d.BillType,
                    FromBillID = d.ID,

                    TaskBillNumberID = d.BillNumberID,
                    TaskBillType = d.BillType,
                    TaskBillID = d.ID,

                    Remarks = d.Remarks,
                };
                return _d;
            }).ToList());
            // The PQSend app service is resolved per call from the container and generates the
            // bill. Only the returned BillNumber is used afterwards.
            var ret = await this.ApplicationContainer.Resolve<SelfMadePQSendAppService>().GenByTaskBill_SelfMadePQSend(genDto);

            // The success message inserts the display name of the generated bill type and the new
            // bill number into the localized template.
            return new GenBillOutputPro
            {
                IsOk = true,
                Result = GenBillOutputStatus.Success,
                data = String.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBILL_VCHTYPE), ret.BillNumber)
            };
        }

        /// <summary>
        /// 审核下推自制领料
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<GenBillOutputPro_ex> AuditGenBill_SelfMadePQSend2(GenBill_SelfMadePQSendInputDto dto)
        {
            // Same load as the pick push above. The difference is that this variant works on
            // material procedure rows instead of product rows.
            var sql = DtoHelper.GenLoadOrignBillSql<SelfMadeTaskBill_Product_LoadBillDto>(dto.DetailIDs, false);

            var list = await this.SqlSugarClient.Ado.SqlQueryAsync<SelfMadeTaskBill_Product_LoadBillDto>(sql);

            if (list == null || list.Count == 0) throw new System.Web.HttpException(404, "..");

            // Same quantity and PQType filter as the product variant, but restricted to
            // ProcedureType ipt_材料.
            var ids = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_材料 && (d.PQType == (int)PQType.pq_领料 || d.PQType == (int)PQType.pq_领料兼退料) && (d.Qty - d.PQReachQty) > 0).Select(d => d.BillNumberID).Distinct().ToArray();
            var list_task = DtoHelper.GenBillTableType_AdoSql<SelfMadeTaskToSelfMadePQSendDetail>("t1", " BillNumberID in (" + ids.Joint2() + ")");
            var dic = list_task.GroupBy(g => g.ID).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            var detailIDs = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_材料 && (d.PQType == (int)PQType.pq_领料 || d.PQType == (int)PQType.pq_领料兼退料) && (d.Qty - d.PQReachQty) > 0).Select(d =>
            {
                return (decimal)dic[d.ID].BillNumberID;
            }).Distinct().ToList();

            //获取物料清单
            var list_task_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product>().Where(d => detailIDs.Contains(d.BillNumberID) && d.ProcedureType == (int)ProcedureType.ipt_材料).ToListAsync();

            // The 404 here is raised when the resolved task bills have no material procedure rows.
            if (list_task_detail == null || list_task_detail.Count == 0) throw new System.Web.HttpException(404, "..");

            // Unlike the IDs above, this mapping is not filtered. Every loaded row becomes a
            // detail, including stopped rows and rows with nothing left to pick.
            var genDto = new SelfMadePQSendBill_GenSaveDto(list.Select(d =>
            {
                // All rows get __RowIndex 0. Remarks is overwritten with a SQL fragment from
                // sql_get_reacyTaskQty_view, then "|", then the original remark. The fragment's
                // type is chosen by PQType, 1 for a pure pick and 2 otherwise. Any row whose
                // BillType is not handled by that helper throws ArgumentException while the DTO is
                // being built.
                var _d = new SelfMadePQSendBillDetail_ExSaveDto
                {
                    FromBillID = d.ID,
                    FromBillNumberID = d.BillNumberID,
                    FromBillType = d.BillType,
                    PQRatio = d.PQRatio,
                    PQType = d.PQType,

                    PID = d.PID,
                    BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                    __RowIndex = 0,
                    UserCode = d.UserCode,
                    FullName = d.FullName,
                    Qty = d.Qty - d.PQReachQty,
                    ItemID = d.ItemID,
                    GoodsNumber = d.GoodsNumber,

                    ProduceDate = "",
                    ValidDate = "",

                    FloatUID = d.FloatUID,
                    FloatUnitRate = d.FloatUnitRate,
                    FloatQty = d.FloatQty - d.PQReachFloatQty,
                    Draft = true,

                    TaskBillNumberID = d.BillNumberID,
                    TaskBillType = d.BillType,
                    TaskBillID = d.ID,

                    //这里修改备注字段用于接受工单数量

                    Remarks = sql_get_reacyTaskQty_view("t1", d.BillType, d.ID, d.PQType == (int)PQType.pq_领料 ? 1 : 2) + "|" //增加任务数量
                    + d.Remarks,
                };
                return _d;
            }).ToList());
            // Uses the second generation entry point of the PQSend service. Its result supplies
            // both the bill number for the message and the ID returned to the caller.
            var ret = await this.ApplicationContainer.Resolve<SelfMadePQSendAppService>().GenByTaskBill_SelfMadePQSend2(genDto);

            return new GenBillOutputPro_ex
            {
                IsOk = true,
                Result = GenBillOutputStatus.Success,
                data = String.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBILL_VCHTYPE), ret.BillNumber),
                BillNumberID = ret.ID,
                billType = BillType.SELFMADE_MATERIALBILL_VCHTYPE
            };
        }

        /// <summary>
        /// 审核下推自制材料出库
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<GenBillOutputPro_ex> AuditGenBill_SelfMadeMaterial(GenBill_SelfMadeMaterialInputDto dto)
        {
            // Pushes a material-out bill from product rows, loading the same product DTO shape as
            // the pick pushes.
            var sql = DtoHelper.GenLoadOrignBillSql<SelfMadeTaskBill_Product_LoadBillDto>(dto.DetailIDs, false);

            var list = await this.SqlSugarClient.Ado.SqlQueryAsync<SelfMadeTaskBill_Product_LoadBillDto>(sql);

            if (list == null || list.Count == 0) throw new System.Web.HttpException(404, "..");

            // Only the stop flag and the product procedure type are checked here. There is no
            // remaining-quantity test, so rows that are fully dispatched still resolve to task
            // bills.
            var ids = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品).Select(d => d.BillNumberID).Distinct().ToArray();

            var list_task = DtoHelper.GenBillTableType_AdoSql<SelfMadeTaskToSelfMadePQSendDetail>("t1", " BillNumberID in (" + ids.Joint2() + ")");
            var dic = list_task.GroupBy(g => g.ID).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            var detailIDs = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品).Select(d =>
            {
                return (decimal)dic[d.ID].BillNumberID;
            }).Distinct().ToList();

            //获取产品清单
            var list_task_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product>().Where(d => detailIDs.Contains(d.BillNumberID) && d.ProcedureType == (int)ProcedureType.ipt_产品).ToListAsync();

            // The push is refused when the resolved task bills have no product rows.
            if (list_task_detail == null || list_task_detail.Count == 0) throw new System.Web.HttpException(404, "..");

            // Every loaded row is mapped, including rows the ID filter above excluded.
            var genDto = new SelfMadeMaterialBill_GenSaveDto(list.Select(d =>
            {
                // Qty is Qty minus DispatchedQty, so for example 8 minus 3 gives 5.
                // RelativeProductRowID is fixed at 1 for each row, __RowIndex keeps the task row's
                // own RowIndex, and ProduceDate and ValidDate come from the loaded row rather than
                // being blanked.
                var _d = new SelfMadeMaterialBillDetail_SaveDto
                {
                    PID = d.PID,
                    BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                    __RowIndex = d.RowIndex,
                    UserCode = d.UserCode,
                    FullName = d.FullName,
                    Qty = d.Qty - d.DispatchedQty,
                    ItemID = d.ItemID,
                    GoodsNumber = d.GoodsNumber,

                    ProduceDate = d.ProduceDate,
                    ValidDate = d.ValidDate,

                    FloatUID = d.FloatUID,
                    FloatUnitRate = d.FloatUnitRate,
                    FloatQty = d.FloatQty - d.DispatchedFloatQty,
                    Draft = true,
                    FromBillNumberID = d.BillNumberID,
                    FromBillType = d.BillType,
                    FromBillID = d.ID,

                    TaskBillNumberID = d.BillNumberID,
                    TaskBillType = d.BillType,
                    TaskBillID = d.ID,

                    RelativeProductRowID = 1,
                    SID = d.SID,
                    WID = d.WID,

                    Remarks = d.Remarks,
                };
                return _d;
            }).ToList());
            // Generation is handed to the material-out service. Its result supplies the bill
            // number and ID echoed back in the output.
            var ret = await this.ApplicationContainer.Resolve<SelfMadeMaterialAppService>().GenByTaskBill_SelfMadeMaterial(genDto);

            return new GenBillOutputPro_ex
            {
                IsOk = true,
                Result = GenBillOutputStatus.Success,
                data = String.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBILL_VCHTYPE), ret.BillNumber),
                BillNumberID = ret.ID,
                billType = BillType.SELFMADE_MATERIALBILL_VCHTYPE
            };
        }

        /// <summary>
        /// 审核下推自制材料出库
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<GenBillOutputPro_ex> AuditGenBill_SelfMadeMaterial2(GenBill_SelfMadeMaterialInputDto dto)
        {
            // Loads the selected rows as SelfMadeTaskBill_LoadBillDto, the material-row shape that
            // carries MaterialQty, unit rates and the owning product row index.
            var sql = DtoHelper.GenLoadOrignBillSql<SelfMadeTaskBill_LoadBillDto>(dto.DetailIDs);

            var list = await this.SqlSugarClient.Ado.SqlQueryAsync<SelfMadeTaskBill_LoadBillDto>(sql);

            if (list == null || list.Count == 0) throw new System.Web.HttpException(404, "..");

            // A material row qualifies while MaterialQty is below Qty. For example, 4 of 10 taken
            // qualifies, while 10 of 10 does not.
            var ids = list.Where(d => d.IsStop == false && d.MaterialQty < d.Qty).Select(d => d.BillNumberID).Distinct().ToArray();

            // Uses the task-to-material mapping, not the PQSend one, to resolve task bill numbers.
            var list_task = DtoHelper.GenBillTableType_AdoSql<SelfMadeTaskToSelfMadeMaterialDetail>("t1", " BillNumberID in (" + ids.Joint2() + ")");
            var dic = list_task.GroupBy(g => g.ID).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            var detailIDs = list.Where(d => d.IsStop == false && d.MaterialQty < d.Qty).Select(d =>
            {
                return (decimal)dic[d.ID].BillNumberID;
            }).Distinct().ToList();

            //获取产品清单
            var list_task_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product>().Where(d => detailIDs.Contains(d.BillNumberID) && d.ProcedureType == (int)ProcedureType.ipt_产品).ToListAsync();

            // The referenced product row indexes are taken from every loaded row, including rows
            // that failed the quantity filter.
            var relatedRowIDs = list.Select(l => l.RelativeProductRowID).ToList();
            // Builds a lookup from product RowIndex to every product row with that index across
            // the resolved task bills. Only indexes referenced by some loaded material row are
            // kept.
            var columns = list_task_detail.GroupBy(g => new { g.RowIndex })
                .Where(w => relatedRowIDs.Contains(w.Key.RowIndex))
                .ToDictionary(k => k.Key.RowIndex, v => v.ToList());

            // Works in two stages. First each loaded row becomes a full material detail DTO. Then
            // those DTOs are grouped under one product-level save row each.
            var genDto = new SelfMadeMaterialBill_GenSaveDto(list.Select((d, index) =>
            {
                // Qty and MQty use only the quantity not yet taken. For example, Qty 12,
                // MaterialQty 0 and MUnitRate 6 give Qty 12 and MQty 2 before ToQty. A zero
                // MUnitRate makes the decimal division throw DivideByZeroException.
                var billDto = new SelfMadeMaterialBillDetailDto { 
                    CargoID = d.CargoID,
                    CargoFullName = d.CargoFullName,
                    Remarks = d.Remarks,
                    SelfMadeType = d.SelfMadeType,
                    Qty = d.Qty - d.MaterialQty,
                    ProduceDate = d.ProduceDate ?? "",
                    ValidDate = d.ValidDate ?? "",
                    ProcedureID = d.ProcedureID,

                    SID = d.SID,
                    WID = d.WID,
                    FloatQty = d.FloatQty.ObjToDecimal(),
                    FloatUID = d.FloatUID,
                    FloatUnit = d.FloatUnit,
                    FloatUnitRate = d.FloatUnitRate.ObjToDecimal(),
                    FloatUnitMsg = "",
                    FromBillID = d.ID,
                    FromBillNumberID = d.BillNumberID,
                    FromBillType = d.BillType,

                    TaskBillID = d.ID,
                    TaskBillNumberID = d.BillNumberID,
                    TaskBillType = d.BillType,

                    FullName = d.FullName,
                    GoodsNumber = d.GoodsNumber,
                    IsBaseUnitID = d.IsBaseUnitID,
                    IfUseGoodsNum = d.IfUseGoodsNum,
                    ItemID = d.ItemID,
                    CostingMethod = d.CostingMethod,
                    IfSerial = d.IfSerial,
                    InOrOut = d.InOrOut,
                    IsService = d.IsService,
                    ItemName = d.ItemName,
                    ItemTypeid = d.ItemTypeid,
                    KFullName = d.KFullName,
                    KID = d.KID,
                    MaterialSource = d.MaterialSource,
                    MQty = ((d.Qty - d.MaterialQty) / d.MUnitRate).ToQty(),
                    MUID = d.MUID,
                    MUnit = d.MUnit,
                    MunitCode = d.MUnitCode,
                    MUnitRate = d.MUnitRate,
                    PID = d.PID,
                    ProcedureFullname = d.ProcedureFullname,
                    TaskFloatQty = d.FloatQty.ObjToDecimal(),
                    TaskQty = d.Qty,
                    UID = d.UID,
                    Unit = d.Unit,
                    UserCode = d.UserCode,
                    WFullName = d.WFullName,
                    RelativeProductRowID = d.RelativeProductRowID,
                };                
                // Groups by source bill number, bill type and referenced product row. For example,
                // three materials where two point at product row 1 of bill 5 and one at row 2
                // yield two save rows. Those rows get __RowIndex 0 and 1, with DetailDtos of two
                // items and one item.
                return billDto;
            }).GroupBy(d => new { d.FromBillNumberID, d.FromBillType, d.RelativeProductRowID })
            .Select(g => g.ToList())
            .Select((a, index) =>
            {
                // columns is keyed by RowIndex alone. When the selection spans several task bills,
                // product rows with the same index share one bucket, and the row from the
                // material's own task bill is taken. A material whose RelativeProductRowID matches no product row throws
                // KeyNotFoundException here.
                var _d = columns[a[0].RelativeProductRowID].First(p => p.BillNumberID == a[0].FromBillNumberID);
                // The header row copies the product row's full Qty and FloatQty, not a remainder.
                // RelativeProductRowID becomes that product's RowIndex, and the grouped material
                // DTOs travel along in DetailDtos.
                return new SelfMadeMaterialBillDetail_SaveDto { 
                    PID = _d.PID,
                    BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                    __RowIndex = index,
                    UserCode = _d.UserCode,
                    FullName = _d.FullName,
                    Qty = _d.Qty,
                    ItemID = _d.ItemID,
                    GoodsNumber = _d.GoodsNumber,

                    ProduceDate = "",
                    ValidDate = "",

                    FloatUID = _d.FloatUID,
                    FloatUnitRate = _d.FloatUnitRate,
                    FloatQty = _d.FloatQty,
                    Draft = true,
                    FromBillNumberID = _d.BillNumberID,
                    FromBillType = _d.BillType,
                    FromBillID = _d.ID,

                    TaskBillNumberID = _d.BillNumberID,
                    TaskBillType = _d.BillType,
                    TaskBillID = _d.ID,

                    RelativeProductRowID = _d.RowIndex,
                    SID = _d.SID,
                    WID = _d.WID,

                    Remarks = _d.Remarks,
                    DetailDtos = a,
                };
            })
            .ToList());
            // The grouped DTO goes to the material service's second entry point, which receives
            // the nested DetailDtos.
            var ret = await this.ApplicationContainer.Resolve<SelfMadeMaterialAppService>().GenByTaskBill_SelfMadeMaterial2(genDto);

            return new GenBillOutputPro_ex
            {
                IsOk = true,
                Result = GenBillOutputStatus.Success,
                data = String.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBILL_VCHTYPE), ret.BillNumber),
                BillNumberID = ret.ID,
                billType = BillType.SELFMADE_MATERIALBILL_VCHTYPE
            };
        }


        /// <summary>
        /// 审核下推自制退库
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<GenBillOutputPro_ex> AuditGenBill_SelfMadeMaterialBack(GenBill_SelfMadeMaterialBackInputDto dto)
        {
            // Pushes a material-back bill. It loads product-shaped rows but does not pass the
            // extra false flag used by the earlier loads.
            var sql = DtoHelper.GenLoadOrignBillSql<SelfMadeTaskBill_Product_LoadBillDto>(dto.DetailIDs);

            var list = await this.SqlSugarClient.Ado.SqlQueryAsync<SelfMadeTaskBill_Product_LoadBillDto>(sql);

            if (list == null || list.Count == 0) throw new System.Web.HttpException(404, "..");

            // As in the material-out push, only the stop flag and the product procedure type
            // decide which task bills are resolved.
            var ids = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品).Select(d => d.BillNumberID).Distinct().ToArray();

            var list_task = DtoHelper.GenBillTableType_AdoSql<SelfMadeTaskToSelfMadeMaterialDetail>("t1", " BillNumberID in (" + ids.Joint2() + ")");
            var dic = list_task.GroupBy(g => g.ID).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            var detailIDs = list.Where(d => d.IsStop == false && d.ProcedureType == (int)ProcedureType.ipt_产品).Select(d =>
            {
                return (decimal)dic[d.ID].BillNumberID;
            }).Distinct().ToList();

            //获取产品清单
            var list_task_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product>().Where(d => detailIDs.Contains(d.BillNumberID) && d.ProcedureType == (int)ProcedureType.ipt_产品).ToListAsync();

            // The push is refused when no product rows exist on the resolved task bills.
            if (list_task_detail == null || list_task_detail.Count == 0) throw new System.Web.HttpException(404, "..");

            // Every loaded row becomes one back detail, whether or not it passed the filter above.
            var genDto = new SelfMadeMaterialBackBill_GenSaveDto(list.Select(d =>
            {
                // The full task Qty and FloatQty are copied without subtracting anything. The bill
                // type is the back type, RelativeProductRowID is fixed at 1, and the dates are
                // blanked.
                var _d = new SelfMadeMaterialBackBillDetail_SaveDto
                {
                    PID = d.PID,
                    BillType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE,
                    __RowIndex = d.RowIndex,
                    UserCode = d.UserCode,
                    FullName = d.FullName,
                    Qty = d.Qty,
                    ItemID = d.ItemID,
                    GoodsNumber = d.GoodsNumber,

                    ProduceDate = "",
                    ValidDate = "",

                    FloatUID = d.FloatUID,
                    FloatUnitRate = d.FloatUnitRate,
                    FloatQty = d.FloatQty,
                    Draft = true,
                    FromBillNumberID = d.BillNumberID,
                    FromBillType = d.BillType,
                    FromBillID = d.ID,

                    TaskBillNumberID = d.BillNumberID,
                    TaskBillType = d.BillType,
                    TaskBillID = d.ID,

                    RelativeProductRowID = 1,
                    SID = d.SID,
                    WID = d.WID,

                    Remarks = d.Remarks,
                };
                return _d;
            }).ToList());
            // Generation is handed to the material-back service. Its result supplies the bill
            // number and ID in the output.
            var ret = await this.ApplicationContainer.Resolve<SelfMadeMaterialBackAppService>().GenByTaskBill_SelfMadeMaterialBack(genDto);

            return new GenBillOutputPro_ex
            {
                IsOk = true,
                Result = GenBillOutputStatus.Success,
                data = String.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE), ret.BillNumber),
                BillNumberID = ret.ID,
                billType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE
            };
        }


        /// <summary>
        /// 审核下推自制退库
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<GenBillOutputPro_ex> AuditGenBill_SelfMadeMaterialBack2(GenBill_SelfMadeMaterialBackInputDto dto)
        {
            // Builds a grouped material-back bill from material rows, mirroring
            // AuditGenBill_SelfMadeMaterial2 but against back quantities.
            var sql = DtoHelper.GenLoadOrignBillSql<SelfMadeTaskBill_LoadBillDto>(dto.DetailIDs);

            var list = await this.SqlSugarClient.Ado.SqlQueryAsync<SelfMadeTaskBill_LoadBillDto>(sql);

            if (list == null || list.Count == 0) throw new System.Web.HttpException(404, "..");

            // A row qualifies only when IsMaterialRefer is set and MaterialQty exceeds UseQty. For
            // example, 6 taken and 4 used leaves 2, so it qualifies, while 6 and 6 does not.
            var ids = list.Where(d => d.IsStop == false && d.IsMaterialRefer && (d.MaterialQty - d.UseQty) > 0).Select(d => d.BillNumberID).Distinct().ToArray();

            var list_task = DtoHelper.GenBillTableType_AdoSql<SelfMadeTaskToSelfMadeMaterialDetail>("t1", " BillNumberID in (" + ids.Joint2() + ")");
            var dic = list_task.GroupBy(g => g.ID).ToDictionary(k => k.Key, v => v.FirstOrDefault());

            var detailIDs = list.Where(d => d.IsStop == false && d.IsMaterialRefer && (d.MaterialQty - d.UseQty) > 0).Select(d =>
            {
                return (decimal)dic[d.ID].BillNumberID;
            }).Distinct().ToList();

            //获取产品清单
            var list_task_detail = await this.SqlSugarClient.Queryable<Bill_SelfMadeTaskBill_Product>().Where(d => detailIDs.Contains(d.BillNumberID) && d.ProcedureType == (int)ProcedureType.ipt_产品).ToListAsync();

            // As in the material-out variant, referenced product row indexes come from all loaded
            // rows, filtered or not.
            var relatedRowIDs = list.Select(l => l.RelativeProductRowID).ToList();
            // Groups product rows by RowIndex alone. When several task bills are selected, each
            // bucket can hold rows from more than one bill.
            var columns = list_task_detail.GroupBy(g => new { g.RowIndex })
                .Where(w => relatedRowIDs.Contains(w.Key.RowIndex))
                .ToDictionary(k => k.Key.RowIndex, v => v.ToList());
            
            // Same two-stage build as the material-out variant: detail DTOs first, then one save
            // row per source bill and referenced product row.
            var genDto = new SelfMadeMaterialBackBill_GenSaveDto(list.Select(
                (d, index) =>
                {
                    // Qty is the full task Qty here, and MQty is Qty divided by MUnitRate. For
                    // example, 12 divided by 4 gives 3 before ToQty. A zero rate throws
                    // DivideByZeroException.
                    var _d = new SelfMadeMaterialBackBillDetailDto
                    {
                        CargoID = d.CargoID,
                        CargoFullName = d.CargoFullName,
                        Remarks = d.Remarks,
                        SelfMadeType = d.SelfMadeType,
                        Qty = d.Qty,
                        ProduceDate = d.ProduceDate ?? "",
                        ValidDate = d.ValidDate ?? "",
                        ProcedureID = d.ProcedureID,

                        SID = d.SID,
                        WID = d.WID,
                        FloatQty = d.FloatQty.ObjToDecimal(),
                        FloatUID = d.FloatUID,
                        FloatUnit = d.FloatUnit,
                        FloatUnitRate = d.FloatUnitRate.ObjToDecimal(),
                        FloatUnitMsg = "",
                        FromBillID = d.ID,
                        FromBillNumberID = d.BillNumberID,
                        FromBillType = d.BillType,

                        TaskBillID = d.ID,
                        TaskBillNumberID = d.BillNumberID,
                        TaskBillType = d.BillType,

                        FullName = d.FullName,
                        GoodsNumber = d.GoodsNumber,
                        IsBaseUnitID = d.IsBaseUnitID,
                        IfUseGoodsNum = d.IfUseGoodsNum,
                        ItemID = d.ItemID,
                        CostingMethod = d.CostingMethod,
                        IfSerial = d.IfSerial,
                        InOrOut = d.InOrOut,
                        IsService = d.IsService,
                        ItemName = d.ItemName,
                        ItemTypeid = d.ItemTypeid,
                        KFullName = d.KFullName,
                        KID = d.KID,
                        MaterialSource = d.MaterialSource,
                        MQty = (d.Qty / d.MUnitRate).ToQty(),
                        MUID = d.MUID,
                        MUnit = d.MUnit,
                        MunitCode = d.MUnitCode,
                        MUnitRate = d.MUnitRate,
                        PID = d.PID,
                        ProcedureFullname = d.ProcedureFullname,
                        TaskFloatQty = d.FloatQty.ObjToDecimal(),
                        TaskQty = d.Qty,
                        UID = d.UID,
                        Unit = d.Unit,
                        UserCode = d.UserCode,
                        WFullName = d.WFullName,
                        RelativeProductRowID = d.RelativeProductRowID,
                    };
                    return _d;
                }
                ).GroupBy(d => new { d.FromBillNumberID, d.FromBillType, d.RelativeProductRowID })
            .Select(g => g.ToList())
                .Select((a, index) =>
                {
                    // Takes the first product row in the RowIndex bucket, without matching it to
                    // the group's FromBillNumberID. A RelativeProductRowID with no bucket throws
                    // KeyNotFoundException.
                    var _d = columns[a[0].RelativeProductRowID][0];
                    // The From… fields come from the product row's own From… values, while the
                    // Task… fields point at the product row itself. The material DTOs of the group
                    // are attached as DetailDtos.
                    return new SelfMadeMaterialBackBillDetail_SaveDto
                    {
                        PID = _d.PID,
                        BillType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE,
                        __RowIndex = index,
                        UserCode = _d.UserCode,
                        FullName = _d.FullName,
                        Qty = _d.Qty,
                        ItemID = _d.ItemID,
                        GoodsNumber = _d.GoodsNumber,

                        ProduceDate = "",
                        ValidDate = "",

                        FloatUID = _d.FloatUID,
                        FloatUnitRate = _d.FloatUnitRate,
                        FloatQty = _d.FloatQty,
                        Draft = true,
                        FromBillNumberID = _d.FromBillNumberID,
                        FromBillType = _d.FromBillType,
                        FromBillID = _d.FromBillID,

                        TaskBillNumberID = _d.BillNumberID,
                        TaskBillType = _d.BillType,
                        TaskBillID = _d.ID,

                        RelativeProductRowID = _d.RowIndex,
                        SID = _d.SID,
                        WID = _d.WID,

                        Remarks = _d.Remarks,
                        DetailDtos = a,
                    };
                })
            .ToList());
            // The grouped DTO goes to the back service's second entry point.
            var ret = await this.ApplicationContainer.Resolve<SelfMadeMaterialBackAppService>().GenByTaskBill_SelfMadeMaterialBack2(genDto);

            return new GenBillOutputPro_ex
            {
                IsOk = true,
                Result = GenBillOutputStatus.Success,
                data = String.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE), ret.BillNumber),
                BillNumberID = ret.ID,
                billType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE
            };
        }

        /// <summary>
        /// 获取已下推数量
        /// </summary>
        /// <param name="tablePrix"></param>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <param name="QtyType">1.数量 2.辅助数量</param>
        private string sql_get_reacyTaskQty_view(string tablePrix, int billType, long billID, int QtyType)
        {
            // Returns SQL text, not a number. It is an isnull(sum(StorageID)) subquery correlated
            // to the alias given in tablePrix. For example, "t1" ends the fragment with
            // "t.RelativeProductRowID = t1.ID),0)". The caller is responsible for evaluating the
            // fragment in a query that defines that alias.
            switch (billType)
            {
                // Bill types 88 and 89 share one fragment, which filters storage details by a
                // fixed BillNumberID literal and the given billID.
                case 88:
                case 89:
                    return string.Format(" isnull((select sum(StorageID) from Bill_SelfMadeStorageBillDetail_SelfMadeMaterial t where BillNumberID in" +
                        $"(select StorageBillNumberID from Bill_SelfMadeStorageBillDetail where BillNumberID=27 and BillID={billID}" +
                        $") and  t.RelativeProductRowID = {tablePrix}.ID),0) ");

                // Bill types 21 and 104 share one fragment, which filters storage details whose
                // BillNumberID is 88 or 89.
                case 21:
                case 104:
                    return string.Format(" isnull((select sum(StorageID) from Bill_SelfMadeStorageBillDetail_SelfMadeMaterial t where BillNumberID in" +
                        $"(select StorageBillNumberID from Bill_SelfMadeStorageBillDetail where BillNumberID in (89, 88) and BillID = {billID}" +
                        $") and  t.RelativeProductRowID = {tablePrix}.ID),0) ");
                // Any other bill type throws ArgumentException with the localized "bill not found"
                // message. This aborts the whole AuditGenBill_SelfMadePQSend2 call.
                default:
                    throw new ArgumentException("下推单据不存在！");
            }
        }

        /// <summary>
        /// 获取已下推数量
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <param name="toBillType"></param>
        /// <param name="ToBillNumberID"></param>
        /// <param name="QtyType">1.数量 2.辅助数量</param>
        private decimal sql_get_reacyTaskQty(int billType, long billID, int toBillType, long ToBillNumberID, int QtyType)
        {
            // Builds and runs a sum query synchronously. QtyType 1 sums Qty, and any other value
            // sums FloatQty.
            var sql = "";

            switch (billType)
            {
                // Sums PQSend details that are not drafts and are audited (AuditID above 0). It
                // counts rows linked to the given bill through the from columns, plus rows linked
                // through the task columns, combined with union all.
                case 86:
                    sql = string.Format("select sum({0}) Qty from" + "(" +
                        "select {0} from Bill_SelfMadePQSendBillDetail where Draft = 0 and AuditID > 0 and from_billtype = {1} and from_billid = {2} " +
                        "union all " +
                        "select {0} from Bill_SelfMadePQSendBillDetail where Draft = 0 and AuditID > 0 and task_billtype = {1} and task_billid = {2} " +
                        ") t2", (int)QtyType == 1 ? "Qty" : "FloatQty", billType, billID);

                    break;
                // Same shape against material-out details, restricted further to
                // relative_product_id = 1.
                case 21:
                    sql = sql = string.Format("select sum({0}) Qty from" + "(" +
                       "select {0} from Bill_SelfMadeMaterialBillDetail where Draft = 0 and AuditID > 0 and from_billtype = {1} and from_billid = {2} and relative_product_id = 1 " +
                       "union all " +
                       "select {0} from Bill_SelfMadeMaterialBillDetail where Draft = 0 and AuditID > 0 and task_billtype = {1} and task_billid = {2} and relative_product_id = 1 " +
                       ") t2", (int)QtyType == 1 ? "Qty" : "FloatQty", billType, billID);
                    break;
                // Produces the same query text as the PQSend case, with only the bill type value
                // differing.
                case 27:
                    sql = sql = string.Format("select sum({0}) Qty from" + "(" +
                       "select {0} from Bill_SelfMadePQSendBillDetail where Draft = 0 and AuditID > 0 and from_billtype = {1} and from_billid = {2} " +
                       "union all " +
                       "select {0} from Bill_SelfMadePQSendBillDetail where Draft = 0 and AuditID > 0 and task_billtype = {1} and task_billid = {2} " +
                       ") t2", (int)QtyType == 1 ? "Qty" : "FloatQty", billType, billID);
                    break;
                // Unhandled bill types throw ArgumentException before any query runs.
                default:
                    throw new ArgumentException("下推单据不存在！");
            }

            // Executes the built SQL through the Ado layer and returns its scalar as a decimal.
            var r = this.SqlSugarClient.Ado.GetDecimal(sql);

            return r;
        }
    }
}
