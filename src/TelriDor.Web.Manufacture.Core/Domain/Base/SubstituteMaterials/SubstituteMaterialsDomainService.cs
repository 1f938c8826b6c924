/*
 * Saves, deletes and loads substitute-material records through stored procedures. Save and Delete
 * each open a context from the factory, keep it in the IDbContext property, and run their work in
 * one transaction that the private steps join through IDbContext.Transaction. SaveCore runs
 * IndexSave first, so a new record has its RefId before DetailSave and BomSave tag their rows with
 * it. Each private step logs a database error and passes its message to
 * BillHandleResultException.ThrowError. The public methods catch that exception type, roll back
 * and return its HandleResult; any other exception is rolled back and rethrown.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials
{
    public class SubstituteMaterialsDomainService : ISubstituteMaterialsDomainService, ITransientDependency
    {
        public ILogger Logger { get; } = IocInstance.Log;

        private readonly IDbContextFactory _dbContextFactory;

        public SubstituteMaterialsDomainService(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Set by each public method to the context it opens, and still pointing to it after that
        /// context is disposed; the private steps rely on it, so they work only inside Save or
        /// Delete.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The record being saved: SaveCore's steps read from it, and IndexSave writes a newly
        /// created RefId back into it.
        /// </summary>
        protected SubstituteMaterialsEntity Entity { get; set; }
        
        
        
        public BillHandleResult Save(SubstituteMaterialsEntity entity)
        {
            // A null entity fails here, before any context is opened.
            if (entity == null) throw new NullReferenceException(nameof(entity));
            this.Entity = entity;
            // The using disposes the context on every exit, including the early return from the
            // catch below.
            using (var dbContext = this.IDbContext = _dbContextFactory.Create()) 
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException carries a ready result for the caller, so the
                    // transaction is rolled back and that result is returned instead of thrown.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is rolled back and rethrown unchanged.
                    IDbContext.Rollback();
                    throw;
                }
                
            }

            // Reached only after Commit; BillNumberid reports the RefId, which IndexSave has
            // filled in for a new record.
            return new BillHandleResult
            {
                BillNumberid = this.Entity.RefId,
                Type = MsgType.WithOk,
                Message = $"编号：{Entity.RelationshipCode} 保存成功!"
            };
        }

        public BillHandleResult Delete(string refIds)
        {
            // Counts comma-separated pieces, empty ones included: "5,7," gives 3. A null refIds
            // throws here, before any context is opened.
            var total = refIds.Split(',').Length;
            int failed;
            using (var dbContext = this.IDbContext = _dbContextFactory.Create()) 
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The procedure's return value is kept in failed; the message below reports it
                    // as the deleted count and total minus it as the failed count.
                    failed = DeleteAll(refIds);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw;
                }

            }

            // With total 3 and a returned value of 2, the message reports 3 in all, 2 deleted and
            // 1 failed.
            return new BillHandleResult
            {
                Type = MsgType.WithOk,
                Message = $"本次操作共删除{total}张，删除成功{failed}张,失败{total-failed}张!"
            };
        }

        /// <summary>
        /// 查询一个替代料对象
        /// </summary>
        public SubstituteMaterialsOutPutDto LoadEntity(long refId)
        {
            // Runs three procedures with the same RefId, for the header, detail lines and BOM
            // lines. The lists are attached only when a header row exists, so an unknown RefId
            // returns null.
            SubstituteMaterialsOutPutDto model;
            using (var dbContext = this.IDbContext = this._dbContextFactory.Create())
            {
                 model = dbContext.Query<SubstituteMaterialsOutPutDto>("Web_SubstituteMaterialsIndex", new { RefId = refId }, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                 var detail = dbContext.Query<SubstituteMaterialsDetailOutPutDto>("Web_SubstituteMaterialsDetail", new { RefId = refId }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                 if (model != null)
                 {
                     model.Detail = detail;
                 }

                 var bomDetail = dbContext.Query<SubstituteMaterialsBomOutPutDto>("Web_SubstituteMaterialsBom", new { RefId = refId }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                 if (model != null)
                 {
                     model.BomDetail = bomDetail;
                 }

            }

            return model;
        }

        /// <summary>
        /// Returns the RefID of the first index row whose OriginalPid matches, or 0 when there is
        /// none; the int read from the query widens to long.
        /// </summary>
        public long QuerySubstituteMaterialsByPid(int pid)
        {
            int refId = 0;
            var sql = "SELECT RefID FROM dbo.Bas_SubstituteMaterialsIndex WHERE OriginalPid=@pid";
            using (var dbContext = this.IDbContext = this._dbContextFactory.Create())
            {
                refId = dbContext.Query<int>(sql, new { pid = pid }, null, true, null, System.Data.CommandType.Text)
                    .FirstOrDefault();

            }

            return refId;

        }

        /// <summary>
        /// Reads one product's standard, type, base-unit full name, item type, combination flag,
        /// user code and full name, joined to its base unit; returns null when no product has this
        /// PID.
        /// </summary>
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            PtypeInfoDto item;
            string sql =
                @"SELECT a.Standard, a.type, b.FullName AS ufullname, a.ItemTypeid,Iscombinationproduct,a.usercode,a.fullname FROM dbo.Bas_PType A JOIN dbo.Bas_PType_Unit b ON a.BaseUnitId=b.UId WHERE a.PID=@pid";
            var parm = new SqlDbParameters();
            using (var dbContext = this.IDbContext = this._dbContextFactory.Create())
            {
                 parm.Add("@pid", pid);
                 item = dbContext.Query<PtypeInfoDto>(sql, parm).FirstOrDefault();
            }

            return item;
        }
        
        /// <summary>
        /// 核心保存方法
        /// </summary>
        private void SaveCore()
        {
            // Order matters: IndexSave sets Entity.RefId for a new record, and DetailSave and
            // BomSave then write that value into their rows.
            IndexSave();
            DetailSave();
            BomSave();

        }

        /// <summary>
        /// bom详情保存
        /// </summary>
        private void BomSave()
        {
            // Columns are added by name only, so they are string-typed and each value is stored as
            // its text.
            string[] dtHeaders =
                         {
                         "Id",
                        "RefID" ,
                        "BomId",
                        "BomType"
                        };

            DataTable listODetail = new DataTable();
            // Row Id is a 1-based sequence within this save, not an entity field: three BOM
            // entries get 1, 2 and 3.
            var incrementNum = 1;
            foreach (var item in dtHeaders)
            {
                listODetail.Columns.Add(item);
            }

            //如果是表示所有bom，则传空到数据取，数据库进行默认为全部
            if (Entity.Scopeofapplication)
            {
                // This replaces the caller's list on the entity as well, so BomDetail is empty
                // after Save returns.
                Entity.BomDetail = new List<SubstituteMaterialsBomEntity>();
            }
                // When Scopeofapplication is false, BomDetail must not be null, or this loop
                // throws.
                foreach (var item in Entity.BomDetail)
                {
                    var dr = listODetail.NewRow();
                    dr["Id"] = incrementNum++; 
                    dr["RefID"] = Entity.RefId; 
                    dr["BomId"] = item.BomId; 
                    dr["BomType"] = item.BomType;

                    listODetail.Rows.Add(dr);
                }

                try
                {
                    var parm = new SqlDbParameters();
                    parm.Add("@detail", listODetail);
                    // RefId is also passed apart from the table, so the procedure receives it even
                    // when the table has no rows.
                    parm.Add("@refId", Entity.RefId);
                    IDbContext.Execute("Gp_InsertSubstituteMaterialsBomDT", parm, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    // The error is logged and its message passed to ThrowError; Save catches a
                    // BillHandleResultException, rolls back and returns its result.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }


        }

        /// <summary>
        /// 明细保存
        /// </summary>
        private void DetailSave()
        {

            // Same pattern as BomSave: string-typed columns, one row per Detail item, sent to one
            // insert procedure in the current transaction. Detail must not be null.
            string[] dtHeaders =
                         {
                        "id",
                        "RefID" ,
                        "ItemId",
                        "SubstitutePid",
                        "SubstituteQty",
                        "OriginalQty",
                        "SubstituteProportion",
                        "Priority",
                        "IsEnable",
                        "Remarks"
                        };

            DataTable listODetail = new DataTable();
            int incrementNum = 1;
            foreach (var item in dtHeaders)
            {
                listODetail.Columns.Add(item);
            }
            foreach (var item in Entity.Detail)
            {
                var dr = listODetail.NewRow();
                // The id column counts 1, 2, 3 across the lines, and every row gets the parent's
                // RefId; each item's own Id and RefId are not used.
                dr["id"] = incrementNum++;
                // "RefId" reaches the "RefID" column because DataTable column lookup falls back to
                // a case-insensitive match.
                dr["RefId"] = Entity.RefId;
                dr["ItemId"] = item.ItemId;
                dr["SubstitutePid"] = item.SubstitutePid;
                dr["SubstituteQty"] = item.SubstituteQty;
                dr["OriginalQty"] = item.OriginalQty;
                dr["SubstituteProportion"] = item.SubstituteProportion;
                dr["Priority"] = item.Priority;
                dr["IsEnable"] = item.IsEnable;
                dr["Remarks"] = item.Remarks;
                listODetail.Rows.Add(dr);
            }

            try
            {
                var parm = new SqlDbParameters();
                // Unlike BomSave, no separate RefId is passed, so the procedure sees the RefId
                // only through the rows.
                parm.Add("@detail", listODetail); 
                IDbContext.Execute("Gp_InsertSubstituteMaterialsDetailDT", parm, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 往主表中插数据
        /// </summary>
        private void IndexSave()
        {
            // A RefId of 0 or less means a new record: it is inserted and the new id is read from
            // the @returnValue output parameter. Otherwise the existing header is updated.
            if (this.Entity.RefId <= 0)
            {
                int returnVal = 0;
                try
                { 
                    var parm = new SqlDbParameters(); 
                         parm.Add("@ScopeOfStype", Entity.ScopeOfStype);
                        parm.Add("@RelationshipCode" , Entity.RelationshipCode);
                        parm.Add("@OriginalPid", Entity.OriginalPid);
                        parm.Add("@ScopeOfApplication", Entity.Scopeofapplication);
                        parm.Add("@ItemId" , Entity.ItemId);
                        parm.Add("@Explain", Entity.Explain);
                        parm.Add("@Comment", Entity.Comment);
                        // The creator is the session user, not Entity.Creater.
                        parm.Add("@Creator" , SessionManager.EID);
                        parm.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("GP_InsertSubstituteMaterialsIndex", parm, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    returnVal = parm.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true,ex.Message);
                }

                // The new id is written back so the following steps tag rows with it and Save
                // reports it.
                this.Entity.RefId = returnVal;
            }
            else
            {
                try
                {
                    var parm = new SqlDbParameters();
                    parm.Add("@RefId" , Entity.RefId);
                    parm.Add("@ScopeOfStype", Entity.ScopeOfStype);
                    parm.Add("@RelationshipCode" , Entity.RelationshipCode);
                    parm.Add("@OriginalPid", Entity.OriginalPid);
                    parm.Add("@ScopeOfApplication", Entity.Scopeofapplication);
                    parm.Add("@ItemId" , Entity.ItemId);
                    parm.Add("@Explain", Entity.Explain);
                    parm.Add("@Comment", Entity.Comment);
                    // The reviser is the session user, and ModifyTime is the local clock formatted
                    // as yyyy-MM-dd HH:mm:ss; the entity's Reviser and ModifyTime are not read.
                    parm.Add("@Reviser" , SessionManager.EID);

                    parm.Add("@ModifyTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    parm.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("GP_UpdateSubstituteMaterialsIndex", parm, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
            }
        }


        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="refIds"></param>
        /// <returns></returns>
        private int DeleteAll(string refIds)
        {
            var parm = new SqlDbParameters();
            int failed = 0;
            parm.Add("@refIds", refIds);
            try
            {
                // The whole comma-separated list goes to the procedure in one call, inside
                // Delete's transaction, and its return value is handed back to Delete.
                failed = IDbContext.ExecuteReturnValueProcedure("Gp_BatchDeleteSubstituteMaterials", parm, IDbContext.Transaction); 
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

            return failed;
        }
    }
}
