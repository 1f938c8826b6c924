/*
 * Saves, loads, audits, deletes and checks invoice bills, picking helper objects from the bill's
 * make-out mode. writeBackInvoke picks an IInvoiceBillWriteBack that adds or subtracts invoiced
 * amounts on the source bills. DetailsInvoke picks an IInvoiceBillDetails that loads and saves the
 * detail rows for that mode. Save first reverses the earlier write-back, then writes the header
 * through InvoiceBillIndex, saves the details, adds the write-back again and last recomputes
 * totals. The check methods return a ResultOutput with Code "ERROR" for the first problem found,
 * or null when none, and every query run directly here passes the context's current Transaction.
 */
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    /// <summary>
    /// 发票的领域
    /// </summary>
    public class InvoiceBillDomainService : IInvoiceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Helper for the header row, made once per service instance; Save and BatchGenerateInvoice
        /// use it to insert or update the header, and Save uses it to recompute totals.
        /// </summary>
        private InvoiceBillIndex billIndexUtils;

        #region 属性
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes { get; set; } = BillType.NOT_VCHTYPE;
        #endregion

        public InvoiceBillDomainService()
        {
            billIndexUtils = new InvoiceBillIndex();
        }

        /// <summary>
        /// 改变开具方式时归还累计数
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private bool ChangeMakeOutMode_substractHistoryDetails(InvoiceBillConfiguration config)
        {
            var entity = config.Entity;
            // A bill not yet stored has no earlier version to compare with, so no mode change is
            // reported and Save does the reversal itself.
            if (entity.BillNumberID <= 0) return false;
            // Loads the stored header and its details through Query, so the reversal below works
            // from what was written before, not from the edited values.
            var entityHistroy = Query(config.IDbContext, new BillIndexEntity(entity.BillType.ToBillType(), entity.BillNumberID));
            if (entityHistroy.MakeOutMode != entity.MakeOutMode)
            {
                // The configuration is built from the stored entity so writeBackInvoke picks the
                // old mode's write-back. For example, stored mode BillIndex and new mode
                // BillDetail gives InvoiceBillWriteBackToBillIndex here, which subtracts the
                // amounts from the place they were first added.
                var orgConfig = new InvoiceBillConfiguration(config.IDbContext, entityHistroy);
                var writeBack = writeBackInvoke(orgConfig);
                // Reversal with the flag true, the same value Save uses; Auditor passes false when
                // un-auditing.
                writeBack.Substract(true);
                return true;
            }
            return false;
        }

        public BillHandleResult Save(IDbContext dbContext, Bill_InvoiceIndex_Entity domainEntity)
        {
            // The configuration carries the context and entity; both helper factories choose their
            // strategy from its MakeOutMode, here the new, edited mode.
            InvoiceBillConfiguration config = new InvoiceBillConfiguration(dbContext, domainEntity);
            // Must run before any header or detail write, so the stored version it reads is still
            // the old one.
            var changeMakeOutMode = ChangeMakeOutMode_substractHistoryDetails(config);
            IInvoiceBillWriteBack writeBackIfs = writeBackInvoke(config);
            //如果没有改变开具方式
            if (!changeMakeOutMode)
            {
                // With an unchanged mode, the current write-back undoes the amounts it added last
                // time. When the mode changed, the old mode's helper already did this, and
                // subtracting again here would remove the amounts twice.
                writeBackIfs.Substract(true);
            }
            //方式一个结构，两套数据
            IInvoiceBillDetails detailsIfs = DetailsInvoke(config);
            // Called before the header insert or update, so it sees the BillNumberID exactly as
            // the caller sent it, 0 or less for a new bill.
            detailsIfs.ChangeMakeOutMode_ClearDetails(domainEntity);

            // New bill: reviser and last update time are reset, the current time of day is added
            // to BillTime, and the key returned by Insert is stored on the entity, so the detail
            // save, write-back and total update that follow all use the new key.
            if (domainEntity.BillNumberID <= 0)
            {
                domainEntity.Reviser = 0;
                domainEntity.LastUpdateTime = null;
                domainEntity.BillTime = domainEntity.BillTime.ToDayAppendNowTime();
                domainEntity.BillNumberID = billIndexUtils.Insert(dbContext, domainEntity);
            }
            else
            {
                billIndexUtils.Update(dbContext, domainEntity);
            }
            // Details are saved only after the header has a BillNumberID to reference.
            var info = detailsIfs.Save();

            //执行开具方式
            writeBackIfs.Add();
            //最后执行合计金额
            billIndexUtils.TotalMoneyUpdate(dbContext, domainEntity);
            // The message carries the BillCode, and BillNumberid returns the key, which is new for
            // a first save.
            return new BillHandleResult
            {
                BillNumberid = domainEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", domainEntity.BillCode)
            };
        }
        #region 处理开具方式
        /// <summary>
        /// BillIndex mode writes back at header level and BillDetail at product-detail level. Every
        /// other mode, BillInput included, gets NullInvoiceBillWriteBack, so callers never receive
        /// null and need no mode check.
        /// </summary>
        private IInvoiceBillWriteBack writeBackInvoke(InvoiceBillConfiguration config)
        {
            var makeOutMode = config.MakeOutMode;
            if (makeOutMode == Invoice_MakeOutMode.BillIndex)
            {
                return new InvoiceBillWriteBackToBillIndex(config);
            }
            else if (makeOutMode == Invoice_MakeOutMode.BillDetail)
            {
                return new InvoiceBillWriteBackToPtype(config);
            }
            return new NullInvoiceBillWriteBack();
        }
        #endregion
        #region 保存明细，删除，更新
        /// <summary>
        /// Each of the three known modes has its own detail set and other modes get a null object.
        /// BillInput therefore has details to store but no write-back.
        /// </summary>
        private IInvoiceBillDetails DetailsInvoke(InvoiceBillConfiguration config)
        {
            var makeOutMode = config.MakeOutMode;
            if (makeOutMode == Invoice_MakeOutMode.BillInput)
            {
                return new InvoiceBillWithHandMade(config);
            }
            else if (makeOutMode == Invoice_MakeOutMode.BillDetail)
            {
                return new InvoiceBillWithPtypeDetails(config);
            }
            else if (makeOutMode == Invoice_MakeOutMode.BillIndex)
            {
                return new InvoiceBillWithIndex(config);
            }
            return new NullInvoiceBillDetails();
        }
        #endregion
        public Bill_InvoiceIndex_Entity Query(IDbContext dbContext, IBillIndexEntity sourceBill)
        {
            // Returns null for a null source, a key of 0 or less, a type of 0 or less, or no
            // matching header.
            if (sourceBill == null || sourceBill.BillNumberID <= 0 || sourceBill.BillType <= 0) return null;
            // Both predicates are joined with AND, so the header must match bill number and bill
            // type together.
            PredicateGroup pg = new PredicateGroup { Operator = GroupOperator.And, Predicates = new List<IPredicate>() };
            pg.Predicates.Add(Predicates.Field<Bill_InvoiceIndex_Entity>(f => f.BillNumberID, Operator.Eq, sourceBill.BillNumberID));
            pg.Predicates.Add(Predicates.Field<Bill_InvoiceIndex_Entity>(f => f.BillType, Operator.Eq, sourceBill.BillType));
            // An unbuffered read with FirstOrDefault stops after the first matching row.
            var entity = dbContext.GetList<Bill_InvoiceIndex_Entity>(pg, transaction: dbContext.Transaction, buffered: false).FirstOrDefault();
            if (entity == null) return null;
            var config = new InvoiceBillConfiguration(dbContext, entity);
            // The detail helper is chosen from the stored mode, not from any caller value, so the
            // details loaded match how the bill was saved.
            IInvoiceBillDetails detailsIfs = DetailsInvoke(config);
            // Fills the detail collections on the same entity that is returned.
            detailsIfs.QueryDetails(entity);
            return entity;
        }

        /// <summary>
        /// 检测源单明细是否存在
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultOutput CheckSourceDetailIfExists(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@billnumberid", entity.BillNumberID);
            string sql = @" SELECT ISNULL(MIN(a.ShowOrder)+1,-1) showorder
                            FROM
                            (
	                            SELECT a.ShowOrder FROM  Bill_Invoice_PType a
	                            WHERE a.BillNumberID=@BillNumberID AND a.FromBillType=11 AND 
	                            NOT EXISTS(
		                            SELECT b.BillNumberId
		                            FROM Bill_SaleBill b
		                            WHERE a.FromBillNumberID=b.BillNumberId AND a.FromBillType=b.BillType AND a.FromBillID=b.ID
	                            )            
	                            UNION ALL
	                            SELECT a.ShowOrder FROM  Bill_Invoice_PType a
	                            WHERE a.BillNumberID=@BillNumberID AND a.FromBillType=34 AND 
	                            NOT EXISTS(
		                            SELECT b.BillNumberId
		                            FROM Bill_BuyBill b
		                            WHERE a.FromBillNumberID=b.BillNumberId AND a.FromBillType=b.BillType AND a.FromBillID=b.ID
	                            )
                            ) a";
            var result = dbContext.SelectFirstRow(sql, sqlParameters, dbTransaction: dbContext.Transaction, commandType: System.Data.CommandType.Text);
            // SelectFirstRow returns a row even when nothing is missing, so a row number of -1
            // means every reference resolves and null is returned.
            if (result == null) return null;
            // The value is read as text, so the no-problem case is tested against the string "-1",
            // not a number.
            string showorder = result.GetValue<string>("showorder", "");
            if (showorder == "-1") return null;
            return new ResultOutput { Code = "ERROR", Msg = string.Concat(string.Format("单据编号为【{0}】的发票单据,第【", entity.BillCode), showorder, "】明细中引用的单据/单据明细已不存在！") };
        }

        /// <summary>
        /// 检查源单是否存在
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultOutput CheckSourceIndexIfExists(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@billnumberid", entity.BillNumberID);
            // Same shape as the detail check, but it matches only bill number and type against the
            // sale and purchase header tables. A deleted line inside a source bill that still
            // exists passes this check.
            string sql = @"SELECT ISNULL(MIN(a.ShowOrder)+1,-1) showorder
                            FROM
                            (
	                            SELECT a.ShowOrder FROM  Bill_Invoice_PType a
	                            WHERE a.BillNumberID=@BillNumberID AND a.FromBillType=11 AND 
	                            NOT EXISTS(
		                            SELECT b.BillNumberId
		                            FROM Bill_SaleIndex b
		                            WHERE a.FromBillNumberID=b.BillNumberId AND a.FromBillType=b.BillType
	                            )            
	                            UNION ALL
	                            SELECT a.ShowOrder FROM  Bill_Invoice_PType a
	                            WHERE a.BillNumberID=@BillNumberID AND a.FromBillType=34 AND 
	                            NOT EXISTS(
		                            SELECT b.BillNumberId
		                            FROM Bill_BuyIndex b
		                            WHERE a.FromBillNumberID=b.BillNumberId AND a.FromBillType=b.BillType
	                            )
                            ) a";
            var result = dbContext.SelectFirstRow(sql, sqlParameters, dbTransaction: dbContext.Transaction, commandType: System.Data.CommandType.Text);
            if (result == null) return null;
            string showorder = result.GetValue<string>("showorder", "");
            if (showorder == "-1") return null;
            return new ResultOutput { Code = "ERROR", Msg = string.Concat(string.Format("单据编号为【{0}】的发票单据,第【", entity.BillCode), showorder, "】明细中引用的源单已不存在！") };
        }
        /// <summary>
        /// 发票引单时检查源单是否已停开
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private ResultOutput CheckSourceBillIsStop(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            // Three lists of SQL fragments are built, one of each kind per referenced source. They
            // cover the source bill existing, the source being stopped for invoicing, and a
            // settlement unit or currency that differs. They run in that order, and the first
            // failure is returned.
            IList<string> sqls = new List<string>();
            IList<string> checkhead = new List<string>();
            IList<string> exists = new List<string>();
            // Null detail collections count as empty, so a bill without details runs no queries
            // and returns null.
            var details = entity.Details ?? new List<Bill_InvoiceBill_Entity>();
            details.ToList().ForEach(action =>
            {
                string indexTable = BillTypeOfTable.GetIndexTable(action.FromBillType.ToBillType());
                // Rows whose source type has no header table are left out of all three checks.
                if (!string.IsNullOrWhiteSpace(indexTable))
                {
                    // The stop fragment uses a constant row index of 0; only the billcode of a
                    // stopped source is shown in the message.
                    sqls.Add($" SELECT 0 rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = { action.FromBillType} AND isinvoicestop = 1");
                    // Matches when the source's BID or CID differs from the invoice's; the row
                    // index is ShowOrder plus one for the message.
                    checkhead.Add($" SELECT {action.ShowOrder + 1} as rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = { action.FromBillType} AND (bid<>{entity.BID} OR  cid<>{entity.CID})");
                    // Here the existence count is taken on the source header. Red-word and draft
                    // bills count as missing, so a count of 0 means the row fails.
                    exists.Add($" SELECT count(1) as rcount, {action.ShowOrder + 1} as rowindex FROM [{indexTable}]  WHERE redword=0 AND draft=0 AND billnumberid = {action.FromBillNumberID} AND billtype = { action.FromBillType}  ");
                }
            });
            // Source types whose line rows are kept in the second detail table, so a different
            // table lookup is needed.
            var Detail2Table = new List<BillType> { BillType.NEW_TC_BILL_VCHTYPE, BillType.PICKBILL_VCHTYPE };
            var details1 = entity.PtypeDetails ?? new List<Bill_Invoice_PType_Entity>();
            details1.ToList().ForEach(action =>
            {
                string indexTable = BillTypeOfTable.GetIndexTable(action.FromBillType.ToBillType());
                var billtype = action.FromBillType.ToBillType();
                //销售提成单明细，销售拣货单明细“!!存储结构的差异化！！”
                var detailTable = Detail2Table.IndexOf(action.FromBillType.ToBillType()) >= 0 ? BillTypeOfTable.GetDetailTable2(billtype) : BillTypeOfTable.GetDetailTable(billtype);
                if (!string.IsNullOrWhiteSpace(indexTable))
                {
                    sqls.Add($" SELECT 0 rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = { action.FromBillType} AND isinvoicestop = 1");
                    checkhead.Add($" SELECT {action.ShowOrder + 1} as rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = { action.FromBillType} AND (bid<>{entity.BID} OR  cid<>{entity.CID})");

                    // Product rows are checked down to the exact source line through FromBillID,
                    // not only the source header.
                    exists.Add($" SELECT count(1) as rcount, {action.ShowOrder + 1} as rowindex FROM [{detailTable}]  a  WHERE a.redword=0 AND a.draft=0 AND  a.billnumberid = {action.FromBillNumberID} AND a.billtype = { action.FromBillType} AND a.ID={action.FromBillID} ");
                }
            });
            //检查单据明细是否存在
            if (exists.Count > 0)
            {
                // The fragments are wrapped and filtered to rcount=0, and TOP 1 takes one failing
                // line. For example, fragment results (1,1) and (0,3) leave only the row with
                // rowindex 3. No ORDER BY is given, so which failing line is shown is not fixed.
                StringBuilder sbexists = new StringBuilder();
                sbexists.Append(" SELECT TOP 1 * FROM ( ");
                sbexists.Append(string.Join(" UNION ALL ", exists));
                sbexists.Append(" ) as dt WHERE dt.rcount=0 ");
                var resulte = dbContext.SelectFirstRow(sbexists.ToString(), null, dbTransaction: dbContext.Transaction, commandType: System.Data.CommandType.Text);
                if (resulte != null)
                {
                    int rowindex = resulte.GetValue<int>("rowindex", -1);
                    // A missing column reads as -1 and is then ignored.
                    if (rowindex >= 0)
                    {
                        return new ResultOutput { Code = "ERROR", Msg = $"发票【{entity.BillCode}】单据第{rowindex}行表体引用的源单或源单明细不存在！" };
                    }
                }
            }

            if (sqls.Count > 0)
            {
                // UNION, not UNION ALL, merges duplicate rows, so many details that point to one
                // stopped source give a single row.
                string strsqlUnionAll = string.Join(" UNION ", sqls);
                StringBuilder sb = new StringBuilder();
                sb.Append($"SELECT TOP 1 billcode FROM({strsqlUnionAll}) as dt");
                var result = dbContext.SelectFirstRow(sb.ToString(), null, dbTransaction: dbContext.Transaction, commandType: System.Data.CommandType.Text);
                if (result != null)
                {
                    string billcode = result.GetValue<string>("billcode", "");
                    return new ResultOutput { Code = "ERROR", Msg = $"单据编号为【{entity.BillCode}】的发票单据,明细中引用的源单【{billcode}】已停止开票!" };
                }
            }
            //检查结算单位/币种是否一致
            if (checkhead.Count > 0)
            {
                string strsqlUnionAll = string.Join(" UNION ", checkhead);
                StringBuilder sb = new StringBuilder();
                sb.Append($"SELECT TOP 1 billcode FROM({strsqlUnionAll}) as dt");
                var result = dbContext.SelectFirstRow(sb.ToString(), null, dbTransaction: dbContext.Transaction, commandType: System.Data.CommandType.Text);
                // This is the last check, so finding no mismatch means the whole check passes.
                if (result == null) return null;
                string billcode = result.GetValue<string>("billcode", "");
                return new ResultOutput { Code = "ERROR", Msg = $"发票【{entity.BillCode}】的结算单位/币种与明细中引用的源单【{billcode}】不一致!" };
            }
            return null;
        }


        /// <summary>
        /// 审核/反审核 单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultOutput Auditor(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            //审核的时候检查源单是否停开
            var chkResult = CheckSourceBillIsStop(dbContext, entity);
            // The source checks run both when auditing and when un-auditing.
            if (chkResult != null)
            {
                return chkResult;
            }
            InvoiceBillConfiguration config = new InvoiceBillConfiguration(dbContext, entity);
            IInvoiceBillWriteBack writeBackIfs = writeBackInvoke(config);
            var billMsg = "";
            // IfAudit 1 adds the invoiced amounts to the sources. Any other value subtracts them
            // with the flag false. This runs before the header flag is updated, inside the same
            // transaction.
            if (entity.IfAudit == 1)
            {
                writeBackIfs.Add();
                billMsg = string.Format("编号为：{0}的单据审核成功！", entity.BillCode);
            }
            else
            {
                writeBackIfs.Substract(false);
                billMsg = string.Format("编号为：{0}的单据反审核成功！", entity.BillCode);
            }
            // lastUpdatetime is set to the server time only when a reviser greater than 0 is
            // given; otherwise the stored value is kept.
            var sql = @"UPDATE Bill_InvoiceIndex 
                                    SET  IfAudit=@IfAudit
                                        ,Auditor=@Auditor
                                        ,CheckTime=@CheckTime
                                        ,reviser=@reviser
                                        ,lastUpdatetime=(CASE WHEN  @reviser>0 THEN  getdate() ELSE  lastUpdatetime END)
                           WHERE billnumberid=@billnumberid 
                                    AND billtype=@billtype";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@IfAudit", entity.IfAudit);
            parameters.Add("@Auditor", entity.Auditor);
            parameters.Add("@CheckTime", entity.CheckTime);
            parameters.Add("@billnumberid", entity.BillNumberID);
            parameters.Add("@billtype", entity.BillType);
            parameters.Add("@reviser", entity.Reviser);
            var result = dbContext.Execute(sql, parameters, transaction: dbContext.Transaction);
            // billMsg already holds the formatted text; ResultData carries the value returned by
            // Execute.
            return new ResultOutput { Code = "SUCCESS", Msg = string.Format(billMsg, entity.BillCode), ResultData = result };
        }
        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultOutput Delete(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            InvoiceBillConfiguration config = new InvoiceBillConfiguration(dbContext, entity);
            IInvoiceBillWriteBack writeBackIfs = writeBackInvoke(config);
            // Write-back is reversed first, while the invoice's own rows are still in place within
            // the transaction.
            writeBackIfs.Delete();

            // One batch removes the header, product rows, bill rows, hand-made rows, attachments
            // and their log, and both user-defined tables, all keyed by bill number and type.
            string sql = @"
            DELETE FROM Bill_InvoiceIndex   WHERE billnumberid=@billnumberid  AND billtype = @billtype;
            DELETE FROM Bill_Invoice_PType  WHERE billnumberid=@billnumberid  AND billtype = @billtype;
            DELETE FROM Bill_InvoiceBill   WHERE billnumberid=@billnumberid AND billtype = @billtype;
            DELETE FROM Bill_Invoice_HandMade  WHERE billnumberid=@billnumberid  AND billtype = @billtype;
            DELETE FROM Bill_AttachFiles  WHERE billnumberid=@billnumberid  AND billtype = @billtype;
            DELETE FROM Bill_AttachFiles_log WHERE billnumberid = @billnumberid  AND billtype = @billtype;
            DELETE FROM Bill_InvoiceIndex_UserDefine WHERE billnumberid = @billnumberid  AND  billtype = @billtype;
            DELETE FROM Bill_InvoiceBill_UserDefine   WHERE billnumberid = @billnumberid  AND billtype = @billtype;";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", entity.BillNumberID);
            parameters.Add("@billtype", entity.BillType);
            var delResult = dbContext.Execute(sql, parameters, transaction: dbContext.Transaction);
            return new ResultOutput { Code = "SUCCESS", Msg = string.Format("编号为：{0}的单据删除成功！", entity.BillCode), ResultData = delResult };
        }
            /// <summary>
            /// 按源单生成
            /// </summary>
            /// <param name="dbContext"></param>
            /// <param name="domainEntity"></param>
            /// <returns></returns>
        public ResultOutput BatchGenerateInvoice(IDbContext dbContext, Bill_InvoiceIndex_Entity domainEntity)
        {
            //方式一个结构，两套数据
            InvoiceBillConfiguration config = new InvoiceBillConfiguration(dbContext, domainEntity);
            // Unlike Save, nothing is reversed or written back here and no details are cleared; a
            // new header is always inserted.
            IInvoiceBillDetails detailsIfs = DetailsInvoke(config);
            // ImportType is set to a fixed value, and reviser, last update time and BillTime are
            // handled as for a new bill in Save.
            domainEntity.ImportType = -787;
            domainEntity.Reviser = 0;
            domainEntity.LastUpdateTime = null;
            domainEntity.BillTime = domainEntity.BillTime.ToDayAppendNowTime();
            // The key must be on the entity before the detail save below.
            domainEntity.BillNumberID = billIndexUtils.Insert(dbContext, domainEntity);
            var info = detailsIfs.Save();

            return new ResultOutput
            {
                Code = "SUCCESS",
                Msg = string.Format("编号为：{0}的单据保存成功！", domainEntity.BillCode)
            };
        }
        /// <summary>
        /// 查询发票引单的源单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="sourceBill"></param>
        /// <returns></returns>
        public IList<InvoiceToSourceBillEntity> QueryInvoiceSourceBill(IDbContext dbContext, IList<BillIndexEntity> sourceBill)
        {
            // Every source header table named below is expected to have all of these columns,
            // since the same list is used for each SELECT in the union.
            string fields = $@"BID,EID,DID,CID,Totalmoney,Ntotalmoney,Preferencemoney,NPreferencemoney, 
                                  billnumberid,billtype,billdate,billcode,makeoutmode,isinvoiceDone,InvoiceMoney
                                    ,NInvoiceMoney, Rate, isInvoiceStop, redword, SID,Tax";
            IList<string> sqls = new List<string>();
            // One SELECT per requested source, each reading from the header table of its type and
            // skipping red-word and draft bills.
            foreach (var bill in sourceBill)
            {
                sqls.Add($" SELECT {fields} FROM {BillTypeOfTable.GetIndexTable(bill.BillType.ToBillType())}" +
                    $"  WHERE redword=0 AND draft=0" +
                    $" AND (billtype={ bill.BillType} AND billnumberid={bill.BillNumberID}) ");
            }
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(" SELECT v.* FROM (");
            sql.AppendLine(string.Join(" UNION ALL ", sqls));
            sql.AppendLine(" ) v ");
            // Only v.* is selected, so these left joins add no columns, and the source rows remain
            // even without a match.
            sql.AppendLine("     LEFT JOIN Bas_Employee e ON v.EID=e.eid ");
            sql.AppendLine("     LEFT JOIN bas_departMent d ON v.DID=d.DID ");
            sql.AppendLine("     LEFT JOIN bas_btype b ON v.bID=b.BID ");
            // Only rows with a positive bill number are returned.
            sql.AppendLine(" WHERE v.billnumberid>0 ");

            return dbContext.Query<InvoiceToSourceBillEntity>(sql.ToString(), transaction: dbContext.Transaction, buffered: true).ToList();
        }

        /// <summary>
        /// 开票方式
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public IList<Sys_InvoiceMode_Entity> GetInvoiceMode(IDbContext dbContext)
        {
            // Returns every stored invoice mode row, with no filter.
            return dbContext.GetList<Sys_InvoiceMode_Entity>(transaction: dbContext.Transaction).ToList();
        }
    }
}
