/*
 * Saves a purchase request bill, made of one header row and its detail lines, inside a single
 * database transaction, and also holds the steps for posting it. Save opens a context, stores it
 * and the entity in properties, and runs SaveCore. SaveCore validates the bill, writes the header,
 * then the details, then the user-defined columns, and sometimes the code seed. The header step
 * must come first, because a new bill gets its id there and every later step reads that id from
 * the shared entity. Business failures are raised as BillHandleResultException; Save rolls back
 * and returns the result they carry.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Product.Products.Domain;
using TelriDor.Web.CoreModules.Core.Product.Products.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Web;
using System.Web.Script.Serialization;
using TelriDor.Web.CoreModules.Core.Common.Utils;
using System.Transactions;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Mappings;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Validation;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    public class BuyRequestBillDomainService : IBuyRequestBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by Save for the length of its using block; every private step reads it and passes
        /// its Transaction to each stored procedure call.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being processed. BillIndexSave writes the new id back into this object, so the
        /// caller's entity also ends up with the saved BillNumberId.
        /// </summary>
        protected BuyRequestBillEntity BuyRequestBillEntity { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt from the current DbContext at the start of each core method, so it always works
        /// on the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Replaced with a new validator bound to the current context and entity each time a core
        /// method runs.
        /// </summary>
        protected IBuyRequestBillDomainValidator Validator { get; set; }

        public BuyRequestBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Returns a success result on commit or, if a step raises BillHandleResultException, the
        /// result carried by that exception after rolling back. Any other exception is rethrown
        /// after rollback.
        /// </summary>
        public BillHandleResult Save(BuyRequestBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The using block disposes the context once the commit or rollback is done, including
            // on the early return from the catch.
            using (DbContext = DbContextFacotry.Create(""))
            {
                //开启事物处理
                DbContext.BeginTransaction();
                try
                {
                    // Assigned before SaveCore because the helpers take the bill from this
                    // property, not from a parameter.
                    BuyRequestBillEntity = entity;
                    SaveCore();

                    // Commit happens only after validation, header, details, custom columns and
                    // seed have all succeeded, so a failure at any step leaves nothing half saved.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Expected business errors end here: the transaction is undone and the failure
                    // goes back as a value, not an exception.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Unexpected errors, such as a null Details list, also roll back but then
                    // reach the caller.
                    DbContext.Rollback();
                    throw;
                }

                // For a new bill, BillNumberId is the id that BillIndexSave received from the
                // insert procedure, not the -1 the caller passed in.
                return new BillHandleResult
                {
                    BillNumberid = BuyRequestBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！",
                };
            }
        }


        /// <summary>
        /// Order matters: validation runs before any write, and the index must be saved before
        /// details and custom columns, which use its id.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(DbContext);

            //验证
            Validator = new BuyRequestBillDomainValidator(DbContext, BuyRequestBillEntity);
            Validator.ProcessValidation();


            // Turns BillNumberId from -1 into the real id on insert; BillDetailDTSave copies that
            // value into every detail row.
            BillIndexSave();
            BillDetailDTSave();

            //保存用户自定义栏目
            BaseUtil.CustomColumnsSave(BuyRequestBillEntity.BillNumberId, (int)BuyRequestBillEntity.BillType, BuyRequestBillEntity.UserDefineIndex, BuyRequestBillEntity.UserDefineDetail);

            //编码是否在保存的时候生成
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With BillCodeCreateTime "0", the code seed is stored at save time; PassCore does
                // the same for "2".
                BaseUtil.SaveSeed(BuyRequestBillEntity.BillNumberId, BuyRequestBillEntity.BillDate,
                    BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode);
            }

        }

        //过账
        private void PassCore()
        {

            //过账验证
            Validator = new BuyRequestBillDomainValidator(DbContext, BuyRequestBillEntity);
            // Posting has its own validation pass, run before anything is executed.
            Validator.PassProcessValidation();


            BaseUtil = new BaseDomainService(DbContext);

            //过账    
            var returnValue = 0;
            var msg = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                // The poster comes from the current session, not from the entity.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", BuyRequestBillEntity.BillNumberId);
                param.Add("@intBillType", (int)BuyRequestBillEntity.BillType);
                // The procedure reports its outcome through these two output parameters, read back
                // after the call.
                param.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

                DbContext.Execute("GP_Post_Sale", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                returnValue = param.Get<int>("@intReturn");
                msg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any database exception is turned into a system error result, so Save's first
                // catch handles it.
                BillHandleResultException.ThrowError(true, ErrorType.SysErr, ex);
            }

            // A negative return means posting failed: the procedure's message is used if it sent
            // one, otherwise a generic message with the code, e.g. "【-3】".
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            //编码是否在过账的时候生成
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // With BillCodeCreateTime "2", the seed is stored only after a successful post.
                BaseUtil.SaveSeed(BuyRequestBillEntity.BillNumberId, BuyRequestBillEntity.BillDate,
                    BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode);
            }

        }

        /// <summary>
        /// Performs the same writes as SaveCore: index, details, custom columns, and the seed when
        /// BillCodeCreateTime is "0".
        /// </summary>
        private void PassAuditCore()
        {
            BaseUtil = new BaseDomainService(DbContext);

            //验证
            Validator = new BuyRequestBillDomainValidator(DbContext, BuyRequestBillEntity);

            BillIndexSave();
            BillDetailDTSave();

            //保存用户自定义栏目
            BaseUtil.CustomColumnsSave(BuyRequestBillEntity.BillNumberId, (int)BuyRequestBillEntity.BillType, BuyRequestBillEntity.UserDefineIndex, BuyRequestBillEntity.UserDefineDetail);

            //编码是否在保存的时候生成
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(BuyRequestBillEntity.BillNumberId, BuyRequestBillEntity.BillDate,
                    BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode);
            }

        }

        //保存单据索引
        private void BillIndexSave()
        {
            // -1 marks a bill that has not been stored yet; any other value is treated as an
            // existing id to update.
            if (BuyRequestBillEntity.BillNumberId == -1)
            {
                var returnValue = 0;
                try
                {
                    //新增
                    var param = new SqlDbParameters();
                    param.Add("BillDate", BuyRequestBillEntity.BillDate);
                    param.Add("BillCode", BuyRequestBillEntity.BillCode);
                    param.Add("BillType", BuyRequestBillEntity.BillType);
                    param.Add("Comment", BuyRequestBillEntity.Comment);
                    param.Add("DID", BuyRequestBillEntity.DID);
                    param.Add("EID", BuyRequestBillEntity.EID);
                    param.Add("Maker", BuyRequestBillEntity.Maker);
                    param.Add("Reviser", BuyRequestBillEntity.Reviser);
                    param.Add("TotalQty", BuyRequestBillEntity.TotalQty);
                    param.Add("TotalMoney", BuyRequestBillEntity.TotalMoney);
                    param.Add("Period", BuyRequestBillEntity.Period);
                    param.Add("Explain", BuyRequestBillEntity.Explain);
                    param.Add("SID", BuyRequestBillEntity.SID);
                    param.Add("IfAudit", BuyRequestBillEntity.IfAudit);
                    param.Add("RequestDate", BuyRequestBillEntity.RequestDate);
                    param.Add("IsStop", BuyRequestBillEntity.IsStop);
                    param.Add("ImportType", BuyRequestBillEntity.ImportType);

                    // On success the insert procedure returns the new bill id here; on failure it
                    // returns a negative code.
                    param.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

                    DbContext.Execute("Gp_InsertRequestIndex", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                    returnValue = param.Get<int>("@returnValue");
                }
                catch (Exception ex)
                {
                    // The exception is logged and replaced with a user message, so its details go
                    // only to the log.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                if (returnValue < 0)
                {
                    // Negative codes are checked in order: -1 and -102 each get their own message,
                    // and any other value falls through to the final call, which includes the
                    // code.
                    BillHandleResultException.ThrowError(returnValue == -1
                        , "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");

                    BillHandleResultException.ThrowError(returnValue == -102
                        , "您的激活账套总数已超出限制,请与您的系统管理员联系！");

                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }

                // Stored back on the shared entity so the detail and custom-column steps, and the
                // result built in Save, use the new id.
                BuyRequestBillEntity.BillNumberId = returnValue;
            }
            else
            {
                //修改
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("BillNumberId", BuyRequestBillEntity.BillNumberId);
                    param.Add("BillDate", BuyRequestBillEntity.BillDate);
                    param.Add("BillCode", BuyRequestBillEntity.BillCode);
                    param.Add("BillType", BuyRequestBillEntity.BillType);
                    param.Add("Comment", BuyRequestBillEntity.Comment);
                    param.Add("DID", BuyRequestBillEntity.DID);
                    param.Add("EID", BuyRequestBillEntity.EID);
                    param.Add("Maker", BuyRequestBillEntity.Maker);
                    // On update the reviser is the current session user, while an insert takes
                    // Reviser from the entity.
                    param.Add("Reviser", SessionManager.EID);
                    param.Add("TotalQty", BuyRequestBillEntity.TotalQty);
                    param.Add("TotalMoney", BuyRequestBillEntity.TotalMoney);
                    param.Add("Period", BuyRequestBillEntity.Period);
                    param.Add("Explain", BuyRequestBillEntity.Explain);
                    param.Add("SID", BuyRequestBillEntity.SID);
                    param.Add("IfAudit", BuyRequestBillEntity.IfAudit);
                    param.Add("RequestDate", BuyRequestBillEntity.RequestDate);
                    param.Add("IsStop", BuyRequestBillEntity.IsStop);
                    param.Add("ImportType", BuyRequestBillEntity.ImportType);

                    DbContext.Execute("Gp_UpdateRequestIndex", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
            }
        }

        //保存单据明细
        private void BillDetailDTSave()
        {
            // Column names for the table-valued parameter; each name must match a key assigned in
            // the row loop below, or the row assignment throws.
            var columnArray = new []
            {
                                                    "BillNumberId",
                                                    "PID",
                                                    "Remarks",
                                                    "FeedBack",
                                                    "SID",
                                                    "RequestDate",
                                                    "RedWord",
                                                    "OrderDate",
                                                    "BID",
                                                    "State",
                                                    "EID",
                                                    "BID2",
                                                    "ComparePrice",
                                                    "CompareDiscount",
                                                    "UID",
                                                    "Qty",
                                                    "Price",
                                                    "NPrice",
                                                    "Total",
                                                    "NTotal",
                                                    "Discount",
                                                    "DiscountPrice",
                                                    "NDiscountPrice",
                                                    "DiscountTotal",
                                                    "NDiscountTotal",
                                                    "Tax",
                                                    "TaxPrice",
                                                    "NTaxPrice",
                                                    "TaxTotal",
                                                    "NTaxTotal",
                                                    "TaxMoney",
                                                    "NTaxMoney",
                                                    "MUID",
                                                    "IsBaseUnitID",
                                                    "MQty",
                                                    "MUnitRate",
                                                    "MUnitMsg",
                                                    "MPrice",
                                                    "NMPrice",
                                                    "MDiscountPrice",
                                                    "NMDiscountPrice",
                                                    "MTaxPrice",
                                                    "NMTaxPrice",
                                                    "FloatUID",
                                                    "FloatUnitRate",
                                                    "FloatUnitMsg",
                                                    "FloatQty",
                                                    "ItemID",
                                                    "ShowOrder",
                                                    "PriceSource",
                                                    "RequestQty",
                                                    "OrderQty",
                                                    "SendQty",
                                                    "IsStop",
                                                    "BillType"
            };


            // Display order is rebuilt from list position starting at 1, e.g. three lines get 1,
            // 2, 3, whatever ShowOrder they arrived with.
            var arrayIndex = 1;

            // Columns added by name only are string typed, so every value below is stored in its
            // string form.
            var dt = new DataTable();
            foreach (var col in columnArray)
            {
                dt.Columns.Add(col);
            }
            // An empty Details list sends an empty table; a null list throws here, and Save rolls
            // back and rethrows.
            foreach (var entity in BuyRequestBillEntity.Details)
            {
                var dr = dt.NewRow();
                // BillNumberId and SID come from the header, not from each line, so every row
                // points at the bill just saved.
                dr["BillNumberId"] = BuyRequestBillEntity.BillNumberId;
                dr["PID"] = entity.PID;
                dr["Remarks"] = entity.Remarks;
                dr["FeedBack"] = entity.FeedBack;
                dr["SID"] = BuyRequestBillEntity.SID;
                // An empty date string is stored as null rather than as an empty string.
                dr["RequestDate"] = string.IsNullOrEmpty(entity.RequestDate) ? null : entity.RequestDate;
                dr["RedWord"] = entity.RedWord;
                dr["OrderDate"] = string.IsNullOrEmpty(entity.OrderDate) ? null : entity.OrderDate;
                dr["BID"] = entity.BID;
                dr["State"] =  entity.State;
                dr["EID"] = entity.EID;
                dr["BID2"] = entity.BID2;
                dr["ComparePrice"] = entity.ComparePrice;
                dr["CompareDiscount"] = entity.CompareDiscount;
                dr["UID"] = entity.UID;
                dr["Qty"] = entity.Qty;
                dr["Price"] = entity.Price;
                dr["NPrice"] = entity.NPrice;
                dr["Total"] = entity.Total;
                dr["NTotal"] = entity.NTotal;
                dr["Discount"] = entity.Discount;
                dr["DiscountPrice"] = entity.DiscountPrice;
                dr["NDiscountPrice"] = entity.NDiscountPrice;
                dr["DiscountTotal"] = entity.DiscountTotal;
                dr["NDiscountTotal"] = entity.NDiscountTotal;
                dr["Tax"] = entity.Tax;
                dr["TaxPrice"] = entity.TaxPrice;
                dr["NTaxPrice"] = entity.NTaxPrice;
                dr["TaxTotal"] = entity.TaxTotal;
                dr["NTaxTotal"] = entity.NTaxTotal;
                dr["TaxMoney"] = entity.TaxMoney;
                dr["NTaxMoney"] = entity.NTaxMoney;
                dr["MUID"] = entity.MUID;
                // Derived, not copied: 1 when the line's MUID equals its UID (e.g. both 5),
                // otherwise 0.
                dr["IsBaseUnitID"] =entity.MUID== entity.UID ? 1 : 0;
                dr["MQty"] = entity.MQty;
                dr["MUnitRate"] = entity.MUnitRate;
                dr["MUnitMsg"] = entity.MUnitMsg;
                dr["MPrice"] = entity.MPrice;
                dr["NMPrice"] = entity.NMPrice;
                dr["MDiscountPrice"] = entity.MDiscountPrice;
                dr["NMDiscountPrice"] = entity.NMDiscountPrice;
                dr["MTaxPrice"] = entity.MTaxPrice;
                dr["NMTaxPrice"] = entity.NMTaxPrice;
                dr["FloatUID"] = entity.FloatUID;
                dr["FloatUnitRate"] = entity.FloatUnitRate;
                dr["FloatUnitMsg"] = entity.FloatUnitMsg;
                dr["FloatQty"] = entity.FloatQty;
                dr["ItemID"] = entity.ItemID;
                dr["ShowOrder"] = arrayIndex++;
                dr["PriceSource"] = entity.PriceSource;
                dr["RequestQty"] = entity.RequestQty;
                dr["OrderQty"] = entity.OrderQty;
                dr["SendQty"] = entity.SendQty;
                dr["IsStop"] = entity.IsStop;
                dr["BillType"] = entity.BillType;
                dt.Rows.Add(dr);
            }


            try
            {
                var param = new SqlDbParameters();
                // All lines go to the database in a single call as one table parameter.
                param.Add("@details", dt);

                // Header and details share one transaction, so a failure here also undoes the
                // header insert or update.
                DbContext.Execute("Gp_InsertRequestBillDT", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }


    }
}
