/*
 * Saves, loads and submits purchase-request bills for auditing, and builds a new request from an
 * existing order bill. Save and Auditing both run PrepareData first, which fills the comment, the
 * maker name and the totals on the input. Save then maps the input to an entity and does all its
 * writes in one transaction: it clears the linked order data, runs the domain save, and writes
 * custom columns, attachments and the code seed before writing the order data again. LoadBill and
 * LoadOrderBill map domain results to DTOs, then add user-defined fields, assistant units, stock
 * or pre-buy prices to the header and each detail line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill {
    /// <summary>
    /// 表示对请购单据的实现应用程序服务
    /// </summary> 
    /// <remarks>加载请购单据或修改、增加请购单据并保存的相关操作的实现</remarks>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class BuyRequestBillAppService : BillBaseAppProvider, IBuyRequestBillAppService, ITransientDependency {

        /// <summary>
        /// Does the actual persistence and loading of the bill; Save, LoadBill and WriteDetail all
        /// delegate to it.
        /// </summary>
        protected readonly IBuyRequestBillDomainService domainService;
        /// <summary>
        /// Used by Save to clear the order data linked to this request before the domain save and
        /// to write it again after a successful save.
        /// </summary>
        protected readonly ISaleOrderBillAppService _isaleOrderBillAppService;
        private readonly ICreateMapper mapper;
        /// <summary>
        /// Built in the constructor from the logger, define manager, db factory and session, so it
        /// shares the connection factory set just before it.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        protected IPublicAppService appService;
        /// <summary>
        /// Resolved from the container in the constructor; supplies assistant-unit data and pre-buy
        /// prices for detail lines.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// 对象null值(默认值)处理，接口设计，最好能静态类或者static模式
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Overwritten in the constructor with configuration.DBFactory, so whatever the container
        /// injects here is replaced unless it is set again later.
        /// </summary>
        public TelriDor.DbConnection.IDbContextFactory dbFactory { get; set; }

        public BuyRequestBillAppService(IBillAppConfiguration configuration, IBuyRequestBillDomainService domainService, ISaleOrderBillAppService saleOrderBillAppService
            ) : base(configuration) {
            // dbFactory must be assigned before BillAppUtils is created on the next lines, because
            // that object receives it.
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, this.dbFactory, this.session);
            this._isaleOrderBillAppService = saleOrderBillAppService;
            this.ptypeAsBillApp = this.IocManager.Resolve<PTypeAsBillAppService>();
            this.appService = this.IocManager.Resolve<IPublicAppService>();
            //配置对象映射
            this.mapper = configuration.Maper;            
        }
        /// <summary>
        /// Returns the domain save result as output, or a failed output when the save throws;
        /// exceptions are logged and never leave this method.
        /// </summary>
        public BillResultOutput Save(BuyRequestBillInput input)
        {
			// Invalid input returns its own validation result without opening a connection.
			if (!input.IsValid) return input.AsResult();
			try {
				// ValueHandler is optional; when it is null, null members of the input are left
				// untouched.
				if (this.ValueHandler != null) {
					this.ValueHandler.HandleObject(input);
				}
				// Runs before mapping so that the generated comment, maker name and recomputed
				// totals reach the entity.
				this.PrepareData(input);
				// Detail ShowOrder comes from the client row index. IsBaseUnitID is true only when
				// UID equals MUID, so UID 3 with MUID 3 gives true and UID 3 with MUID 5 gives
				// false.
				var entity = input.MapTo<BuyRequestBillInput, BuyRequestBillEntity>(cfg => {
					//业务处理
					cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
					cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
					cfg.CreateMap<BuyRequestBillInputDetail, BuyRequestBillDetailEntity>()
						.ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex))
						.ForMember(dest => dest.IsBaseUnitID, opt => opt.MapFrom(src => src.UID == src.MUID));
				});
				using (var db = dbFactory.Create()) {
					// One transaction covers the domain save and every side write below, so a
					// throw anywhere rolls all of them back together.
					db.BeginTransaction();
					try {
						var dbcontext = new TelriDor.DbConnection.DomainEntityContext<BuyRequestBillEntity>(db);
						dbcontext.Entity = entity;
						//干预     如果是修改单先清掉对应订单审核信息
						if (dbcontext.Entity.BillNumberId > 0) {
							_isaleOrderBillAppService.WriteBuyRequestData(dbcontext.dbContext, dbcontext.Entity.BillNumberId, (int)dbcontext.Entity.BillType, true);
						}

						var handleResult = this.domainService.Save(dbcontext);

						// Custom columns, attachments, the code seed and the order rewrite run
						// only when the domain save succeeded and returned a positive id.
						if (handleResult.State == BillHandleState.Success && handleResult.BillNumberid > 0) {
							billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, (int)entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, db);

							//保存单据附件
							SaveAnnexEntity saveAnnex = new SaveAnnexEntity();
							saveAnnex.BillType = input.BillType.ToInt();
							saveAnnex.BillNumberID = handleResult.BillNumberid;
							saveAnnex.Annexids = input.FileIDList;
							this.billAppUtils.AttachFiles.SaveAnnex(new TelriDor.DbConnection.DomainEntityContext<SaveAnnexEntity>(db, saveAnnex, 0));

							// The code seed is stored only when BillCodeCreateTime is 0 or 2.
							if (new[] { 0, 2 }.Contains(this.userConfig.BillCodeCreateTime)) {
								var saveCode = new SaveSeedEntity(db);
								saveCode.BillCode = input.BillCode;
								saveCode.BillDate = input.BillDate;
								saveCode.BillNumberID = handleResult.BillNumberid;
								saveCode.BillType = input.BillType;
								this.billAppUtils.BillCodeManager.SaveSeed(saveCode);
							}
							//干预     如果是保存成功，则重新维护对应订单审核信息
							_isaleOrderBillAppService.WriteBuyRequestData(dbcontext.dbContext, dbcontext.Entity.BillNumberId, (int)dbcontext.Entity.BillType, false);
						}
						// Commit runs whenever no exception was thrown, whatever state
						// handleResult carries.
						db.Commit();
						if (handleResult != null) return new BillResultOutput(handleResult);
						this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
						return BillResultOutput.Failed($"单据保存失败！");
					} catch (BillHandleResultException ex) {
						// Rolls back and rethrows, so the outer catch turns the exception into a
						// result.
						db.Rollback();
						throw ex;
					} catch (Exception ex) {
						db.Rollback();
						throw ex;
					}
				}

			} catch (BillHandleResultException ex) {
				// A BillHandleResultException already carries a handle result, which is returned
				// to the caller as it is.
				this.Logger.Error(input.BillCode, ex);
				return new BillResultOutput(ex.HandleResult);
			} catch (Exception ex) {
				// Logger.Error returns an id; when it is non-empty it is appended to the failure
				// message.
				var id = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
				return BillResultOutput.Failed($"单据保存失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
			}
        }

        /// <summary>
        /// 存储过程Save中进行存储插入明细数据的方法（写这个方法是为了让其他单据存储方法调用这个方法）
        /// 如其他单据需要自动保存生成的请购单
        /// 重写 存储过程Save中判断进行的
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbContext">数据库操作的并发环境</param>
        /// <param name="entity">保存的实体</param>
        public void WriteDetail<T>(TelriDor.DbConnection.IDbContext dbContext, T entity)
        {
            // Lets other bill types write request detail rows inside their own db context and
            // transaction, through the same domain service.
            this.domainService.WriteDetail<T>(dbContext, entity);
        }
        /// <summary>
        /// 加载单据业务
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public BuyRequestBillOutput LoadBill(long billNumberID) {
            // The domain bill is mapped to the output DTO. A null Details list is treated as
            // empty, so no detail enrichment runs.
            var outEntity = this.domainService.LoadBill(billNumberID);
            var outputDto = mapper.Map<BuyRequestBillOutput>(outEntity);
            var details = outputDto.Details ?? new List<BuyRequestBillOutputDetail>();

            // Header user-defined values are bound inside a context created from the container's
            // factory, keyed by the bill's number, type, deal, department and employee ids.
            using (this.IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create()) {
                var queryProvider = new QueryBillUserDefineDataProvider();
				var queryDto = new QueryBillSelectorIndexDto() {
					BillNumberId = outputDto.BillNumberID,
					BillType = outputDto.BillType,
					DealBId = outputDto.DealBID,
					DId = outputDto.DID,
					EId = outputDto.EID
				};
				queryProvider.UserDefineIndexDataBind(queryDto, outputDto);
            }
            // Detail enrichment is done only when the bill has lines. Stock is fetched once for
            // all lines and matched to each line afterwards.
            if (details.Count > 0) {
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(outputDto);
                var queryProvider = new QueryBillUserDefineDataProvider();
                var queryDto = new QueryBillUserDefineDetailsDto() {
                    BillNumberId = outputDto.BillNumberID,
                    BillType = outputDto.BillType
                };
                var getDetails = queryProvider.GetDetailsData(queryDto);
                // Assistant data comes back as a dictionary keyed by product id.
                var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetOrderCustomAssistant(billNumberID, 204));
                details.ForEach(item => {
                    queryProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    var units = new List<Assistant>();
                    // Assistant units are set only for lines whose PID has an entry; a null Qty is
                    // converted as 0.
                    if (assistant.TryGetValue(item.PID, out units)) {
                        item.CustomAssistantUnits = units;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, units);
                    }
                    PtypeStockDto stock = null;
                    // Stock is keyed by detail ID, which MultGoodsStocksQTYAndVirtualStockQty
                    // stores as each row's __rowIndex.
                    if (stockData.TryGetValue(item.ID, out stock)) {
                        item.VirtualstockQty = stock.VirtualStockQTY;
                        item.AccountQty = stock.AccountQTY;
                    }
                });
            }
            return outputDto;
        }

        /// <summary>
        /// 请购单据审核保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(BuyRequestBillInput input) {
            // A null input or an unsaved bill returns an error result before any mapping or
            // auditing call.
            if (input == null) {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", "BuyRequestBillInput") });
            }
            if (input.BillNumberID <= 0) {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }
            // Recomputes totals and the comment so the auditing check sees the same figures that
            // Save would store.
            this.PrepareData(input);

            var configuration = new MapperConfiguration(configExpression => {
                //配置转换规则
                configExpression.CreateMap<BuyRequestBillInput, AuditingReasonParams>();
                // Every detail parameter gets KID 1, whatever the input line holds.
                configExpression.CreateMap<BuyRequestBillInputDetail, AuditingReasonDetailsParams>()
                       .ForMember(a => a.KID, opt => opt.MapFrom(src => 1));
            });
            //创建一个Mapper
            IMapper iMapper = configuration.CreateMapper();
            //使用Mapper将类型A的实例映射成类型B实例
            var reasonData = iMapper.Map<AuditingReasonParams>(input);

            // User-defined index and detail data are copied with BillAppUtils binders rather than
            // by the mapper configuration above.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonData.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonData.UserDefineDetail);

            AuditingVerifyResult auditingResult = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reasonData);
            //如果失败则直接返回提示信息
            if (auditingResult.Result(AuditingResult.Error)) {
                return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonData.BillNumberId, State = BillHandleState.Error, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingResult.Msg) });
            }
           
            //当校验结果是成功时才进行如下操作
            if (auditingResult.IsSuccess()) {
            //在调用审核执行方法之前要把保存过后单据的单据主键Id传到UserDefineIndex下的BillNumberId中，
            //执行完制单人审核的方法后判断单据是否审核通过，如果审核通过，则单据后续处理中根据BillNumberId获取对应的数据进行对应逻辑处理
                var makerActionManager = this.IocManager.Resolve<IBillAuditingActionManager>();
                // The maker audit runs only when the verification succeeded; input.Maker must have
                // a value here.
                var autoResult = makerActionManager.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker.Value });
            }
            // A Success result means the bill needs no audit; any other non-error outcome reports
            // that it has been submitted for audit.
            var isNoNeedCheckeTip = auditingResult.Result(AuditingResult.Success) ? "\n 单据无需审核！" : "\n 单据已经提交审核！";
            return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonData.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithOk, MetaData = auditingResult.Msg, Message = $"编号为：{input.BillCode}的单据保存成功！" + isNoNeedCheckeTip });
        }


        /// <summary>
        /// Builds one stock query row per detail line and returns the results keyed by detail ID.
        /// Null UID or MUID become 0, and a null dto or no details give an empty dictionary.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(BuyRequestBillOutput dto) {
            //校验数据
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var detail = dto.Details;
            if (detail == null || detail.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            var plist = new List<PtypeStockDto>();
            detail.ForEach(item => {
                var pmode = new PtypeStockDto() {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    ItemID = item.ItemID,
                    BaseUnitID = item.UID ?? 0,
                    MUID = item.MUID ?? 0,
                };
                plist.Add(pmode);
            });

            var result = appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist);
            // ToDictionary throws if two returned rows share a __rowIndex, so detail IDs must be
            // unique within the bill.
            return result.ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 在处理编辑附加数据前，重新计算金额
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(BuyRequestBillInput input) {
            // Reads the first detail's FullName, so the input needs at least one detail line or
            // this throws before anything is saved.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.EFullName);
            DealChecke(input);
            CaculateMoney(input);
        }

        /// <summary>
        /// 如果批注为空且自动生成批注为true则form表单传过来的备注优先于自动生成的备注，自动生成备注:"请购【Details的第一条商品名称】等：EFullName"
        /// </summary>
        private string AutoCreateComment(string comment, string FullName , string EFullName) {
            // An empty comment with AutoCreateResume on gives a generated text; for example,
            // FullName A and EFullName B give 请购【A】等：B. A comment the user typed is kept, and an
            // empty comment with the setting off gives an empty string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume) {
                return string.Format("请购【{0}】等：{1}", FullName, EFullName);
            }          
            if (!string.IsNullOrEmpty(comment)) {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 新单据时获取制单人名称
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(BuyRequestBillInput input) {
            // The maker name is looked up only for new bills (BillNumberID <= 0); an edited bill
            // keeps the name it arrived with.
            if (input.BillNumberID <= 0) {
                var makerName = string.Empty;
                this.billAppUtils.FetchCheckeId(input.Maker.Value, ref makerName);
                input.MakerName = makerName;
            }

        }

        /// <summary>
        /// 重新计算主表总金额，考虑到整单折扣
        /// </summary>
        private void CaculateMoney(BuyRequestBillInput input)
        {
            // Totals are reset and then summed, with null values counted as zero. Two lines with
            // Qty 2 and null and TaxTotal 10 and 5 give TotalQty 2 and TotalMoney 15.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.DiscountMoney = 0;
            foreach (var item in input.Details)
            {
                input.TotalQty += Convert.ToDecimal(item.Qty ?? decimal.Zero);
                input.TotalMoney += item.TaxTotal ?? decimal.Zero;
                input.DiscountMoney += item.DiscountTotal ?? decimal.Zero;
            }
        }
        /// <summary>
        /// 加载的订单单据数据(对应订单)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyRequestBillWithOrderBillDto LoadOrderBill(OrderBillInputDto input) {
            // The order domain service is resolved as disposable and is released when this block
            // ends.
            using (var appService = IocManager.ResolveAsDisposable<ISaleOrderBillDomainService>()) {
                var queryInput = mapper.Map<OrderQueryInput>(input);
                var queryResult = appService.Object.LoadBill(queryInput);
                var resultDto = mapper.Map<BuyRequestBillWithOrderBillDto>(queryResult);

                // A positive department or employee id on the input overrides the one taken from
                // the order.
                var departmentId = input.DId > 0 ? input.DId : resultDto.DID;
                var employeesId = input.EId > 0 ? input.EId : resultDto.EID;

                var queryProvider = new QueryBillUserDefineDataProvider();
                var queryDto = new QueryBillSelectorIndexDto() {
                    BillNumberId = input.BillNumberId,
                    BillType = (BillType)input.OrderBillType,
                    DId = departmentId,
                    EId = employeesId
                };
                //存储部门和员工替代采购单的数据
                queryProvider.UserDefineIndexDataBind(queryDto, resultDto);
                // Lines that are stopped or marked stop-buy are dropped; only the remaining lines
                // are enriched and returned.
                var dtos = resultDto.Details.FindAll(match=>!match.IsStop && !match.StopBuy).ToList();
                if (dtos.Count > 0) {
                    // BillNumberId is 0 here, so the detail user-defined data is selected by the
                    // order line ids in Ids.
                    var queryDetailsProvider = new QueryBillUserDefineDetailsDto() {
                        BillNumberId = 0,
                        BillType = (BillType)input.OrderBillType,
                        Ids = input.OrderIds,
                    };
                    var getDetails = queryProvider.GetDetailsData(queryDetailsProvider);
                    var ids = string.Join<int>(",", input.OrderIds);
                    var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(301, ids));
                    var unitList = ptypeAsBillApp.GetPtypePreBuyPrice(
                        dtos.Select(s => new PtypeUnitEntity { PID = s.PID, MUID = s.MUID.GetValueOrDefault() }));
                    // Each kept line is given the order's user-defined detail values, its
                    // assistant units and a pre-buy price.
                    dtos.ForEach(item => {
                        queryProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                        var units = new List<Assistant>();
                        if (assistant.TryGetValue(item.PID, out units)) {
                            item.CustomAssistantUnits = units;
                            item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, units);
                        }
                        // The order's row ids are cleared so the lines do not carry the order's
                        // identities into the new request.
                        item.BillNumberID = -1;
                        item.ID = 0;
                        // The price is matched on both PID and MUID and read from the field named
                        // by PrePriceField; with no match it becomes zero.
                        var preBuyPrice = unitList.FirstOrDefault(s => s.PID == item.PID && s.Muid == item.MUID);
                        var nmPrice = preBuyPrice != null ? preBuyPrice.GetDecimalValue(input.PrePriceField) : decimal.Zero;
                        // PtypeTaxPreBuyPrice decides whether the price fills the tax-inclusive
                        // price or the plain price; the other field is left as mapped.
                        if (UserConfigSetting.PtypeTaxPreBuyPrice)
                        {
                            item.NMTaxPrice = nmPrice ?? 0;
                        }
                        else {
                            item.NMPrice = nmPrice ?? 0;
                        }
                    });
                }
                // Details is replaced by the filtered list, so if every line was stopped the
                // result has no details.
                resultDto.Details = dtos;
                return resultDto;
            }
        }
    }
}
