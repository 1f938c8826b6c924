/*
 * Handles other-outbound stock bills: saving, posting, loading, reversing and submitting them for
 * audit. Save and Pass take the same path. They check the input, normalize it in place through
 * PrepareData (summary text, maker lookup, rounded line values and bill totals, and cargo slots
 * for one import type), map it to an entity and pass it to the domain service. A null result or a
 * thrown exception becomes a failed result. Pass sends all-modify requests, with the stored bill
 * reloaded through LoadBill, to the all-modify provider. LoadBill adds user-defined fields, serial
 * columns, assistant units and stock quantities to each line, and Auditing can post an approved
 * bill through Pass.
 */
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.OtherBills;
using TelriDor.Web.Models.Serial;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;


namespace TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill
{
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public  class OtherOutBillAppService : BillBaseAppService
        , IOtherOutBillAppService
    {
        /// <summary>
        /// Performs the entity-level Save, Pass and LoadBill; it is resolved from the container
        /// once, in the constructor.
        /// </summary>
        public IOtherOutBillDomainService OtherOutBillDomainService { get; }

        /// <summary>
        /// Used only by DealChecke to turn a maker name into a maker id and a canonical name.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Set from Configuration.Maper in the constructor and configured per call in Save, Pass
        /// and LoadBill; Auditing declares a local mapper of the same name that hides this one.
        /// </summary>
        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// Takes over Pass when the input is flagged IsAllModify; it comes in through the
        /// constructor instead of the container.
        /// </summary>
        protected OtherOutBillAllModifyProvider otherOutBillAllModifyProvider;

        /// <summary>
        /// Supplies per-product assistant unit lists and converts quantities into them for
        /// LoadBill.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// Used by Auditing to copy user-defined header and detail data into the audit parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;


        /// <summary>
        /// The base constructor runs first, so Logger, defineManager, Configuration and session are
        /// already set when billAppUtils is built here.
        /// </summary>
        public OtherOutBillAppService(IBillAppConfiguration billAppConfig, OtherOutBillAllModifyProvider otherOutBillAllModifyProvider) : base(billAppConfig)
        {
            OtherOutBillDomainService = IocManager.Resolve<IOtherOutBillDomainService>();

            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();

            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();

            this.mapper = Configuration.Maper;

            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, this.session);

            this.otherOutBillAllModifyProvider = otherOutBillAllModifyProvider;
        }

        
        public BillResultOutput Save(OtherOutBillInput input)
        {
            // Invalid input returns its own result before any normalization or database work.
            if (!input.IsValid) return input.AsResult();

            BillResultOutput res;
            try
            {
                // When ValueHandler is null this step is skipped; otherwise it processes the input
                // before PrepareData changes it.
                ValueHandler?.HandleObject(input);

                // PrepareData changes the input in place, so the entity mapped below carries the
                // rebuilt comment, maker, rounded amounts and cargo slots.
                PrepareData(input);

                BtypeWithBillServiceConfiguration config = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);

                var btypeWithBillService = new BtypeWithBillService();
                btypeWithBillService.Initialize(config);

                // Null ids are passed as 0. With DealBID null and BID 5, the check compares 0 with
                // 5, and a failed check ends the save with its message.
                ResultInfo checkres = btypeWithBillService.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!checkres.IsSuccess())
                {
                    return BillResultOutput.Failed(checkres.Msg);
                }

                // The auto-attribute maps for the header, detail and both user-defined DTO types
                // let the user-defined fields travel into the entity as well.
                var dto = mapper.Map<OtherOutBillEntity>(input, x =>
                {
                    x.CreateAutoAttributeMaps(typeof(OtherOutBillInput));
                    x.CreateAutoAttributeMaps(typeof(OtherOutBillInputDetail));
                    x.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    x.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });

