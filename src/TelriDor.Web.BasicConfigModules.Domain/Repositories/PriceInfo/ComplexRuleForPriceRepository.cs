/*
 * Reads and maintains price rules: a header row in Bas_PriceRule plus detail rows that link the
 * rule to a branch, member card ranges, operators and their departments, warehouses, trading
 * partners and a priority order. SavePriceRule and UpdatePriceRule write the header through stored
 * procedures. They then pass the same entity to BillDetailSave or BillDetailUpdate, which run the
 * per-table methods in a fixed order keyed by the rule's ID. Every write goes through the injected
 * _dbContext and its current Transaction, while LoadBill and FetchMakerName open their own
 * short-lived contexts from the factory. Errors are logged with the full exception and rethrown as
 * BasicException with a user-facing message.
 */
using System;
using System.Globalization;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using Dapper;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo
{
    /// <summary>
    /// Each public method works on one rule at a time, identified by its ID in Bas_PriceRule; the
    /// detail tables point back to that ID through their PriceRuleID column.
    /// </summary>
    public class ComplexRuleForPriceRepository: IComplexRuleForPriceRepository
    {
        #region 变量
        /// <summary>
        /// Shared context for the header query, the state changes and all detail writes; each
        /// statement passes its Transaction, so every statement joins whatever transaction the
        /// caller has opened on this context.
        /// </summary>
        protected readonly IDbContext _dbContext;
        /// <summary>
        /// Creates separate contexts that LoadBill and FetchMakerName dispose with using; their
        /// reads are issued without _dbContext.Transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        #endregion

        /// <summary>
        /// Taken from IocInstance.Log when the repository is built; the public setter lets it be
        /// replaced later. Every catch block in the class writes to it before rethrowing.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; }

        /// <summary>
        /// Both dependencies are stored exactly as given, with no null check.
        /// </summary>
        public ComplexRuleForPriceRepository(IDbContext dbContext, IDbContextFactory dbContextFacotry)
        {
            _dbContext = dbContext;
            this.DbContextFacotry = dbContextFacotry;
            Logger = IocInstance.Log;
        }

        /// <summary>
        /// 获取复杂取价规则单据信息
        /// </summary>
        /// <returns>业务模型对象<see cref="ComplexRuleForPriceEntity"/></returns>
        public ComplexRuleForPriceEntity GetComplexRuleForPriceinfo(int promoruleid)
        {
            // The header is read with inline SQL. Each date is converted with ODBC style 120 into
            // varchar(10), so a stored value of 2024-03-05 14:07:09 comes back as "2024-03-05". A
            // CASE turns State values 0 to 3 into display labels, and subqueries on
            // Bas_Employee.Typeid resolve the maker, auditor and voider names. The branch ID and
            // the branch name come from two scalar functions that receive the same rule id.
            string sql = $@"                               
                            select 
                            ID as billnumberid ,
                            UserCode ,  
                            FullName ,   
                            PriceBillIndexID , 
                            VipConfig , 
                            StoresConfig , 
                            KConfig ,  
                            DConfig ,   
                            EConfig ,    
                            BConfig,
                            convert(varchar(10),StartDate,120) as  StartDate ,
                            convert(varchar(10),EndDate,120) as EndDate ,  
                            StartTime ,   
                            EndTime ,      
                            PriceDay , 
                            Comment , 
                            [State] , 
                            case when [State]=0 then '新增 ' when [State]=1 then '待审核 ' when [State]=2 then '执行 ' when [State]=3 then '作废 ' end  as statefullname ,     
                            Maker,
                            (select top 1 FullName from Bas_Employee where Typeid = Maker  )   as MakerName ,  
                            Auditor,
                            (select top 1 FullName from Bas_Employee where Typeid = Auditor  ) as AuditorName , 
                            convert(varchar(10),VaildDate,120) as VaildDate ,
                            Vitiator ,
                            (select top 1 FullName from Bas_Employee where Typeid = Vitiator  ) as VitiatorName ,
                            convert(varchar(10),DeletedDate,120) as DeletedDate , 
                            convert(varchar(10),CreateDate,120) as CreateDate,
                            PriceBillIndexID,
                            (select top 1 FullName from dbo.Bas_PriceBillIndex where ID=PriceBillIndexID) as   pricetablefullname,
                            dbo.F_GetPriceBillStypeID({promoruleid}) as stypeid,
                            dbo.F_GetPriceBillStype({promoruleid}) as sfullname
                            from dbo.Bas_PriceRule 
                            where ID={promoruleid}
                             ";
            // Runs on the shared context and its transaction; FirstOrDefault yields null when no
            // rule has that ID, and the caller receives that null.
            return _dbContext.Query<ComplexRuleForPriceEntity>(sql,null,_dbContext.Transaction)         
                .FirstOrDefault();                 
        }

        /// <summary>
        /// 单据信息
        /// </summary>
        public ComplexRuleForPriceEntity LoadBill(long billnumberid)
        {
            // Replaced by ette at the assignment further down, so the method returns the entity
            // read from the procedure, with the detail lists attached to that same object.
            ComplexRuleForPriceEntity list = new ComplexRuleForPriceEntity();
            // A single context serves the header call and every detail call here, and it is
            // disposed before the return; the header is taken with FirstOrDefault and each list
            // with ToList inside the block.
            using (var dbContextNew = DbContextFacotry.Create())
            {               
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billindexid",billnumberid);
                // Web_GetPriceRuleByID receives only a BillIndexId argument, and only the first
                // row it returns is used.
                ComplexRuleForPriceEntity ette = dbContextNew.Query<ComplexRuleForPriceEntity>("[Web_GetPriceRuleByID]", new { BillIndexId = billnumberid }, null, true, null, CommandType.StoredProcedure)
                .FirstOrDefault();
                // The stored procedure returns "1900-01-01" for an unset date; it is blanked so
                // the form shows an empty field. A missing row makes ette null and this line
                // throws.
                if (ette.EndDate == "1900-01-01")
                {
                    ette.EndDate = "";
                }
                if (ette.StartDate == "1900-01-01")
                {
                    ette.StartDate = "";
                }
                // makername is shared by all three lookups; each call overwrites it, so every name
                // assignment must directly follow its own FetchMakerName call.
                string makername = string.Empty;
                // A zero Maker means no maker is recorded, so MakerName and CreateDateStr keep
                // whatever values the procedure left in them.
                if (ette.Maker != 0)
                {
                    // The ID is passed as text; FetchMakerName opens a fresh context for each call
                    // and falls back to the logged-in user's name when no employee has that EID.
                    FetchMakerName(ette.Maker.ToString(), ref makername);
                    ette.MakerName = makername;
                    ette.CreateDateStr = ette.CreateDate.ToString();
                }
                // Same pattern for the auditor: VaildDateStr is filled only when an auditor is
                // recorded.
                if (ette.Auditor != 0)
                {
                    FetchMakerName(ette.Auditor.ToString(), ref makername);
                    ette.Auditorname = makername;
                    ette.VaildDateStr = ette.VaildDate.ToString();
                }
                // Same pattern for the voider; DeletedDate is the void time, the column Vitiat
                // writes.
                if (ette.Vitiator != 0)
                {
                    FetchMakerName(ette.Vitiator.ToString(), ref makername);
                    ette.Vitiatorname = makername;
                    ette.DeletedDateStr = ette.DeletedDate.ToString();
                }              
                list = ette;

                // Detail lists are fetched only when the matching config flag selects them:
                // VipConfig must equal 2, BConfig 1 and 2 pick different lists, and other non-zero
                // values load the rest. Lists left unfetched stay at the entity's default.
                if (ette.VipConfig == 2)
                {
                    var detailsVIP = dbContextNew
                   .Query<Bas_PriceRule_VipConfig_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "detailsVIP" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.detailsVIP = detailsVIP;
                }
                if (ette.KConfig != 0)
                {
                    var detailsKT = dbContextNew.Query<Bas_PriceRule_KConfig_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "detailsKT" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.detailsKT = detailsKT;
                }
                if (ette.EConfig != 0)
                {
                    var detailsEJ = dbContextNew.Query<Bas_PriceRule_EConfig_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "detailsPRE" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.detailsPRE = detailsEJ;
                }

                // BConfig 1 and 2 both read bas_PriceRule_BConfig rows but land in different
                // lists, detailsBT or detailsDealBT, keyed by the fieldname passed to the
                // procedure.
                if (ette.BConfig == 1)
                {
                    var detailsBT = dbContextNew
                   .Query<Bas_PriceRule_BConfig_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "detailsBT" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.detailsBT = detailsBT;                               
                }

                if (ette.BConfig == 2)
                {
                    var detailsDealBT = dbContextNew
                   .Query<Bas_PriceRule_BConfig_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "detailsDealBT" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.detailsDealBT = detailsDealBT;
                }
                // SID and PriceBillIndexID are IDs rather than config flags, so any non-zero value
                // triggers the branch read or the price-table detail read.
                if (ette.SID != 0)
                {
                    var StypeDetails = dbContextNew
                   .Query<Bas_PriceRule_Stype_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "StypeDetails" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.StypeDetails = StypeDetails;
                }
                // A price table ID of 0 means no table is linked, and PriceDetails is not
                // requested.
                if (ette.PriceBillIndexID != 0)
                {
                    var PriceDetails = dbContextNew
                   .Query<Bas_PriceRule_Price_Entity>("[Web_GetPriceRuleDetailsByID]", new { BillIndexId = billnumberid, fieldname = "PriceDetails" }, null, true, null, CommandType.StoredProcedure).ToList();
                    list.PriceDetails = PriceDetails;
                }
            }
            return list;
        }

        public int Delete(int pricenumberid)
        {
            int deletestate = 0;
            if (pricenumberid > 0)
            {
                try
                {
                   
                    SqlDbParameters param = new SqlDbParameters();
                    // @billindex carries the rule ID that the procedure removes.
                    param.Add("@billindex", pricenumberid);
                    // The output parameter must be declared before Execute so the procedure can
                    // fill it; it is read back only after the call completes.
                    param.Add("@deletestate", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    // Runs on the shared context and transaction, so the delete joins the caller's
                    // unit of work.
                    _dbContext.Execute("Gp_DeletePriceRule", param, _dbContext.Transaction, null, CommandType.StoredProcedure);
                    // Read only after Execute returns; if Execute throws, the catch below runs and
                    // no state is returned.
                    deletestate = param.Get<int>("@deletestate");
                }
                catch (Exception ex)
                {
                    // The logged text includes the exception; the thrown BasicException carries
                    // only the generic message, so the cause has to be taken from the log.
                    Logger.Error("系统删除单据失败，请确认后重试！"+ex);
                    throw new BasicException("系统删除单据失败，请确认后重试！");
                }
            }

            return deletestate;
        }

        /// <summary>
        /// Approves a rule by setting State 2 and stamping the auditor from the session. Returns 1
        /// on success and 0 when the id is not positive; failures throw instead of returning 0.
        /// </summary>
        public int Vaild(int pricenumberid)
        {
            int isok = 0;
            if (pricenumberid > 0)
            {
                // State is written as the string '2', which GetComplexRuleForPriceinfo maps back
                // to its label. The auditor comes from SessionManager.EID and not from any
                // argument, so the current session decides who approved the rule.
                string updatesql = "UPDATE  dbo.Bas_PriceRule SET STATE = '2',Auditor = @auditor,VaildDate = @vailddate WHERE id = @id";
                try
                {
                    // The approval time is sent as DateTime.Now.ToString(), which follows the
                    // server's current culture, unlike the invariant format used in save and
                    // update.
                    _dbContext.Execute(updatesql, new { auditor = SessionManager.EID, vailddate = System.DateTime.Now.ToString(), id = pricenumberid }, _dbContext.Transaction);
                    // Execute's affected-row count is not checked, so an id that matches no row
                    // still yields 1.
                    isok = 1;
                }
                catch (Exception e)
                {
                    // Only the exception message and the exception object are logged; the caller
                    // sees a generic BasicException.
                    Logger.Log(TelriDor.LogLevel.Error, e.Message, e);
                    isok = 0;
                    throw new BasicException("审核失败！");
                }
            }
            return isok;
        }


        /// <summary>
        /// Creates a rule header and all its detail rows in the caller's transaction. Returns the
        /// new ID, or -1 when the entity already has an ID, in which case nothing is written.
        /// </summary>
        public int SavePriceRule(ComplexRuleForPriceEntity billEntity)
        {
            // Stays -1 when the entity already has an ID, which tells the caller that no insert
            // took place.
            int fieldIndexID = -1;

            // The code must be unique across all rules; an empty code skips the check entirely.
            if (!string.IsNullOrEmpty(billEntity.UserCode))
            {
                // Runs before the ID test, so a duplicate code throws even for an entity that
                // already has an ID.
                var exist = _dbContext.Query("SELECT top 1 usercode FROM BAS_PriceRule WHERE usercode =@num ", new { num = billEntity.UserCode }, _dbContext.Transaction).FirstOrDefault();
                if (exist != null)
                {
                    throw new BasicException("系统中已有【"+ billEntity.UserCode + "】 的取价规则编号，不能重复添加！");
                }
            }
            if (billEntity.ID <= 0)
            {
                try
                {
                    // The header is inserted by Gp_InsertPriceRuleIndex; because it is called as a
                    // stored procedure, these parameter names must match the procedure's own
                    // parameter names.
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@UserCode", billEntity.UserCode);
                    param.Add("@FullName", billEntity.FullName);
                    // Links the rule to its price table; UpdatePriceRule later requires some rule
                    // row with this value to exist.
                    param.Add("@PriceBillIndexID", billEntity.PriceBillIndexID);
                    param.Add("@VipConfig", billEntity.VipConfig);
                    param.Add("@KConfig", billEntity.KConfig);
                    param.Add("@EConfig", billEntity.EConfig);
                    param.Add("@BConfig", billEntity.BConfig);
                    param.Add("@StartDate", billEntity.StartDate);
                    param.Add("@EndDate", billEntity.EndDate);
                    param.Add("@StartTime", billEntity.StartTime);
                    param.Add("@EndTime", billEntity.EndTime);
                    param.Add("@PriceDay", billEntity.PriceDay);
                    param.Add("@Comment", billEntity.Comment);

                    // Flag 1 means save-and-approve: State 2 with the maker recorded as auditor
                    // and the approval time set now. Otherwise the rule is saved as pending
                    // approval, State 1, with no approval time.
                    if (billEntity.Flag == 1)
                    {
                        billEntity.State = 2;
                    }
                    else
                    {
                        billEntity.State = 1;
                    }
                    // The State chosen above also stays on billEntity, so the caller sees the
                    // stored value after the call.
                    param.Add("@State", billEntity.State);
                    param.Add("@Maker", billEntity.Maker);
                    param.Add("@Auditor", (billEntity.Flag == 1? billEntity.Maker :billEntity.Auditor));
                    // The invariant format keeps the string the same whatever the server culture,
                    // for example "2024-03-05 14:07:09".
                    param.Add("@VaildDate", billEntity.Flag == 1? System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo):null);//英文表示的时间格式
                    param.Add("@Vitiator", billEntity.Vitiator);
                    // The void time is sent as null on create, while Vitiator is taken from the
                    // entity as given.
                    param.Add("@DeletedDate", null);
                    // CreateDate comes from billdate on the entity, not from the server clock.
                    param.Add("@CreateDate", billEntity.billdate);
                    param.Add("@VipDiscountEnable", billEntity.VipDiscountEnable);
                    param.Add("@BtypeDiscountEnable", billEntity.BtypeDiscountEnable);
                    param.Add("@AdditionalDiscountEnable", billEntity.AdditionalDiscountEnable);
                    // Declared as an Int32 output parameter with 0 as a placeholder; the procedure
                    // supplies the new key.
                    param.Add("@ID", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    _dbContext.Execute("Gp_InsertPriceRuleIndex", param, _dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    // The new ID must be read before BillDetailSave, because every detail row is
                    // keyed by billEntity.ID.
                    billEntity.ID = param.Get<int>("@ID");

                    // Any failure in the detail saves is caught below and rethrown under the
                    // header-creation message, so the logged exception is the only record of which
                    // step failed.
                    BillDetailSave(billEntity);
                    // Reached only after every detail save returns, so the method either returns
                    // the new ID or throws. If a detail save throws, billEntity.ID already holds
                    // the new key when the exception reaches the caller.
                    fieldIndexID = billEntity.ID;
                }
                catch (Exception ex)
                {
                    // Header and detail failures both end up here, and even a BasicException
                    // thrown by a detail method is replaced by this one.
                    Logger.Error("系统创建单据索引失败，请确认后重试！"+ex);
                    throw new BasicException("系统创建单据索引失败，请确认后重试！");
                }
            }
            return fieldIndexID;
        }

        /// <summary>
        /// Order of steps: branch first, then members, operators with departments, warehouses,
        /// trading partners, and finally priority. All of them use the shared transaction so they
        /// commit or roll back together with the header.
        /// </summary>
        public void BillDetailSave(ComplexRuleForPriceEntity billEntity)
        {
            // The branch row is inserted every time from billEntity.SID, even when SID is 0.
            SavePriceRule_Stype(billEntity);
            // The list methods that follow dereference their lists, so detailsVIP, detailsPRE,
            // detailsKT and detailsBT must be non-null before this runs; detailsDealBT is read
            // only when detailsBT is empty.
            SavePriceRule_VipConfig(billEntity);
            SavePriceRule_EConfig(billEntity);
            SavePriceRule_KConfig(billEntity);
            SavePriceRule_BConfig(billEntity);
            // Priority runs last and always appends one row with the next ShowOrder.
            SavePriceRule_Priority(billEntity);
        }


        /// <summary>
        /// Updates an existing rule and its details. Returns the ID, or -1 when ID is not positive.
        /// The rule must still have a row for its price table, otherwise this throws before
        /// anything is written.
        /// </summary>
        public int UpdatePriceRule(ComplexRuleForPriceEntity billEntity)
        {
            // Stays -1 when the entity has no positive ID; in that case only the existence check
            // below runs.
            int fieldIndexid = -1;
            // Looks for any rule that uses the same PriceBillIndexID, not for this rule's own ID.
            // It runs before the ID test, so it can throw even for an ID of 0.
            var exist = _dbContext.Query("SELECT top 1 * FROM BAS_PriceRule WHERE PriceBillIndexID =@ID ", new { ID = billEntity.PriceBillIndexID }, _dbContext.Transaction).FirstOrDefault();
            if (exist == null)
            {
                throw new BasicException("系统中取价规则为：【" + billEntity.PriceBillIndexID + "】 的取价规则编号已被删除，请确认后在操作！");
            }
            if (billEntity.ID>0)
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    // Gp_UpdatePriceRuleIndex receives the same values as the insert procedure,
                    // plus @ID as an input instead of an output.
                    param.Add("@ID", billEntity.ID);
                    param.Add("@UserCode", billEntity.UserCode);
                    param.Add("@FullName", billEntity.FullName);
                    param.Add("@PriceBillIndexID", billEntity.PriceBillIndexID);
                    param.Add("@VipConfig", billEntity.VipConfig);
                    param.Add("@KConfig", billEntity.KConfig);
                    param.Add("@EConfig", billEntity.EConfig);
                    param.Add("@BConfig", billEntity.BConfig);
                    param.Add("@StartDate", billEntity.StartDate);
                    param.Add("@EndDate", billEntity.EndDate);
                    param.Add("@StartTime", billEntity.StartTime);
                    param.Add("@EndTime", billEntity.EndTime);
                    param.Add("@PriceDay", billEntity.PriceDay);
                    param.Add("@Comment", billEntity.Comment);
                    // Updating without Flag 1 sets State back to 1, so an approved rule saved this
                    // way returns to pending approval.
                    if (billEntity.Flag == 1)
                    {
                        billEntity.State = 2;
                    }
                    else
                    {
                        billEntity.State = 1;
                    }
                    param.Add("@State", billEntity.State);
                    param.Add("@Maker", billEntity.Maker);
                    // When the rule is not approved the auditor is sent as an empty string, which
                    // differs from save, where the entity's own Auditor is passed.
                    param.Add("@Auditor", (billEntity.Flag == 1? TelriDor.Web.Config.UserInfoSetting.UserTypeID:string.Empty));
                    // Same invariant-format approval time as in SavePriceRule; without Flag 1 it
                    // is cleared to null.
                    param.Add("@VaildDate", billEntity.Flag == 1? System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo):null);//英文表示的时间格式
                    param.Add("@Vitiator", billEntity.Vitiator);
                    // Each update clears the void time, while Vitiator is passed from the entity
                    // as given.
                    param.Add("@DeletedDate", null);
                    // CreateDate is rewritten from billdate on every update.
                    param.Add("@CreateDate", billEntity.billdate);
                    param.Add("@VipDiscountEnable", billEntity.VipDiscountEnable);
                    param.Add("@BtypeDiscountEnable", billEntity.BtypeDiscountEnable);
                    param.Add("@AdditionalDiscountEnable", billEntity.AdditionalDiscountEnable);
                    _dbContext.Execute("Gp_UpdatePriceRuleIndex", param, _dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    // The detail updates share the transaction and the catch below, just as on
                    // create.
                    BillDetailUpdate(billEntity);
                    fieldIndexid = billEntity.ID;
                }
                catch (Exception ex)
                {
                    Logger.Error("系统修改单据索引失败，请确认后重试！"+ex);
                    throw new BasicException("系统修改单据索引失败，请确认后重试！");
                }
            }
            return fieldIndexid;
        }


        /// <summary>
        /// Runs the Update methods in the same order as BillDetailSave. Each one inserts rows when
        /// the rule has none, and otherwise replaces or updates the existing rows. The list-based
        /// ones do nothing at all when their list is empty.
        /// </summary>
        public void BillDetailUpdate(ComplexRuleForPriceEntity billEntity)
        {
            // Branch and priority are single-row tables per rule: when a row already exists, its
            // SID is overwritten in place.
            UpdatePriceRule_Stype(billEntity);
            UpdatePriceRule_VipConfig(billEntity);
            UpdatePriceRule_EConfig(billEntity);
            UpdatePriceRule_KConfig(billEntity);
            UpdatePriceRule_BConfig(billEntity);
            UpdatePriceRule_Priority(billEntity);
        }

        /// <summary>
        /// Voids a rule: sets State 3, records the voider and uses DeletedDate as the void time.
        /// Returns 1 on success and 0 for an id that is not positive.
        /// </summary>
        public int Vitiat(int pricenumberid)
        {
            int isok = 0;
            if (pricenumberid > 0)
            {
                // State is written as the string '3'; the voider comes from SessionManager.EID and
                // the time from DateTime.Now.ToString().
                string updatesql = "UPDATE  dbo.Bas_PriceRule SET STATE = '3' ,Vitiator = @vitiator,DeletedDate = @deleteddate WHERE id = @id";
                try
                {
                    _dbContext.Execute(updatesql, new { vitiator = SessionManager.EID, deleteddate = System.DateTime.Now.ToString(), id = pricenumberid }, _dbContext.Transaction);
                    // Set without checking the affected-row count, so a rule that does not exist
                    // still returns 1.
                    isok = 1;
                }
                catch (Exception e)
                {
                    Logger.Log(TelriDor.LogLevel.Error, e.Message, e);
                    isok = 0;
                    throw new BasicException("作废失败！");
                }
            }
            return isok;
        }


        /// <summary>
        /// 创建会员保存
        /// </summary>
        public void SavePriceRule_VipConfig(ComplexRuleForPriceEntity billEntity)
        {
            // Member rows are keyed by billEntity.ID, which must already hold the new key when
            // this runs.
            var detailsVIP = billEntity.detailsVIP;
            // A null list throws here; callers must pass an empty list when there are no members.
            if (detailsVIP.Count > 0)
            {
                for (int i = 0; i < (detailsVIP.Count); i++)
                {
                    // The INSERT names no columns, so the values bind to the table's columns in
                    // declared order: rule ID, member type, start card and end card.
                    var detailsVIPsql = "INSERT INTO bas_PriceRule_VipConfig VALUES (@id,@viptypeid,@startcardnum,@endcardnum)";
                    try
                    {
                        // One statement is sent per entry; a failure on entry i leaves entries 0
                        // to i-1 written inside the transaction and stops the loop with
                        // BasicException.
                        _dbContext.Execute(detailsVIPsql, new { id = billEntity.ID, viptypeid = detailsVIP[i].viptypeid, startcardnum = detailsVIP[i].StartCardNum, endcardnum = detailsVIP[i].EndCardNum }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联会员卡信息表单】据索引失败，请确认后重试！"+ex);
                        throw new BasicException("系统创建【关联会员卡信息表单】据索引失败，请确认后重试！");
                    }
                }
            }
            return;
        }


        /// <summary>
        /// 创建操作员保存
        /// </summary>
        public void SavePriceRule_EConfig(ComplexRuleForPriceEntity billEntity)
        {
            // Each operator produces two rows: one in Bas_PriceRule_EConfig for the EID, and one
            // in Bas_PriceRule_DConfig for that employee's department.
            var detailsPRE = billEntity.detailsPRE;
            if (detailsPRE.Count > 0)
            {
                for (int i = 0; i < (detailsPRE.Count); i++)
                {
                    var detailsPREsql = "INSERT INTO Bas_PriceRule_EConfig(PriceRuleID,EID) VALUES(@id,@eid)";
                    try
                    {
                        _dbContext.Execute(detailsPREsql, new { id = billEntity.ID, eid = detailsPRE[i].EID }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联操作员信息表单】据索引失败，请确认后重试！"+ex);
                        throw new BasicException("系统创建【关联操作员信息表单】据索引失败，请确认后重试！");
                    }
                    // If no employee matches the EID, did is null and reading DID throws outside
                    // the try block, so that error is not wrapped in BasicException.
                    var did = _dbContext.Query($@"SELECT TOP 1 DID FROM dbo.Bas_Employee WHERE EID=@eid", new { eid = detailsPRE[i].EID }, _dbContext.Transaction).FirstOrDefault();
                    // DID is read from the dynamic row as object and passed on unchanged; two
                    // operators in the same department give two identical DConfig rows.
                    object departmentId = did.DID;
                    string sql = "INSERT INTO Bas_PriceRule_DConfig(PriceRuleID,DID) VALUES(@id,@did)";
                    try
                    {
                        _dbContext.Execute(sql, new { id = billEntity.ID, did = departmentId }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联部门信息表单】据索引失败，请确认后重试！"+ex);
                        throw new BasicException("系统创建【关联部门信息表单】据索引失败，请确认后重试！");
                    }
                }
            }
            return;
        }



        /// <summary>
        /// 创建仓库保存
        /// </summary>
        public void SavePriceRule_KConfig(ComplexRuleForPriceEntity billEntity)
        {
            // Warehouse rows store only the KID of each entry, with one INSERT per entry.
            var detailsKT = billEntity.detailsKT;
            if (detailsKT.Count > 0)
            {
                for (int i = 0; i < (detailsKT.Count); i++)
                {
                    var detailsKTsql = "INSERT INTO bas_PriceRule_KConfig(PriceRuleID,KID) VALUES (@id,@kid)";
                    try
                    {
                        _dbContext.Execute(detailsKTsql, new { id = billEntity.ID, kid = detailsKT[i].KID }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联仓库信息表单】据索引失败，请确认后重试！"+ex);
                        throw new BasicException("系统创建【关联仓库信息表单】据索引失败，请确认后重试！");
                    }
                }
            }
            return;
        }

        /// <summary>
        /// 创建往来单位保存
        /// </summary>
        public void SavePriceRule_BConfig(ComplexRuleForPriceEntity billEntity)
        {
            // detailsBT and detailsDealBT share bas_PriceRule_BConfig and its BID column; the
            // stored rows do not record which list they came from, and LoadBill picks the list by
            // BConfig.
            var detailsBT = billEntity.detailsBT;
            var detailsDealBT = billEntity.detailsDealBT;
            // When detailsBT has entries, only those are saved and the method returns early.
            if (detailsBT.Count > 0)
            {
                for (int i = 0; i < (detailsBT.Count); i++)
                {
                    var detailsBTsql = "INSERT INTO bas_PriceRule_BConfig(PriceRuleID,BID) VALUES (@id,@bid)";
                    try
                    {
                        _dbContext.Execute(detailsBTsql, new { id = billEntity.ID, bid = detailsBT[i].BID }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联往来单位信息表单】据索引失败，请确认后重试！"+ex);
                        throw new BasicException("系统创建【关联往来单位信息表单】据索引失败，请确认后重试！");
                    }
                }
                return;
            }

            // Reached only with an empty detailsBT; a null detailsDealBT throws here.
            if (detailsDealBT.Count > 0)
            {
                for (int i = 0; i < (detailsDealBT.Count); i++)
                {
                    var detailsBTsql = "INSERT INTO bas_PriceRule_BConfig(PriceRuleID,BID) VALUES (@id,@bid)";
                    try
                    {
                        _dbContext.Execute(detailsBTsql, new { id = billEntity.ID, bid = detailsDealBT[i].BID }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联往来单位信息表单】据索引失败，请确认后重试！"+ex);
                        throw new BasicException("系统创建【关联往来单位信息表单】据索引失败，请确认后重试！");
                    }
                }
            }
        }

        /// <summary>
        /// 创建分支机构保存
        /// </summary>
        public void SavePriceRule_Stype(ComplexRuleForPriceEntity billEntity)
        {
              
                    // The branch is a single value, billEntity.SID, so exactly one row is written
                    // per call.
                    var StypeDetailssql = "INSERT INTO bas_PriceRule_Stype(PriceRuleID,SID) VALUES (@id,@sid)";
                    try
                    {
                        _dbContext.Execute(StypeDetailssql, new { id = billEntity.ID, sid = billEntity.SID }, _dbContext.Transaction);
                    }
                    catch(Exception ex)
                    {
                        Logger.Error("系统创建【关联分支机构信息表单】据索引失败，请确认后重试"+ex);
                        throw new BasicException("系统创建【关联分支机构信息表单】据索引失败，请确认后重试！");
                    }
               
        }


        /// <summary>
        /// 创建取价规则优先级信息表保存
        /// </summary>
        public void SavePriceRule_Priority(ComplexRuleForPriceEntity billEntity)
        {
            // Starts at 0, so an empty priority table gives this rule ShowOrder 1.
            int showorders = 0;


            // The 1=@num filter matches every row; the maximum is taken over the whole table.
            var result = _dbContext.Query("SELECT MAX(ShowOrder) showorder FROM BAS_PriceRule_Priority WHERE 1=@num", new { num = 1 }, _dbContext.Transaction).FirstOrDefault();
            // MAX over no rows returns one row with a null showorder. With existing orders 1, 2
            // and 7 the result is 7, and the new row gets 8.
            if (result.showorder != null)
            {
                // showorder is dynamic, so this assignment converts it to int at run time.
                showorders = result.showorder;
            }

            var StypeDetailssql = "INSERT INTO bas_PriceRule_Priority(PriceRuleID,SID,ShowOrder) VALUES (@id,@sid,@showorder)";
            try
            {
                _dbContext.Execute(StypeDetailssql, new { id = billEntity.ID, sid = billEntity.SID, showorder = showorders + 1 }, _dbContext.Transaction);
            }
            catch(Exception ex)
            {
                Logger.Error("系统创建【关联取价规则优先级信息表单】据索引失败，请确认后重试！"+ex);
                throw new BasicException("系统创建【关联取价规则优先级信息表单】据索引失败，请确认后重试！");
            }
          
        }

        /// <summary>
        /// 更改会员保存
        /// </summary>
        public void UpdatePriceRule_VipConfig(ComplexRuleForPriceEntity billEntity)
        {
            // When detailsVIP is empty the method returns without touching the table, so the
            // stored member rows stay as they were.
            var detailsVIP = billEntity.detailsVIP;
            if (detailsVIP.Count > 0)
            {             
                // Both branches insert the same rows; the existence check only decides whether the
                // old rows are deleted first.
                var exist = _dbContext.Query("SELECT top 1 * FROM bas_PriceRule_VipConfig WHERE PriceRuleID =@ID ", new { ID = billEntity.ID }, _dbContext.Transaction).FirstOrDefault();
                if(exist == null)
                {
                    for (int i = 0; i < (detailsVIP.Count); i++)
                    {
                        var detailsVIPsql = "INSERT INTO bas_PriceRule_VipConfig VALUES (@id,@viptypeid,@startcardnum,@endcardnum)";
                        try
                        {
                            _dbContext.Execute(detailsVIPsql, new { id = billEntity.ID, viptypeid = detailsVIP[i].viptypeid, startcardnum = detailsVIP[i].StartCardNum, endcardnum = detailsVIP[i].EndCardNum }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("系统修改创建【关联会员卡信息表单】据索引失败，请确认后重试！" + ex);
                            throw new BasicException("系统修改创建【关联会员卡信息表单】据索引失败，请确认后重试！");
                        }

                    }
                }
                else
                {
                    // Deleting and then reinserting replaces the whole member list, so entries
                    // removed on the form disappear from the table.
                    _dbContext.Execute("DELETE FROM bas_PriceRule_VipConfig WHERE PriceRuleID = @id", new { id = billEntity.ID }, _dbContext.Transaction);
                    for (int i = 0; i < (detailsVIP.Count); i++)
                    {
                        var detailsVIPsql = "INSERT INTO bas_PriceRule_VipConfig VALUES (@id,@viptypeid,@startcardnum,@endcardnum)";
                        try
                        {
                            _dbContext.Execute(detailsVIPsql, new { id = billEntity.ID, viptypeid = detailsVIP[i].viptypeid, startcardnum = detailsVIP[i].StartCardNum, endcardnum = detailsVIP[i].EndCardNum }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("修改【关联会员卡信息表单】失败！" + ex);
                            throw new BasicException("修改【关联会员卡信息表单】失败！");
                        }

                    }
                }
            }

            return;
        }

        /// <summary>
        /// 更改操作员保存
        /// </summary>
        public void UpdatePriceRule_EConfig(ComplexRuleForPriceEntity billEntity)
        {
            // Same rules as the member update: an empty list keeps the stored rows; otherwise the
            // EConfig and DConfig rows are built from the list.
            var detailsPRE = billEntity.detailsPRE;
            if (detailsPRE.Count > 0)
            {
                // Only EConfig is checked here; when the rule has no operator rows, DConfig is not
                // cleared before the departments are inserted.
                var exist = _dbContext.Query("SELECT top 1 * FROM Bas_PriceRule_EConfig WHERE PriceRuleID =@ID ", new { ID = billEntity.ID }, _dbContext.Transaction).FirstOrDefault();
                if(exist == null)
                {
                    for (int i = 0; i < (detailsPRE.Count); i++)
                    {
                        var detailsPREsql = "INSERT INTO Bas_PriceRule_EConfig(PriceRuleID,EID) VALUES(@id,@eid)";
                        try
                        {
                            _dbContext.Execute(detailsPREsql, new { id = billEntity.ID, eid = detailsPRE[i].EID }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("系统修改创建【关联操作员信息表单】据索引失败，请确认后重试！" + ex);
                            throw new BasicException("系统修改创建【关联操作员信息表单】据索引失败，请确认后重试！");
                        }
                        var did = _dbContext.Query($@"SELECT TOP 1 DID FROM dbo.Bas_Employee WHERE EID=@eid", new { eid = detailsPRE[i].EID }, _dbContext.Transaction).FirstOrDefault();
                        object departmentId = did.DID;
                        string sql = "INSERT INTO Bas_PriceRule_DConfig(PriceRuleID,DID) VALUES(@id,@did)";
                        try
                        {
                            _dbContext.Execute(sql, new { id = billEntity.ID, did = departmentId }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("系统创建【关联部门信息表单】据索引失败，请确认后重试！" + ex);
                            throw new BasicException("系统创建【关联部门信息表单】据索引失败，请确认后重试！");
                        }
                    }
                }
                else
                {
                    // The rule's existing operator and department rows are replaced by the current
                    // operators and their departments.
                    _dbContext.Execute("DELETE FROM Bas_PriceRule_EConfig WHERE PriceRuleID = @id", new { id = billEntity.ID }, _dbContext.Transaction);
                    _dbContext.Execute("DELETE FROM Bas_PriceRule_DConfig WHERE PriceRuleID = @id", new { id = billEntity.ID }, _dbContext.Transaction);
                    for (int i = 0; i < (detailsPRE.Count); i++)
                    {
                        var detailsPREsql = "INSERT INTO Bas_PriceRule_EConfig(PriceRuleID,EID) VALUES(@id,@eid)";
                        try
                        {
                            _dbContext.Execute(detailsPREsql, new { id = billEntity.ID, eid = detailsPRE[i].EID }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("修改【关联操作员信息表单】失败！" + ex);
                            throw new BasicException("修改【关联操作员信息表单】失败！");
                        }

                        // Same department lookup as in SavePriceRule_EConfig, with the same
                        // behaviour when no employee matches.
                        var did = _dbContext.Query($@"SELECT TOP 1 DID FROM dbo.Bas_Employee WHERE EID=@eid", new { eid = detailsPRE[i].EID }, _dbContext.Transaction).FirstOrDefault();
                        object departmentId = did.DID;

                        string sql = "INSERT INTO Bas_PriceRule_DConfig(PriceRuleID,DID) VALUES(@id,@did)";
                        try
                        {
                            _dbContext.Execute(sql, new { id = billEntity.ID, did = departmentId }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("修改【关联部门信息表单】失败！" + ex);
                            throw new BasicException("修改【关联部门信息表单】失败！");
                        }
                    }
                }            
            }

            return;
        }

        /// <summary>
        /// 更改仓库保存
        /// </summary>
        public void UpdatePriceRule_KConfig(ComplexRuleForPriceEntity billEntity)
        {
            // An empty warehouse list leaves the stored rows untouched; otherwise they are
            // replaced by the list, or simply inserted when none exist.
            var detailsKT = billEntity.detailsKT;
            if (detailsKT.Count > 0)
            {
                var exist = _dbContext.Query("SELECT top 1 * FROM bas_PriceRule_KConfig WHERE PriceRuleID =@ID ", new { ID = billEntity.ID }, _dbContext.Transaction).FirstOrDefault();
                if(exist == null)
                {
                    for (int i = 0; i < (detailsKT.Count); i++)
                    {
                        var detailsKTsql = "INSERT INTO bas_PriceRule_KConfig(PriceRuleID,KID) VALUES (@id,@kid)";
                        try
                        {
                            _dbContext.Execute(detailsKTsql, new { id = billEntity.ID, kid = detailsKT[i].KID }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("系统修改创建【关联仓库信息表单】据索引失败，请确认后重试！" + ex);
                            throw new BasicException("系统修改创建【关联仓库信息表单】据索引失败，请确认后重试！");
                        }

                    }
                }
                else
                {
                    _dbContext.Execute("DELETE FROM bas_PriceRule_KConfig WHERE PriceRuleID = @id", new { id = billEntity.ID }, _dbContext.Transaction);
                    for (int i = 0; i < (detailsKT.Count); i++)
                    {
                        var detailsKTsql = "INSERT INTO bas_PriceRule_KConfig(PriceRuleID,KID) VALUES (@id,@kid)";
                        try
                        {
                            _dbContext.Execute(detailsKTsql, new { id = billEntity.ID, kid = detailsKT[i].KID }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("修改【关联仓库信息表单】失败！" + ex);
                            throw new BasicException("修改【关联仓库信息表单】失败！");
                        }                                    
                    }
                }                
            }

            return;
        }

        /// <summary>
        /// 更改往来单位保存
        /// </summary>
        public void UpdatePriceRule_BConfig(ComplexRuleForPriceEntity billEntity)
        {
            // Unlike the save, one loop handles both lists: detailsBT is swapped for detailsDealBT
            // when it is empty, so detailsBT is written when it has entries and detailsDealBT
            // otherwise.
            var detailsBT = billEntity.detailsBT;
            var detailsDealBT = billEntity.detailsDealBT;
            if (detailsBT.Count == 0) detailsBT = detailsDealBT;

            // The existence query runs before the list check, even when both lists are empty and
            // nothing is written.
            var exist = _dbContext.Query("SELECT top 1 * FROM bas_PriceRule_BConfig WHERE PriceRuleID =@ID ", new { ID = billEntity.ID }, _dbContext.Transaction).FirstOrDefault();
            // When both lists are empty the stored partner rows are kept.
            if(detailsBT.Count > 0 || detailsDealBT.Count>0)
            {
                if(exist == null)
                {
                    for (int i = 0; i < (detailsBT.Count); i++)
                    {
                        var detailsBTsql = "INSERT INTO bas_PriceRule_BConfig(PriceRuleID,BID) VALUES (@id,@bid)";
                        try
                        {
                            _dbContext.Execute(detailsBTsql, new { id = billEntity.ID, bid = detailsBT[i].BID }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("修改【关联往来单位信息表单】失败！" + ex);
                            throw new BasicException("系统创建【关联往来单位信息表单】据索引失败，请确认后重试！");
                        }

                    }
                }
                else
                {
                    // The rule's existing trading partner rows are replaced by the current list.
                    _dbContext.Execute("DELETE FROM bas_PriceRule_BConfig WHERE PriceRuleID = @id", new { id = billEntity.ID }, _dbContext.Transaction);
                    for (int i = 0; i < (detailsBT.Count); i++)
                    {
                        var detailsBTsql = "INSERT INTO bas_PriceRule_BConfig(PriceRuleID,BID) VALUES (@id,@bid)";
                        try
                        {
                            _dbContext.Execute(detailsBTsql, new { id = billEntity.ID, bid = detailsBT[i].BID }, _dbContext.Transaction);
                        }
                        catch(Exception ex)
                        {
                            Logger.Error("修改【关联往来单位信息表单】失败！" + ex);
                            throw new BasicException("修改【关联往来单位信息表单】失败！");
                        }

                    }
                }           
            }

            return;
        }

        /// <summary>
        /// 更改分支机构保存
        /// </summary>
        public void UpdatePriceRule_Stype(ComplexRuleForPriceEntity billEntity)
        {
           
            // The branch table holds one row per rule: the row is inserted when missing, and
            // otherwise its SID is overwritten.
            var exist = _dbContext.Query("SELECT top 1 * FROM bas_PriceRule_Stype WHERE PriceRuleID =@ID ", new { ID = billEntity.ID }, _dbContext.Transaction).FirstOrDefault();
            if(exist == null)
            {
                var StypeDetailssql = "INSERT INTO bas_PriceRule_Stype(PriceRuleID,SID) VALUES (@id,@sid)";
                try
                {
                    _dbContext.Execute(StypeDetailssql, new { id = billEntity.ID, sid = billEntity.SID }, _dbContext.Transaction);
                }
                catch(Exception ex)
                {
                    Logger.Error("系统创建【关联分支机构信息表单】据索引失败，请确认后重试！" + ex);
                    throw new BasicException("系统创建【关联分支机构信息表单】据索引失败，请确认后重试！");
                }
            }
            else
            {
                // The UPDATE changes every row that has this PriceRuleID.
                var StypeDetailssql = "Update bas_PriceRule_Stype Set SID = @sid where PriceRuleID = @id ";
                try
                {
                    _dbContext.Execute(StypeDetailssql, new { id = billEntity.ID, sid = billEntity.SID }, _dbContext.Transaction);
                }
                catch(Exception ex)
                {
                    Logger.Error("修改【关联分支机构信息表单】失败！" + ex);
                    throw new BasicException("修改【关联分支机构信息表单】失败！");
                }
            }         
        }

        /// <summary>
        /// 更改取价规则优先级信息表保存
        /// </summary>
        public void UpdatePriceRule_Priority(ComplexRuleForPriceEntity billEntity)
        {
           
            // An existing priority row keeps its ShowOrder; only a newly inserted row takes
            // MAX(ShowOrder) + 1.
            var exist = _dbContext.Query("SELECT top 1 * FROM bas_PriceRule_Priority WHERE PriceRuleID =@ID ", new { ID = billEntity.ID }, _dbContext.Transaction).FirstOrDefault();

            if (exist == null)
            {
                int showorders = 0;
                // Same numbering as SavePriceRule_Priority: an empty table gives 1, and a highest
                // order of 5 gives 6.
                var result = _dbContext.Query("SELECT MAX(ShowOrder) showorder FROM BAS_PriceRule_Priority WHERE 1=@num", new { num = 1 }, _dbContext.Transaction).FirstOrDefault();
                if (result.showorder != null)
                {
                    showorders = result.showorder;
                }
                var StypeDetailssql = "INSERT INTO bas_PriceRule_Priority(PriceRuleID,SID,ShowOrder) VALUES (@id,@sid,@showorder)";
                try
                {
                    _dbContext.Execute(StypeDetailssql, new { id = billEntity.ID, sid = billEntity.SID, showorder = showorders + 1 }, _dbContext.Transaction);
                }
                catch(Exception ex)
                {
                    Logger.Error("系统创建【关联取价规则优先级信息表单】据索引失败，请确认后重试！" + ex);
                    throw new BasicException("系统创建【关联取价规则优先级信息表单】据索引失败，请确认后重试！");
                }
            }
            else
            {
                // Only SID changes, so the rule keeps its position in the priority order across
                // edits.
                var StypeDetailssql = "update bas_PriceRule_Priority set SID = @sid where PriceRuleID = @id ";
                try
                {
                    _dbContext.Execute(StypeDetailssql, new { id = billEntity.ID, sid = billEntity.SID }, _dbContext.Transaction);
                }
                catch(Exception ex)
                {
                    Logger.Error("修改【关联取价规则优先级信息表单】失败！" + ex);
                    throw new BasicException("修改【关联取价规则优先级信息表单】失败！");
                }
            }
          
        }

        /// <summary>
        /// 姓名获取存储方法
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="makername"></param>
        public void FetchMakerName(string EID, ref string makername)
        {
            // A separate context is created and disposed for each lookup, so LoadBill opens up to
            // three extra contexts besides its own.
            using (var dbContextNew = DbContextFacotry.Create())
            {
                // Matches on EID, passed as text, and reads only the FullName of the first
                // matching employee.
                var result = dbContextNew.QueryFirstOrDefault("SELECT TOP 1 FullName FROM Bas_Employee WHERE EID = @EID", new { EID = EID });
                // The ref argument is overwritten on every call, so callers that share one
                // variable must read it before the next lookup.
                if (result != null)
                {
                    makername = result.FullName;
                }
                else
                {
                    // Without a matching employee, the name comes from UserInfoSetting.UserName,
                    // which does not depend on the EID that was looked up.
                    makername = TelriDor.Web.Config.UserInfoSetting.UserName;
                }
            }
        }
    }
}
