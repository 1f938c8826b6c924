/*
 * Reads and writes price bills: a header row in Bas_PriceBillIndex, its branch links in
 * Bas_PriceBillIndex_Stype, and detail rows in Bas_PriceDetail, all through one injected
 * IDbContext. A save runs SavePriceBillIndex first, because it assigns billEntity.Id for new
 * bills, and SavePriceBillDetails then writes rows under that Id. SavePriceBillDetails also
 * recounts the stored rows and overwrites the header State that SavePriceBillIndex set. The detail
 * table sent to the insert procedure has no ID column, so stored rows of edited details have to be
 * removed beforehand. CheckDetailIsNotExistOrInvald removes them for submitted details whose State
 * is not 2.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TelriDor;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo
{
    /// <summary>
    /// Holds no state of its own beyond the database context and the logger, so one instance can
    /// serve several bills in turn.
    /// </summary>
    public class PriceBaseDataRepository: IPriceBaseDataRepository
    {
        /// <summary>
        /// Calls pass _dbContext.Transaction so that they join whatever transaction the caller has
        /// opened on this context.
        /// </summary>
        protected readonly IDbContext _dbContext;
        /// <summary>
        /// Defaults to IocInstance.Log, and the setter lets another logger be put in its place.
        /// </summary>
        public ILogger Logger { get;  set; } = IocInstance.Log;

        public PriceBaseDataRepository(IDbContext dbContext)
        {
            _dbContext = dbContext;
        }


        /// <summary>
        /// The parameter is used as the header ID. The INNER JOIN yields one row per branch link,
        /// and the GROUP BY folds them back into one row. For example, a bill linked to three
        /// branches joins to three rows and returns one. A header with no branch links joins to
        /// nothing and so returns null.
        /// </summary>
        public PriceBillEntity GetPriceBaseBillIndex(int promoruleid)
        {

            string sql = string.Format(@"
                                SELECT
                                pb.ID
                                ,pb.UserCode as pricedatacode
                                ,pb.FullName as pricedataname
                                ,pb.CID
                                ,(select fullname from ac_currency where cid=pb.CID) as cfullname
                                ,pb.IsFreePrice
                                ,pb.IsUnitPrice 
                                ,pb.IsDiscount
                                ,pb.IsRate
                                ,pb.IsRate
                                ,pb.Explain
                                ,pb.Comment  
                                ,pb.BillType
                                ,pb.State
                                ,dbo.F_GetPriceBase_Stype(cast(pb.ID as varchar(max))) as stypedata
                                FROM BAS_PriceBillIndex pb
                                INNER JOIN BAS_PriceBillIndex_Stype ps ON pb.ID=ps.pricebillindexid
                                WHERE  pb.ID={0}
                                group by 
                                pb.ID
                                ,pb.UserCode
                                ,pb.FullName
                                ,pb.CID
                                ,pb.IsRate
                                ,pb.Explain
                                ,pb.Comment
                                ,pb.BillType
                                ,pb.IsFreePrice
                                ,pb.IsUnitPrice
                                ,pb.IsDiscount
                                ,pb.State
                             ", promoruleid);
            // FirstOrDefault gives null when no header matches.
            return  _dbContext.Query<PriceBillEntity>(sql, null, _dbContext.Transaction).FirstOrDefault();

        }

        /// <summary>
        /// All filtering is done by the stored procedure. This method only forwards the bill id,
        /// the operation and the detail id from the request.
        /// </summary>
        public List<PriceDetailEntity> GetPriceBaseBillData(LoadBillEntity entity)
        {
            SqlDbParameters @params = new SqlDbParameters();
            @params.Add("@pricebillindexid", entity.Promoruleid);
            @params.Add("@oper", entity.Oper);
            @params.Add("@pricedetailid", entity.PriceDetailid);

            return _dbContext.Query<PriceDetailEntity>("Web_SearchPriceBaseBillData", @params, _dbContext.Transaction, false, commandType: CommandType.StoredProcedure).ToList();
        }

        /// <summary>
        /// Loads every stored row of the bill, whatever its state, and compares each one with each
        /// submitted detail. It throws a BasicException at the first conflict, so nothing is
        /// returned on success.
        /// </summary>
        public void CheckDetailRepate(List<PriceDetailEntity> details, int id, bool isUnitPrice)
        {

            _dbContext.Query<PriceDetailEntity>(@"SELECT ID ,
            PriceBillIndexID,
            State,
            PID,
            ItemID,
            UID,
            PriceStyle,
            Price,
            Discount,
            DiscountPrice,
            BeforeRetailPrice,
            Tax,
            TaxPrice,
            IsPriceControl,
            Comment,
            Maker,
            Auditor,
            VaildDate,
            CreateDate,
            DeletedDate,
            Vitiator,
            ShowOrder,
            RelativeID FROM dbo.Bas_PriceDetail WHERE PriceBillIndexID = @id ", new { id }, _dbContext.Transaction).AsList()?.ForEach(oldDetail =>
            {
                details.ForEach(detail =>
                {
                    // Only the in-memory copy of the stored row is updated here, and nothing is
                    // written back. Later comparisons then see the product it is being changed to.
                    // Example: stored row 10 holds item 5 and is changed to item 7, and a new row
                    // adds item 5. Once row 10 has been handled, the new row no longer conflicts.
                    // The update only takes effect for submitted details that come after the one
                    // with the matching ID in the list.
                    if (detail.ID == oldDetail.ID)//明细ID相同，则表示产品发生了变化
                    {
                        oldDetail.ItemID = detail.ItemID;
                        oldDetail.UID = isUnitPrice ? detail.Muid : detail.UID;
                    }

                    // The unit is picked the same way as when rows are saved: Muid for unit-price
                    // bills, UID otherwise. This keeps the comparison aligned with what is stored.
                    var uid = isUnitPrice ? detail.Muid : detail.UID;
                    // The same PID, item and unit count as a duplicate only for a submitted State
                    // of 0 or 1. They also count only when the IDs differ, so a detail matching
                    // its own stored row passes.
                    if (detail.PID == oldDetail.PID && detail.ItemID == oldDetail.ItemID && uid == oldDetail.UID)
                    {
                        if (detail.State == 0 || detail.State == 1)
                        {
                            if (detail.ID != oldDetail.ID)
                            {
                                // __rowIndex is zero-based, so one is added to show the row number
                                // the user sees.
                                throw new BasicException(string.Format("第{0}行商品【{1}】重复！\r\r请确认后再试！", detail.__rowIndex + 1, detail.fullname));
                            }
                        }
                    }

                    // Under one PID, an entry with ItemID 0 cannot sit beside an entry with a
                    // nonzero ItemID. Example: stored PID 3 with item 0, plus a new PID 3 row with
                    // item 8, throws.
                    if (detail.PID == oldDetail.PID && detail.ID != oldDetail.ID)//新增 或修改
                    {
                        if (detail.ItemID == 0 && oldDetail.ItemID != 0 || detail.ItemID != 0 && oldDetail.ItemID == 0)
                        {
                            throw new BasicException(string.Format("第{0}行商品【{1}】重复！\r\r请确认后再试！", detail.__rowIndex + 1,detail.fullname));
                        }

                    }
                });
            });
        }

        /// <summary>
        /// Only rows with state other than 3 count as present. Each submitted detail that is
        /// checked and found is deleted at once. A throw part-way leaves the earlier deletes in
        /// place unless the surrounding transaction is rolled back.
        /// </summary>
        public void CheckDetailIsNotExistOrInvald(List<PriceDetailEntity> details, int id, bool isUnitPrice)
        {
            List<int> allDetails = new List<int>();
            allDetails = _dbContext.Query<int>(@"SELECT id FROM Bas_PriceDetail WHERE PriceBillIndexID=@id AND state<>3", new { id }, _dbContext.Transaction).AsList();
            // The dictionary is used only as a lookup set of the stored IDs. Key and value are the
            // same.
            Dictionary<int, int> hisDetails = new Dictionary<int, int>();
            foreach (int detailid in allDetails)
            {
                hisDetails.Add(detailid, detailid);
            }

            foreach (var detail in details)
            {
                // Details with State 2 and details with ID 0 are neither checked nor deleted.
                if (detail.State != 2 && detail.ID != 0)
                {
                    if (!hisDetails.ContainsKey(detail.ID))//判断明细是否已经作废或者不存在
                    {
                        throw new BasicException(string.Format("第{0}行明细已经作废或不存在！\r\r请确认后再试！", detail.__rowIndex + 1));
                    }
                    _dbContext.Execute(@" DELETE Bas_PriceDetail WHERE ID= @id", new { id = detail.ID }, _dbContext.Transaction);
                }
            }
        }

        /// <summary>
        /// An Id of zero or less inserts a new header. Any other Id updates the existing one. In
        /// both cases the branch links are then rewritten from Sids.
        /// </summary>
        public void SavePriceBillIndex(PriceBillEntity billEntity)
        {
            if (billEntity.Id <= 0)//单据新增
            {
                try
                {
                    // Converts a textual true/false into 1/0 before it is sent. Any other value is
                    // passed on unchanged.
                    if (billEntity.IsFreePrice.ToString() == "true")
                        billEntity.IsFreePrice = 1;
                    else if (billEntity.IsFreePrice.ToString() == "false")
                        billEntity.IsFreePrice = 0;
                    var @params = new SqlDbParameters();
                    @params.Add("@UserCode", billEntity.Pricedatacode);
                    @params.Add("@FullName", billEntity.Pricedataname);
                    @params.Add("@CID", billEntity.Cid);
                    @params.Add("@IsFreePrice", billEntity.IsFreePrice);
                    @params.Add("@IsUnitPrice", billEntity.IsUnitPrice);
                    @params.Add("@IsDiscount", billEntity.IsDiscount);
                    @params.Add("@IsRate", billEntity.IsRate);
                    @params.Add("@Explain", billEntity.Explain);
                    @params.Add("@Comment", billEntity.Comment);
                    @params.Add("@BillType", 305);
                    // A new bill is written with State 0 when Flag is Check, and 2 otherwise. The
                    // value is also kept on billEntity.
                    billEntity.State = billEntity.Flag == (int)ePriceBillOper.Check ? 0 : 2;
                    @params.Add("@State", billEntity.State);
                    @params.Add("@Maker", SessionManager.EID);
                    // The procedure returns the new key through this output parameter. It is
                    // copied into billEntity.Id, which the branch save below and
                    // SavePriceBillDetails both use.
                    @params.Add("@ID", 0, DbType.Int32, ParameterDirection.Output);
                    _dbContext.Execute("Gp_InsertPriceBillIndex", @params, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
                    billEntity.Id = @params.Get<int>("@ID");
                }
                catch (Exception ex)
                {
                    // The full exception goes to the log, while the caller only gets a generic
                    // BasicException.
                    Logger.Error("系统创建单据索引失败，请确认后重试！" + ex);
                    throw new BasicException("系统创建单据索引失败，请确认后重试！");
                }

                // Runs outside the try, so branch-link failures report their own message.
                SavePricePriceBillIndex_Stype(billEntity.Id, billEntity.Sids);
            }
            else
            {
                // Only checks that a row with this ID exists. The selected state itself is not
                // examined.
                if (_dbContext.Query("SELECT state FROM dbo.Bas_PriceBillIndex WHERE ID = @id", new { id = billEntity.Id }, _dbContext.Transaction).FirstOrDefault() == null)
                {
                    throw new Exception("该价格表不能被修改或审核，因为它已经被删除或作废！请确认后重试");
                }
                //如果单据表头状态为审核的时候检查该单据明细中是否由未保存和待审核的数据，如果有则状态为待审核=》状态=1
                if ((billEntity.Flag == (int)ePriceBillOper.Check) && (billEntity.Details.Count > 0))
                {
                    billEntity.State = 0;
                    if (_dbContext.Query<PriceDetailEntity>(@"SELECT TOP 1 1 FROM dbo.Bas_PriceDetail WHERE PriceBillIndexID =@id AND state<> 2 AND state<> 3", new { id = billEntity.Id }, _dbContext.Transaction).FirstOrDefault() != null)
                    {
                        //存在待审核数据，则状态改为为待审核，并在底下更新明细信息
                        billEntity.State = 1;
                    }
                }
                else if (billEntity.Flag == (int)ePriceBillOper.UnCheck)//取消审核
                {
                    // Reverse audit is refused while any row in Bas_PriceRule references this
                    // bill. Otherwise the header goes to State 2.
                    dynamic rule = _dbContext.Query(@"SELECT TOP 1 1 FROM dbo.Bas_PriceRule WHERE PriceBillIndexID=@id", new { id = billEntity.Id }, _dbContext.Transaction).FirstOrDefault();
                    if (rule != null)
                    {
                        throw new Exception("该价格表不能被反审核，它正被取价规则使用！！请确认后重试！");
                    }
                    billEntity.State = 2;
                }
                else
                {
                    // For other flags, the state is derived from the submitted details rather than
                    // the stored ones.
                    billEntity.State = CheckDetailState(billEntity.State, billEntity.Details);
                }


                try
                {
                    // The true/false conversion from the insert branch is not repeated here, so
                    // IsFreePrice is sent as given.
                    var db = new SqlDbParameters();
                    db.Add("@BillNumberID", billEntity.Id);
                    db.Add("@UserCode", billEntity.Pricedatacode);
                    db.Add("@FullName", billEntity.Pricedataname);
                    db.Add("@CID", billEntity.Cid);
                    db.Add("@IsFreePrice", billEntity.IsFreePrice);
                    db.Add("@IsUnitPrice", billEntity.IsUnitPrice);
                    db.Add("@IsDiscount", billEntity.IsDiscount);
                    db.Add("@IsRate", billEntity.IsRate);
                    db.Add("@Explain", billEntity.Explain);
                    db.Add("@Comment", billEntity.Comment);
                    db.Add("@BillType", 305);
                    db.Add("@State", billEntity.State);
                    _dbContext.Execute("Gp_UpdatePriceBillIndex", db, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error("系统创建单据索引失败，请确认后重试！" + ex);
                    throw new BasicException("系统创建单据索引失败，请确认后重试！");
                }

                try
                {
                    _dbContext.Query<string>(@"SELECT SID FROM dbo.Bas_PriceBillIndex_Stype WHERE PriceBillIndexID = @id", new { id = billEntity.Id }, _dbContext.Transaction).AsList();
                    // Every branch link of the bill is removed here, and the call at the end
                    // reinserts the full list from Sids. Links are therefore replaced as a whole,
                    // not merged.
                    _dbContext.Execute(@"DELETE Bas_PriceBillIndex_Stype WHERE PriceBillIndexID=@id", new { id = billEntity.Id }, _dbContext.Transaction);

                }
                catch (Exception ex)
                {
                    Logger.Error("系统修改明细和分支机构关系失败，请确认后重试！" + ex);
                    throw new BasicException("系统修改明细和分支机构关系失败，请确认后重试！");
                }

                SavePricePriceBillIndex_Stype(billEntity.Id, billEntity.Sids);
            }
        }

        /// <summary>
        /// Builds one DataTable row per submitted detail that needs writing and inserts them all in
        /// one table-valued procedure call. It then recomputes the header State from the counts of
        /// stored rows.
        /// </summary>
        public void SavePriceBillDetails(PriceBillEntity billEntity)
        {
            List<PriceDetailEntity> details = billEntity.Details;
            // The row values below are assigned by position through i++. Any column added to this
            // array needs an assignment at the matching position.
            var list_name = new string[] { "PriceBillIndexID", "State", "PID", "ItemID", "UID", "PriceStyle", "Price", "Discount", "DiscountPrice", "BeforeRetailPrice", "Tax", "TaxPrice", "IsPriceControl", "Comment", "Maker", "Auditor", "VaildDate", "CreateDate", "DeletedDate", "Vitiator", "ShowOrder", "RelativeID" };
            var dt = new DataTable();
            foreach (var item in list_name)
            {
                dt.Columns.Add(item);
            }
            // ShowOrder counts only the rows actually written. For example, details A (voided), B
            // and C give B 1 and C 2.
            int sort = 1;
            foreach (var detail in details)
            {
                if (detail.State == (int)eStatus.Invaild)//在明细状态为作废的情况下不用操作
                {
                    continue;
                }
                // Audited details are rewritten only by a reverse audit. Under every other flag
                // they are left as stored.
                if (detail.State == (int)eStatus.Audited && billEntity.Flag != (int)ePriceBillOper.UnCheck)//并且转态不为反审核
                {
                    continue;
                }
                // Under a Check, an AuditModify detail must point through RelativeID at an earlier
                // row. That row is deleted if it still exists before this detail is written.
                if (detail.State == (int)eStatus.AuditModify && (billEntity.Flag == (int)ePriceBillOper.Check))//并且状态不为待保存，待审核时
                {
                    //删除前面修改产生的数据
                    if (detail.RelativeID == 0)
                    {
                        throw new BasicException("作废调整待审核相关明细失败，没有找到历史明细！");
                    }
                    var reltDetail = _dbContext.QueryFirstOrDefault<PriceDetailEntity>(@"SELECT * FROM dbo.Bas_PriceDetail WHERE ID= @id", new { id = detail.RelativeID });
                    try
                    {
                        if (reltDetail != null)
                        {
                            _dbContext.Execute(@"DELETE Bas_PriceDetail WHERE ID= @id", new { id = detail.RelativeID }, _dbContext.Transaction);
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogLevel.Error, ex.Message, ex);
                        throw new BasicException("作废调整待审核相关明细失败！");
                    }
                }
                // The column index restarts for each row.
                int i = 0;
                var record = dt.NewRow();
                if (billEntity.Flag == (int)ePriceBillOper.Save)//单据保存操作
                {
                    detail.State = (int)eStatus.NotAudit;
                }
                else if (billEntity.Flag == (int)ePriceBillOper.Check) // 单据审核操作
                {
                    detail.State = (int)eStatus.Audited;
                }
                else if (billEntity.Flag == (int)ePriceBillOper.UnCheck) //单据反审核
                {
                    // A reverse audit requires a stored row with this ID in State 2. That row is
                    // deleted and written again as NotAudit, with Auditor cleared and VaildDate
                    // emptied.
                    var oldDetail= _dbContext.QueryFirstOrDefault<PriceDetailEntity>(@"SELECT * FROM dbo.Bas_PriceDetail WHERE ID = @id AND State=2", new { id = detail.ID });
                    if (oldDetail == null)
                    {
                        throw new BasicException(string.Format("第{0}行明细反审核失败！请确认后重试！", detail.__rowIndex + 1));
                    }
                    _dbContext.Execute(@"DELETE Bas_PriceDetail WHERE ID=@id AND State=2", new { id = detail.ID });
                    detail.State = (int)eStatus.NotAudit;
                    detail.Auditor = 0;
                    detail.VaildDate = null;
                }
                record[list_name[i++]] = billEntity.Id;
                record[list_name[i++]] = detail.State;
                record[list_name[i++]] = detail.PID;
                record[list_name[i++]] = detail.ItemID;
                // Convert.ToBoolean accepts the flag either as 1/0 or as true/false.
                record[list_name[i++]] = Convert.ToBoolean(billEntity.IsUnitPrice) ? detail.Muid : detail.UID;
                record[list_name[i++]] = detail.pricestyle;
                record[list_name[i++]] = detail.price;
                record[list_name[i++]] = detail.Discount;
                // When the bill does not use discounts, the DiscountPrice column gets the plain
                // price.
                record[list_name[i++]] = Convert.ToBoolean(billEntity.IsDiscount) ? detail.DiscountPrice : detail.price;
                record[list_name[i++]] = detail.BeforeRetailPrice;
                record[list_name[i++]] = detail.Tax;
                record[list_name[i++]] = detail.TaxPrice;
                record[list_name[i++]] = detail.IsPriceControl;
                record[list_name[i++]] = detail.comment;
                // A Maker of 0 means none has been recorded yet, so the current session user is
                // written.
                record[list_name[i++]] = detail.Maker == 0 ? SessionManager.EID : detail.Maker;
                // On Check, an unset Auditor becomes the session user. An existing auditor is
                // kept.
                record[list_name[i++]] = (billEntity.Flag == (int)ePriceBillOper.Check && (detail.Auditor == 0)) ? SessionManager.EID : detail.Auditor;
                // On Check, an empty VaildDate becomes the current time in invariant yyyy-MM-dd
                // HH:mm:ss format. Otherwise an empty value is stored as null and a non-empty one
                // is kept.
                record[list_name[i++]] = (billEntity.Flag == (int)ePriceBillOper.Check && String.IsNullOrEmpty(detail.VaildDate)) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : (String.IsNullOrEmpty(detail.VaildDate) ? (Object)null : detail.VaildDate);
                // An empty CreateDate is filled with today's date through FormatCN.
                record[list_name[i++]] = (string.IsNullOrEmpty(detail.CreateDate)) ? DateTime.Today.FormatCN() : detail.CreateDate;
                record[list_name[i++]] = (String.IsNullOrEmpty(detail.DeletedDate)) ? (Object)null : detail.DeletedDate;
                record[list_name[i++]] = detail.Vitiator;
                record[list_name[i++]] = sort++;
                record[list_name[i++]] = detail.RelativeID;
                dt.Rows.Add(record);

            }
            try
            {
                // The procedure is skipped when every detail was filtered out, but the header
                // state is still recounted.
                if (dt.Rows.Count != 0)
                {
                    var db = new SqlDbParameters();
                    db.Add("@priceBillDetails", dt);
                    _dbContext.Execute("Gp_InsertPriceBillDetailsDT", db, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                //更新箱据状态
                int newstate = 0;
                // Counts every stored row of the bill, whatever its state.
                var detailNumber = _dbContext.QueryFirstOrDefault<int>(@" SELECT  SUM(a.con) AS con
                                                    FROM(SELECT    COUNT(*) AS con
                                                    FROM      dbo.Bas_PriceDetail
                                                    WHERE     PriceBillIndexID = @id
                                                    --UNION ALL
                                                        --SELECT COUNT(*) AS con
                                                    --FROM      PriceDetailDeleted
                                                        --WHERE     PriceBillIndexID = @id
                                                        ) a", new { id = billEntity.Id }, _dbContext.Transaction);
                // These two counts cover stored rows in state 1 and in state 2. The chain below
                // uses them to pick the header state, and the first matching branch wins.
                var detailNumber_NotAudit = _dbContext.QueryFirstOrDefault<int>(string.Format(@"select count(*) as con from Bas_PriceDetail where PriceBillIndexID={0} and [state]=1", billEntity.Id), null, _dbContext.Transaction);
                var detailNumber_Audit = _dbContext.QueryFirstOrDefault<int>(string.Format(@"select count(*) as con from Bas_PriceDetail where PriceBillIndexID={0} and [state]=2", billEntity.Id), null, _dbContext.Transaction);
                // Examples: 5 rows all in state 1 give header 2, and 5 rows all in state 2 give 0.
                // With 5 rows, 3 in state 1 and 2 in state 2, the chain reaches the both-positive
                // branch and gives 1. With 3 in state 1, none in state 2 and 2 in other states, it
                // gives 2.
                if (detailNumber == detailNumber_NotAudit)
                {
                    newstate = 2;
                }
                else if (detailNumber == detailNumber_Audit)
                {
                    newstate = 0;
                }
                else if (detailNumber == 0)
                {
                    newstate = 3;
                }
                else if (detailNumber_NotAudit > 0 && detailNumber_Audit == 0)
                {
                    newstate = 2;
                }
                else if (detailNumber_NotAudit == 0 && detailNumber_Audit > 0)
                {
                    newstate = 0;
                }
                else if (detailNumber_NotAudit > 0 && detailNumber_Audit > 0)
                {
                    newstate = 1;
                }
                else if (detailNumber_NotAudit == 0 && detailNumber_Audit == 0 && detailNumber > 0)
                {
                    newstate = 3;
                }
                // This overwrites the State that SavePriceBillIndex wrote earlier.
                _dbContext.Execute(string.Format(@"update Bas_PriceBillIndex set [State]={0} where Id ={1}", newstate, billEntity.Id), null, _dbContext.Transaction);
            }
            catch (Exception ex)
            {
                // The original message is kept as a prefix so that the cause still reaches the
                // caller.
                throw new BasicException(ex.Message + "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Mixes the header state with the detail states. A state of 2 or 3 maps to 2. Because
        /// &amp;&amp; binds tighter than ||, an AuditModify detail gives 1 for any other header
        /// state, and a non-Audited detail gives 1 only when the header state is 0. Examples: state
        /// 0 with details [Audited, NotAudit] gives 1, and state 1 with [NotAudit] gives 0.
        /// </summary>
        private int CheckDetailState(int state, List<PriceDetailEntity> details)
        {
            if (state == 2 || state == 3)
            {
                return 2;
            }
            foreach (var entity in details)
            {
                if (state == 0 && entity.State != (int)eStatus.Audited || entity.State == (int)eStatus.AuditModify)
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// sids is a comma-separated list and must not be null. Before anything is written, every
        /// branch already used by a price rule of this bill must still be in the new list, matched
        /// as exact strings. Example: a rule uses "1" and "2" and the new list is "1,3", so "2" is
        /// missing and the method throws.
        /// </summary>
        private void SavePricePriceBillIndex_Stype(int priceBillNumberId, string sids)
        {
            var idlist = new List<string>(sids.Split(','));//现在勾选的分支机构的id
            IList<int> rules = _dbContext.Query<int>(@"SELECT id FROM dbo.Bas_PriceRule WHERE PriceBillIndexID=@id", new { id = priceBillNumberId }, _dbContext.Transaction)?.AsList();
            if (rules != null)
            {
                foreach (var priceruleid in rules)
                {
                    var oldsids = _dbContext.Query<string>(@"SELECT sid FROM dbo.Bas_PriceRule_Stype WHERE PriceRuleID = @priceruleid", new { priceruleid }, _dbContext.Transaction).ToList();
                    foreach (var oldsid in oldsids)
                    {
                        if (!idlist.Contains(oldsid))
                        {
                            throw new BasicException("有分支机构正被取价规则引用，不能取消以前勾选的分支机构！请确认后重试！");
                        }
                    }
                }
            }

            var list_name = new string[] { "PriceBillIndexID", "SID" };
            var dt = new DataTable();
            foreach (var item in list_name)
            {
                dt.Columns.Add(item);
            }
            // Each split entry becomes its own row, so a repeated id reaches the procedure twice.
            foreach (var sid in sids.Split(','))
            {
                int i = 0;
                var record = dt.NewRow();
                record[list_name[i++]] = priceBillNumberId;
                record[list_name[i++]] = sid;
                dt.Rows.Add(record);
            }
            try
            {
                var db = new SqlDbParameters();
                db.Add("@priceBillIndex_Stype", dt);
                _dbContext.Execute("Gp_InsertPriceBillIndex_StypeDT", db, _dbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the full exception.
                Logger.Error("创建单据明细失败，请确认后重试!" + ex.Message);
                throw new BasicException("创建单据明细失败，请确认后重试！");
            }
        }
    }
}
