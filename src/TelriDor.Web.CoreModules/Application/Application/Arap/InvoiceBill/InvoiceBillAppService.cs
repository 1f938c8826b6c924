/*
 * Handles saving, loading, batch generation, batch deletion and audit changes for invoice bills.
 * The bill type comes from configuration; getBillName names it a sales invoice when it is
 * INVOICE_SALE_VCHTYPE and a purchase invoice otherwise. Save checks the input, recomputes totals
 * for the chosen make-out mode, maps the input to an entity and writes it in one transaction
 * together with user-defined columns, attachments and the code seed. BatchGenInvoiceBill groups
 * accepted source bills and builds one or more invoices per group, splitting when a group exceeds
 * BillMaxCount rows. The batch delete and audit methods work bill by bill, each bill in its own
 * transaction, and collect one ResultOutput per bill. All of them share domainService,
 * billAppUtils, and the userConfig and session inherited from the base provider.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Domain.Invoice;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Castle.Core;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.AppServices;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class InvoiceBillAppService : Web.Core.Billings.BillBaseAppProvider, IInvoiceBillAppService, ITransientDependency
    {
        #region dependency & fields
        /// <summary>
        /// Performs the actual persistence (Save, Query, Delete, Auditor and the source-bill
        /// queries); the constructor fixes its BillTypes before any call reaches it.
        /// </summary>
        protected IInvoiceBillDomainService domainService { get; }
          
        /// <summary>
        /// Taken from Configuration.Maper in the constructor and used by Save to turn the input
        /// into an entity; batchDetailsSaveCore calls Configuration.Maper directly instead of this
        /// property.
        /// </summary>
        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// 单据辅助类库
        /// </summary>
        protected BillAppUtils billAppUtils;
        #endregion

        /// <summary>
        /// The base constructor runs first, so Configuration, Logger, defineManager and session are
        /// already set when the body reads them.
        /// </summary>
        public InvoiceBillAppService(IInvoiceBillDomainService invoiceBillDomainService, IBillAppConfiguration configuration)
            : base(configuration)
        {
            this.domainService = invoiceBillDomainService;

            this.mapper = base.Configuration.Maper;

            // Fixes the domain service to the configured bill type, so every later domain call on
            // this instance works on that one type.
            domainService.BillTypes = configuration.BillType.ToBillType();

            // Groups the user-defined column manager, attachment handling and bill-code manager,
            // all built on this instance's logger, DB factory and session.
            this.billAppUtils = new BillAppUtils(this.Logger, defineManager, base.Configuration.DBFactory, session);
        }

        /// <summary>
        /// 初始销售发票的来源单据
        /// </summary>
        private const string invoiceSourcebill = "305,215,11,45,160,301,34,6,161,804,805";

        /// <summary>
        /// 初始销售发票的来源负单据
        /// </summary>
        private const string invoiceSourceBackBill = "215,45,6,805";

        /// <summary>
        /// Source types whose negative amounts batchGenInvoiceDetails keeps instead of zeroing.
        /// Like the two lists above, it is split on commas and compared with BillType.ToString(),
        /// so entries must be plain numbers with no spaces.
        /// </summary>
        private const string invoiceSourceChangeBill = "160,161";

        /// <summary>
        /// Steps run in this order: business-rule checks on the raw input, PrepareData, read-only
        /// validations, mapping, and finally a transaction that holds the save and its side
        /// records. Any exception thrown inside the try turns into a returned result after a
        /// rollback rather than propagating.
        /// </summary>
        public BillResultOutput Save(Bill_InvoiceIndexInput input)
        {
            // While IniCanModify is "0", saving an unaudited invoice is still allowed, but a save
            // that also audits is refused before any work is done.
            if (userConfig.IniCanModify == "0" && input.IfAudit == 1)
                return Web.Core.Billings.BillResultOutput.Failed("系统没有开账，无法审核发票。请先保存发票，或者开账后再审核发票");

            // Data-annotation errors are returned as they stand, with no database access.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            // The optional value handler receives the input wrapped in an object array. It runs
            // before PrepareData, so the totals are computed from the handled values.
            if (base.Configuration.ValueHandler != null)
            {
                base.Configuration.ValueHandler.HandleObject(new object[] { input });
            }

            // Mutates the input in place by filling SID, building the comment, rounding detail
            // amounts, recomputing totals and clearing the detail lists of the other make-out
            // modes. It must run before mapping so the entity carries the computed values.
            this.PrepareData(input);

            // The context is disposed when the using block ends, on both the success path and the
            // error paths.
            using (IDbContext dbContext = base.Configuration.DBFactory.Create())
            {
                try
                {
                    //  开账
                    base.Configuration.DogService?.ValidateWitBill(dbContext);

                    #region 一些校验

                    // These validators share the save's context but run before BeginTransaction;
                    // each signals failure by throwing, which the catch blocks below turn into a
                    // result.
                    var domainValidatorUtil = new CommonDomainValidator(dbContext);
                    // 开账
                    domainValidatorUtil.CheckAccountActived(session.TenantId);

                    //域服务验证 单据日期
                   
                    domainValidatorUtil.CheckBillDateWhenStypeIndependentOpen(dbContext, input.SID ?? 0, false, input.BillDate, false, input.BillType);

                    // 编号校验
                    this.CheckBillCode(domainValidatorUtil, input);
                  
                    // Applies only to existing bills and rejects the save when the stored audit
                    // state makes the requested state stale.
                    this.SaveBillCheckStateEq(dbContext, input);
                    #endregion


                    // CreateAutoAttributeMaps configures the map from the input type, so the
                    // entity receives the detail lists and totals that PrepareData has just
                    // rewritten.
                    Bill_InvoiceIndex_Entity entity = this.mapper.Map<Bill_InvoiceIndex_Entity>(input,
                       expression => { expression.CreateAutoAttributeMaps(typeof(Bill_InvoiceIndexInput)); });

                    // The transaction starts only after every check has passed, so a rejected bill
                    // never opens one.
                    dbContext.BeginTransaction();

                    // The returned result carries the bill number id that the next three writes
                    // use to link custom columns, attachments and the code seed to the bill.
                    var result = domainService.Save(dbContext, entity);

                    // UserDefineDetail is cast with `as`, so when it is not a List of
                    // UserDefineBillDetailEntity the manager receives null for the detail columns.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail as List<UserDefineBillDetailEntity>, dbContext);

                    // Attachment ids from FileIDList are linked to the bill through its numeric
                    // type and the bill number id produced by the save.
                    SaveAnnexEntity saveAnnex = new SaveAnnexEntity();

                    saveAnnex.BillType = input.BillType.ToInt();

                    saveAnnex.BillNumberID = result.BillNumberid;

                    saveAnnex.Annexids = input.FileIDList;

                    // Attachments are written inside the same transaction, so a later failure
                    // rolls them back together with the bill.
                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, saveAnnex));

                    // 单据自动编号模式下，流水保存
                    if(Array.IndexOf(new[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        // The seed is recorded only when BillCodeCreateTime is 0 or 2, as tested
                        // just above; for any other value the code seed is left untouched.
                        SaveSeedEntity saveSeed = new SaveSeedEntity(dbContext);

                        saveSeed.BillCode = input.BillCode;

                        saveSeed.BillDate = input.BillDate;

                        saveSeed.BillNumberID = result.BillNumberid;

                        saveSeed.BillType = input.BillType;

                        this.billAppUtils.BillCodeManager.SaveSeed(saveSeed);
                    }

                    // Commit happens before the null test below, so a null result still leaves
                    // whatever the transaction wrote committed.
                    dbContext.Commit();

                    // A non-null result is wrapped as success; a null one is logged with the bill
                    // code and reported as an unknown failure.
                    if (result != null)
                    {
                        return new BillResultOutput(result);
                    }

                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);

                    return BillResultOutput.Failed("单据保存失败！未知异常");
                }
                catch (BillHandleResultException ex)
                {
                    // Business-rule failures raised by the validators or the domain service arrive
                    // here; their HandleResult is returned unchanged, so the caller sees the
                    // original message.
                    dbContext.Rollback();

                    this.Logger.Error(input.BillCode, ex);
                    
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Any other exception is logged. When the logger returns a non-empty log id,
                    // that id is appended to the message so the user can quote it.
                    dbContext.Rollback();

                    string logid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);

                    return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(logid) ? ("异常ID：" + logid) : string.Empty));
                }
            }
        }

        /// <summary>
        /// Example traces of the condition: request 0 with stored 1 throws; request 1 with stored 1
        /// throws; request 1 with stored 0 passes (auditing); request 0 with stored 0 passes
        /// (editing a draft). New bills (BillNumberID 0) skip the check entirely.
        /// </summary>
        private void SaveBillCheckStateEq(IDbContext dbContext, Bill_InvoiceIndexInput input)
        {
            if (input != null && input.BillNumberID > 0 && input.BillType > 0)
            {
                //判断当单据已被审核情况下，bill.ifAudit和数据库ifAudit相等的情况下不能执行保存操作
                var queryModel = this.domainService.Query(dbContext, new BillIndexEntity(input.BillType, input.BillNumberID));
                // An id that no longer exists is reported instead of being saved as a new bill.
                if (queryModel == null)
                {
                    BillHandleResultException.ThrowError("当前单据不存在！");
                }
                //如果 sourceData: 0     newData:0      false    未审核=未审核 
                //或   sourceData: 1     newData:1      false    已审核=已审核 
                //排除以上情况为true
                if ((input.IfAudit == 0 && queryModel.IfAudit != 0) || (input.IfAudit == 1 && queryModel.IfAudit == 1))
                {
                    BillHandleResultException.ThrowError("当前审核状态已经发生变化，请重新调入！");
                }
            }
        }

        /// <summary>
        /// The check is skipped completely when BillCodeAllowRepeat is true. Otherwise
        /// AlertBillCodeRepeat selects between the alert checks and the auto-numbering check, and
        /// IfBillCode selects the plain or confirm variant.
        /// </summary>
        private void CheckBillCode(CommonDomainValidator validatorUtil, Bill_InvoiceIndexInput input)
        {
            // 确认开关
            if (!userConfig.BillCodeAllowRepeat)
            {
                // The else-if below is reached whenever AlertBillCodeRepeat is false, so every
                // non-repeat configuration ends in exactly one validator call.
                if (userConfig.AlertBillCodeRepeat)
                {
                    // 保存提示
                    if (!userConfig.IfBillCode) //编号重复提示
                    {
                        validatorUtil.CheckBillCode(input.BillType, input.BillCode, input.BillNumberID);
                    }
                    else //编号重复二次确认提示
                    {
                        // The current BillNumberID is passed to each validator so it can tell the
                        // bill's own code apart from a clash with another bill.
                        validatorUtil.CheckBillCodeWithConfirm(input.BillType, input.BillCode, input.BillNumberID);
                    }
                }
                else if (!userConfig.AlertBillCodeRepeat)
                {
                    // 自动编号
                    validatorUtil.CheckBillCodeWithAuto(input.BillType, input.BillCode, input.BillNumberID);
                }
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void PrepareData(Bill_InvoiceIndexInput input)
        {
            //初始化 登入帐套ID
            if (input.SID <= 0)
            {
                // SID is nullable here (Save reads it with ??), and a null SID compares false with
                // 0, so only explicit zero or negative values are replaced by the session's SID.
                input.SID = session.SID;
            }

            // Runs before the money steps and reads element 0 of the detail list for the chosen
            // mode, so that list is expected to hold at least one row.
            input.Comment = this.AutoCreateComment(input.Comment, input);

            // The three steps run in sequence and each acts only for its own MakeOutMode, but this
            // first one zeroes the totals unconditionally. A mode outside 1 to 3 therefore leaves
            // all totals at zero and every detail list untouched.
            this.CaculateMoneyWithBillIndex(input);

            this.CaculateMoneyWithPtype(input);

            this.CaculateMoneyWithHandMode(input);
        }

        /// <summary>
        /// The summary text uses the first row of the active mode: its BillCode in mode 1, and the
        /// FullName of the hand-made or ptype row in modes 3 and 2. A user-entered comment always
        /// wins over the generated one.
        /// </summary>
        private string AutoCreateComment(string comment, Bill_InvoiceIndexInput input)
        {
            string billCode = "";
            // For any mode outside 1 to 3, billCode stays empty and the brackets in a generated
            // summary are empty.
            if (input.MakeOutMode == 1)
            {
                billCode = input.Details[0].BillCode;
            }
            else if (input.MakeOutMode == 3)
            {
                billCode = input.HandMadeDetails[0].FullName;
            }
            else if (input.MakeOutMode == 2)
            {
                billCode = input.PtypeDetails[0].FullName;
            }

            // Placeholder {3} comes first in the text. Example: a sales invoice whose first source
            // code is X1, with BFullName A and EFullName B, produces 开具销售发票【X1】等给【A】：B.
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                return string.Format("开具{3}发票【{0}】等给【{1}】：{2}",
                    billCode, input.BFullName, input.EFullName, this.getBillName(input));
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Any bill type other than INVOICE_SALE_VCHTYPE is named a purchase invoice.
        /// </summary>
        private string getBillName(Bill_InvoiceIndexInput input)
        {
            return input.BillType == BillType.INVOICE_SALE_VCHTYPE
                ? "销售发票"
                : "采购发票";
        }

        #region 数据处理过程

        /// <summary>
        /// Mode 1 sums only money, so TotalQty remains zero. Null amounts count as zero. Example:
        /// if the two rows round to 100.01 and 50.00, TotalMoney becomes 150.01.
        /// </summary>
        private void CaculateMoneyWithBillIndex(Bill_InvoiceIndexInput input)
        {
            // This reset happens before the mode test and is the only reset for modes outside 1 to
            // 3.
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;
            input.NTotalMoney = decimal.Zero;
            if (input.MakeOutMode != 1)
                return;
            foreach (var item in input.Details)
            {
                // Rows are stamped with the header's number and type; for a new bill that number
                // is still 0 at this point.
                item.BillNumberID = input.BillNumberID;
                item.BillType = input.BillType;
                // Amounts are rounded to the configured total precision before they are summed, so
                // the header total matches the sum of the stored row values.
                item.InvoiceMoney = base.RountDigit(item.InvoiceMoney, DigitType.Total);
                item.NInvoiceMoney = base.RountDigit(item.NInvoiceMoney, DigitType.Total);
                input.TotalMoney = input.TotalMoney + (item.InvoiceMoney.HasValue ? Convert.ToDecimal(item.InvoiceMoney) : decimal.Zero);
                input.NTotalMoney = input.NTotalMoney + (item.NInvoiceMoney.HasValue ? Convert.ToDecimal(item.NInvoiceMoney) : decimal.Zero);
            }
            // The null-conditional Clear leaves absent lists as null and drops rows of the other
            // modes, so only the active mode's rows reach the entity.
            input.HandMadeDetails?.Clear();
            input.PtypeDetails?.Clear();
        }

        /// <summary>
        /// Mode 2 rounds both money and per-unit prices and quantities, and it is the only mode
        /// whose quantity comes from InvoiceMQty.
        /// </summary>
        private void CaculateMoneyWithPtype(Bill_InvoiceIndexInput input)
        {
            if (input.MakeOutMode != 2)
                return;
            // These totals are reset again even though CaculateMoneyWithBillIndex has already
            // zeroed them, so this method gives correct totals even when called on its own.
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;
            input.NTotalMoney = decimal.Zero;
            foreach (var item in input.PtypeDetails)
            {
                item.BillNumberID = input.BillNumberID;
                item.BillType = input.BillType;

                item.NInvoiceMoney = base.RountDigit(item.NInvoiceMoney, DigitType.Total);
                item.InvoiceMoney = base.RountDigit(item.InvoiceMoney, DigitType.Total);
                // Prices use the Price precision and quantities the Qty precision, which may
                // differ from the Total precision used for money.
                item.NInvoiceMPrice = base.RountDigit(item.NInvoiceMPrice, DigitType.Price);
                item.InvoiceMPrice = base.RountDigit(item.InvoiceMPrice, DigitType.Price);
                item.InvoiceMQty = base.RountDigit(item.InvoiceMQty, DigitType.Qty);

                // The quantity is added after rounding, so TotalQty equals the sum of the stored
                // row quantities.
                input.TotalQty = input.TotalQty + item.InvoiceMQty;
                input.TotalMoney = input.TotalMoney + (item.InvoiceMoney.HasValue ? Convert.ToDecimal(item.InvoiceMoney) : decimal.Zero);
                input.NTotalMoney = input.NTotalMoney + (item.NInvoiceMoney.HasValue ? Convert.ToDecimal(item.NInvoiceMoney) : decimal.Zero);
            }
            // Clearing happens after the loop, leaving PtypeDetails as the only populated list in
            // mode 2.
            input.Details?.Clear();
            input.HandMadeDetails?.Clear();
        }

        /// <summary>
        /// Mode 3 rounds the price, tax, discount and quantity fields of each hand-made row, with
        /// the tax rate rounded using the Tax precision.
        /// </summary>
        private void CaculateMoneyWithHandMode(Bill_InvoiceIndexInput input)
        {
            if (input.MakeOutMode != 3)
                return;
            // Zeroed here as well, so the sums below start clean for mode 3.
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;
            input.NTotalMoney = decimal.Zero;

            foreach (var item in input.HandMadeDetails)
            {
                item.BillNumberID = input.BillNumberID;
                item.BillType = input.BillType;
               
                // Each field is rounded with the precision its kind implies: Price for unit
                // prices, Total for money, Tax for the rate, Qty for quantity.
                item.MDiscountPrice = base.RountDigit(item.MDiscountPrice, DigitType.Price);
                item.NMDiscountPrice = base.RountDigit(item.NMDiscountPrice, DigitType.Price);
                item.MTaxPrice = base.RountDigit(item.MTaxPrice, DigitType.Price);
                item.NMTaxPrice = base.RountDigit(item.NMTaxPrice, DigitType.Price);
                item.TaxMoney = base.RountDigit(item.TaxMoney, DigitType.Total);
                item.NTaxMoney = base.RountDigit(item.NTaxMoney, DigitType.Total);
                item.TaxTotal = base.RountDigit(item.TaxTotal, DigitType.Total);
                item.NTaxTotal = base.RountDigit(item.NTaxTotal, DigitType.Total);
                item.DiscountTotal = base.RountDigit(item.DiscountTotal, DigitType.Total);
                item.NDiscountTotal = base.RountDigit(item.NDiscountTotal, DigitType.Total);
                item.Tax = base.RountDigit(item.Tax, DigitType.Tax);
                item.MQty = base.RountDigit(item.MQty, DigitType.Qty);

                // TotalQty sums the rounded MQty. InvoiceMoney and NInvoiceMoney are summed as
                // received, because this loop does not round them.
                input.TotalQty = input.TotalQty + item.MQty;
                input.TotalMoney = input.TotalMoney + (item.InvoiceMoney.HasValue ? Convert.ToDecimal(item.InvoiceMoney) : decimal.Zero);
                input.NTotalMoney = input.NTotalMoney + (item.NInvoiceMoney.HasValue ? Convert.ToDecimal(item.NInvoiceMoney) : decimal.Zero);
            }

            // Only HandMadeDetails survives in mode 3.
            input.Details?.Clear();
            input.PtypeDetails?.Clear();
        }
        #endregion 

        #region 发票公共方法

        /// <summary>
        /// Runs both stored procedures before testing the header, so the detail query is issued
        /// even for a missing bill. User-defined values are then bound to the header and to every
        /// detail row.
        /// </summary>
        public InvoiceBillOutput LoadBill(long billnumberId, int billtype)
        {
            using (var dbcontext = base.Configuration.DBFactory.Create())
            {
                // FirstOrDefault yields null when the procedure returns no header row; that case
                // raises the FatalException below.
                var result = dbcontext.Query<InvoiceBillOutput>("[Web_InvoiceIndexQuery]",
                    new { billnumberId, billtype }, commandType: CommandType.StoredProcedure).FirstOrDefault();

                var listdatas = dbcontext.Query<InvoiceBillDetailOutput>("[Web_InvoiceDetailsQuery]", new { billnumberId, billtype }, commandType: CommandType.StoredProcedure).ToList();

                // A missing bill is an exception here, not a failed result, so callers of LoadBill
                // must handle it.
                if (result == null)
                {
                    throw new FatalException("单据不存在或已被删除！");
                }

                // 自定义字段赋值
                var provider = new QueryBillUserDefineDataProvider();
                // Unlike GetUserDefine, the header query here also passes BID.
                var queryIndex = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DId = result.DID,
                    EId = result.EID,
                    BId = result.BID,
                };

                provider.UserDefineIndexDataBind(queryIndex, result);

                var queryDetails = new QueryBillUserDefineDetailsDto
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                };
                // All detail user-defined data for the bill is fetched in one call and then
                // matched to each row by SetUserDefineDetailsDataBinder.
                var getDetails = provider.GetDetailsData(queryDetails);

                listdatas.ForEach(item =>
                {
                    SetUserDefineDetailsDataBinder(getDetails, item);
                });

                // The same row list is attached to a single property chosen by MakeOutMode; any
                // mode other than 1 or 2, including 0, lands in HandmadeDetails.
                if (result.MakeOutMode == 1)
                    result.Details = listdatas;
                else if (result.MakeOutMode == 2)
                    result.PtypeDetails = listdatas;
                else
                    result.HandmadeDetails = listdatas;

                return result;
            }
        }

        /// <summary>
        /// 获取设置的自定义列
        /// </summary>
        /// <param name="result"></param>
        public void GetUserDefine(InvoiceUserDefineOutput result)
        {
            // Fills user-defined values into the passed object in place and returns nothing.
            var provider = new QueryBillUserDefineDataProvider();
            // IsIndex 1 binds header-level fields onto result itself; any other value binds per
            // row according to MakeOutMode, and mode 3 binds nothing.
            if (result.IsIndex == 1)
            {
                var queryIndex = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DId = result.DID,
                    EId = result.EID
                };
                provider.UserDefineIndexDataBind(queryIndex, result);

            }
            else
            {
                // In mode 1 each IndexDetails row is another bill, so its own number and type are
                // used as a header query.
                if (result.MakeOutMode == 1)
                {
                    foreach (var item in result.IndexDetails)
                    {
                        var queryIndex = new QueryBillSelectorIndexDto()
                        {
                            BillNumberId = item.BillNumberID,
                            BillType = item.BillType,
                        };
                        provider.UserDefineIndexDataBind(queryIndex, item);

                    }
                }
                else if (result.MakeOutMode == 2)
                {
                    // Mode 2 issues one provider query per detail row, each with a single-element
                    // Ids list built from the row's ID cast to int.
                    foreach (var item in result.Details)
                    {
                        var queryDetails = new QueryBillUserDefineDetailsDto()
                        {
                            BillNumberId = item.BillNumberID,
                            BillType = item.BillType,
                            Ids = new List<int> { (int)item.ID }
                        };
                        // When no user-defined data exists for the row, FirstOrDefault returns
                        // null and the row keeps its current values.
                        var getDateils = provider.GetDetailsData(queryDetails).FirstOrDefault();

                        if (getDateils != null)
                        {
                            // Values are copied field by field. Only Ud26 to Ud31 carry full
                            // names, and the source property is spelled BillDIYFullname while the
                            // target is BillDIYFullName.
                            item.BillDIY_Ud1 = getDateils.BillDIY_Ud1;
                            item.BillDIY_Ud2 = getDateils.BillDIY_Ud2;
                            item.BillDIY_Ud3 = getDateils.BillDIY_Ud3;
                            item.BillDIY_Ud4 = getDateils.BillDIY_Ud4;
                            item.BillDIY_Ud5 = getDateils.BillDIY_Ud5;
                            item.BillDIY_Ud6 = getDateils.BillDIY_Ud6;
                            item.BillDIY_Ud7 = getDateils.BillDIY_Ud7;
                            item.BillDIY_Ud8 = getDateils.BillDIY_Ud8;
                            item.BillDIY_Ud9 = getDateils.BillDIY_Ud9;
                            item.BillDIY_Ud10 = getDateils.BillDIY_Ud10;
                            item.BillDIY_Ud11 = getDateils.BillDIY_Ud11;
                            item.BillDIY_Ud12 = getDateils.BillDIY_Ud12;
                            item.BillDIY_Ud13 = getDateils.BillDIY_Ud13;
                            item.BillDIY_Ud14 = getDateils.BillDIY_Ud14;
                            item.BillDIY_Ud15 = getDateils.BillDIY_Ud15;
                            item.BillDIY_Ud16 = getDateils.BillDIY_Ud16;
                            item.BillDIY_Ud17 = getDateils.BillDIY_Ud17;
                            item.BillDIY_Ud18 = getDateils.BillDIY_Ud18;
                            item.BillDIY_Ud19 = getDateils.BillDIY_Ud19;
                            item.BillDIY_Ud20 = getDateils.BillDIY_Ud20;
                            item.BillDIY_Ud21 = getDateils.BillDIY_Ud21;
                            item.BillDIY_Ud22 = getDateils.BillDIY_Ud22;
                            item.BillDIY_Ud23 = getDateils.BillDIY_Ud23;
                            item.BillDIY_Ud24 = getDateils.BillDIY_Ud24;
                            item.BillDIY_Ud25 = getDateils.BillDIY_Ud25;
                            item.BillDIY_Ud26 = getDateils.BillDIY_Ud26;
                            item.BillDIY_Ud27 = getDateils.BillDIY_Ud27;
                            item.BillDIY_Ud28 = getDateils.BillDIY_Ud28;
                            item.BillDIY_Ud29 = getDateils.BillDIY_Ud29;
                            item.BillDIY_Ud30 = getDateils.BillDIY_Ud30;
                            item.BillDIY_Ud31 = getDateils.BillDIY_Ud31;
                            item.BillDIYFullName_Ud26 = getDateils.BillDIYFullname_Ud26;
                            item.BillDIYFullName_Ud27 = getDateils.BillDIYFullname_Ud27;
                            item.BillDIYFullName_Ud28 = getDateils.BillDIYFullname_Ud28;
                            item.BillDIYFullName_Ud29 = getDateils.BillDIYFullname_Ud29;
                            item.BillDIYFullName_Ud30 = getDateils.BillDIYFullname_Ud30;
                            item.BillDIYFullName_Ud31 = getDateils.BillDIYFullname_Ud31;
                            // Ud32 is copied last and has no full-name counterpart.
                            item.BillDIY_Ud32 = getDateils.BillDIY_Ud32;
                        }
                    }
                }
            }
        }

        #endregion

        #region 批量生成销售发票

        /// <summary>
        /// Produces one result entry per skipped or invoiced source bill. A failure in the opening
        /// checks returns a single error and creates no invoice at all.
        /// </summary>
        [IgnoreValidation]
        public IList<ResultOutput> BatchGenInvoiceBill(IList<BillIndexEntity> sourceBill)
        {
            // The filter keeps a bill only when its numeric type, as a string, appears in
            // invoiceSourcebill. For example a type of 11 is kept and a type of 12 is dropped.
            var filterSourceBill = sourceBill.Where(selector => Array.IndexOf(invoiceSourcebill.Split(','), selector.BillType.ToString()) >= 0).ToList();
            if (filterSourceBill == null || filterSourceBill.Count <= 0)
            {
                return new List<ResultOutput>() { new ResultOutput() { Code = "ERROR", Msg = "没有符合开票的相关单据!" } };
            }
            IList<ResultOutput> resultList = new List<ResultOutput>();
            // The account-open check comes after filtering, so a request with no acceptable bills
            // reports that first.
            if (userConfig.IniCanModify == "0")
            {
                return new List<ResultOutput>() { new ResultOutput() { Code = "ERROR", Msg = "请开账后，再进行开票操作!" } };
            }
            // Login info supplies the SID, user id and department used for every generated header
            // and for the date check below.
            var sessionCache = this.getLoginInfo();

            using (IDbContext dbContext = base.Configuration.DBFactory.Create())
            {

                #region 单据校验

                try
                {
                    // common util 校验
                    var domainValidatorUtil = new CommonDomainValidator(dbContext);
                    // 开账
                    domainValidatorUtil.CheckAccountActived(session.TenantId);
                    // 单据日期不可小于期初日期
                    domainValidatorUtil.CheckBillDateWhenStypeIndependentOpen(dbContext, sessionCache.SID, false, DateTime.Now.FormatCN(), false, base.Configuration.BillType.ToBillType());
                }
                catch (BillHandleResultException e)
                {
                    // Validation failures end the whole batch with a single error entry.
                    resultList.Add(new ResultOutput() { Code = "ERROR", Msg = $"{e.HandleResult.Message}" });
                    return resultList;
                }
                catch (Exception e)
                {
                    resultList.Add(new ResultOutput() { Code = "ERROR", Msg = $"{e.Message}" });
                    return resultList;
                }
                #endregion

                #region 查询原单据

                // Returns the source rows with their money and invoicing-state fields. Each row is
                // checked again later by invoiceGenCheck.
                var sourceBillList = domainService.QueryInvoiceSourceBill(dbContext, filterSourceBill);
                // 根据销售客户id&&部门id分组发票开票
                var groupSourceBill = sourceBillList.GroupBy(keyselector => new InvoiceToSourceBillIndex() { BID = keyselector.BID, CID = keyselector.CID });

                // Every generated header takes its InvoiceMode from the first invoice mode marked
                // IsDefault 1.
                var invoiceModelEntity = domainService.GetInvoiceMode(dbContext).Where(pre => pre.IsDefault == 1).FirstOrDefault();

                #endregion

                // Each group, keyed by BID and CID, becomes at least one invoice; groups are
                // handled independently, but an empty group ends the whole loop.
                foreach (var item in groupSourceBill)
                {
                    InvoiceToSourceBillIndex group = item.Key;
                    var firstRow = item.ToList();

                    // An empty group returns immediately, and groups that have not yet been
                    // handled get no invoice.
                    if (firstRow.Count <= 0)
                    {
                        ResultOutput emptyResult = new ResultOutput();
                        emptyResult.Error("请选择需要生成开票的相关单据");
                        resultList.Add(emptyResult);
                        return resultList;
                    }

                    // The header for the group is built from its first source row, which supplies
                    // BID, CID, rate, tax, money and date.
                    var firstSourceBill = firstRow[0];

                    Bill_InvoiceIndex_Entity invoiceEntity = this.batchGenInvoiceIndex(invoiceModelEntity, firstSourceBill, sessionCache);

                    // The header is passed by ref because batchDetailsSaveCore saves full pages
                    // and swaps in a fresh header built by the lambda, which also draws a new bill
                    // code.
                    this.batchDetailsSaveCore(dbContext, firstRow, ref invoiceEntity, ref resultList,
                            newFirstRow => { return this.batchGenInvoiceIndex(invoiceModelEntity, newFirstRow, sessionCache); });

                    // Rows left over after the last full page are saved here; a group whose rows
                    // all failed invoiceGenCheck saves nothing. No transaction is opened in this
                    // method.
                    if (invoiceEntity.Details.Count > 0)
                    {
                        BillHandleResult saveResult = this.batchSaveCore(dbContext, invoiceEntity);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Example with BillMaxCount 2 and five acceptable rows: rows 1 and 2 are saved as one
        /// invoice, rows 3 and 4 as a second, and row 5 stays in entity for the caller to save.
        /// ShowOrder runs 0, 1, 0, 1, 0.
        /// </summary>
        private void batchDetailsSaveCore(IDbContext dbContext, IList<InvoiceToSourceBillEntity> dataSource,
            ref Bill_InvoiceIndex_Entity entity, ref IList<ResultOutput> resultList,
            Func<InvoiceToSourceBillEntity, Bill_InvoiceIndex_Entity> RefreshBillIndexAction = null)
        {
            IList<Bill_InvoiceBill_Entity> itemlist = new List<Bill_InvoiceBill_Entity>();

            // Counts rows on the current header and doubles as the ShowOrder of the next row; it
            // is reset each time a page is saved.
            int pageCount = 0;
            foreach (var item in dataSource)
            {

                ResultOutput result = null;
                result = this.invoiceGenCheck(item);
                // 无法生成提示
                if (result != null)
                {
                    resultList.Add(result);
                }
                else
                {
                    // Rejected rows do not advance pageCount, so they never count toward
                    // BillMaxCount.
                    Bill_InvoiceBill_Entity itemsItem = this.batchGenInvoiceDetails(item, pageCount);
                    entity.Details.Add(itemsItem);

                    // The page test follows the add, so a page holds exactly BillMaxCount rows
                    // when it is saved.
                    pageCount++;

                    // 分页 超过单据最大行数 重新分单
                    if (pageCount >= userConfig.BillMaxCount)
                    {
                        // The page is copied before being saved because the Clear below empties
                        // the list held by entity; the detail map makes the copy own separate
                        // detail objects.
                        var newModel = base.Configuration.Maper.Map<Bill_InvoiceIndex_Entity, Bill_InvoiceIndex_Entity>(entity, expression =>
                            expression.CreateMap<Bill_InvoiceBill_Entity, Bill_InvoiceBill_Entity>());

                        // Clearing before the save is harmless because newModel no longer shares
                        // this list.
                        entity.Details.Clear();

                        pageCount = 0;

                        // Each full page is saved through batchSaveCore, which also writes an
                        // operation log entry.
                        var saveResult = this.batchSaveCore(dbContext, newModel);

                        // With no factory supplied, entity becomes null after the first full page.
                        entity = RefreshBillIndexAction == null ? null : RefreshBillIndexAction(item);
                    }

                    if (result == null)
                    {
                        result = new ResultOutput();
                    }

                    // The message reads entity.BillCode after any page swap above has run.
                    result.Success($"单据编号【{item.BillCode}】已生成发票编号:{entity.BillCode}");

                    resultList.Add(result);
                }
            }
        }

        /// <summary>
        /// Resets an existing header for reuse: id 0, the configured type, a freshly drawn code and
        /// empty detail lists. Details, HandMadeDetails and PtypeDetails must all be non-null.
        /// </summary>
        private void InitializeEntity(InvoiceToSourceBillEntity sourceBill, Bill_InvoiceIndex_Entity invoiceEntity)
        {

            invoiceEntity.BillNumberID = 0;

            invoiceEntity.BillType = base.Configuration.BillType;

            invoiceEntity.BillCode = this.genBillCode(sourceBill, invoiceEntity);

            // 明细表清空
            invoiceEntity.Details.Clear();
            invoiceEntity.HandMadeDetails.Clear();
            invoiceEntity.PtypeDetails.Clear();
        }

        /// <summary>
        /// Looks up the employee, business-unit and department names of the source bill, each only
        /// when its id is nonzero, and otherwise passes an empty string. NeedUpdateCodeSeed is
        /// true, so every call consumes a number from the code seed.
        /// </summary>
        private string genBillCode(InvoiceToSourceBillEntity sourceBill, Bill_InvoiceIndex_Entity invoiceEntity)
        {
            var commandText = "SELECT ISNULL(FullName,'''') FullName FROM Bas_Employee WHERE EID=@eid";
            string eFullName = string.Empty;
            string dFullName = string.Empty;
            string dealBFullName = string.Empty;
            // Each lookup opens its own context from the container rather than using the batch's
            // context, so these reads are not part of any caller's transaction.
            if (sourceBill.EID != 0)
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@eid", sourceBill.EID);
                    eFullName = db.ExecuteScalar<string>(commandText, p);
                }
            }
            // 往来单位
            commandText = "SELECT ISNULL(FullName,'''') FullName FROM Bas_BType WHERE BID=@BID";
            if (sourceBill.BID != 0)
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BID", sourceBill.BID);
                    dealBFullName = db.ExecuteScalar<string>(commandText, p);
                }
            }
            // 部门名称
            commandText = "SELECT ISNULL(FullName,'''') FullName FROM Bas_Department WHERE DID=@did";
            if (sourceBill.DID != 0)
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@did", sourceBill.DID);
                    dFullName = db.ExecuteScalar<string>(commandText, p);
                }
            }

            // BillDate, BillType and SID come from invoiceEntity, so the caller must set them
            // before requesting a code, as batchGenInvoiceIndex does.
            return this.billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
            {
                BillType = invoiceEntity.BillType.ToBillType(),

                EFullName = eFullName,

                BillDate = invoiceEntity.BillDate.FormatCN(),

                SID = invoiceEntity.SID,

                DFullName = dFullName,

                MakerName = base.Configuration.Session.UserName(),

                DealBFullName = dealBFullName,

                NeedUpdateCodeSeed = true
            });
        }

        /// <summary>
        /// Saves one generated invoice through the domain service and records an AutoAdd operation
        /// log entry. dealbid and bid both take entity.BID.
        /// </summary>
        private BillHandleResult batchSaveCore(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            BillHandleResult result = domainService.Save(dbContext, entity);

            #region 日志写入
            // billnumberid comes from the save result, because a generated entity still has id 0
            // before the save.
            IHashObject logEntity = new HashObject
            {
                { "billnumberid",  result.BillNumberid},

                { "billtype", entity.BillType},

                { "billcode", entity.BillCode},

                { "billdate", entity.BillDate},

                { "dealbid",   entity.BID},

                { "bid",   entity.BID},

                { "eid",   entity.EID},

                { "did", entity.DID},

                { "ntotalmoney",  entity.NTotalMoney},

                { "operationtype",  TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoAdd},

                { "operateeid",  SessionManager.EID},

                { "draft",   true},

                { "ip", BillOperationLogHandler.GetIP() }
            };

            // The log entry is written after a successful save; if Save throws, no log entry is
            // written.
            LogWrite.BillOperation(logEntity);
            #endregion

            return result;
        }
        #endregion

        #region 关联开票辅助ction方法

        /// <summary>
        /// Returns null when the row may be invoiced, otherwise the reason. Absolute values make
        /// refund rows compare by size. Example: total 1000, preference 100, invoiced 900 gives
        /// balance 0, so the row is already done; invoiced 500 gives 400 and the checks continue.
        /// </summary>
        private ResultOutput invoiceGenCheck(InvoiceToSourceBillEntity sourceItem)
        {
            //开票金额累积>=本币总金额-本币优惠金额-本币金额 || 发票开票状态 ==2 等于完成开票
            decimal balance = Math.Abs(sourceItem.NTotalMoney) - Math.Abs(sourceItem.NPreferenceMoney) - Math.Abs(sourceItem.NInvoiceMoney);

            // A row whose net of preference is zero or below is never rejected on balance, only by
            // IsInvoiceDone 2.
            if ((sourceItem.IsInvoiceDone == 2) || (Math.Abs(sourceItem.NTotalMoney) - Math.Abs(sourceItem.NPreferenceMoney) >
                0 && balance <= 0))
            {
                return new ResultOutput() { Code = "ERROR", Msg = $"单据编号【{sourceItem.BillCode}】已完成开票" };
            }

            // A source with make-out mode 0 returns null here, so the stop and red-word checks
            // below are not applied to it.
            if (0 == sourceItem.MakeoutMode) return null;

            var MMode = (Invoice_MakeOutMode)sourceItem.MakeoutMode;
            // A source already invoiced in a mode other than BillIndex is rejected, and the enum
            // description names that mode in the message.
            if (Invoice_MakeOutMode.BillIndex != MMode)
            {
                ResultOutput result = new ResultOutput();
                result.Error($"单据编号【{sourceItem.BillCode}】已存在{EnumDescriptionAttribute.GetFieldText(MMode)}的发票单据");
                return result;
            }

            // IsInvoiceStop equal to 1 blocks invoicing.
            if (1 == sourceItem.IsInvoiceStop)
            {
                ResultOutput result = new ResultOutput();
                result.Error($"单据编号【{sourceItem.BillCode}】已中止开票");
                return result;
            }

            // Any nonzero Redword blocks invoicing.
            if (0 != sourceItem.Redword)
            {
                ResultOutput result = new ResultOutput();
                result.Error($"单据编号【{sourceItem.BillCode}】已被红冲");
                return result;
            }

            return null;
        }

        /// <summary>
        /// Builds an unsaved invoice header in BillIndex mode (1), dated today, with the logged-in
        /// user as EID and that user's DID. Money, rate, tax and CID come from the first source
        /// row, not from the rows added later.
        /// </summary>
        private Bill_InvoiceIndex_Entity batchGenInvoiceIndex(Sys_InvoiceMode_Entity invoiceModeEntity, InvoiceToSourceBillEntity sourceBillEntity, LoginUserInfoEntity loginInfo)
        {

            Bill_InvoiceIndex_Entity result = new Bill_InvoiceIndex_Entity();

            result.BillNumberID = 0;
            // 单据日期 = 登录日期
            result.BillDate = DateTime.Now.FormatCN().ConverterDate(DateTime.MinValue);
            //发票编号 = ""
            result.InvoiceCode = "";
            //单据类型 = base.Configuration.BillType
            result.BillType = base.Configuration.BillType;
            // 发票模块id
            result.InvoiceMode = invoiceModeEntity._ID;
            //开票方式 = 1单据开票
            result.MakeOutMode = 1;

            //备注
            result.Comment = "由单据结算开票分析批量生成";
            // 往来单位
            result.BID = sourceBillEntity.BID;
            // 经手人id
            result.EID = loginInfo.UserID;
            // 部门id
            result.DID = loginInfo.DID;
            // 已审核 默认0
            result.IfAudit = 0;

            // Maker is the session user id, while EID comes from loginInfo.UserID.
            result.Maker = base.Configuration.Session.UserId;

            result.TotalQty = decimal.Zero;
            // Header money is copied from the first source row; only Save's PrepareData recomputes
            // it from detail rows, and batch saves go straight through domainService.Save.
            result.TotalMoney = sourceBillEntity.TotalMoney;
            result.NTotalMoney = sourceBillEntity.NTotalMoney;

            result.SID = loginInfo.SID;
            result.CID = sourceBillEntity.CID;
            result.Rate = sourceBillEntity.Rate;
            result.Tax = sourceBillEntity.Tax;
            // 录入时间
            result.BillTime = sourceBillEntity.BillDate.ToDayAppendNowTime();
            // 引入类型
            result.ImportType = -787;
            // 编号
            result.BillCode = this.genBillCode(sourceBillEntity, result);

            // The code above is drawn last because genBillCode reads the type, date and SID
            // already set on result; Details must be an empty list because batchDetailsSaveCore
            // adds to it.
            result.Details = new List<Bill_InvoiceBill_Entity>();

            result.Auditor = 0;
            return result;
        }

        /// <summary>
        /// Rows left: total minus preference minus already invoiced. Example: total 500, preference
        /// 50, invoiced 100 gives 350 for the invoice, and the native-currency amount is computed
        /// the same way.
        /// </summary>
        private Bill_InvoiceBill_Entity batchGenInvoiceDetails(InvoiceToSourceBillEntity sourceBillEntity, int pageCount)
        {

            // totalmoney excludes the already-invoiced amount and only decides the zeroing rule
            // below.
            decimal totalmoney = sourceBillEntity.TotalMoney - sourceBillEntity.PreferenceMoney;

            decimal invoicemoney = sourceBillEntity.TotalMoney - sourceBillEntity.PreferenceMoney - sourceBillEntity.InvoiceMoney;

            decimal nInvoicemoney = sourceBillEntity.NTotalMoney - sourceBillEntity.NPreferenceMoney - sourceBillEntity.NInvoiceMoney;

            // A negative net on a type outside invoiceSourceChangeBill zeroes both amounts. For
            // example -300 on type 215 becomes 0, while -300 on type 160 stays -300.
            bool isChangeBill = totalmoney < 0 && Array.IndexOf(invoiceSourceChangeBill.Split(','), sourceBillEntity.BillType.ToString()) < 0;

            if (isChangeBill)
            {
                invoicemoney = default(decimal);
                nInvoicemoney = default(decimal);
            }

            // Types in invoiceSourceBackBill are negated after the zeroing rule. For example a
            // positive 200 on type 45 becomes -200, and a zeroed amount stays 0.
            if (Array.IndexOf(invoiceSourceBackBill.Split(','), sourceBillEntity.BillType.ToString()) >= 0)
            {
                invoicemoney = decimal.MinusOne * (invoicemoney);
                nInvoicemoney = decimal.MinusOne * (nInvoicemoney);
            }

            Bill_InvoiceBill_Entity result = new Bill_InvoiceBill_Entity();
            result.BillNumberID = 0;
            result.BillType = base.Configuration.BillType;
            result.ID = 0;
            result.FromBillNumberID = sourceBillEntity.BillNumberID;
            result.FromBillType = sourceBillEntity.BillType;
            result.NInvoiceMoney = nInvoicemoney;
            result.InvoiceMoney = invoicemoney;
            result.ImportType = -787;
            result.Remarks = "";
            result.Rate = sourceBillEntity.Rate;
            // ShowOrder is the row's position within its own invoice, so it restarts at 0 on every
            // page.
            result.ShowOrder = pageCount;
            return result;
        }
        #endregion

        #region 批量删除
        /// <summary>
        /// Each bill is loaded, checked and deleted in its own transaction, so one failure does not
        /// undo the others. An empty or null list returns a single error.
        /// </summary>
        [IgnoreValidation]
        public IList<ResultOutput> BatchDelete(IList<InvoiceAuditBill> billList)
        {
            IList<ResultOutput> resultList = new List<ResultOutput>();
            // A null or empty list yields one error entry and never opens a context.
            if (billList == null || billList.Count <= 0)
            {
                resultList.Add(new ResultOutput("ERROR", "请选择需要批量删除的发票单据", null));
            }
            else
            {
                using (var dbcontext = base.Configuration.DBFactory.Create())
                {
                    IHashObjectList logentitys = new HashObjectList();
                    foreach (var item in billList)
                    {
                        try
                        {

                            // A missing row or an id of 0 or less is reported as not existing and
                            // skipped.
                            Bill_InvoiceIndex_Entity entity = domainService.Query(dbcontext, item);

                            if (entity == null || entity.BillNumberID <= 0)
                            {
                                resultList.Add(new ResultOutput() { Code = "ERROR", Msg = $"单据编号【{item.BillCode}】不存在" });
                                continue;
                            }

                            // Runs the account and date checks against the stored bill; a failure
                            // skips this bill only.
                            ResultOutput result = this.batchCommonDomainValidator(dbcontext, entity);
                            if (result != null)
                            {
                                resultList.Add(result);
                                continue;
                            }

                            // The log row is collected before the delete, so bills whose delete
                            // later throws are still written by BillDeleteOperation below.
                            logentitys.Add(this.batchDeleteItems(entity));

                            // Each delete gets its own transaction, committed straight after a
                            // successful domain Delete.
                            dbcontext.BeginTransaction();

                            ResultOutput delResult = domainService.Delete(dbcontext, entity);

                            dbcontext.Commit();

                            resultList.Add(delResult);
                        }
                        catch (BillHandleResultException e)
                        {
                            // Business failures add the handler's message and roll back only this
                            // bill's transaction.
                            ResultOutput result = new ResultOutput();
                            result.Error(e.HandleResult.Message);
                            resultList.Add(result);
                            // 回滚
                            dbcontext.Rollback();
                        }
                        catch (Exception e)
                        {
                            // The message embeds the full exception text and is both logged and
                            // returned to the caller.
                            string msg = $"单据【{item.BillCode}】删除失败,失败原因：{e}";
                            string logid = this.Logger.Error(msg);

                            ResultOutput result = new ResultOutput();
                            result.Error(msg);
                            resultList.Add(result);

                            // 回滚
                            dbcontext.Rollback();
                        }
                    }
                    // 日志写入
                    LogWrite.BillDeleteOperation(logentitys);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns null when the bill is usable; otherwise the first missing item in the order
        /// existence, EID, DID, BID. Used by the audit paths but not by BatchDelete.
        /// </summary>
        private ResultOutput validatorData(Bill_InvoiceIndex_Entity entity)
        {
            ResultOutput output = new ResultOutput();
            if (entity == null)
            {
                output.Code = "ERROR";
                output.Msg = $"单据编号【{entity?.BillCode}】不存在";
                return output;
            }
            if (entity.EID <= 0)
            {
                output.Code = "ERROR";
                output.Msg = $"单据编号【{entity.BillCode}】的经手人不能为空";
                return output;
            }
            if (entity.DID <= 0)
            {
                output.Code = "ERROR";
                output.Msg = $"单据编号【{entity.BillCode}】的部门不能为空";
                return output;
            }
            if (entity.BID <= 0)
            {
                output.Code = "ERROR";
                output.Msg = $"单据编号【{entity.BillCode}】的结算单位不能为空";
                return output;
            }
            return null;
        }

        /// <summary>
        /// Builds one delete log row. billdate is formatted with FormatCN, and there is no
        /// operationtype key, unlike the other log entries.
        /// </summary>
        private IHashObject batchDeleteItems(Bill_InvoiceIndex_Entity entity)
        {
            IHashObject logEntity = new HashObject
                {
                    { "billnumberid",  entity.BillNumberID},

                    { "billtype", entity.BillType},

                    { "billcode", entity.BillCode},

                    { "billdate", entity.BillDate.FormatCN()},

                    { "dealbid",   entity.BID},

                    { "bid",   entity.BID},

                    { "eid",   entity.EID},

                    { "did", entity.DID},

                    { "ntotalmoney",  entity.NTotalMoney},

                    { "operateeid",  SessionManager.EID},

                    { "draft",   true},

                    { "ip",  BillOperationLogHandler.GetIP() }
                };

            return logEntity;
        }

        #endregion

        #region 批量审核or反审核

        /// <summary>
        /// Each bill gets its own state checks and its own transaction. The result list keeps one
        /// entry per skipped or processed bill, in input order.
        /// </summary>
        public IList<ResultOutput> BatchAudit(InvoiceBatchAudit batchAudit)
        {
            // One log type covers the whole batch: IfAudit 0 means reverse audit, and any other
            // value logs as an audit pass.
            var type = TelriDor.Web.Logger.BillOperationLog.BillOperationType.AuditedPass;

            if (batchAudit != null && batchAudit.IfAudit == 0)
            {
                type = TelriDor.Web.Logger.BillOperationLog.BillOperationType.ReverseAudit;
            }

            // The account-open check runs even before the null check of batchAudit.
            if (userConfig.IniCanModify == "0")
            {
                return new List<ResultOutput>() { new ResultOutput() { Code = "ERROR", Msg = "系统没有开账。请先开账后再执行！" } };
            }

            if (batchAudit == null)
            {
                return new List<ResultOutput>() { new ResultOutput() { Code = "ERROR", Msg = "请选择需要审核的发票单据" } };
            }

            if (batchAudit.BillList == null)
            {
                return new List<ResultOutput>() { new ResultOutput() { Code = "ERROR", Msg = "请选择需要审核的发票单据" } };
            }

            IList<ResultOutput> resultList = new List<ResultOutput>();

            using (var dbcontext = base.Configuration.DBFactory.Create())
            {
                foreach (var item in batchAudit.BillList)
                {
                    try
                    {
                        Bill_InvoiceIndex_Entity entity = domainService.Query(dbcontext, item);

                        // Rejects missing bills and bills without an EID, DID or BID before any
                        // state test.
                        ResultOutput validatorOutput = validatorData(entity);
                        if (validatorOutput != null)
                        {
                            resultList.Add(validatorOutput);
                            continue;
                        }

                        // Auditing an already-audited bill is rejected. Reversing a bill whose
                        // stored IfAudit is anything but 1 is rejected by the next test.
                        if (batchAudit.IfAudit == 1 && entity.IfAudit == 1)
                        {
                            resultList.Add(new ResultOutput() { Code = "ERROR", Msg = $"单据编号【{entity.BillCode}】状态为已审核，无需重复审核" });
                            continue;
                        }

                        // For example a stored value of 0 or 2 with a request of 0 is reported as
                        // not needing reversal.
                        if (batchAudit.IfAudit == 0 && entity.IfAudit != 1)
                        {
                            resultList.Add(new ResultOutput() { Code = "ERROR", Msg = $"单据编号【{entity.BillCode}】状态为未提交审核，无需反审核" });
                            continue;
                        }

                        //公共校验
                        ResultOutput checkResult = this.batchCommonDomainValidator(dbcontext, entity);
                        // The account and period checks use the bill's own SID, date and type.
                        if (checkResult != null)
                        {
                            resultList.Add(checkResult);
                            continue;
                        }

                        // The log entry is written before the transaction starts and before the
                        // audit is attempted.
                        this.writeBillLogs(type, entity);

                        // Audit fields are set only after all checks have passed, so rejected
                        // bills are left unmodified.
                        dbcontext.BeginTransaction();

                        entity.IfAudit = batchAudit.IfAudit;
                        entity.Auditor = batchAudit.Auditor;
                        entity.CheckTime = batchAudit.CheckTime;

                        // The result is added before Commit; if Commit throws, the catch adds a
                        // second entry for the same bill.
                        ResultOutput result = domainService.Auditor(dbcontext, entity);

                        resultList.Add(result);

                        dbcontext.Commit();
                    }
                    catch (BillHandleResultException e)
                    {
                        dbcontext.Rollback();

                        ResultOutput result = new ResultOutput();
                        result.Error(e.HandleResult.Message);
                        resultList.Add(result);
                    }
                    catch (Exception e)
                    {
                        dbcontext.Rollback();

                        string msg = $"单据【{item.BillCode}】执行审核或反审核时出现异常,失败原因：{e}";

                        string logid = this.Logger.Error(msg);
                        ResultOutput result = new ResultOutput();
                        result.Error(msg);
                        resultList.Add(result);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Writes one operation log entry for an audit change, with the given operation type and
        /// the bill's current header values.
        /// </summary>
        private void writeBillLogs(TelriDor.Web.Logger.BillOperationLog.BillOperationType type, Bill_InvoiceIndex_Entity entity)
        {
            IHashObject logEntity = new HashObject
                {
                    {"billnumberid",  entity.BillNumberID},

                    { "billtype", entity.BillType},

                    { "billcode", entity.BillCode},

                    { "billdate", entity.BillDate},

                    { "dealbid",   entity.BID},

                    { "bid",   entity.BID},

                    { "eid",   entity.EID},

                    { "did", entity.DID},

                    { "ntotalmoney",  entity.NTotalMoney},

                    { "operationtype", type},

                    { "operateeid",  SessionManager.EID},

                    { "draft",   true},

                    { "ip", BillOperationLogHandler.GetIP() }
                };

            LogWrite.BillOperation(logEntity);
        }

        /// <summary>
        /// Turns the account-open and bill-date validator failures into an error ResultOutput
        /// naming the bill, and returns null when both pass. Only exception messages are kept.
        /// </summary>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {

            try
            {
                #region 单据校验

                // common util 校验
                var domainValidatorUtil = new CommonDomainValidator(dbContext);
                // 开账
                domainValidatorUtil.CheckAccountActived(session.TenantId);

                // 单据日期不可小于期初日期
                domainValidatorUtil.CheckBillDateWhenStypeIndependentOpen(dbContext, entity.SID, false, entity.BillDate.FormatCN(), false, entity.BillType.ToBillType());
                // Null means the bill passed; callers test for null before continuing.
                return null;
                #endregion
            }
            catch (BillHandleResultException e)
            {
                // Business failures report the handler's message, and other exceptions report
                // Exception.Message.
                return new ResultOutput() { Code = "ERROR", Msg = $"执行单据编号【{entity.BillCode}】的相关操作失败！失败原因：{e.HandleResult.Message}" };
            }
            catch (Exception e)
            {
                return new ResultOutput() { Code = "ERROR", Msg = $"执行单据编号【{entity.BillCode}】的相关操作失败！失败原因：{e.Message}" };
            }
        }
        #endregion

        #region 发票审核反审核

        /// <summary>
        /// Reverses the audit of a single bill. input.IfAudit, Auditor, CheckTime and Reviser are
        /// written to the entity as supplied, and a domain error result rolls back.
        /// </summary>
        public ResultOutput ReverseAudit(InvoiceReverseAuditBill input)
        {
            ResultOutput output = new ResultOutput();

            // A null input is rejected before the account-open check, the reverse of the order
            // used by BatchAudit.
            if (input == null)
            {
                output.Error("请选择需要审核的发票单据");
                return output;
            }

            // Nothing is read from the database while the account is not open.
            if (userConfig.IniCanModify == "0")
            {
                return new ResultOutput { Code = "ERROR", Msg = "系统没有开账。请先开账后再执行！" };
            }

            using (var dbcontext = base.Configuration.DBFactory.Create())
            {
                try
                {
                    // Reuses validatorData, so a bill without EID, DID or BID cannot be reversed.
                    Bill_InvoiceIndex_Entity entity = domainService.Query(dbcontext, input);
                    ResultOutput validatorOutput = validatorData(entity);
                    if (validatorOutput != null)
                    {
                        return validatorOutput;
                    }
                    // A bill that is already unaudited returns SUCCESS with an explanatory message
                    // and writes nothing.
                    if (entity.IfAudit == 0)
                    {
                        output.Code = "SUCCESS";
                        output.Msg = $"单据编号【{input.BillCode}】状态为未审核，无需反审核";
                        return output;
                    }
                    //公共校验
                    ResultOutput checkResult = this.batchCommonDomainValidator(dbcontext, entity);
                    // Validator failures return before the transaction starts.
                    if (checkResult != null)
                    {
                        return checkResult;
                    }

                    // Here the log entry is written inside the transaction, after
                    // BeginTransaction.
                    dbcontext.BeginTransaction();

                    this.writeBillLogs(TelriDor.Web.Logger.BillOperationLog.BillOperationType.ReverseAudit, entity);
                    // Reviser is set only on this path; BatchAudit does not set it.
                    entity.IfAudit = input.IfAudit;
                    entity.Auditor = input.Auditor;
                    entity.CheckTime = input.CheckTime;
                    entity.Reviser = input.Reviser;

                    ResultOutput result = domainService.Auditor(dbcontext, entity);

                    // A domain result flagged as an error is returned after rolling back, so the
                    // caller receives the domain's message.
                    if (result.IsError())
                    {
                        dbcontext.Rollback();
                        return result;
                    }
                    dbcontext.Commit();
                    return result;

                }
                catch (BillHandleResultException e)
                {
                    // This path reports e.Message, whereas the batch methods report
                    // HandleResult.Message.
                    dbcontext.Rollback();
                    output.Error(e.Message);
                    return output;
                }
                catch (Exception e)
                {
                    string msg = $"单据【{input.BillCode}】反审核失败,失败原因：{e}";
                    string logid = this.Logger.Error(msg);
                    dbcontext.Rollback();
                    output.Error(msg);
                    return output;
                }
            }
        }
        #endregion
    }
}
