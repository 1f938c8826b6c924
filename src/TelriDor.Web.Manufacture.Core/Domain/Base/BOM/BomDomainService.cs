/*
 * Reads, saves, audits and deletes bills of materials (BOMs), their detail, side-product and
 * procedure lines, and their categories, through stored procedures and inline SQL. Each public
 * method that opens its own context assigns it to the IDbContext property, and the private helpers
 * read that property, so they only work while a public method's using block is open. Save, Delete,
 * AuditOrReverseAudit and the category writers share one pattern. They begin a transaction, run
 * the private core steps, commit, and roll back on failure. A BillHandleResultException becomes
 * the returned result, and any other exception is rethrown. Save first stores the entity in
 * Entity, because SaveCore and its steps read it from there.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.UI.Tools;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM;
using static TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BOM.BomTemplate;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.Logger.BomOperateLog;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    /// <summary>
    /// Holds per-call state in properties (IDbContext, Entity, BomTypeEntity, BaseUtil), so one
    /// instance should not run two operations at once; the transient registration gives each
    /// resolution a fresh instance.
    /// </summary>
    public class BomDomainService : IBomDomainService, ITransientDependency
    {
        /// <summary>
        /// Creates a new database context for each public operation; the service never keeps a
        /// context open between calls.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        public ILogger Logger { get; } = IocInstance.Log;

        public BomDomainService(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Built by SaveCore over the current context so custom-column values are written inside
        /// the same transaction as the BOM itself.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Reassigned by each public method that opens its own context, and read by every private
        /// helper, including for IDbContext.Transaction. After the using block ends it still
        /// references the disposed context.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// BOM being saved by Save; IndexSave writes the new id back into it, and the later steps
        /// and the result message read it.
        /// </summary>
        protected BomIndexEntity Entity { get; set; }


        /// <summary>
        /// Category being inserted or updated; SaveBomTypeCore writes the generated id back here
        /// before SaveBomType builds its message.
        /// </summary>
        protected BomTypeEntity BomTypeEntity { get; set; }

        /// <summary>
        /// Both flags true returns every category row. showUnclassified=false adds a filter
        /// excluding BomTypeID 2, and showAll=false adds one excluding BomTypeID 1, so both false
        /// excludes both rows.
        /// </summary>
        public DataTable GetBomType(bool showAll = true, bool showUnclassified = true)
        {
            System.Text.StringBuilder objSql = new System.Text.StringBuilder();
            string strCommSql = @"SELECT a.BomTypeID, a.typeId, a.ParId, a.Level, a.SonNum, a.SonCount, a.FullName, a.IsSys,a.BomTypeID as parbomtypeid  FROM BAS_BOMTYPE a ";

            if (showAll)
            {
                if (showUnclassified)
                {
                    objSql.Append(strCommSql);
                }
                else
                {
                    objSql.Append(strCommSql + " where a.bomtypeid!=2");
                }
            }
            else
            {
                if (showUnclassified)
                {
                    objSql.Append(strCommSql + " WHERE a.BomTypeID!=1");
                }
                else
                {
                    objSql.Append(strCommSql + " WHERE a.BomTypeID!=1 and a.bomtypeid!=2");
                }
            }


            // The context is assigned both to the local and to the IDbContext property. The query
            // goes through the property, while the using block disposes the same object.
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.QueryDataTable(objSql.ToString());
            }
        }

        /// <summary>
        /// Returns the rows of the Web_BomTreeByPid procedure for a product with ProcessOrMatl
        /// fixed at 0, as an untyped DataTable. GetBomListByPid runs the same call with typed rows.
        /// </summary>
        public DataTable GetBomTreeByPid(int pid)
        {
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.QueryDataTable("Web_BomTreeByPid", new { pid = pid, ProcessOrMatl = 0 }, commandType: CommandType.StoredProcedure);
            }
        }
        public List<BomTreeResult> GetBomListByPid(int pid)
        {
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.Query<BomTreeResult>("Web_BomTreeByPid", new { pid = pid, ProcessOrMatl = 0 }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Assembles the full BOM view in four procedure calls plus one range-loss query. If the
        /// header procedure returns nothing, the lines are still read but discarded, and null is
        /// returned.
        /// </summary>
        public BomIndexOutPutDto Load(int bomId)
        {
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                BomIndexOutPutDto entity = IDbContext.QueryFirstOrDefault<BomIndexOutPutDto>("Web_LoadBomIndex", new { bomId = bomId }, commandType: CommandType.StoredProcedure);

                List<BomDetailOutPutDto> detail = IDbContext.Query<BomDetailOutPutDto>("Web_LoadBomDetail", new { bomId = bomId }, commandType: CommandType.StoredProcedure).ToList();
                // Range-loss rows are fetched once for the whole BOM, only when there are detail
                // lines, and then split per line.
                if (detail != null && detail.Any())
                {
                    List<DetailRangeOutPutDto> rangeDetailResult = IDbContext.Query<DetailRangeOutPutDto>("select * from Bas_BomDetail_RangeLoss where bomid=@bomid", new { bomId = bomId }).ToList();
                    detail.ForEach((a) =>
                    {
                        // Each line gets only the range rows whose DetailId equals its Id. For
                        // example, ranges with DetailId 7 attach to the line whose Id is 7, and a
                        // line with no match gets an empty list.
                        a.Detailrangelist = rangeDetailResult.ToList().Where(b => b.DetailId == a.Id).ToList();
                    });

                }

                List<BomSideProductOutPutDto> sideProducts = IDbContext.Query<BomSideProductOutPutDto>("Web_LoadBomSideProduct", new { bomId = bomId }, commandType: CommandType.StoredProcedure).ToList();
                List<BomProcedureOutPutDto> procedures = IDbContext.Query<BomProcedureOutPutDto>("Web_LoadBomProcedure", new { bomId = bomId }, commandType: CommandType.StoredProcedure).ToList();
                if (entity != null)
                {
                    entity.Detail = detail;
                    entity.SideProducts = sideProducts;
                    entity.Procedures = procedures;
                }

                return entity;
            }
        }
        /// <summary>
        /// Runs on the caller's context without opening or disposing it. Ids whose header procedure
        /// returns nothing are skipped, so the result can be shorter than PIds.Pids.
        /// </summary>
        public List<BomIndexInfoDto> BacthBomPrint(PidDto PIds, IDbContext db)
        {
            List<BomIndexInfoDto> printData = new List<BomIndexInfoDto>();

            foreach (int item in PIds.Pids)
            {
                BomIndexInfoDto entity = db.QueryFirstOrDefault<BomIndexInfoDto>("Web_PrintBomIndex", new { bomid = item }, commandType: CommandType.StoredProcedure);

                List<BomDetailDto> detail = db.Query<BomDetailDto>("Web_PrintBomDetail", new { bomid = item }, commandType: CommandType.StoredProcedure).ToList();
                List<BomSideProductDto> sideProducts = new List<BomSideProductDto>();
                // Side products and procedures are read only when the matching configuration
                // switch is on; otherwise the printed BOM carries empty lists, not null.
                if (UserConfigSetting.allowsideproductfunction)
                {
                    sideProducts = db.Query<BomSideProductDto>("Web_PrintBomSideProduct", new { bomid = item }, commandType: CommandType.StoredProcedure).ToList();
                }
                List<BomProcedureDto> procedures = new List<BomProcedureDto>();
                if (UserConfigSetting.allowprocessfunction)
                {
                    procedures = db.Query<BomProcedureDto>("Web_PrintBomProcedure", new { bomid = item }, commandType: CommandType.StoredProcedure).ToList();
                }
                if (entity != null)
                {
                    entity.Detail = detail;
                    entity.SideProducts = sideProducts;
                    entity.Procedures = procedures;

                    printData.Add(entity);
                }
            }
            return printData;
        }
        /// <summary>
        /// Rebuilds a BOM from the JSON snapshot stored with an operation-log entry, matching only
        /// log rows whose bomtype is 0. When no row matches, it returns an empty new DTO instead of
        /// null.
        /// </summary>
        public BomIndexOutPutDto LoadLogBom(int logId)
        {
            var detail = new BomIndexOutPutDto();
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                dynamic detailjsonTemp = IDbContext.QueryFirstOrDefault("select b.detailjson from Bas_BomOperate_Log a inner join Bas_BomHistory_Log b on a.id=b.BomOperateLogID where a.id=@logId and a.bomtype=0", new { logId = logId });
                if (detailjsonTemp != null)
                {
                    string detailjson = detailjsonTemp.detailjson;
                    {
                        detail = detailjson.ToObject<BomIndexOutPutDto>();
                        if (detail.Procedures != null)
                            foreach (BomProcedureOutPutDto item in detail.Procedures)
                            {
                                // The stored file content of every procedure line is blanked in
                                // the returned copy; the procedure list itself is kept.
                                item.ProcedureFileStr = "";
                            }
                    }
                }
            }

            return detail;
        }
        /// <summary>
        /// Uses a local context rather than the IDbContext property; returns the first BOM header
        /// for the product, or null if none exists.
        /// </summary>
        public BomIndexOutPutDto GetBomByPid(int pid)
        {
            using (var dbcontext = _dbContextFactory.Create())
            {
                return dbcontext.QueryFirstOrDefault<BomIndexOutPutDto>("select * from  dbo.Bas_BomIndex where pid=@pid", new { pid = pid });
            }
        }

        /// <summary>
        /// Runs SaveCore and SaveFiles in one transaction. SaveFiles goes second because, for a new
        /// BOM, entity.BomId only holds the generated id after IndexSave inside SaveCore has
        /// written it back.
        /// </summary>
        public BillHandleResult Save(BomIndexEntity entity)
        {
            // A null entity is rejected before any context or transaction is opened.
            if (entity == null)
                throw new NullReferenceException(nameof(entity));

            Entity = entity;
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveCore();

                    SaveFiles(entity.BaseGuid, entity.BomId);

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }

            // SaveOrAudit 0 reports a plain save; any other value reports the audit (IfAudit true)
            // or reverse audit (IfAudit false) that SaveCore ran. In both branches AuditStatu is
            // Auditing when IfAudit is true, otherwise OriginalDraft.
            if (Entity.SaveOrAudit == 0)
                return new BillHandleResult
                {
                    BillNumberid = Entity.BomId,
                    Type = MsgType.WithOk,
                    Message = $"编号:{Entity.BomCode} 保存成功！",
                    AuditStatu = Entity.IfAudit ? IfAuditStatus.Auditing : IfAuditStatus.OriginalDraft
                };
            else
                return new BillHandleResult
                {
                    BillNumberid = Entity.BomId,
                    Type = MsgType.WithOk,
                    Message = Entity.IfAudit ? $"编号:{Entity.BomCode} 审核成功！" : $"编号:{Entity.BomCode} 反审核成功！",
                    AuditStatu = Entity.IfAudit ? IfAuditStatus.Auditing : IfAuditStatus.OriginalDraft
                };
        }

        /// <summary>
        /// bomIds is a comma-separated id list such as "3,5,9"; the same string goes to the delete
        /// procedure after being parsed for the log.
        /// </summary>
        public BillHandleResult Delete(string bomIds)
        {
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                Tuple<int, int, string> res;
                try
                {
                    // The deletion log is written before DeleteAll runs. A token that is not an
                    // integer (for example "3,,5") makes int.Parse throw a FormatException, which
                    // is rolled back and rethrown by the generic handler.
                    RecordBomDeletedLog(bomIds.Split(',').Select(a => int.Parse(a)).ToList());
                    res = DeleteAll(bomIds);

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
                // res holds (failed count, succeeded count, error text). Non-empty error text
                // makes the result an error. For example, (1, 2, "x") gives Type WithError and the
                // message "删除成功2条;\r\n失败1条,原因:x".
                return new BillHandleResult
                {
                    Type = string.IsNullOrEmpty(res.Item3) ?
                        MsgType.WithOk : MsgType.WithError,
                    Message = string.IsNullOrEmpty(res.Item3) ?
                        $"删除成功{res.Item2}条" :
                        $"删除成功{res.Item2}条;\r\n失败{res.Item1}条,原因:{res.Item3}"
                };
            }
        }

        /// <summary>
        /// status 0 runs a reverse audit, and any other value runs an audit, across the
        /// comma-separated ids in one procedure call. Partial failures are reported in the message
        /// rather than rolled back.
        /// </summary>
        public BillHandleResult AuditOrReverseAudit(string bomIds, int status)
        {
            Tuple<int, int, string> res;
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    res = AuditOrReverseAuditAll(bomIds, status);

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }
            // The message wording follows status, and the counts come from the procedure's
            // outputs. For example, status 1 with (0, 4, "") gives "审核成功4条" and Type WithOk.
            return new BillHandleResult
            {
                Type = string.IsNullOrEmpty(res.Item3) ?
                    MsgType.WithOk : MsgType.WithError,
                Message = status == 0 ? (string.IsNullOrEmpty(res.Item3) ?
                    $"反审核成功{res.Item2}条" :
                    $"反审核成功{res.Item2}条;\r\n失败{res.Item1}条,原因:{res.Item3}") :
                (string.IsNullOrEmpty(res.Item3) ?
                    $"审核成功{res.Item2}条" :
                    $"审核成功{res.Item2}条;\r\n失败{res.Item1}条,原因:{res.Item3}")
            };
        }

        /// <summary>
        /// Replaces one material with another in one BOM. Passing 0 for Qty, LossRate or RequireQty
        /// keeps that column's current value. For example, Qty 0 with LossRate 5 leaves Qty
        /// unchanged and sets LossRate to 5.
        /// </summary>
        public void BomBatchEditMaterials(BatchEditMaterialsInput input, int userId)
        {
            // No transaction is begun here; the update, the reviser stamp and the log all use
            // whatever dbcontext.Transaction holds.
            using (var dbcontext = _dbContextFactory.Create())
            {
                const string strCommSql = "UPDATE dbo.Bas_BomDetail SET PID=@newpid,qty=CASE WHEN @qty=0 THEN Qty ELSE @qty END ,LossRate=CASE WHEN @lossrate=0 THEN LossRate ELSE @lossrate END ,RequireQty=CASE WHEN @requireqty=0 THEN RequireQty ELSE @requireqty END  WHERE BomID=@bomid AND PID=@pid";

                dbcontext.Execute(strCommSql, new
                {
                    newpid = input.NewPId,
                    qty = input.Qty,
                    lossrate = input.LossRate,
                    requireqty = input.RequireQty,
                    bomid = input.BomId,
                    pid = input.PId
                }, dbcontext.Transaction);
                BatchUpdateReviser(new List<int>() { input.BomId }, userId, dbcontext);
                BomOperationLogHandler.RecordBillOperationLog(new List<int>() { input.BomId }, 0, BomOperationType.BatchModify, dbcontext);
            }
        }

        /// <summary>
        /// The inner join on the base unit means a product whose BaseUnitId has no unit row returns
        /// null, just like a missing product.
        /// </summary>
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            PtypeInfoDto result;
            const string strCommSql = @"SELECT a.Standard, a.type, b.FullName AS ufullname, a.ItemTypeid,Iscombinationproduct,a.usercode,a.fullname FROM dbo.Bas_PType A JOIN dbo.Bas_PType_Unit b ON a.BaseUnitId=b.UId WHERE a.PID=@pid";
            SqlDbParameters param = new SqlDbParameters
            {
                { "@pid", pid }
            };
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                result = IDbContext.QueryFirstOrDefault<PtypeInfoDto>(strCommSql, param);
            }
            return result;
        }

        /// <summary>
        /// The parent is found by matching ParId to another row's typeId. When no parent row
        /// matches, parbomtypeid falls back to 1.
        /// </summary>
        public BomTypeOutPUtDto LoadBomType(int bomTypeId)
        {
            const string strCommSql = @"SELECT a.BomTypeID, a.typeId, a.ParId, a.Level, a.SonNum, a.SonCount, a.FullName, a.IsSys ,CASE WHEN b.BomTypeID IS NULL THEN 1 ELSE b.BomTypeID END  AS parbomtypeid FROM BAS_BOMTYPE a
LEFT JOIN BAS_BOMTYPE b ON a.ParId=b.typeId WHERE a.BomTypeID=@bomTypeId";
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.QueryFirstOrDefault<BomTypeOutPUtDto>(strCommSql, new { bomTypeId = bomTypeId });
            }
        }

        /// <summary>
        /// Inserts a category in a transaction; the new id returned by the procedure is copied into
        /// BomTypeEntity.BomTypeId, which the returned result carries as BillNumberid.
        /// </summary>
        public BillHandleResult SaveBomType(BomTypeEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException(nameof(entity));

            BomTypeEntity = entity;
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveBomTypeCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }


            return new BillHandleResult
            {
                BillNumberid = BomTypeEntity.BomTypeId,
                Type = MsgType.WithOk,
                Message = $"类别:{BomTypeEntity.FullName} 保存成功！"
            };
        }

        /// <summary>
        /// Same transaction pattern as SaveBomType, but sends the existing id, parent and name to
        /// GP_UpdateBomType.
        /// </summary>
        public BillHandleResult UpdateBomType(BomTypeEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException(nameof(entity));

            BomTypeEntity = entity;
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    UpdateBomTypeCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }


            return new BillHandleResult
            {
                BillNumberid = BomTypeEntity.BomTypeId,
                Type = MsgType.WithOk,
                Message = $"类别:{BomTypeEntity.FullName} 修改成功！"
            };
        }

        /// <summary>
        /// The result reports success with the requested id; any failure raised by
        /// DeleteBomTypeCore as a BillHandleResultException is returned in its place after the
        /// rollback.
        /// </summary>
        public BillHandleResult DeleteBomType(int bomTypeId)
        {

            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    DeleteBomTypeCore(bomTypeId);

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }


            return new BillHandleResult
            {
                BillNumberid = bomTypeId,
                Type = MsgType.WithOk,
                Message = $"类别删除成功！"
            };

        }

        /// <summary>
        /// Any database error is logged and passed to BillHandleResultException.ThrowError. The
        /// caller's BillHandleResultException handler then rolls back and returns its HandleResult
        /// instead of the error propagating.
        /// </summary>
        private void DeleteBomTypeCore(int bomTypeId)
        {
            try
            {
                var param = new SqlDbParameters
                {
                        { "@BomTypeId", bomTypeId }
                };
                IDbContext.Execute("GP_DeleteBomType", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// Runs inside the transaction opened by UpdateBomType and reads the category from the
        /// BomTypeEntity property set there.
        /// </summary>
        private void UpdateBomTypeCore()
        {
            try
            {
                var param = new SqlDbParameters
                {
                        { "@BomTypeId", BomTypeEntity.BomTypeId },
                        { "@ParBomTypeId", BomTypeEntity.ParBomTypeId },
                        { "@FullName", BomTypeEntity.FullName },
                };
                IDbContext.Execute("GP_UpdateBomType", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        private void SaveBomTypeCore()
        {
            int returnValue = 0;
            try
            {
                var param = new SqlDbParameters
                {
                        { "@ParBomTypeId", BomTypeEntity.ParBomTypeId },
                        { "@FullName", BomTypeEntity.FullName },
                        { "@returnValue", 0, DbType.Int32, ParameterDirection.Output }
                };
                IDbContext.Execute("GP_InsertBomType", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = param.Get<int>("@returnValue");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

            BomTypeEntity.BomTypeId = returnValue;
        }

        /// <summary>
        /// The order matters. IndexSave runs first because, for a new BOM, it assigns Entity.BomId,
        /// which every later step writes as the foreign key.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            IndexSave();
            DetailSave();
            SideProductSave();
            ProcedureSave();

            #region 保存产品属性值
            // Adds a Bas_StypeBom row for this BOM on every save, both for new and existing ids.
            StypeBomSave();
            //保存自定义字段值
            BaseUtil.BomCustomColumnsSave(Entity.BomId, 0, Entity.UserDefineIndex, Entity.UserDefineDetail, Entity.UserDefineSideProducts, Entity.UserDefineProcedures);
            #endregion
            // With SaveOrAudit 1, the audit runs in the same transaction: IfAudit true converts to
            // status 1 (audit) and false to 0 (reverse audit). Any failed count or error text
            // aborts the whole save through ThrowError, so the header and lines are rolled back
            // too.
            if (Entity.SaveOrAudit == 1)
            {
                Tuple<int, int, string> auditRes = AuditOrReverseAuditAll(Entity.BomId.ToString(), Convert.ToInt32(Entity.IfAudit));
                if (auditRes.Item1 > 0 || !string.IsNullOrEmpty(auditRes.Item3))
                    BillHandleResultException.ThrowError(true, auditRes.Item3);
                Entity.IfAudit =  Entity.IfAudit;
            }
        }

        /// <summary>
        /// Inserts a fixed SID value paired with the current BomId; errors are logged and raised as
        /// a BillHandleResultException like the other save steps.
        /// </summary>
        private void StypeBomSave()
        {
            const string strCommSql = "insert into dbo.Bas_StypeBom(SID,BomID) values (2,@bomId)";
            try
            {
                SqlDbParameters param = new SqlDbParameters
                {
                    { "@bomId", Entity.BomId }
                };
                IDbContext.Execute(strCommSql, param, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// The auditor is the session user, and the time is sent as an invariant-culture string.
        /// The three output parameters are read after the call and returned as (ErrorCount,
        /// RightCount, error).
        /// </summary>
        private Tuple<int, int, string> AuditOrReverseAuditAll(string bomIds, int status)
        {
            var param = new SqlDbParameters
            {
                { "@bomIds", bomIds },
                { "@status", status },
                { "@Auditor", SessionManager.EID },
                { "@ErrorCount", 0, DbType.Int32, ParameterDirection.Output },
                { "@RightCount", 0, DbType.Int32, ParameterDirection.Output },
                { "@error", "", DbType.String, ParameterDirection.Output },
                { "@AuditTime", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            };
            try
            {
                IDbContext.ExecuteReturnValueProcedure("Gp_BatchAuditOrReverseBom", param, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

            return new Tuple<int, int, string>(
                param.Get<int>("@ErrorCount"),
                param.Get<int>("@RightCount"),
                param.Get<string>("@error")
                );
        }

        /// <summary>
        /// Builds two table-valued parameters for Gp_InsertBomDetailDT. Columns added by name only
        /// are string-typed, so each value is converted to text. The range table gets its header
        /// but no rows, and IfLossRange is always 0.
        /// </summary>
        private void DetailSave()
        {
            string[] tableHead = new string[] { "BomId", "PIDBomID", "Pid", "ProcedureID", "Qty", "LossRate", "RequireQty", "parpid", "ShowOrder", "IfLossRange", "Remarks" };
            string[] tableRangeDetailHead = new string[] { "BomId", "DetailID", "RangeMax", "RangeMin", "LossRate", "ShowOrder" };
            DataTable tableDetail = new DataTable();
            DataTable tableRangeDetail = new DataTable();
            foreach (string item in tableHead)
            {
                tableDetail.Columns.Add(item);
            }

            foreach (var item in tableRangeDetailHead)
            {
                tableRangeDetail.Columns.Add(item);
            }

            // Each line is written with BomId as both its own BomId and PIDBomID, and with the
            // BOM's product as parpid.
            foreach (BomDetailEntity item in Entity.Detail)
            {
                DataRow entityDetail = tableDetail.NewRow();
                entityDetail["BomId"] = Entity.BomId;
                entityDetail["PIDBomID"] = Entity.BomId;
                entityDetail["Pid"] = item.PId;
                entityDetail["ProcedureID"] = item.ProcedureID;
                entityDetail["Qty"] = item.Qty;
                entityDetail["LossRate"] = item.LossRate;
                entityDetail["RequireQty"] = item.RequireQty;
                entityDetail["parpid"] = Entity.PId;
                // __RowIndex is zero-based, so the first grid row gets ShowOrder 1, the second 2,
                // and so on.
                entityDetail["ShowOrder"] = item.__RowIndex + 1;
                entityDetail["IfLossRange"] = 0;
                entityDetail["Remarks"] = item.Remarks;
                tableDetail.Rows.Add(entityDetail);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters
                {
                { "@detail", tableDetail },
                { "@rangeDetail", tableRangeDetail },
                { "@bomid", Entity.BomId }
                };
                IDbContext.Execute("Gp_InsertBomDetailDT", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Same string-typed table approach as DetailSave, passed to Gp_InsertBomSideProductDT
        /// together with the BOM id.
        /// </summary>
        private void SideProductSave()
        {
            string[] tableHead = new string[] { "BomId", "Pid", "Qty", "ShareRate", "ShowOrder", "Remarks" };
            DataTable tableDetail = new DataTable();
            foreach (string item in tableHead)
            {
                tableDetail.Columns.Add(item);
            }
            foreach (var item in Entity.SideProducts)
            {
                DataRow entityDetail = tableDetail.NewRow();
                entityDetail["BomId"] = Entity.BomId;
                entityDetail["Pid"] = item.PID;
                entityDetail["Qty"] = item.Qty;
                entityDetail["ShareRate"] = item.ShareRate;
                entityDetail["ShowOrder"] = item.__RowIndex + 1;
                entityDetail["Remarks"] = item.Remarks;
                tableDetail.Rows.Add(entityDetail);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters
                {
                { "@detail", tableDetail },
                { "@bomid", Entity.BomId }
                };
                IDbContext.Execute("Gp_InsertBomSideProductDT", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other line tables, each procedure line also carries its own Id, so existing
        /// lines can be told apart from new ones (Id 0 or empty).
        /// </summary>
        private void ProcedureSave()
        {
            string[] tableHead = new string[] { "Id", "BomId", "ProcedureID", "NextProcedureID", "WorkGroupID", "WID", "PricingType", "Salary", "SalaryHor", "AllowOverMove", "EID", "EquipmentID", "FileGuid", "ShowOrder", "Remarks" };
            DataTable tableDetail = new DataTable();
            foreach (string item in tableHead)
            {
                tableDetail.Columns.Add(item);
            }
            foreach (var item in Entity.Procedures)
            {
                DataRow entityDetail = tableDetail.NewRow();
                entityDetail["Id"] = item.Id;
                entityDetail["BomId"] = Entity.BomId;
                entityDetail["ProcedureID"] = item.ProcedureID;
                entityDetail["NextProcedureID"] = item.NextProcedureID;
                entityDetail["WorkGroupID"] = item.WorkGroupID;
                entityDetail["WID"] = item.WID;
                entityDetail["PricingType"] = item.PricingType;
                entityDetail["Salary"] = item.Salary;
                entityDetail["SalaryHor"] = item.SalaryHor;
                entityDetail["AllowOverMove"] = item.AllowOverMove;
                entityDetail["EID"] = item.EID;
                entityDetail["EquipmentID"] = item.EquipmentID;
                entityDetail["FileGuid"] = item.FileGuid;
                entityDetail["ShowOrder"] = item.__RowIndex + 1;
                entityDetail["Remarks"] = item.Remarks;
                tableDetail.Rows.Add(entityDetail);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters
                {
                { "@detail", tableDetail },
                { "@bomid", Entity.BomId }
                };
                IDbContext.Execute("Gp_InsertBomProcedureDT", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

        }
        private void IndexSave()
        {
            if (Entity.BomId <= 0)
            {
                int returnValue = 0;
                try
                {
                    var param = new SqlDbParameters
                    {
                        { "@BomCode", Entity.BomCode },
                        { "@BomName", Entity.BomName },
                        { "@BomTypeId", Entity.BomTypeId },
                        { "@PId", Entity.PId },
                        { "@ProcedureType", Entity.ProcedureType },
                        { "@ItemId", Entity.ItemId },
                        { "@Qty", Entity.Qty },
                        { "@BomVersion", Entity.BomVersion },
                        { "@FixedTime", Entity.FixedTime },
                        { "@Comment", Entity.Comment },
                        { "@Explain", Entity.Explain },
                        { "@Maker", SessionManager.EID },
                        { "@BillDate", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                        { "@CreateDate", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                        { "@BillTime", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                        { "@returnValue", 0, DbType.Int32, ParameterDirection.Output }
                    };
                    IDbContext.Execute("GP_InsertBomIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }

                // Reached only after the insert; if ThrowError did not end the method, returnValue
                // would still be 0 here.
                Entity.BomId = returnValue;
            }
            else
            {
                try
                {
                    var param = new SqlDbParameters
                    {
                        { "@BomId", Entity.BomId },
                        { "@BomCode", Entity.BomCode },
                        { "@BomName", Entity.BomName },
                        { "@BomTypeId", Entity.BomTypeId },
                        { "@PId", Entity.PId },
                        { "@ProcedureType", Entity.ProcedureType },
                        { "@ItemId", Entity.ItemId },
                        { "@Qty", Entity.Qty },
                        { "@BomVersion", Entity.BomVersion },
                        { "@FixedTime", Entity.FixedTime },
                        { "@Comment", Entity.Comment },
                        { "@Explain", Entity.Explain },
                        { "@Reviser", SessionManager.EID },
                        { "@LastUpdateTime", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                        { "@returnValue", 0, DbType.Int32, ParameterDirection.Output }
                    };

                    IDbContext.Execute("GP_UpdateBomIndex", param, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
            }
        }

        /// <summary>
        /// Mirrors AuditOrReverseAuditAll without status or auditor: returns (ErrorCount,
        /// RightCount, error) from Gp_BatchDeleteBom for the comma-separated ids.
        /// </summary>
        private Tuple<int, int, string> DeleteAll(string bomIds)
        {
            var param = new SqlDbParameters
            {
                { "@bomIds", bomIds },
                { "@ErrorCount", 0, DbType.Int32, ParameterDirection.Output },
                { "@RightCount", 0, DbType.Int32, ParameterDirection.Output },
                { "@error", "", DbType.String, ParameterDirection.Output },
            };
            try
            {
                IDbContext.ExecuteReturnValueProcedure("Gp_BatchDeleteBom", param, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

            return new Tuple<int, int, string>(
                param.Get<int>("@ErrorCount"),
                param.Get<int>("@RightCount"),
                param.Get<string>("@error")
                );
        }

        /// <summary>
        /// The inner joins require a product, its base unit and the BOM category. Item and the
        /// maker, reviser and auditor names use left joins, so they come back null when unset. One
        /// character in the item's full name is replaced by '/'.
        /// </summary>
        public BomDetailsInfo GetProductInfo(int pid)
        {
            const string sql = @"select a.BomCode,a.BomName,d.FullName as BomTypeName,b.UserCode as PUserCode,b.FullName as PUserName
                ,REPLACE(f.FullName,'я','/' ) as ItemName,Qty,BomVersion,FixedTime,b.Standard,b.type,c.FullName as Unit
                ,a.Comment,Explain,g.FullName as MakerName,h.FullName as ReviserName,i.FullName as AuditorName  from Bas_BomIndex a 
                inner join Bas_PType b on b.pid = a.pid
                inner join Bas_PType_Unit c on b.BaseUnitId = c.UId 
                inner join Bas_BomType d on a.BomTypeID = d.BomTypeID
                left join Bas_PType_Item f on a.ItemID = f.ItemID
                left join Bas_Employee g on g.EID = a.Maker
                left join Bas_Employee h on h.EID = a.Reviser
                left join Bas_Employee i on i.EID = a.Auditor where a.pid = @pid";
            var param = new SqlDbParameters
            {
                { "@pid", pid },
            };
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.QueryFirstOrDefault<BomDetailsInfo>(sql, param);
            }
        }

        /// <summary>
        /// Returns the largest BomCode by text ordering, not numeric ordering. For example, "B9"
        /// sorts after "B10", so "B9" would be returned. An empty table, or a null code, yields "".
        /// </summary>
        public string GetMaxUsercode()
        {
            const string sql = "select top 1 BomCode from Bas_BomIndex order by BomCode desc";
            var UserCode = "";
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                UserCode = IDbContext.ExecuteScalar<string>(sql);
            }
            if (UserCode != null)
            {
                return UserCode;
            }
            return "";
        }
        /// <summary>
        /// flag and the list filters in pageparams are passed through to GP_GetLastOrNextBomInfo.
        /// PID and Maker are comma lists with leading and trailing commas removed, so ",12,15,"
        /// becomes "12,15", and a missing value becomes "".
        /// </summary>
        public DataTable GetLastOrNextBillInfo(int bomId, int flag, object pageparams)
        {
            DataTable result = new DataTable();
            SqlDbParameters param = new SqlDbParameters
            {
                { "@OperatorID", SessionManager.EID },
                { "@bomId", bomId },
                { "@flag", flag },
                { "@typeid", pageparams.GetStringValue("TypeId") },
                { "@bomcode",  pageparams.GetStringValue("BomCode") },
                { "@bomname",  pageparams.GetStringValue("BomName") },
                { "@pid", (pageparams.GetStringValue("PID") ?? "").Trim(new char[] { ',' }) },
                { "@maker", (pageparams.GetStringValue("Maker") ?? "").Trim(new char[] { ',' }) },
                { "@comment", pageparams.GetStringValue("Comment") },
                { "@ifaudit", pageparams.GetIntValue("IfAudit") },
                { "@eid", SessionManager.EID }
            };
            using (var dbcontext = IDbContext = _dbContextFactory.Create())
            {
                result = IDbContext.QueryDataTable("GP_GetLastOrNextBomInfo", param, commandType: CommandType.StoredProcedure);
            }
            return result;
        }
        /// <summary>
        /// Links attachments uploaded under the BOM's guid to its id, in both the file table and
        /// its log. It then sets withfile to 1 when any basetype 2 attachment now points at the
        /// BOM, and to 0 when none does.
        /// </summary>
        private void SaveFiles(string guid, int bomid)
        {
            IDbContext.Execute("UPDATE Bas_AttachFiles SET baseid=@bomid WHERE baseguid=@guid", new { guid = guid, bomid = bomid }, IDbContext.Transaction);
            IDbContext.Execute("UPDATE Bas_AttachFiles_LOG SET baseid=@bomid WHERE fileguid=@guid", new { guid = guid, bomid = bomid }, IDbContext.Transaction);
            IDbContext.Execute("update Bas_BomIndex Set withfile=isnull((select TOP 1 1 from Bas_AttachFiles where baseid=Bas_BomIndex.bomid and basetype=2),0) where bomid=@bomid", new { bomid = bomid }, IDbContext.Transaction);
        }
        /// <summary>
        /// Uses the IDbContext property, so it must run inside Delete's using block, which opens
        /// the context first.
        /// </summary>
        private void RecordBomDeletedLog(List<int> bomids)
        {
            BomOperationLogHandler.RecordBillOperationLog(bomids, 0, BomOperationType.Deleted, IDbContext);
        }

        /// <summary>
        /// Returns one tuple per found BOM: (bomid, PID, highest detail ShowOrder, bomcode,
        /// side-product pids). The pids are joined with commas by FOR XML PATH, and STUFF drops the
        /// leading comma, so ",5,8" becomes "5,8".
        /// </summary>
        public List<Tuple<int, int, int, string,string>> GetBomProductByIds(List<int> bomIds, IDbContext dbContext)
        {
            var members = dbContext.Query<Tuple<int, int, int, string,string>>(
                
                $@"select bomid Item1,PID Item2,(select max(showorder) from Bas_BomDetail where bomid=Bas_BomIndex.BomId) Item3,bomcode Item4
                ,(select stuff((select ','+ CAST(pid AS NVARCHAR(100)) from Bas_BomDetail_SideProduct a where a.bomid=Bas_BomIndex.bomid for xml path('')),1,1,'')) Item5
 from Bas_BomIndex where bomid in (select a from dbo.f_split(@bomids,','))", new { bomids = string.Join(",", bomIds) }, dbContext.Transaction);
            // Ids that match no BOM simply produce no tuple, so the list can be shorter than
            // bomIds.
            return members == null ? null : members.ToList();

        }

        /// <summary>
        /// Passing the list as the parameter object runs the insert once per item. A null Remarks
        /// becomes '' and IfLossRange is always 0. The reviser stamp runs only if rows were
        /// inserted, and the method returns 1 in every case.
        /// </summary>
        public int BatchInsertBomDetail(List<BomDetailEntity> bomDetails, int userId, IDbContext dbContext)
        {
            if (dbContext.Execute(@"INSERT INTO dbo.Bas_BomDetail (BomID, PIDBomID, PID, Qty, LossRate, RequireQty, ParPID, ShowOrder,IfLossRange,Remarks) VALUES (
                                           @BomID, 
                                           @PIDBomID, 
                                           @PID,
                                           @Qty,
                                           @LossRate, 
                                           @RequireQty, 
                                           @ParPID,
                                           @ShowOrder,
                                           0,
                                           isnull(@Remarks,''))", bomDetails, dbContext.Transaction) > 0)
            {
                BatchUpdateReviser(bomDetails.Select(a => a.BomId).ToList(), userId, dbContext);
            }
            return 1;
        }
        /// <summary>
        /// Deletes every line of material id in one BOM, together with that line's user-defined
        /// values (DataType 1). Returns 1 on success, -2 when those are the BOM's only lines (they
        /// are kept), and -1 when the material is not in the BOM.
        /// </summary>
        public int BatchDeleteBomDetail(int id, int bomId, int userId, IDbContext dbContext)
        {
            const string strCommSql = @"if EXISTS(select top 1 1 from Bas_BomDetail where pid=@id and bomId=@bomid)
                        begin
                            if EXISTS(select top 1 1 from Bas_BomDetail where bomId=@bomid and pid<>@id)
                            begin
                                delete from Bas_Bom_UserDefine where DetailID in (select id from Bas_BomDetail where pid=@id and bomId=@bomid) and bomid=@bomid and DataType=1

                                delete from Bas_BomDetail where pid=@id and bomId=@bomid;

                                Set @returnValue=1
                            end
                            else
                            begin
                                Set @returnValue=-2
                            end
                        end
                        else
                        begin
                            Set @returnValue=-1
                        end";
            var param = new SqlDbParameters
            {
                { "@id", id },{ "@bomid", bomId},
                { "@returnValue", null, DbType.Int32, ParameterDirection.Output },
            };
            dbContext.Execute(strCommSql, param, dbContext.Transaction);
            int result = param.Get<int>("@returnValue");
            // Only a successful delete (1) stamps the reviser; -1 and -2 leave the BOM untouched.
            if (result > 0)
            {
                BatchUpdateReviser(new List<int>() { bomId }, userId, dbContext);
            }
            return result;
        }

        /// <summary>
        /// Returns false when materialPid has no BOM other than bomId, which is excluded when
        /// positive during an edit. Otherwise it returns true only if productPid appears among the
        /// tree rows Web_BomTreeByPid returns for materialPid.
        /// </summary>
        public bool CheckRepeat(int bomId, int materialPid, int productPid, IDbContext dbContext)
        {
            string strCommSql = @"select * from  dbo.Bas_BomIndex where pid=@materialPid    ";
            SqlDbParameters param = new SqlDbParameters()
            {
                { "@materialPid",materialPid }
            };
            if (bomId > 0)
            {
                strCommSql += " AND bomid<>@bomid ";
                param.Add("@bomid", bomId);
            }
            if (dbContext.QueryDataTable(strCommSql, param, dbContext.Transaction).Rows.Count == 0)

            {
                return false;
            }

            return dbContext.Query<BomTreeResult>("Web_BomTreeByPid", new { pid = materialPid, ProcessOrMatl = 0 }, dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList().Where(a => a.Pid == productPid).Count() > 0;

        }

        /// <summary>
        /// Stamps the user and the current DateTime on every listed BOM in one statement, using a
        /// comma-joined id list, and returns the number of rows updated; repeated ids update the
        /// row once.
        /// </summary>
        private int BatchUpdateReviser(List<int> bomIds, int userId, IDbContext db)
        {
            const string strCommSql = @"update Bas_BomIndex set Reviser=@userid, LastUpdateTime=@dataTime where bomid in (select a from dbo.f_split(@bomIds,','))";
            return db.Execute(strCommSql, new { userid = userId, dataTime = System.DateTime.Now, bomIds = string.Join(",", bomIds) }, db.Transaction);
        }
    }
}
