/*
 * Exposes save, post, load and submit-for-audit services for a VIP points-exchange bill. Input
 * DTOs are filled, normalised and mapped to a domain entity before the domain service saves or
 * posts them. LoadBill goes the other way: it maps the stored entity to an output DTO and then
 * adds user-defined fields, serial-number columns and stock quantities. Auditing prepares the same
 * input, checks it against audit rules, runs the maker's audit step, may post the bill through
 * Pass, and writes operation-log entries along the way.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using static TelriDor.Web.Core.Billings.BillHandleResult;
using ILogger = TelriDor.ILogger;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill
{
    /// <summary>
    /// Castle runs the parameter-validation interceptor around calls on this service, before the
    /// method bodies run.
    /// </summary>
    [Interceptor(typeof(TelriDor.Web.FrameWorks.Runtime.Validation.Method.ParameterValidationInterceptor))]
    public class VipCreditsExchangeBillAppService : BillBaseAppService, IVipCreditsExchangeBillAppService
    {

        #region 构造函数
        /// <summary>
        /// Taken from the base configuration in the constructor and used for every entity/DTO
        /// mapping in this class.
        /// </summary>
        private readonly ICreateMapper mapper;

        public IVipCreditsExchangeBillDomainService VipCreditsExchangeBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Used by Auditing to copy user-defined header and detail values into the audit
        /// parameters; built once per service instance.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Collaborators are resolved from IocManager rather than injected. billAppUtils reuses the
        /// logger, define manager, DB factory and session that the base class set up.
        /// </summary>
        public VipCreditsExchangeBillAppService(IBillAppConfiguration billAppConfig)
             : base(billAppConfig)
        {
            VipCreditsExchangeBillDomainService = IocManager.Resolve<IVipCreditsExchangeBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = this.Configuration.Maper;
            billAppUtils = new BillAppUtils(this.Logger, this.defineManager,  this.Configuration.DBFactory, this.session);

        }
        #endregion
        /// <summary>
        /// 单据保存服务
        /// </summary>
        /// <param name="input">录入对象</param>
        /// <returns>服务输出</returns>
        public BillResultOutput Save(VipCreditsExchangeBillInput input)
        {
            // An invalid input returns its own validation result, so nothing is filled, mapped or
            // saved.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {

                // Custom field filling is optional and runs before PrepareData, so the comment,
                // maker and totals are derived from the filled-in values.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);//自定义填值
                }

                // PrepareData reads the first detail row. An input with no details throws here,
                // and the general catch below turns that into an exception result.
                PrepareData(input);


                // Auto-attribute maps are registered for both the header and detail input types,
                // so the detail rows map into the entity along with the header.
                var domainEntity = mapper.Map<VipCreditsExchangeBillEntity>(input, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(VipCreditsExchangeBillInput));
                    ex.CreateAutoAttributeMaps(typeof(VipCreditsExchangeBillInputDetail));
                });

                BillHandleResult result = VipCreditsExchangeBillDomainService.Save(domainEntity);
                // A null domain result is treated as a failure: it is logged with the bill code
                // and a generic failure is returned instead of throwing.
                if (result != null)
                {
                    return new BillResultOutput(result);

                }

                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);

                    return BillResultOutput.Failed($"单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // Business failures raised by the domain layer already carry a BillHandleResult,
                // which is passed back to the caller unchanged.
                this.Logger.Error(input.BillCode, ex);

                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns a request number. When it is not empty, it is appended to
                // the message as an exception ID so the caller can find the log entry.
                string requestno = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception($"单据保存失败！{(!string.IsNullOrEmpty(requestno) ? "异常ID：" + requestno : string.Empty)}");
            }

        }


        /// <summary>
        /// 单据过账服务
        /// </summary>
        /// <param name="input">录入对象</param>
        /// <returns>服务输出</returns>
        public BillResultOutput Pass(VipCreditsExchangeBillInput input)
        {
            // Pass follows the same steps and error handling as Save (validate, custom fill,
            // PrepareData, map), but hands the entity to the domain Pass operation. Auditing also
            // calls it for automatic posting.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);//自定义填值
                }

                PrepareData(input);

                var _orderEntity = mapper.Map<VipCreditsExchangeBillEntity>(input, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(VipCreditsExchangeBillInput));
                    ex.CreateAutoAttributeMaps(typeof(VipCreditsExchangeBillInputDetail));
                });


                BillHandleResult result = VipCreditsExchangeBillDomainService.Pass(_orderEntity);
                if (result != null)
                {
                    return new BillResultOutput(result);

                }

                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed($"单据过账失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);

            }
            catch (Exception ex)
            {
                string requestno = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception($"单据过账失败！{(!string.IsNullOrEmpty(requestno) ? "异常ID：" + requestno : string.Empty)}");
            }
        }

        #region 单据加载
        /// <summary>
        /// 打开单据录入
        /// </summary>
        /// <param name="billnumberId">单据Id</param>
        public VipCreditsExchangeBillOutput LoadBill(long billnumberId)
        {

            // The stored entity is mapped using the output header and detail types. Everything
            // after this enriches that output in place.
            var outEntity = VipCreditsExchangeBillDomainService.LoadBill(billnumberId);
            var output = mapper.Map<VipCreditsExchangeBillOutput>(outEntity, ex =>
            {
                ex.CreateAutoAttributeMaps(typeof(VipCreditsExchangeBillOutput));
                ex.CreateAutoAttributeMaps(typeof(VipCreditsExchangeBillOutputDetail));
            });
            var details = output.Details;
            var indexDataProvider = new QueryBillUserDefineDataProvider();
            // The user-defined header binding runs inside a DB context created from the factory;
            // the using block disposes it once the binding finishes.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                indexDataProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto()
                {
                    BId = output.BID,
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType,
                    DealBId = output.DealBID,
                    DId = output.DID,
                    EId = output.EID,
                    KId = output.KID
                }, output);
            }

            // Detail-level user-defined data and serial-number columns are each fetched once for
            // the whole bill and then applied row by row below.
            var query = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = output.BillNumberID,
                BillType = output.BillType
            };
            var getDetails = indexDataProvider.GetDetailsData(query);
            SerialProvider serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = output.BillNumberID.ToString(),
                billtype = output.BillType
            });

            // Stock is only queried when the bill has detail rows; the helper also returns an
            // empty map for a null or empty list.
            if (details.Count > 0)
            {
                var stockData = this.MultGoodsStocksQTYAndVirtualStockQty(output);
                details.ForEach(item =>
                {
                    indexDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                    //23-03-03 增加序列号展示
                    serPro.SetSerialColumns<VipCreditsExchangeBillOutputDetail>(serialList, item);
                    PtypeStockDto dto;
                    // Stock results are keyed by detail ID. A row with no matching entry keeps its
                    // mapped VirtualstockQty and AccountQty values.
                    if (stockData.TryGetValue(item.ID, out dto))
                    {
                        item.VirtualstockQty = dto.VirtualStockQTY;
                        item.AccountQty = dto.AccountQTY;
                    }
                });
            }


            return output;

        }

        /// <summary>
        /// Builds one stock request per detail row, tagged with that row's ID, and returns the
        /// results keyed by that ID so LoadBill can match them back.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(VipCreditsExchangeBillOutput dto)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var details = dto.Details;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                var firstDto = new PtypeStockDto();
                // __rowIndex carries the detail ID through the stock call and becomes the
                // dictionary key below.
                firstDto.__rowIndex = item.ID;
                firstDto.PID = item.PID;
                firstDto.BillType = dto.BillType;
                firstDto.SID = dto.SID;
                firstDto.KID = item.KID;
                firstDto.ItemID = item.ItemId;
                firstDto.ProduceDate = item.ProduceDate;
                firstDto.ValidDate = item.ValidDate;
                firstDto.CargoID = item.CargoID;
                firstDto.GoodsNumber = item.GoodsNumber;
                // Both the base unit and the measuring unit are set from the row's UID.
                firstDto.BaseUnitID = item.UID;
                firstDto.MUID = item.UID;

                firstDto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(firstDto);

            });

            // ToDictionary throws if the returned list holds two entries with the same __rowIndex.
            return this.appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        #endregion

        #region 单据保存
        /// <summary>
        /// Shared by Save, Pass and Auditing. It fills in the comment using the first detail's
        /// name, resolves the maker, then rounds quantities and prices and recomputes the totals.
        /// Details must not be empty.
        /// </summary>
        private void PrepareData(VipCreditsExchangeBillInput input)
        {
            //处理 附言
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.VipCardNo,input.EFullName);

            DealChecke(input);
            CaculateMoney(input);
        }

        private void CaculateMoney(VipCreditsExchangeBillInput input)
        {
            // TotalQty is reset before the loop, so repeated calls do not add up.
            input.TotalQty = decimal.Zero;
            foreach (var item in input.Details)
            {
                if (item.Qty.HasValue)
                {
                    // Quantity and price are rounded before they are used, so line totals and
                    // TotalQty are based on the rounded values.
                    item.Qty = Convert.ToDecimal(item.Qty).ToQty();//转换为数量类型金额
                }
                if (item.Price.HasValue)
                {
                    item.Price = Convert.ToDecimal(item.Price).ToPrice();
                }
                input.TotalQty = input.TotalQty + (item.Qty == null ? decimal.Zero : Convert.ToDecimal(item.Qty));
                // A missing quantity or price counts as zero. The line total is rounded up to a
                // whole number: for example, a quantity of 3 at a price of 0.4 gives 1.2, which is
                // stored as 2.
                item.Total = Math.Ceiling((item.Qty == null ? decimal.Zero : item.Qty.Value) * (item.Price == null ? decimal.Zero : item.Price.Value));
            }
        }

        /// <summary>
        /// 自生成备注信息
        /// 单据保存也会调用
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname">礼品名称</param>
        /// <param name="vipcardcode">会员卡号</param>
        /// <param name="efullname">会员名字</param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string vipcardcode,string efullname)
        {
            // A comment is only generated when none was entered and the user setting for automatic
            // resumes is on. The text names the first gift, the card number and the member's name.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("积分兑换【{0}】等给会员卡号为【{1}】的客户：{2}", fullname, vipcardcode, efullname);
            }
            // A comment the user entered is always kept as is.
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            // No comment and the setting off gives an empty string, so a null comment becomes
            // empty.
            return string.Empty;
        }

        private void DealChecke(VipCreditsExchangeBillInput input)
        {
            // The maker is only resolved when a name was given; otherwise Maker and MakerName stay
            // as they are.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                var makerId = 0;
                var makerName= string.Empty;
                // FetchCheckeId fills the id and name through ref parameters, starting from 0 and
                // an empty string. Both input fields are overwritten with whatever it returns.
                PublicAppCaculator.FetchCheckeId(input.MakerName,ref makerId, ref makerName);
                input.Maker = makerId;
                input.MakerName = makerName;
            }
        }
        #endregion


        /// <summary>
        /// Submits an already saved bill for audit. Unless the audit-rule check reports an error,
        /// the outcome is returned as a success with a message that reflects whether auditing was
        /// needed, completed or only submitted.
        /// </summary>
        public BillResultOutput Auditing(VipCreditsExchangeBillInput input)
        {
            // A null input is answered with an error result rather than an exception.
            if (input == null)

            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(VipCreditsExchangeBillInput)}"
                });
            }

            // A bill with a null BillNumberId is also rejected by this check.
            if (input.BillNumberId == null || input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // The input is normalised before it is mapped, so the audit rules see the rounded
            // totals, the resolved maker and the final comment.
            PrepareData(input);


            //审核原因参数
            AuditingReasonParams reason = mapper.Map<VipCreditsExchangeBillInput, AuditingReasonParams>(input, configExpression =>
            {
                // Header and detail maps are declared inline for this call, so the detail rows are
                // mapped into the audit parameters too.
                configExpression.CreateMap<VipCreditsExchangeBillInput, AuditingReasonParams>();
                configExpression.CreateMap<VipCreditsExchangeBillInputDetail, AuditingReasonDetailsParams>();
            });
            // The user-defined header and detail values are copied across separately, after
            // mapping.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reason.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reason.UserDefineDetail);
            IBillAuditingProvider auditProvider = IocManager.Resolve<IBillAuditingProvider>();
            // Checks the bill against the audit rules. An Error result stops the process here,
            // with a message saying the bill stays saved as a draft.
            AuditingVerifyResult resultSaveAuth = auditProvider.SaveAuditingVerify(reason);
            if (resultSaveAuth.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = reason.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $@"编号为：{input.BillCode}的单据已经保存为草稿，

提交审核时出现异常。异常原因：{resultSaveAuth.Msg}"
                });
            }


            // The Auditing operation is logged before the maker's audit step runs, whatever that
            // step's outcome.
            base.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.Total,
            BillOperationType.Auditing, false);


            IBillAuditingActionManager actionProvider = IocManager.Resolve<IBillAuditingActionManager>();
            AuditingWayOfMakerParams maker = new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            };
            // Runs the audit step for the maker, identified by bill number, bill type and maker
            // id, with missing ids sent as 0.
            var resultMaker = actionProvider.MakerAudit(maker);
            // The bill counts as approved only when the rule check and the maker step both succeed
            // and the maker step reports AuditedPass.
            if (resultSaveAuth.IsSuccess() && resultMaker.IsSuccess() && resultMaker.IfAudit == IfAuditStatus.AuditedPass)
            {
                #region 单据日志记录
                base.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.Total,
                    BillOperationType.AuditedPass, false);
                #endregion

                // An approved bill is posted straight away only if it is not a draft and the
                // automatic-post limit setting is on. Otherwise the method falls through to the
                // summary message below.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Pass runs PrepareData again on the same input and does its own validation
                    // and error handling.
                    var passResult = Pass(input);
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        #region 单据日志记录
                        base.RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.Total,
                            BillOperationType.AutoPass, false);
                        #endregion
                    }

                    // The audit status and bill number are set on the pass result whether or not
                    // the posting succeeded. Only a successful post gets the AutoPass log entry.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                    return passResult;
                }

            }
            // NotSet from the rule check means no audit was needed. A non-draft bill that was
            // approved but not posted gets "audit completed". Any other case, including an
            // approved draft, gets "submitted for audit".
            string tempMsg = resultSaveAuth.Result(AuditingResult.NotSet) ? $@"
 单据无需审核！" :
            (!input.Draft && resultSaveAuth.IsSuccess() && resultMaker.IsSuccess() && resultMaker.IfAudit == IfAuditStatus.AuditedPass) ? $@"
 单据审核完成！" : $@"
 单据已经提交审核！";
            // Every path that reaches this point reports success, with the rule check's message
            // attached as MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = reason.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = resultSaveAuth.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！{tempMsg}"
            });

        }
    }
}
