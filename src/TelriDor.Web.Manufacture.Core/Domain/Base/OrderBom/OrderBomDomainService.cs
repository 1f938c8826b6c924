/*
 * Reads, prints, saves, deletes and audits order BOMs through stored procedures and inline SQL. An
 * order BOM is a header with a detail tree, side products and procedures. Every public method
 * opens its own context from the factory and stores it in the shared IDbContext property. The
 * private save, delete and audit helpers read that property and its transaction, so they only work
 * while a public method's using block is open. Save puts the entity in Entity, then runs SaveCore
 * and SaveFiles inside one transaction. Delete and AuditOrReverseAudit turn a batch procedure's
 * output counts and error text into the user message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Galbenia.Dependency;
using System.Data;
using TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom.Entity;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom.Dto.OutDto;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint.OrderBom;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Logger.BomOperateLog;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.OrderBom
{
    /// <summary>
    /// Transient service that keeps per-call state in instance properties. During a public call,
    /// the current context and the entity being saved live on the instance, and the helpers read
    /// them from there instead of taking parameters.
    /// </summary>
    public class OrderBomDomainService : IOrderBomDomainService, ITransientDependency
    {        
        /// <summary>
        /// Source of a new database context for each public call; no method here keeps a context
        /// after its using block ends.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// Used by the private helpers to log a database error before it is turned into a
        /// BillHandleResultException.
        /// </summary>
        public ILogger Logger { get; } = IocInstance.Log;

        /// <summary>
        /// The context factory is the only injected dependency; contexts are created from it per
        /// call.
        /// </summary>
        public OrderBomDomainService(IDbContextFactory dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Built from the current context at the start of SaveCore and used there to save the
        /// custom columns; nothing else in this class sets it.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Holds the context of the public call in progress and is reassigned by each using block.
        /// The private helpers pass its Transaction so their commands join the transaction that
        /// Save, Delete or AuditOrReverseAudit opened.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The entity being saved, set by Save before SaveCore runs. IndexSave writes a new or
        /// zeroed BomId back into it, and the later steps and the result message read that value.
        /// </summary>
        protected OrderBomEntity Entity { get; set; }

        /// <summary>
        /// Returns the order BOM header for a bill line with its side products and procedures
        /// attached. If the header has its own BomId, they come from the saved order BOM. Otherwise
        /// they come from the audited base BOM of the ordered product.
        /// </summary>
        public OrderBomOutPutDto Load(long billNumberId, int id)
        {
            using (IDbContext = _dbContextFactory.Create())
            {
                // Looks up the header by bill number and line id; when this returns null, all the
                // loading below is skipped and null is returned.
                OrderBomOutPutDto OrderBomindex = IDbContext.QueryFirstOrDefault<OrderBomOutPutDto>("Web_OrderBomById",
                    new { billnumberid = billNumberId, id = id }, null, null, CommandType.StoredProcedure);

                if (OrderBomindex != null)
                {
                    // A positive BomId means an order BOM has already been saved for this line, so
                    // its own rows are loaded.
                    if (OrderBomindex.BomId > 0)
                    {
                        #region bom加载          
                        // The saved order BOM's side products and procedures replace whatever
                        // lists the header carried; their quantities are not rescaled on this
                        // path.
                        List<OrderBomSideProductOutPutDto> sideproduct =
                            IDbContext.Query<OrderBomSideProductOutPutDto>("Web_LoadOrderBomSideProduct",
                            new { bomid = OrderBomindex.BomId }, null, true, null, CommandType.StoredProcedure).ToList();
                        List<OrderBomProcedureOutPutDto> procedures = IDbContext.Query<OrderBomProcedureOutPutDto>(
                            "Web_LoadOrderBomProcedure",
                            new { bomid = OrderBomindex.BomId }, null,
                         true, null, CommandType.StoredProcedure).ToList();
                        OrderBomindex.SideProducts = sideproduct;
                        OrderBomindex.Procedures = procedures;
                        #endregion
                    }
                    else
                    {
                        #region 基础bom加载

                        // Only an audited base BOM (IfAudit=1) for the ordered product is used. If
                        // none is found, the header keeps its own ProcedureType, SideProducts and
                        // Procedures.
                        var bombasicinfo = IDbContext.QueryFirstOrDefault("SELECT BomId,ProcedureType FROM  dbo.Bas_BomIndex WHERE PID = @pid and IfAudit=1;", new { pid = OrderBomindex.OrderPid });
                        if (bombasicinfo != null)
                        {
                            // ProcedureType is copied from the base BOM only on this path.
                            OrderBomindex.ProcedureType = bombasicinfo.ProcedureType;

                            List<OrderBomSideProductOutPutDto> sideproduct =
                          IDbContext.Query<OrderBomSideProductOutPutDto>("Web_LoadOrderBomSideProductByBom",
                          new { bomid = bombasicinfo.BomId }, null, true, null, CommandType.StoredProcedure).ToList();
                            List<OrderBomProcedureOutPutDto> procedures = IDbContext.Query<OrderBomProcedureOutPutDto>(
                                "Web_LoadOrderBomProcedureByBom",
                                new { bomid = bombasicinfo.BomId }, null,
                             true, null, CommandType.StoredProcedure).ToList();
                            OrderBomindex.SideProducts = sideproduct;
                            OrderBomindex.Procedures = procedures;
                        }
                        #endregion

                        #region 系统自动携带过来计算

                        // In the no-BomId branch, each side product quantity is multiplied by the
                        // order quantity and passed through ToQty. For example, a quantity of 2
                        // with OrderQty 50 becomes 100 before ToQty. The check guards against a
                        // null or empty list.
                        if (OrderBomindex.SideProducts != null && OrderBomindex.SideProducts.Count > 0)
                        {
                            foreach (var item in OrderBomindex.SideProducts)
                            {
                                item.Qty = (item.Qty * OrderBomindex.OrderQty).ToQty();
                            }
                        }

                        #endregion
                    }

                }



                return OrderBomindex;
            }
        }

        /// <summary>
        /// bom批量打印
        /// </summary>
        /// <param name="param"></param>
        public List<OrderBomOutDto> BacthBomPrint(OrderBomInputDto param)
        {
            List<OrderBomOutDto> list = new List<OrderBomOutDto>();
            using (IDbContext = _dbContextFactory.Create())
            { 
                // All lines are read through the single context opened above.
                foreach (var item in param.OrderInputDto)
                {
                    //读取主档
                    OrderBomOutDto order = IDbContext.QueryFirstOrDefault<OrderBomOutDto>("Web_PrintOrderBom",
                               new { BillNumberId = item.BillNumberId, Id = item.Id }, null, null, CommandType.StoredProcedure);

                    if (order != null)
                    {
                        #region bom加载     
                        // The header's Pid is passed to the detail procedure as BomId; when Pid is
                        // not positive, Detail and the Original fields stay as the header
                        // procedure left them.
                        if (order.Pid > 0)
                        {
                            List<OrderBomDetailOutDto> detail_list = IDbContext.Query<OrderBomDetailOutDto>("Web_PrintOrderBomDetail",
                          new { BillNumberId = item.BillNumberId, Id = item.Id, BomId = order.Pid },
                          null, true, null, CommandType.StoredProcedure)
                      .ToList();

                            if (detail_list != null)
                            {
                                // The level 0 row is the root product. Its code, name, standard,
                                // type, quantity, required quantity and loss rate fill the
                                // header's Original fields. It is then filtered out, so Detail
                                // holds only the rows below the root.
                                var firstnode = detail_list.Where(s => s.Level == 0).FirstOrDefault();
                                if (firstnode != null)
                                {
                                    order.OriginalCode = firstnode.UserCode;
                                    order.OriginalName = firstnode.FullName;
                                    order.OriginalStandard = firstnode.Standard;
                                    order.OriginalType = firstnode.Type;
                                    order.OriginalQty = firstnode.Qty;
                                    order.OriginalRequireQty = firstnode.RequireQty;
                                    order.OriginalLossRate = firstnode.LossRate;
                                }
                                detail_list = (detail_list.Where(s => s.Level != 0)).ToList();
                            }
                            order.Detail = detail_list;
                        }
                        // Side products and procedures are attached only when the header carries a
                        // positive BomId.
                        if (order.BomId > 0)
                        {
                            List<OrderBomSideProductOutDto> sideproduct = new List<OrderBomSideProductOutDto>();
                            // Each list is read only when its user config switch is on; otherwise
                            // the header gets an empty list rather than null.
                            if (UserConfigSetting.allowsideproductfunction)
                            {
                                sideproduct =
                            IDbContext.Query<OrderBomSideProductOutDto>("Web_PrintOrderBomSideProduct",
                             new { bomid = order.BomId }, null, true, null, CommandType.StoredProcedure).ToList();
                            }
                            List<OrderBomProcedureOutDto> procedures = new List<OrderBomProcedureOutDto>();
                            if (UserConfigSetting.allowprocessfunction)
                            {
                                procedures = IDbContext.Query<OrderBomProcedureOutDto>(
                                 "Web_PrintOrderBomProcedure",
                             new { bomid = order.BomId }, null,
                               true, null, CommandType.StoredProcedure).ToList();
                            }
                            order.SideProducts = sideproduct;
                            order.Procedures = procedures;
                        }
                        #endregion
                        // Only headers that were found are added, in request order.
                        list.Add(order);
                    }


                }
            }
            return list;
        }
        /// <summary>
        /// 根据基础BOM获取Bom树形格式明细数据
        /// <param name="pid">基础BOMpid</param>
        ///   <param name="orderQty">订单数量</param>
        /// </summary>
        /// <returns></returns>
        public DataTable GetBomTreeByPid(int pid,decimal orderQty)
        {
            using (IDbContext = _dbContextFactory.Create())
            {
                // The procedure receives the order quantity along with the base BOM pid and
                // returns the tree as a DataTable; the context is disposed once the table is
                // filled.
                DataTable dtTree = IDbContext.QueryDataTable("Web_BomTreeByPid", new { Pid = pid,OrderQty= orderQty }, null, null, CommandType.StoredProcedure, true);//创建树形Grid格式数据
                return dtTree;
            }
        } 
        /// <summary>
        /// 根据订单BOM获取Bom树形格式明细数据
        /// <param name="pid">基础BOMpid</param>
        /// <param name="billNumberId">BillNumberId</param>
        /// <param name="id">id</param>
        /// </summary>
        /// <returns></returns>
        public DataTable GetOrderBomTreeByPid(int pid,long billNumberId,int id)
        {
            using (IDbContext = _dbContextFactory.Create())
            {
                // Same kind of tree as GetBomTreeByPid, but read for the order BOM of the given
                // bill line.
                DataTable dtTree = IDbContext.QueryDataTable("Web_OrderBomTree", new { Pid = pid,BillNumberId = billNumberId,Id=id }, null, null, CommandType.StoredProcedure, true);//创建树形Grid格式数据
                return dtTree;
            }
        }
        /// <summary>
        /// 保存订单BOM
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(OrderBomEntity entity)
        {
            // A null entity is rejected before any context or transaction is opened.
            if (entity == null)
                throw new NullReferenceException("entity");

            // Stored before the transaction because SaveCore and its helpers read Entity instead
            // of taking the entity as a parameter.
            this.Entity = entity;
            using (IDbContext = _dbContextFactory.Create())
            {
                // One transaction covers the header, details, side products, procedures, custom
                // columns, the optional audit and the attachment links.
                IDbContext.BeginTransaction();
                try
                {
                    // SaveCore can replace BomId with a new or zero id. SaveFiles therefore reads
                    // entity.BomId only after it; entity and Entity are the same object.
                    SaveCore();

                    // Attachments are relinked inside the same transaction, so a failure here also
                    // rolls back the BOM rows.
                    SaveFiles(entity.BaseGuid, entity.BomId);

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A business failure raised as BillHandleResultException undoes every write
                    // and is returned to the caller as the result.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    // Any other exception is rolled back and rethrown unchanged.
                    IDbContext.Rollback();
                    throw;
                }
            }

            BillHandleResult billHandleResult = new BillHandleResult();
            // SaveOrAudit 0 is a plain save. Any other value means SaveCore also ran an audit, and
            // the message depends on IfAudit: true reports audit success, false reports
            // reverse-audit success. In both branches AuditStatu is AuditedPass when IfAudit is
            // true and OriginalDraft otherwise.
            if (Entity.SaveOrAudit == 0)
            {
                billHandleResult.BillNumberid = Entity.BomId;
                billHandleResult.Type = MsgType.WithOk;
                billHandleResult.Message = string.Format("编号:{0} 保存成功！", Entity.BomCode);
                billHandleResult.AuditStatu = Entity.IfAudit ? IfAuditStatus.AuditedPass : IfAuditStatus.OriginalDraft;
            }
            else
            {
                billHandleResult.BillNumberid = Entity.BomId;
                billHandleResult.Type = MsgType.WithOk;
                billHandleResult.Message = Entity.IfAudit ? string.Format("编号:{0} 审核成功！", Entity.BomCode) : string.Format("编号:{0} 反审核成功！", Entity.BomCode);
                billHandleResult.AuditStatu = Entity.IfAudit ? IfAuditStatus.AuditedPass : IfAuditStatus.OriginalDraft;
            }
            return billHandleResult;
        }
        /// <summary>
        /// 删除BOM明细
        /// </summary>
        /// <param name="bomIds"></param>
        public BillHandleResult Delete(string bomIds)
        {
            // Item1 is the failure count, Item2 the success count and Item3 the failure text, all
            // read from the batch procedure's output parameters by DeleteAll.
            Tuple<int, int, string> result;
            using (IDbContext = _dbContextFactory.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    result = DeleteAll(bomIds);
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
            // An empty failure text means full success. For example, Item2 3, Item1 1 and Item3
            // "in use" yield a WithError result saying three rows were deleted and one failed with
            // that reason.
            return new BillHandleResult
            {
                Type = string.IsNullOrEmpty(result.Item3) ? MsgType.WithOk : MsgType.WithError,
                Message = string.IsNullOrEmpty(result.Item3) ? string.Format("删除成功{0}条", result.Item2) : string.Format("删除成功{0}条;\r\n失败{1}条,原因:{2}", result.Item2, result.Item1, result.Item3)
            };
        }
        /// <summary>
        /// 检测BOM编号是否重复
        /// </summary>
        /// <param name="code"></param>
        /// <param name="bomid"></param>
        /// <returns></returns>
        public bool CheckOrderBomCode(string code, int bomId)
        {
            DataTable dtBOM;
            // With bomId 0, any row with the code counts as a duplicate. Otherwise the BOM's own
            // row is excluded, so re-saving a BOM with its unchanged code passes.
            string sql = bomId == 0 ? "SELECT BomCode FROM dbo.Bas_OrderBomIndex WHERE BomCode=@BomCode" : "SELECT BomCode FROM dbo.Bas_OrderBomIndex WHERE BomCode=@BomCode AND BomID!=@bomid";
            using (IDbContext = _dbContextFactory.Create())
            {
                dtBOM = IDbContext.QueryDataTable(sql, bomId == 0 ? (object)new { BomCode = code } : new { BomCode = code, BomID = bomId });
            }
            // Returns true when the code is free (no row matched) and false when another BOM
            // already uses it.
            return dtBOM.Rows.Count > 0 ? false : true;
        }
      
        /// <summary>
        /// 加载产品信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        public BomDetailsInfo GetProductInfo(int pid, int bomId)
        {
            // Reads the detail row of pid inside the given order BOM, joined with its header,
            // product and base unit. The maker, reviser and auditor joins are left joins, so a
            // missing employee leaves that name null instead of dropping the row.
            string sql = "select bo.BomCode,bo.BomName,b.UserCode as PUserCode,b.FullName as PUserName,a.Qty,bo.BomVersion,bo.FixedTime,b.Standard,b.type\r\n                ,c.FullName as Unit,bo.Comment,bo.Explain,g.FullName as MakerName,h.FullName as ReviserName,i.FullName as AuditorName \r\n                from Bas_OrderBomDetail a inner join Bas_OrderBomIndex bo on a.BomID = bo.BomID \r\n                inner join Bas_PType b on b.pid = a.pid\r\n                inner join Bas_PType_Unit c on b.BaseUnitId = c.UId \r\n                left join Bas_Employee g on g.EID = bo.Maker\r\n                left join Bas_Employee h on h.EID = bo.Reviser\r\n                left join Bas_Employee i on i.EID = bo.Auditor where a.pid = @pid and a.BomID=@BomID";
            SqlDbParameters dbPars = new SqlDbParameters();

            dbPars.Add("@pid", pid);
            dbPars.Add("@BomID", bomId);
            using (IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.QueryFirstOrDefault<BomDetailsInfo>(sql, dbPars);
            }
        }
        /// <summary>
        /// 是否是BOM的半成品
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="bomId"></param>
        /// <returns></returns>
        public bool CheckProduct(int pid, int bomId)
        {
            // Matches detail rows whose parent is a detail row of pid in the same BOM, that is,
            // the direct children of that product; the result is read as a bool through
            // QueryFirstOrDefault.
            string sql = "select * from Bas_OrderBomDetail where BomID=@BomId and ParDetailID in(select DetailID from Bas_OrderBomDetail where BomID=@BomId and  PID = @pid)";
            SqlDbParameters dbPars = new SqlDbParameters();
            using (IDbContext = _dbContextFactory.Create())
            {
                dbPars.Add("@pid", pid);
                dbPars.Add("@BomID", bomId);
                return IDbContext.QueryFirstOrDefault<bool>(sql, dbPars);
            }
        }
        /// <summary>
        /// 审核/反审核 
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="status">0:反审核  ,1:审核</param>
        public BillHandleResult AuditOrReverseAudit(string bomIds, int status)
        {
            // Same tuple layout as Delete: failures, successes, failure text.
            Tuple<int, int, string> result;
            using (IDbContext = _dbContextFactory.Create())
            {
                // The audit runs inside its own transaction here; SaveCore calls the same helper
                // inside the save transaction instead.
                IDbContext.BeginTransaction();
                try
                {
                    result = AuditOrReverseAuditAll(bomIds, status);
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
            // status 0 selects the reverse-audit wording and any other value the audit wording.
            // Each has the same success-only or success-with-failures form as Delete.
            return new BillHandleResult
            {
                Type = string.IsNullOrEmpty(result.Item3) ? MsgType.WithOk : MsgType.WithError,
                Message = status == 0 ? (string.IsNullOrEmpty(result.Item3) ? string.Format("反审核成功{0}条", result.Item2) : string.Format("反审核成功{0}条;\r\n失败{1}条,原因:{2}", result.Item2, result.Item1, result.Item3)) : (string.IsNullOrEmpty(result.Item3) ? string.Format("审核成功{0}条", result.Item2) : string.Format("审核成功{0}条;\r\n失败{1}条,原因:{2}", result.Item2, result.Item1, result.Item3))
            };
        }
        /// <summary>
        /// GetBomType
        /// </summary>
        /// <returns></returns>
        public DataTable GetBomType()
        {
            // BomTypeID is aliased to bomcategory in the returned table.
            string sql = "SELECT BomTypeID AS bomcategory ,FullName FROM DBO.BAS_BOMTYPE";
            using (IDbContext = _dbContextFactory.Create())
            {
                return IDbContext.QueryDataTable(sql);
            }
        }

        /// <summary>
        /// 订单单据是否已经存在
        /// </summary>
        /// <returns></returns>
        public bool SaleOrderBillExists(long billNumberId, int id)
        {
            DataTable dtOrders;
            // Matches a line of BillType 300 by bill number and line id. Returns true when no such
            // line is found and false when it exists.
            string sql = "SELECT BillNumberID FROM  dbo.Bill_OrderBill WHERE BillType=300 AND BillNumberID=@billnumberid AND ID=@id";
            using (IDbContext = _dbContextFactory.Create())
            {
                dtOrders = IDbContext.QueryDataTable(sql, new { billnumberid = billNumberId, id = id });
            }
            return dtOrders.Rows.Count > 0 ? false : true;
        }

        /// <summary>
        /// 判断正确的BillNumberId是否存在
        /// </summary>
        /// <returns></returns>
        public bool SaleOrderIndexExists(long billNumberId)
        {
            DataTable dtOrders;
            // Checks the order header table instead of the lines. Returns true when no BillType
            // 300 header with this BillNumberID exists.
            string sql = "SELECT BillNumberID FROM  dbo.Bill_OrderIndex WHERE BillType=300 AND BillNumberID=@billnumberid ";
            using (IDbContext = _dbContextFactory.Create())
            {
                dtOrders = IDbContext.QueryDataTable(sql, new { billnumberid = billNumberId });
            }
            return dtOrders.Rows.Count > 0 ? false : true;
        }
        /// <summary>
        ///  判断正确的BillNumberId是否存在
        /// </summary>
        /// <returns></returns>
        public bool TaskBillExists(long billNumberId)
        {
            DataTable dtOrders;
            // Checks Bill_SelfMadeOrderIndex with BillType 701. Returns true when no such header
            // exists.
            string sql = "SELECT BillNumberID FROM  dbo.Bill_SelfMadeOrderIndex WHERE BillType=701 AND BillNumberID=@billnumberid ";
            using (IDbContext = _dbContextFactory.Create())
            {
                dtOrders = IDbContext.QueryDataTable(sql, new { billnumberid = billNumberId });
            }
            return dtOrders.Rows.Count > 0 ? false : true;
        }
        /// <summary>
        /// 领料单是否已经存在
        /// </summary>
        /// <returns></returns>
        public bool ReceiveBillExists(long billNumberId, int id)
        {
            DataTable dtOrders;
            // Matches on BillNumberID and BillType 705. Returns true when no row is found.
            string sql = "SELECT BillNumberID FROM  dbo.Bill_SelfMadeReceiveBill WHERE BillType=705 AND BillNumberID=@billnumberid";
            using (IDbContext = _dbContextFactory.Create())
            {
                dtOrders = IDbContext.QueryDataTable(sql, new { billnumberid = billNumberId, id = id });
            }
            return dtOrders.Rows.Count > 0 ? false : true;
        }

        /// <summary>
        ///  获取 产品信息
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            PtypeInfoDto infoDto;
            // Inner join to the base unit, so a product without a matching unit row yields no row
            // and FirstOrDefault returns null.
            string sql = "SELECT a.Standard, a.type, b.FullName AS ufullname, a.ItemTypeid,Iscombinationproduct FROM dbo.Bas_PType A JOIN dbo.Bas_PType_Unit b ON a.BaseUnitId=b.UId WHERE a.PID=@pid";
            SqlDbParameters dbPars = new SqlDbParameters();
            using (IDbContext = _dbContextFactory.Create())
            {
                dbPars.Add("@pid", pid);
                infoDto = IDbContext.Query<PtypeInfoDto>(sql, dbPars).FirstOrDefault();
            }
            return infoDto;
        }

        /// <summary>
        /// 判断bom明细树是否存在产品
        /// </summary>
        /// <param name="originalPid">原明细产品</param>
        /// <param name="bomId">bomId</param>
        /// <param name="changePid">要修改的产品</param>
        /// <param name="IsModify">是否修改</param>
        /// <returns></returns>
        public bool CheckBomTreePtype(int originalPid, int bomId, int changePid, bool IsModify)
        {
            DataTable dtTree;
            string condations = "";
            // temp1 starts at the detail row whose id equals originalPid and follows pardetailid
            // upward, collecting that row and its ancestors. The lever counter stops the recursion
            // after ten steps above the start.
            string parentTree = $@"with temp1 as (
                        select pardetailid, detailid, id, pid,0 as lever  from Bas_OrderBomDetail where bomid = @bomId and id = @originalPid
                        union all
                        select a.pardetailid,a.detailid,a.id,a.pid,temp1.lever + 1 as lever  from Bas_OrderBomDetail a 
                        inner join temp1 on a.detailid = temp1.pardetailid
                        where a.bomid = @bomId   and temp1.lever < 10
                    ), ";
            // When modifying, temp also walks downward from the same row through its children.
            // Both sets then exclude the starting row itself, so the product being replaced does
            // not match itself.
            if (IsModify)
            {
                parentTree += @"
                      temp as (
                        select pardetailid, detailid, id, pid,0 as lever from Bas_OrderBomDetail where bomid = @bomId and id = @originalPid
                        union all
                        select a.pardetailid,a.detailid,a.id,a.pid,temp.lever + 1 as lever from Bas_OrderBomDetail a
                        inner  join temp on a.pardetailid = temp.detailid
                        where a.bomid = @bomId  and temp.lever < 10
                    ),";
                condations = " where id != @originalPid ";
            }
            parentTree += $@"          
                    result as(
                    select * from temp1 {condations} ";
            // UNION joins the ancestor and descendant sets and drops duplicate rows.
            if (IsModify)
            {
                parentTree += $@" union 
                     select * from temp {condations} ";
            }
            // Any collected row whose pid equals changePid is a hit. Example with detail rows for
            // products A > B > C and originalPid naming B's row: on insert the set is B and A, on
            // modify it is A and C. So changePid A returns true in both cases, and B only on
            // insert.
            parentTree += @" )
                    select top 1 pid from result where pid = @changePid ";

            SqlDbParameters dbPars = new SqlDbParameters();
            using (IDbContext = _dbContextFactory.Create())
            {
                dbPars.Add("@originalPid", originalPid);
                dbPars.Add("@bomId", bomId);
                dbPars.Add("@changePid", changePid);
                dtTree = IDbContext.QueryDataTable(parentTree, dbPars);
            }
            // True when changePid already sits on the checked path.
            return dtTree.Rows.Count > 0;
        }

        /// <summary>
        /// 获取bom最大编号
        /// </summary>
        /// <returns></returns>
        public string GetMaxBomCode()
        {
            // Picks the greatest code by string order, not numeric order, and then increments it.
            string sql = "select top 1 bomcode from Bas_OrderBomIndex order by bomcode desc";
            string maxCode = "";
            using (IDbContext = _dbContextFactory.Create())
            {
                maxCode = IDbContext.ExecuteScalar<string>(sql);
            }
            // When the query returns null, the first code OB00000001 is returned instead.
            if (maxCode != null)
            {
                return this.AutoNumber(maxCode);
            }
            return "OB00000001";
        }

        /// <summary>
        /// Increments the trailing digits of a code as a decimal counter and keeps any prefix. For
        /// example, OB00000001 becomes OB00000002 and OB09 becomes OB10.
        /// </summary>
        private string AutoNumber(string value)
        {
            char[] chars = value.ToCharArray();
            // Works on the reversed characters, so index 0 is the last character and carries move
            // toward the prefix.
            List<char> list = chars.Reverse().ToList();
            int num = -1;
            for (int i = 0; i < list.Count; i++)
            {
                // '0' to '9' come directly before ':' in the character table, so this test accepts
                // exactly the ten digits.
                if (list[i] >= '0' && list[i] < ':')
                {
                    // A 9 becomes 0 and carries to the next character. If that 9 was the first
                    // character of the whole code, a 1 is inserted past it, so 99 becomes 100.
                    if (list[i] == '9')
                    {
                        list[i] = '0';
                        if (list.Count == i + 1)
                            num = i + 1;
                    }
                    else
                    {
                        // A digit below 9 is raised by one and ends the carry.
                        list[i] = Convert.ToChar(((int)list[i] + 1));
                        break;
                    }
                }
                else
                {
                    // The first non-digit ends the number. Reaching it with i above 0 means every
                    // digit before it was a 9, so a 1 is inserted there and OB99 becomes OB100. If
                    // the code ends in a non-digit (i is 0), it is returned unchanged.
                    if (i > 0)
                        num = i;
                    break;
                }
            }
            // num stays -1 when the increment finished without running out of digits.
            if (num > 0)
            {
                list.Insert(num, '1');
            }
            // Reversing again restores the original order before the characters are joined into
            // the new code.
            list.Reverse();
            return string.Join("", list);
        }

        /// <summary>
        /// BOM审核或反审核 (启动事务)
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private Tuple<int, int, string> AuditOrReverseAuditAll(string bomIds, int status)
        {
          
            // The ids travel as one string to the batch procedure; ErrorCount, RightCount and
            // error are output parameters read after it runs.
            var dynParms = new SqlDbParameters();

            dynParms.Add("@bomIds", bomIds);
            dynParms.Add("@status", status);
            // The current session employee is recorded as auditor.
            dynParms.Add("@Auditor", SessionManager.EID);
            dynParms.Add("@ErrorCount", 0, DbType.Int32, ParameterDirection.Output);
            dynParms.Add("@RightCount", 0, DbType.Int32, ParameterDirection.Output);
            dynParms.Add("@error", "", DbType.String, ParameterDirection.Output);
            // The audit time is sent as a date-only yyyy-MM-dd string.
            dynParms.Add("@AuditTime", DateTime.Now.ToString("yyyy-MM-dd"));
            try
            {
               
                //启动存储过程
                IDbContext.ExecuteReturnValueProcedure("Gp_BatchAuditOrReverseOrderBom", dynParms, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                // Procedure errors are logged and passed to BillHandleResultException.ThrowError;
                // the public callers catch BillHandleResultException to roll back.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

            // Output values are read from the parameter collection after the call: Item1 failures,
            // Item2 successes, Item3 failure text.
            int count1 = dynParms.Get<int>("@ErrorCount");
            int count2 = dynParms.Get<int>("@RightCount");
            string msg = dynParms.Get<string>("@error");
            return new Tuple<int, int, string>(count1, count2, msg);
        }


        /// <summary>
        /// Deletes a comma-separated id list in the open transaction, writing the deletion log
        /// through the same context before the batch procedure runs.
        /// </summary>
        private Tuple<int, int, string> DeleteAll(string bomIds)
        {
            var dynParms = new SqlDbParameters();

            dynParms.Add("@bomIds", bomIds);
            dynParms.Add("@ErrorCount", 0, DbType.Int32, ParameterDirection.Output);
            dynParms.Add("@RightCount", 0, DbType.Int32, ParameterDirection.Output);
            dynParms.Add("@error", "", DbType.String, ParameterDirection.Output);

            try
            {
                // Each part is parsed with int.Parse, so "12,15" gives [12, 15]. A blank or
                // non-numeric part throws inside the try and is handled like a procedure error.
                RecordOrderBomDeletedLog(bomIds.Split(',').Select(a => { return int.Parse(a); }).ToList());
                //启动存储过程
                IDbContext.ExecuteReturnValueProcedure("Gp_BatchDeleteOrderBom", dynParms, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }

            // Same output layout as AuditOrReverseAuditAll.
            int count1 = dynParms.Get<int>("@ErrorCount");
            int count2 = dynParms.Get<int>("@RightCount");
            string msg = dynParms.Get<string>("@error");
            return new Tuple<int, int, string>(count1, count2, msg);
        }


        /// <summary>
        /// BOM新增或修改 (启动事务)
        /// </summary>
        private void SaveCore()
        {
            //初始化通用业务
            BaseUtil = new BaseDomainService(IDbContext);

            // IndexSave runs first because it may create, zero or keep BomId. The detail, side
            // product, procedure and custom column saves all use the resulting value.
            IndexSave();

            // Details go before side products and procedures; each step writes its own table
            // through the same transaction.
            DetailSave();

            SideProductSave();

            ProcedureSave();

            //自定义字段保存
            BaseUtil.BomCustomColumnsSave(Entity.BomId, 1, Entity.UserDefineIndex, Entity.UserDefineDetail, Entity.UserDefineSideProducts, Entity.UserDefineProcedures);

            //根据是保存还是审核判断是否需要审核
            if (Entity.SaveOrAudit == 1)
            {
                // With SaveOrAudit 1, the audit runs in the same transaction: IfAudit true sends
                // status 1, false sends 0. Any failure count or error text raises an error, so
                // Save rolls back the whole save, not only the audit.
                Tuple<int, int, string> auditRes = AuditOrReverseAuditAll(Entity.BomId.ToString(), Convert.ToInt32(Entity.IfAudit));
                if (auditRes.Item1 > 0 || !string.IsNullOrEmpty(auditRes.Item3))
                    BillHandleResultException.ThrowError(true, auditRes.Item3);
                Entity.IfAudit = Entity.IfAudit;
            }
        }
        /// <summary>
        /// 保存明细
        /// </summary>
        private void DetailSave()
        {
            // Each name becomes a column of the table sent to the procedure. Columns added by name
            // alone are string typed, so values are held as strings. Column lookups by name ignore
            // case, so the ParDetailID and DetailID writes below reach the ParDetailId and
            // DetailId columns.
            string[] detailCols = new string[] { "BomId", "Pid", "ProcedureID", "Qty", "LossRate", "RequireQty", "Level", "ParDetailId", "DetailId", "Remark", "FromBomType", "FromBomID", "FromBomDetailID", "ParRate" };
            /*
            创建table
            */
            DataTable dtTree = new DataTable();
            foreach (var col in detailCols)
            {
                dtTree.Columns.Add(col);
            }
            /*
             将数据存储到table中
             */
            foreach (var detail in Entity.Details)
            {
                // One row per entity detail, stamped with the current BomId, which may have just
                // been set by IndexSave.
                DataRow drNew = dtTree.NewRow();
                drNew["BomId"] = Entity.BomId;

                drNew["Pid"] = detail.Pid;
                drNew["ProcedureID"] = detail.ProcedureID;
                drNew["Qty"] = detail.Qty;
                drNew["LossRate"] = detail.LossRate;
                drNew["RequireQty"] = detail.RequireQty;
                drNew["Level"] = detail.Level;
                drNew["ParDetailID"] = detail.ParDetailId;
                drNew["DetailID"] = detail.DetailId;
                drNew["Remark"] = detail.Remark;
                drNew["FromBomType"] = detail.FromBomType;
                drNew["FromBomID"] = detail.FromBomID;
                drNew["FromBomDetailID"] = detail.FromBomDetailID;
                drNew["ParRate"] = detail.ParRate;
                dtTree.Rows.Add(drNew);
            }
            try
            {
                SqlDbParameters dbpars = new SqlDbParameters();
                dbpars.Add("@detail", dtTree);
                dbpars.Add("@bomid", Entity.BomId);
                // All rows go to the procedure in one call as @detail with the BOM id, inside the
                // open transaction.
                IDbContext.Execute("Gp_InsertOrderBomDetailDT", dbpars, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }
        /// <summary>
        /// 保存副产品
        /// </summary>
        private void SideProductSave()
        {
            // Side product columns; their order and names follow this array.
            string[] detailCols = new string[] { "BomId", "Pid", "Qty", "ShareRate", "ShowOrder", "Remarks" };
            /*
            创建table
            */
            DataTable dtTree = new DataTable();
            // ShowOrder numbers side products from 1 in list order, regardless of any order value
            // on the entity rows.
            var i = 1;
            foreach (var col in detailCols)
            {
                dtTree.Columns.Add(col);
            }
            /*
             将数据存储到table中
             */
            foreach (var detail in Entity.SideProducts)
            {
                DataRow drNew = dtTree.NewRow();
                drNew["BomId"] = Entity.BomId;

                drNew["Pid"] = detail.PID;
                drNew["Qty"] = detail.Qty;
                drNew["ShareRate"] = detail.ShareRate;
                drNew["ShowOrder"] = i++;
                drNew["Remarks"] = detail.Remarks;
                dtTree.Rows.Add(drNew);
            }
            try
            {
                SqlDbParameters dbpars = new SqlDbParameters();
                dbpars.Add("@detail", dtTree);
                dbpars.Add("@bomid", Entity.BomId);
                // Sent the same way as the details, with the same error handling.
                IDbContext.Execute("Gp_InsertOrderBomSideProductDT", dbpars, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存工序
        /// </summary>
        private void ProcedureSave()
        {
            // Procedure columns. Unlike the other tables, the row Id is carried along and BomId
            // comes from the entity header.
            string[] detailCols = new string[] { "Id", "BomId", "ProcedureID", "NextProcedureID", "WorkGroupID", "WID", "PricingType", "Salary", "SalaryHor", "AllowOverMove", "EID", "EquipmentID", "FileGuid", "ShowOrder", "Remarks" };
            /*
            创建table
            */
            DataTable dtTree = new DataTable();
            foreach (var col in detailCols)
            {
                dtTree.Columns.Add(col);
            }
            /*
             将数据存储到table中
             */
            foreach (var detail in Entity.Procedures)
            {
                DataRow drNew = dtTree.NewRow();
                drNew["Id"] = detail.Id;
                drNew["BomId"] = Entity.BomId;
                drNew["ProcedureID"] = detail.ProcedureID;
                drNew["NextProcedureID"] = detail.NextProcedureID;
                drNew["WorkGroupID"] = detail.WorkGroupID;
                drNew["WID"] = detail.WID;
                drNew["PricingType"] = detail.PricingType;
                drNew["Salary"] = detail.Salary;
                drNew["SalaryHor"] = detail.SalaryHor;
                drNew["AllowOverMove"] = detail.AllowOverMove;
                drNew["EID"] = detail.EID;
                drNew["EquipmentID"] = detail.EquipmentID;
                drNew["FileGuid"] = detail.FileGuid;
                // ShowOrder is the zero-based __RowIndex plus one, so the first grid row gets 1.
                drNew["ShowOrder"] = detail.__RowIndex + 1;
                drNew["Remarks"] = detail.Remarks;
                dtTree.Rows.Add(drNew);
            }
            try
            {
                SqlDbParameters dbpars = new SqlDbParameters();
                dbpars.Add("@detail", dtTree);
                dbpars.Add("@bomid", Entity.BomId);
                IDbContext.Execute("Gp_InsertOrderBomProcedureDT", dbpars, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }

        /// <summary>
        /// 保存主档
        /// </summary>
        private void IndexSave()
        {
            // A new header is inserted only when BomId is not positive and there is more than one
            // detail row; the new id comes back in @returnValue.
            if (Entity.BomId <= 0 && Entity.Details.Count > 1)
            {
                int returnValue = 0;
                try
                {
                    SqlDbParameters dbpars = new SqlDbParameters();
                    dbpars.Add("@BomCode", Entity.BomCode);
                    dbpars.Add("@BomName", Entity.BomName);
                    dbpars.Add("@BomVersion", Entity.BomVersion);
                    dbpars.Add("@FixedTime", Entity.FixedTime);
                    dbpars.Add("@Comment", Entity.Comment);
                    dbpars.Add("@Explain", Entity.Explain);
                    dbpars.Add("@Maker", SessionManager.EID);
                    dbpars.Add("@BillDate", Entity.BillDate);
                    dbpars.Add("@CreateDate", DateTime.Now.ToString("yyyy-MM-dd"));
                    dbpars.Add("@OrderBillNumberID", Entity.OrderBillNumberId);
                    dbpars.Add("@OrderBillType", Entity.OrderBillType);
                    dbpars.Add("@OrderBillID", Entity.OrderBillId);
                    dbpars.Add("@FromBomID", Entity.FromBomID);
                    dbpars.Add("@FromBomType", Entity.FromBomType);
                    dbpars.Add("@ProcedureType", Entity.ProcedureType);
                    dbpars.Add("@IfPNodeShowAll", Entity.IfPNodeShowAll);
                    dbpars.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    IDbContext.Execute("GP_InsertOrderBomIndex", dbpars, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = dbpars.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                // The returned id becomes Entity.BomId, which the detail, side product, procedure
                // and attachment steps then use.
                Entity.BomId = returnValue;
            }
            else if (Entity.Details.Count == 0)
            {
                // With no detail rows, the header is removed through Gp_DeleteOrderBom and BomId
                // is reset to 0, so the later steps and the result carry 0. This call has no try
                // block, so a failure reaches Save as a plain exception and is rethrown after
                // rollback.
                SqlDbParameters dbpars = new SqlDbParameters();
                dbpars.Add("@bomid", Entity.BomId);
                dbpars.Add("@msg", "", DbType.String, ParameterDirection.Output);
                dbpars.Add("@index", 1);
                IDbContext.Execute("Gp_DeleteOrderBom", dbpars, IDbContext.Transaction, null, CommandType.StoredProcedure);
                Entity.BomId = 0;
            }
            else
            {
                // Every other case updates the header by BomId, recording the current employee as
                // reviser and today's date as the update time.
                try
                {
                    SqlDbParameters dbpars = new SqlDbParameters();
                    dbpars.Add("@bomid", Entity.BomId);
                    dbpars.Add("@BomCode", Entity.BomCode);
                    dbpars.Add("@BomName", Entity.BomName);
                    dbpars.Add("@BomVersion", Entity.BomVersion);
                    dbpars.Add("@FixedTime", Entity.FixedTime);
                    dbpars.Add("@Comment", Entity.Comment);
                    dbpars.Add("@Explain", Entity.Explain);
                    dbpars.Add("@Reviser", SessionManager.EID);
                    dbpars.Add("@LastUpdateTime", DateTime.Now.ToString("yyyy-MM-dd"));
                    dbpars.Add("@FromBomID", Entity.FromBomID);
                    dbpars.Add("@FromBomType", Entity.FromBomType);
                    dbpars.Add("@ProcedureType", Entity.ProcedureType);
                    dbpars.Add("@IfPNodeShowAll", Entity.IfPNodeShowAll);
                    dbpars.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("GP_UpdateOrderBomIndex", dbpars, IDbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
            }
        }

        /// <summary>
        ///  获取最前或最后单据data
        /// </summary>
        /// <param name="bomId"></param>
        /// <param name="id"></param>
        /// <param name="flag"></param>
        /// <param name="pageparams"></param>
        /// <returns></returns>
        public DataTable GetLastOrNextBillInfo(int bomId, long id, int flag, object pageparams)
        {
            // Filter values are pulled from pageparams by name, and IfAudit is read as an int. The
            // operator, BOM id, flag and id go to the procedure, which chooses the record to
            // return.
            DataTable dt = new DataTable();
            SqlDbParameters dbpars = new SqlDbParameters();
            dbpars.Add("@OperatorID", SessionManager.EID);
            dbpars.Add("@bomId", bomId);
            dbpars.Add("@flag", flag);
            dbpars.Add("@billcode", pageparams.GetStringValue("BillCode"));
            dbpars.Add("@bomcode", pageparams.GetStringValue("BomCode"));
            dbpars.Add("@bomname", pageparams.GetStringValue("BomName"));
            dbpars.Add("@bomcomment", pageparams.GetStringValue("BomComment"));
            dbpars.Add("@startdate", pageparams.GetStringValue("StartDate"));
            dbpars.Add("@enddate", pageparams.GetStringValue("EndDate"));
            dbpars.Add("@ifaudit", pageparams.GetIntValue("IfAudit"));
            dbpars.Add("@id", id);
            using (IDbContext = _dbContextFactory.Create())
            {
                dt = IDbContext.QueryDataTable("GP_GetLastOrNextOrderBomInfo", dbpars, null, null, CommandType.StoredProcedure, true);
            }
            return dt;
        }

        /// <summary>
        /// Links attachments uploaded under the entity's BaseGuid to the BOM id in the file table,
        /// and in its log table where the match is on fileguid. It then sets withfile on the header
        /// to 1 if any attachment with basetype 3 points to this BOM, and to 0 otherwise.
        /// </summary>
        private void SaveFiles(string guid, int bomid)
        {
            IDbContext.Execute("UPDATE Bas_AttachFiles SET baseid=@bomid WHERE baseguid=@guid", new { bomid = bomid, guid = guid }, IDbContext.Transaction);
            IDbContext.Execute("UPDATE Bas_AttachFiles_LOG SET baseid=@bomid WHERE fileguid=@guid", new { bomid = bomid, guid = guid }, IDbContext.Transaction);
            IDbContext.Execute(@"update Bas_OrderBomIndex Set withfile=isnull((select top 1 1 from Bas_AttachFiles where baseid=Bas_OrderBomIndex.bomid and basetype=3),0) where bomid=@bomid", new { bomid = bomid }, IDbContext.Transaction);
        }

        /// <summary>
        /// Logs a Deleted operation with code 1 for each id, passing the current context so the log
        /// is written on the same connection as the deletion.
        /// </summary>
        private void RecordOrderBomDeletedLog(List<int> bomids)
        {
            BomOperationLogHandler.RecordBillOperationLog(bomids, 1, BomOperationType.Deleted, IDbContext);
        }
    }
}
