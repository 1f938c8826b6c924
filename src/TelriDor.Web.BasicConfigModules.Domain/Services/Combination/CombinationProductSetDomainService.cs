/*
 * Saves and loads combination-product templates: a header row plus detail lines that list
 * component products. Save opens one transaction and stores the entity in a property so the
 * private steps can share it. It runs the audit check only when IfAudit is 1, then SaveIndex, then
 * SaveDetail. The order matters, because SaveIndex writes back the new CombinModelID that
 * SaveDetail stamps on every detail row. Load runs separate queries on one context for the header,
 * optional entry codes and details, and combines them into one output entity. Failures in the
 * private steps and in Load are logged and passed to BillHandleResultException.ThrowError with a
 * fixed message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BasicConfigModules.Domain.Model.Combination;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Base.Combination.Dto;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.BasicConfigModules.Domain.Services.Combination
{
    public class CombinationProductSetDomainService : ICombinationProductSetDomainService, ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }

        protected IDbContext IDbContext { get; set; }
        
        /// <summary>
        /// Holds the entity of the Save call in progress. It is set before the private steps run
        /// because they read it rather than taking parameters.
        /// </summary>
        protected  CombinationProductInputEntity CombinationProductInputEntity { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public CombinationProductSetDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public BillHandleResult Save(CombinationProductInputEntity entity)
        {
            //指定操作
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // The same context is kept in the local variable for the using and commit, and in the
            // property so the private steps can reach it and its transaction.
            var dbContext = IDbContext = DbContextFacotry.Create();
            using (dbContext)
            {
                dbContext.BeginTransaction();
                try
                {
                    CombinationProductInputEntity = entity;
                    // The duplicate-audit check runs only for audited saves (IfAudit == 1); other
                    // values skip straight to writing the index.
                    if (entity.IfAudit == 1) {
                        CheckBeforeSave();
                    }
					SaveIndex();
                    SaveDetail();
                    dbContext.Commit();

                    //操作成功返回
                    return new BillHandleResult { BillNumberid =(long) CombinationProductInputEntity.CombinPID, Type = MsgType.WithOk, Message = "组合品设置成功！" };
                }
                catch (Exception ex)
                {
                    
                    // Any failure in the three steps, including a null Details list in SaveDetail,
                    // lands here. The whole header and detail write is rolled back, then the
                    // exception is thrown again.
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Takes the template id and returns an entity with empty fields when no header row
        /// matches. Details are still queried in that case.
        /// </summary>
        public CombinationProductSetOutputEntity Load(int CombinModelID)
        {
            CombinationProductSetOutputEntity csoe = new CombinationProductSetOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                try
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@CombinModelID", CombinModelID);
                    //加载组合单模板数据
                    var QueryData = dbContext.Query<CombinationProductSetOutputEntity>(
                             @"
                        SELECT 
                            c.CombinModelID,
                            c.CombinPID,
                            p.FullName,
                            c.EID,
                            e.FullName AS EFullName,       
                            c.DID,
                            d.FullName AS DFullName,
                            c.Comment,
                            c.Price,
                            u.FullName AS Unit,
                            p.IsMultipleEntryCode,
                            p.PID,
                            p.EntryCode
                        FROM Mo_CombinProduct c
                        INNER JOIN Bas_PType p on c.CombinPID = p.PID
                        INNER JOIN Bas_PType_Unit u ON p.BaseUnitId = u.UID
                        LEFT JOIN Bas_Employee e on c.EID=e.EID
                        LEFT JOIN Bas_Department d on c.DID=d.DID
                        WHERE CombinModelID=@CombinModelID
                    ", dbParameters).FirstOrDefault();

                    // When the header exists, csoe and QueryData are the same object, so the
                    // EntryCode change below shows up in the returned entity.
                    csoe = QueryData == null? (new CombinationProductSetOutputEntity()): QueryData;

                    // Products with several entry codes get all of them from the code table,
                    // joined with ":". For example, codes A1 and B2 become "A1:B2" and replace the
                    // single EntryCode from the header query.
                    if (QueryData != null && QueryData.IsMultipleEntryCode) {
                        // @PID is added to the same parameter set that the detail query reuses
                        // afterwards. That query does not reference it.
                        dbParameters.Add("@PID", QueryData.PID);
                        List<object> entryCodes = dbContext.Query(
                            @"SELECT EntryCode FROM dbo.Bas_PType_EntryCode where PID=@PID", dbParameters).Select(u => u.EntryCode).ToList();
                        QueryData.EntryCode = string.Join(":",entryCodes);
                    }


                    // Total is computed in SQL as Qty * Price, so a line with Qty 2 and Price 5
                    // yields 10. No stored total is read.
                    List<CombinationProductSetDetailOutputEntity> QueryDetails =dbContext.Query<CombinationProductSetDetailOutputEntity>(
                        @"
                        SELECT 
                            c.PID,
                            p.UserCode,
                            p.FullName,
                            c.UID,
                            u.FullName AS Unit,
                            c.Qty,
                            c.Price,
                            c.Qty * c.Price AS Total,
                            c.ItemID,
                            i.FullName AS ItemName,
                            p.Standard,
                            c.Remark,
                            p.EntryCode
                        FROM Mo_CombinProductDetail c
                        INNER JOIN Bas_PType p ON c.PID = p.PID
                        INNER JOIN Bas_PType_Unit u ON p.BaseUnitId = u.UID
                        LEFT JOIN Bas_PType_Item i ON c.ItemID = i.ItemID
                        WHERE CombinModelID = @CombinModelID
                    ", dbParameters).ToList();

                    csoe.Details = QueryDetails;

                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true,"读取组合品设置错误！");
                }
            }

            return csoe;
        }

        #region 私有方法

        /// <summary>
        /// Queries within the open transaction for audited templates that already use the same
        /// CombinPID. If at least one row comes back, it reports that an audited template already
        /// exists.
        /// </summary>
        private void CheckBeforeSave() {
            var cps = new List<object>();
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@CombinPID", CombinationProductInputEntity.CombinPID);
                parameters.Add("@IfAudit", 1);
                var sql = $@"select * from dbo.Mo_CombinProduct where CombinPID=@CombinPID and IfAudit=@IfAudit";
                cps = IDbContext.Query(sql, parameters, IDbContext.Transaction, false).ToList();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }
            // If the query itself failed, cps is still the empty list created above, so only the
            // error from the catch block is reported.
            if (cps.Count>0) {
				BillHandleResultException.ThrowError(true, "该组合品在系统中已存在审核通过模板，不能保存！");
			}

        }

        /// <summary>
        /// Inserts or updates the header through a stored procedure and reads the model id from its
        /// output parameter. A negative value is treated as failure.
        /// </summary>
        private void SaveIndex()
        {
            int CombinModelID = 0;
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@CombinModelID", CombinationProductInputEntity.CombinModelID);
                parameters.Add("@CombinPID", CombinationProductInputEntity.CombinPID);
                // An empty EID falls back to the session user's EID, and an empty DID becomes 0. A
                // non-numeric string makes Convert.ToInt32 throw, which the catch below handles.
                parameters.Add("@EID", string.IsNullOrEmpty(CombinationProductInputEntity.EID)? SessionManager.EID: Convert.ToInt32(CombinationProductInputEntity.EID));
                parameters.Add("@DID", string.IsNullOrEmpty(CombinationProductInputEntity.DID) ? 0 : Convert.ToInt32(CombinationProductInputEntity.DID));
                parameters.Add("@Price", CombinationProductInputEntity.Price);
                parameters.Add("@Comment", CombinationProductInputEntity.Comment);
                parameters.Add("@Deleted", CombinationProductInputEntity.Deleted);
                parameters.Add("@IfAudit", CombinationProductInputEntity.IfAudit);
                parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                IDbContext.Execute("GP_InsertCombinationIndex", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);

                CombinModelID = parameters.Get<int>("@returnValue");
                // Writing the id back is what links the detail rows inserted by SaveDetail to this
                // header.
                CombinationProductInputEntity.CombinModelID = CombinModelID;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }
            // If the procedure threw, CombinModelID keeps its initial 0, so this check applies
            // only to negative ids the procedure actually returned.
            if (CombinModelID < 0)
            {
                BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {CombinModelID}" );
            }
        }

        private void SaveDetail()
        {
            string[] headerColumn = new[] { "CombinModelID", "PID", "UID", "Qty", "Price", "Total", "Remark", "ItemID" };
            //生成Table物理表结构
            DataTable dt = new DataTable();
            foreach (var item in headerColumn)
            {
                // Columns are added by name only, so DataTable gives them the string type and each
                // value is stored as text.
                dt.Columns.Add(item);
            }

            foreach (var item in CombinationProductInputEntity.Details)
            {
                DataRow dr = dt.NewRow();
                dr["CombinModelID"] = CombinationProductInputEntity.CombinModelID;
                dr["PID"] = item.PID;
                dr["UID"] = item.UID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["Total"] = item.Total;
                // A null or empty Remark is stored as "". An empty Details list still sends a
                // table with no rows.
                dr["Remark"] = string.IsNullOrEmpty(item.Remark) ? "" : item.Remark;
                dr["ItemID"] = item.ItemID;
                dt.Rows.Add(dr);
            };

            //数据存储网关
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                this.IDbContext.Execute("GP_InsertCombinationDetail", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, $"创建单据明细失败，请确认后重试！");
            }
        }
        #endregion

    }
}
