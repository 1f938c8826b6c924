/*
 * Maintains production templates, each a header row plus detail lines of PID and quantity, and
 * turns them into assembly or disassembly bill drafts. Save runs SaveIndex and then SaveDetail
 * inside one transaction on the context held in the IDbContext property. The two helpers pass data
 * through the ProduceModelBillInputEntity property. SaveIndex must run first because it writes the
 * database-assigned template ID into that entity, and SaveDetail stamps that ID on every detail
 * row. LoadBill and GetDetails read a template through their own local contexts, and
 * AutoCreateDraft hands detail lines to a stored procedure that returns the new bill code.
 */
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Transactions;
using System.Linq.Expressions;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Produce;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Produce
{
    public class ProduceModelBillDomainService : IProduceModelBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Holds the input of the current Save call so SaveIndex and SaveDetail can read it; it is
        /// set just before those calls and is not cleared afterwards.
        /// </summary>
        protected ProduceModelBillInputEntity ProduceModelBillInputEntity { get; set; }
        public TelriDor.ILogger Logger { set; get; } = IocInstance.Log;
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Context for the current operation; Save and AutoCreateDraft assign it in their using
        /// statements, and the private helpers rely on it and its Transaction still being open.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        public ProduceModelBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 创建生产模板
        /// </summary>
        /// <param name="entity">生产模板输入实体</param>
        /// <returns></returns>
        public string Save(ProduceModelBillInputEntity entity)
        {
            // A null entity is rejected before any connection is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Assigning the context to the property rather than a local is what lets SaveIndex and
            // SaveDetail reach it; the using block disposes it whether the commit succeeds or not.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // Set before the helpers run because both read the template data from this
                    // property rather than from a parameter.
                    ProduceModelBillInputEntity = entity;
                    // Must precede SaveDetail: the template gets the ID returned by
                    // GP_InsertProduceModelIndex, and SaveDetail copies that value into each
                    // detail row.
                    SaveIndex();
                    SaveDetail();
                    IDbContext.Commit();
                }
                catch (Exception exception)
                {
                    // Any failure in either helper undoes both the index and detail writes before
                    // the exception is passed on.
                    IDbContext.Rollback();
                    throw exception;
                }
            }
            return "生产模板设置成功！";
        }
        /// <summary>
        /// 自动创建单据草稿
        /// </summary>
        /// <param name="entity">生产模板创建单据草稿输入实体</param>
        /// <returns></returns>
        public string AutoCreateDraft(ProduceModelCreateDraftInputEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Builds a two-column table with one row per detail line, sent as the @Details table
            // parameter; no column type is given, so the values are stored as strings.
            DataTable dt = new DataTable();
            string[] strColumn = new string[] { "PID", "Qty" };
            foreach (var item in strColumn)
            {
                dt.Columns.Add(item);
            }
            foreach (var item in entity.Details)
            {
                DataRow dr = dt.NewRow();
                dr["PID"] = item.PID;
                dr["Qty"] = item.Qty;
                dt.Rows.Add(dr);
            }
            using (IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@OperatorId", SessionManager.EID);
                    dbParameters.Add("@ProduceModelName", entity.ProduceModelName);
                    dbParameters.Add("@PID", entity.PID);
                    dbParameters.Add("@KinID", entity.KinID);
                    dbParameters.Add("@KoutID", entity.KoutID);
                    dbParameters.Add("@Comment", entity.Comment);
                    dbParameters.Add("@Scl", entity.Scl);
                    dbParameters.Add("@IsPack", entity.IsPack);
                    dbParameters.Add("@Details", dt);
                    // Output parameter that the stored procedure fills with the code of the draft
                    // it created; it is read back after Execute.
                    dbParameters.Add("@BillCode", "", DbType.String, ParameterDirection.Output, null, null, null);
                    // Runs without an explicit transaction, unlike Save.
                    IDbContext.Execute("Qp_ProduceModelCreateDraft", dbParameters, null, null, CommandType.StoredProcedure);
                    string billCode = dbParameters.Get<string>("@BillCode");
                    // IsPack chooses the wording: true reports an assembly draft and false a
                    // disassembly draft, each followed by the bill code on a new line.
                    if (entity.IsPack)
                    {
                        return "生成如下组装单草稿\n" + billCode;
                    }
                    return "生成如下拆装单草稿\n" + billCode;
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// 获取生产模板信息
        /// </summary>
        /// <param name="produceModelID">生产模板ID</param>
        /// <returns></returns>
        public ProduceModelBillOutputEntity LoadBill(int produceModelID)
        {
            // Starts as an empty entity but is replaced by the query result below.
            ProduceModelBillOutputEntity entity = new ProduceModelBillOutputEntity();
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ProduceModelID", produceModelID);
                    // FirstOrDefault yields null when no template has this ID; the later
                    // assignment to Details then raises a NullReferenceException, which the catch
                    // handles like any other read error.
                    entity = dbContext.Query<ProduceModelBillOutputEntity>(@"
                        SELECT 
                            a.ProduceModelID,
                            a.ProduceModelName,
                            a.Comment,
                            a.PID,
                            p.FullName,
                            a.Deleted    
                        FROM Mo_ProduceModel a
                        INNER JOIN Bas_PType p ON a.PID=p.PID
                        WHERE ProduceModelID=@ProduceModelID
                    ", dbParameters).FirstOrDefault();
                    // KCQty is the total of all Main_GoodsStocks quantities for the line's PID, or
                    // 0 when that PID has no stock rows; lines come back sorted by ShowOrder.
                    var details = dbContext.Query<ProduceModelBillDetailOutputEntity>(@"
                        SELECT 
                            a.ProduceModelID,
                            a.PID,
                            p.UserCode,
                            p.FullName,
                            u.FullName AS Unit,
                            a.Qty,
                            ISNULL((SELECT SUM(Qty) FROM Main_GoodsStocks WHERE a.PID=PID GROUP BY PID),0) AS KCQty,
                            a.ShowOrder
                        FROM Mo_ProduceModelDetail a
                        INNER JOIN Bas_PType p ON a.PID = p.PID
                        INNER JOIN Bas_PType_Unit u ON p.BaseUnitId = u.UID
                        WHERE ProduceModelID = @ProduceModelID 
                        ORDER BY a.ShowOrder 
                    ", dbParameters).ToList();
                    entity.Details = details;
                }
                catch (Exception exception)
                {
                    // The full error is logged, while the caller gets only a generic read-failure
                    // message.
                    Logger.Error(exception);
                    BillHandleResultException.ThrowError(true, "读取生产模板设置错误！");
                }
            }
            return entity;
        }
        /// <summary>
        /// 根据生产模板获取生产模板数据
        /// </summary>
        /// <param name="produceModelID">生产模板ID</param>
        /// <param name="scl">算量基数</param>
        /// <returns></returns>
        public List<ProduceModelCreateDraftDetailsInputEntity> GetDetails(int produceModelID, decimal scl)
        {
            // Starting from an empty list means the method returns an empty list, not null, when
            // the template has no detail lines.
            var details = new List<ProduceModelCreateDraftDetailsInputEntity>();
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ProduceModelID", produceModelID);
                    dbParameters.Add("@Scl", scl);
                    // Scaling happens in SQL: a line with Qty 2 and scl 3 comes back with Qty 6,
                    // and scl 0 gives zero for every line.
                    details = dbContext.Query<ProduceModelCreateDraftDetailsInputEntity>(@"
                        SELECT 
                            PID,
                            Qty*@Scl AS Qty
                        FROM Mo_ProduceModelDetail
                        WHERE ProduceModelID = @ProduceModelID 
                    ", dbParameters).ToList();
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                    BillHandleResultException.ThrowError(true, "读取生产模板数据错误！");
                }
            }
            return details;
        }


        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void SaveIndex()
        {
            // The negative check at the end can only fire on a negative value returned by the
            // procedure, since the other paths leave this at 0.
            int returnValue = 0;
            try
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@ProduceModelID", ProduceModelBillInputEntity.ProduceModelID);
                dbParameters.Add("@ProduceModelName", ProduceModelBillInputEntity.ProduceModelName);
                dbParameters.Add("@PID", ProduceModelBillInputEntity.PID);
                dbParameters.Add("@Comment", ProduceModelBillInputEntity.Comment);
                // Two output parameters: @returnValue carries the saved template ID and @MSG a
                // message, and the code treats any non-empty @MSG as a failure.
                dbParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
                dbParameters.Add("@MSG", "", DbType.String, ParameterDirection.Output, null, null, null);
                // Runs in the transaction opened by Save, so this helper is only usable while
                // Save's context is open.
                IDbContext.Execute("GP_InsertProduceModelIndex", dbParameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                string Msg = dbParameters.Get<string>("@MSG");
                // A non-empty message becomes the error text; the ID is read and stored on the
                // entity only when the message is empty.
                if (Msg.Length > 0)
                {
                    BillHandleResultException.ThrowError(true, Msg);
                    return;
                }
                else
                {
                    returnValue = dbParameters.Get<int>("@returnValue");
                    // Written back to the shared entity so SaveDetail can attach it to every
                    // detail row.
                    ProduceModelBillInputEntity.ProduceModelID = returnValue;
                }
            }
            catch (Exception exception)
            {
                // Any exception raised within the try is logged and replaced with a generic
                // index-failure message, so its original text does not reach the caller.
                Logger.Error(exception);
                BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }
            if (returnValue < 0)
            {
                // A negative ID from the procedure is reported with the value appended; for
                // example, -1 gives a message ending in " -1".
                BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
            }
        }
        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void SaveDetail()
        {
            // Four untyped columns, one row per detail line, each carrying the template ID set by
            // SaveIndex; the table is sent to GP_InsertProduceModelDetail as @details.
            string[] strColumn = new string[] { "ProduceModelID", "PID", "Qty", "ShowOrder" };
            DataTable dt = new DataTable();
            foreach (var item in strColumn)
            {
                dt.Columns.Add(item);
            }
            foreach (var item in ProduceModelBillInputEntity.Details)
            {
                DataRow dr = dt.NewRow();
                dr["ProduceModelID"] = ProduceModelBillInputEntity.ProduceModelID;
                dr["PID"] = item.PID;
                dr["Qty"] = item.Qty;
                dr["ShowOrder"] = item.ShowOrder;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@details", dt);
                // Uses Save's open transaction, so the index insert and the detail insert commit
                // or roll back together in Save.
                IDbContext.Execute("GP_InsertProduceModelDetail", dbParameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