                var handleRes = OtherOutBillDomainService.Save(dto);
                // A null result from the domain service counts as a failure; it is logged with the
                // bill code and returns a generic failure message.
                if (handleRes != null)
                {
                    res = new BillResultOutput(handleRes);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    res = BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException bex)
            {
                // A BillHandleResultException already carries a structured result, which is
                // returned unchanged instead of a generic message.
                this.Logger.Error(input.BillCode, bex);
                res = new BillResultOutput(bex.HandleResult);
            }
            catch (Exception ex)
            {
                var cid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // The logger's returned id is appended to the message only when it is non-empty,
                // so the caller can match the message to the log entry.
                res = BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(cid) ? "异常ID：" + cid : string.Empty));
            }
            return res;
        }


        public BillResultOutput Pass(OtherOutBillInput input)
        {
            if (!input.IsValid) return input.AsResult();

            BillResultOutput res;
            try
            {
                ValueHandler?.HandleObject(input);

                PrepareData(input);

                // For an all-modify request, the stored bill is reloaded, mapped back into input
                // shape and attached as AllModifyInput. The provider's result is returned
                // directly, and the domain Pass below never runs.
                if (input.IsAllModify)
                {
                    // This is the full LoadBill, so the old copy also includes user-defined,
                    // serial, assistant and stock data.
                    var old = LoadBill(input.BillNumberID, (int)input.BillType);
                    var inputModify = mapper.Map<OtherOutBillInput>(old, x =>
                     {
                         x.CreateMap<OtherOutBillOutput, OtherOutBillInput>();
                         x.CreateMap<OtherOutBillDetailOutput, OtherOutBillInputDetail>();
                     });
                    input.AllModifyInput = inputModify;
                    res= otherOutBillAllModifyProvider.AllModify(input);
                    return res;
                }

                var dto = mapper.Map<OtherOutBillEntity>(input, x =>
                {
                    x.CreateAutoAttributeMaps(typeof(OtherOutBillInput));
                    x.CreateAutoAttributeMaps(typeof(OtherOutBillInputDetail));
                    x.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    x.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });
                // Same null and exception handling as Save, but with posting messages.
                var handleRes = OtherOutBillDomainService.Pass(dto);
                if (handleRes != null)
                {
                    res = new BillResultOutput(handleRes);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    res = BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException bex)
            {
                this.Logger.Error(input.BillCode, bex);
                res = new BillResultOutput(bex.HandleResult);
            }
            catch (Exception ex)
            {
                var cid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                res = BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(cid) ? "异常ID：" + cid : string.Empty));
            }
            return res;
        }


        public OtherOutBillOutput LoadBill(long billnumberid, int billType)
        {

            // The domain service supplies the bill, and the rest of the method adds display data
            // to the mapped output before returning it.
            var dto = OtherOutBillDomainService.LoadBill(billnumberid, billType);
            var res = mapper.Map<OtherOutBillOutput>(dto);
            var details = res.Details;

            QueryBillUserDefineDataProvider prov = new QueryBillUserDefineDataProvider();
            // Header user-defined data is bound inside a database context that is disposed when
            // binding ends; the warehouse key sent is KOutID.
            using (var cxt = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var inParams = new QueryBillSelectorIndexDto();

                inParams.BId = res.BID;
                inParams.BillNumberId = res.BillNumberID;
                inParams.BillType = res.BillType;
                inParams.DealBId = res.DealBID;
                inParams.DId = res.DID;
                inParams.EId = res.EID;
                inParams.KId = res.KOutID;

                prov.UserDefineIndexDataBind(inParams, res);
            }

            QueryBillUserDefineDetailsDto inParamsDetails = new QueryBillUserDefineDetailsDto();
            inParamsDetails.BillNumberId = res.BillNumberID;
            inParamsDetails.BillType = res.BillType;
            // Detail user-defined rows are fetched once for the whole bill and matched to each
            // line in the loop below.
            IList<BillUserDefineEntity> getDetails = prov.GetDetailsData(inParamsDetails);


            //序列号专用
            SerialProvider serPro = new SerialProvider();
            // Serial columns are also fetched once per bill, with the bill number passed as a
            // string.
            IList<Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = res.BillNumberID.ToString(), billtype = res.BillType });



            // A bill with no lines skips the stock query, the assistant lookup and all per-line
            // work.
            if (details.Count > 0)
            {
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(res);
                //辅助属性用
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billnumberid, billType);

                details.ForEach(item =>
                {
                    prov.SetUserDefineDetailsDataBinder(getDetails, item);


                    //序列号专用
                    serPro.SetSerialColumns(serialList, item, 0);


                    var alist = new List<Assistant>();
                    // If the product has no assistant entry, both assistant fields keep their
                    // mapped values. Otherwise the line quantity is converted into the assistant
                    // units.
                    if (assistant.TryGetValue(item.PID, out alist))
                    {
                        item.CustomAssistantUnits = alist;

                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, alist);
                    }

                    PtypeStockDto outdto;
                    // Stock results are keyed by detail ID, because
                    // MultGoodsStocksQTYAndVirtualStockQty tags each query row with it; lines with
                    // no result keep their mapped quantities.
                    if (stockData.TryGetValue(item.ID, out outdto))
                    {
                        item.VirtualstockQty = outdto.VirtualStockQTY;
                        item.AccountQty = outdto.AccountQTY;
                    }
                });
            }

            return res;
        }

      

        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord handles each request; skipconfirm is passed on unchanged.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }

        /// <summary>
        /// Order matters: the maker is resolved and totals are recomputed before cargo is filled.
        /// The summary reads Details[0], so at least one line is required; an empty list throws,
        /// which Save and Pass catch and report, but Auditing does not.
        /// </summary>
        private void PrepareData(OtherOutBillInput input)
        {
            //单据备注
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.EFullName);

            DealChecke(input);

            CaculateMoney(input);
            PacketCargoID(input);
        }


        /// <summary>
        /// 填充单据明细的货位
        /// </summary>
        /// <param name="input"></param>
        private void PacketCargoID(OtherOutBillInput input)
        {

            List<GoodsNumberDto> data;
            // Only import type 1060 fills cargo here; other types keep whatever cargo the input
            // already has.
            if (input.ImportType != 1060) return;
            // The cargo list is fetched once per call and searched for each line.
            data = appService.GetCargoList();


            foreach (var item in input.Details)
            {
                // A line matches on product, warehouse, batch number, produce date and valid date,
                // and the first match wins.
                GoodsNumberDto res = data.Where(s => s.PID == item.PID
                                         && s.KID == item.KID
                                         && s.GoodsNumber == item.GoodsNumber
                                         && s.ProduceDate == item.ProduceDate
                                         && s.ValidDate == item.ValidDate).FirstOrDefault();
                if (res != null)
                {
                    item.CargoID = res.CargoID;
                    item.CargoFullName = res.CargoFullName;
                }
                else
                {
                    // When no cargo row matches, the warehouse's default cargo is used instead.
                    CargoStockDto cargo = appService.GetStockAndDefaultCargo(Convert.ToInt32(item.KID));
                    item.CargoID = cargo.CargoID;
                    item.CargoFullName = cargo.CargoFullName;
                }
            }

        }



        /// <summary>
        /// 自动产生摘要信息
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="efullname"></param>
        private string AutoCreateComment(string comment, string fullname, string efullname)
        {
            //根据设置，单据无摘要信息时，自动产生
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // The summary names the first line's product and the EFullName value. With
                // fullname "A" and efullname "B" the result is "出库【A】等：B".
                return string.Format("出库【{0}】等：{1}", fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                // An existing comment is always kept; the setting only matters when the comment is
                // empty.
                return comment;
            }
            else
            {
                // With no comment and the setting off, a null comment becomes an empty string.
                return string.Empty;
            }
        }


        /// <summary>
        /// Runs only when a maker name is given; otherwise Maker and MakerName stay as sent.
        /// </summary>
        private void DealChecke(OtherOutBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int maker = 0;
                string makerName = string.Empty;
                // Maker and name start as 0 and empty, so any value FetchCheckeId leaves
                // unassigned replaces the input with those defaults.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref maker, ref makerName);

                input.Maker = maker;
                input.MakerName = makerName;
            }
        }

        private void CaculateMoney(OtherOutBillInput input)
        {
            // Totals are reset before summing, so running PrepareData twice on the same input, as
            // Auditing then Pass does, does not double them.
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;


            foreach (var item in input.Details)
            {
                if (item.Qty.HasValue)
                {
                    // Each line is rounded first, so the bill totals equal the sum of the rounded
                    // line values.
                    item.Qty = Convert.ToDecimal(item.Qty).ToQty();
                }
                if (item.Total.HasValue)
                {
                    item.Total = Convert.ToDecimal(item.Total).ToTotal();
                }

                // Null quantities or totals add zero. For example, lines with Qty 2 and null give
                // TotalQty 2.
                input.TotalQty = input.TotalQty + (item.Qty.HasValue ? Convert.ToDecimal(item.Qty) : decimal.Zero);
                input.TotalMoney = input.TotalMoney + (item.Total.HasValue ? Convert.ToDecimal(item.Total) : decimal.Zero);
            }
        }


        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(OtherOutBillOutput dto)
        {
            // A null bill or a bill with no lines returns an empty dictionary without querying
            // stock.
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var details = dto.Details;
            if (details == null || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto pdto = new PtypeStockDto();
                // The detail ID is placed in __rowIndex so each returned stock row can be matched
                // back to its line; the bill-level BillType and SID are copied onto every row.
                pdto.__rowIndex = item.ID;
                pdto.PID = item.PID;
                pdto.BillType = dto.BillType;
                pdto.SID = dto.SID;
                pdto.KID = item.KID;
                pdto.ItemID = item.ItemID;
                pdto.ProduceDate = item.ProduceDate;
                pdto.ValidDate = item.ValidDate;
                pdto.CargoID = item.CargoID;
                pdto.GoodsNumber = item.GoodsNumber;
                pdto.BaseUnitID = item.UID;
                pdto.MUID = item.MUID;
                pdto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(pdto);
            });
            return appService
                .MultGoodsStocksQTYAndVirtualStockQty(plist, false)
                .ToDictionary(key => key.__rowIndex, keydata => keydata);
        }


        /// <summary>
        /// 提交单据进行审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(OtherOutBillInput input)
        {

            // A null input returns an error result here instead of throwing further down.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "OtherOutBillInput")
                });
            }
            // An id of zero or less means the bill was never saved, and only saved bills can be
            // submitted.
            if (input.BillNumberID <= 0L)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // Normalization runs before mapping, so the audit check sees the recomputed totals and
            // the resolved maker.
            PrepareData(input);

            // A local mapper configured only for the two audit parameter mappings, separate from
            // the service's mapper.
            var mapperConfig = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OtherOutBillInput, AuditingReasonParams>();
                configExpression.CreateMap<OtherOutBillInputDetail, AuditingReasonDetailsParams>();
            });
            var mapper = mapperConfig.CreateMapper();
            var auditingReason = mapper.Map<AuditingReasonParams>(input);
            // User-defined header and detail data are copied through billAppUtils instead of the
            // mapping.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingReason.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingReason.UserDefineDetail);


            IBillAuditingProvider auditingProvider = IocManager.Resolve<IBillAuditingProvider>();
            AuditingVerifyResult outres = auditingProvider.SaveAuditingVerify(auditingReason);
            // An audit-check error stops here, before any log entry or maker approval; the message
            // says the bill stays saved as a draft.
            if (outres.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingReason.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, outres.Msg),
                });
            }
            #region 记录单据操作日志
            //记录单据操作日志
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? decimal.Zero, BillOperationType.Auditing, true);
            #endregion

            #region 单据的创制人审批
            // Maker approval runs whenever the check did not error, and the audit log entry has
            // already been recorded.
            IBillAuditingActionManager mgr = IocManager.Resolve<IBillAuditingActionManager>();
            MakerAuditResult madeAuditingRes = mgr.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker ?? 0 });
            if (outres.IsSuccess())
            {
                if (madeAuditingRes.IsSuccess())
                {
                    if (madeAuditingRes.IfAudit == IfAuditStatus.AuditedPass)
                    {
                        //记录单据操作日志
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? decimal.Zero, BillOperationType.AuditedPass, true);
                        #region 自动过账（若系统设置单据提交审核万之后自动过账）
                        // Automatic posting needs both a non-draft bill and the auto-pass setting.
                        // Pass runs PrepareData again on this same input, and the totals are reset
                        // first.
                        if (!input.Draft&&LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            //过账，已经审核通过，请过账
                            BillResultOutput passres = this.Pass(input);
                            // The auto-pass log entry is written only for an OK posting result,
                            // but the posting result is returned either way.
                            if (passres.Result.Type == MsgType.WithOk)
                            {
                                //记录单据操作日志
                                RecordBillOperationLog(passres.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? decimal.Zero, BillOperationType.AutoPass, false);
                            }
                            // The returned result is marked approved and carries the original bill
                            // number, whatever Pass put there.
                            passres.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            passres.Result.BillNumberid = input.BillNumberID;
                            return passres;
                        }
                        #endregion
                    }
                }
            }

            // A Success check means no audit is needed. An approved, non-draft bill reaches this
            // point only when auto-pass is off, and reports audit complete. Every other case
            // reports the bill as submitted for audit.
            string passMsg = outres.Result(AuditingResult.Success) ? "\n 单据无需审核！" : ((!input.Draft && outres.IsSuccess() && madeAuditingRes.IsSuccess() && madeAuditingRes.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！");

            // The audit check's message is returned as MetaData next to the save-success text.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = auditingReason.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = outres.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + passMsg
            });
            #endregion
        }

    }
}
