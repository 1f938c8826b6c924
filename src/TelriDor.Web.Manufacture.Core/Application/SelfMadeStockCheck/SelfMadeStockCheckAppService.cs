/*
 * Serves the self-made part stock check bill: creating a blank draft, loading a saved bill,
 * saving, auditing and posting. Saving and posting are handed to the injected save/pass provider.
 * NewBill fills defaults and asks the bill code manager for a number. LoadBill opens one
 * connection and reads the header and details through stored procedures. It then adds workshop
 * quantity, auxiliary units, serial columns, user-defined fields and stock quantities to each
 * detail row. Auditing verifies and submits a saved bill and, when the audit passes, may go
 * straight on to SavePass.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockCheckIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Serial;
using JalviTec.ORM;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck
{
    /// <summary>
    /// 自制件盘点单
    /// </summary>
    [IocServiceNamed("SELFMADE_STOCKCHECKBILL_VCHTYPE")]
    public partial class SelfMadeStockCheckAppService : BillBaseAppProvider, ISelfMadeStockCheckAppService
    {
        /// <summary>
        /// Set from the configuration in the constructor; LoadBill opens its single connection
        /// through this factory.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>领域服务</summary>
        protected readonly ISelfMadeStockCheckDomainService domainService;

        /// <summary>
        /// Built in the constructor from the base class's logger, define manager and session;
        /// NewBill gets the default store and the bill code generator from it.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Both quantity helpers below query stock through this shared service.
        /// </summary>
        public IPublicAppService PublicAppService;

        //保存审核方法
        private SelfMadeStockCheckBillSavePassProvider savePassProvider = null;
        
        /// <summary>
        /// All collaborators come in through injection except billAppUtils, which is built here
        /// from state the base constructor has already set up.
        /// </summary>
        public SelfMadeStockCheckAppService(
            IBillAppConfiguration configuration,
            ISelfMadeStockCheckDomainService domainService,
            IPublicAppService publicAppService,
            SelfMadeStockCheckBillSavePassProvider savePassProvider
        ) : base(configuration)
        {
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Must follow the dbFactory assignment, because the factory is passed into
            // BillAppUtils.
            this.billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            this.savePassProvider = savePassProvider;
            this.PublicAppService = publicAppService;
        }

        #region 保存

        /// <summary>
        /// 保存、修改单据  
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SelfMadeStockCheckBillIndex_SaveDto input)
        {
            // Covers both new and existing bills; this class adds no checks of its own before the
            // provider runs.
            return savePassProvider.Save(input);
        }
        #endregion
        #region 加载数据

        /// <summary>
        /// 添加 获取一些固定数据
        /// </summary>
        public SelfMadeStockCheckBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            // Returns an unsaved draft that holds only defaults and a proposed bill code; nothing
            // is written to the database here.
            SelfMadeStockCheckBillIndex_LoadBillDto dto = new SelfMadeStockCheckBillIndex_LoadBillDto();
            dto.Maker = session.UserId;
            dto.MakerName = session.UserName();
            // The formatted date string is reused below as the bill code date, so the code and the
            // displayed date match.
            dto.BillDate = DateTime.Now.FormatCN();
            StypeEntity defaultStype = billAppUtils.GetDefaultStype();
            dto.SID = defaultStype.SID;
            dto.SFullName = defaultStype.SFullname;
            //单据编号
            var billCodeInput = new GetBillCodeEntity();
            // The bill code request takes the caller's bill type and ID along with the draft's
            // date and store, since a generated code may depend on any of them.
            billCodeInput.BillType = obj.BillType;
            billCodeInput.BillNumberID = obj.BillNumberID;
            billCodeInput.BillDate = dto.BillDate;
            billCodeInput.SID = dto.SID;
            billCodeInput.WFullName = dto.WFullName;
            // Only when employee editing is off and the user is not an admin are the employee and
            // department fixed to the logged-in user; in any other case they stay unset.
            if (UserConfigSetting.BillEditEmployee == false && SessionManager.IsAdmin == false)
            {
                //非管理员情况下，不启用填制人可编辑，默认为登录人名称
                billCodeInput.EFullName = SessionManager.UserName;
                billCodeInput.DFullName = UserInfoSetting.DepartmentName;
            }
            billCodeInput.MakerName = SessionManager.UserName;
            // Any later change to date, store or type does not regenerate this code.
            dto.BillCode = billAppUtils.BillCodeManager.GetBillCode(billCodeInput);
            dto.GridType = userConfig.Gridtype;

            // A new bill always starts as a draft.
            dto.Draft = true;
            // The stock quantity cut-off date defaults to now and is formatted the same way as
            // BillDate.
            dto.StockQtyEndDate = DateTime.Now.FormatCN();
            return dto;
        }

        /// <summary>
        /// 查看或修改载入单据数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SelfMadeStockCheckBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            var result = new SelfMadeStockCheckBillIndex_LoadBillDto();
            // Every query below runs on this one connection, which is disposed when the block
            // ends.
            using (var aps = dbFactory.Create())
            {
                //调用存储过程获取单据主表、明细表数据
                result = aps.Query<SelfMadeStockCheckBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery_StockCheck]",
                            new
                            {
                                BillNumberID = input.BillNumberID,
                                BillType = input.BillType
                            }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The detail procedure takes the same bill ID and type as the header query.
                var detailGoodos = aps.Query<SelfMadeStockCheckBillDetail_LoadBillDto>(
                       "[Web_SelfMadeStockCheckDetailsQuery]",
                       new
                       {
                           BillNumberID = input.BillNumberID,
                           BillType = input.BillType
                       }, commandType: CommandType.StoredProcedure
               ).ToList();
                // Workshop quantities are filled into the detail list before it is attached to the
                // header.
                MultGoodsWorkShopsQTY(detailGoodos);
                result.details = detailGoodos;
                result.GridType = userConfig.Gridtype;
                // One auxiliary unit query runs per detail row, with the product ID passed as a
                // parameter.
                foreach (var item in result.details)
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@PID", item.PID);
                    //计量单位：
                    var assistantsql = @"
                          SELECT U.UId AS assistantuid,UA.UnitRate AS assistantunitrate,U.FullName AS assistantunit FROM
                          Bas_PType P
                          LEFT JOIN  Bas_PType_AuxiliaryUnits UA ON UA.PID = P.PID
                          LEFT JOIN Bas_PType_Unit U ON U.UId = UA.UId WHERE P.PID = @PID";
                    // Because of the LEFT JOINs, a product with no auxiliary units still yields
                    // one row whose unit columns are null.
                    var unitList = aps.Query<customassistantunits>(assistantsql, parameters, commandType: CommandType.Text).ToList();
                    item.CustoMassisTantUnits = unitList;
                }

                //加载单据自定义数据：2个
                var userDefineService = new QueryBillUserDefineDataProvider();

                //用户自定义1
                QueryBillSelectorIndexDto userDefine = new QueryBillSelectorIndexDto();
                // User-defined header fields are bound with the loaded bill's own ID, type and
                // employee, with department fixed at 0.
                userDefine.BillNumberId = result.BillNumberID;
                userDefine.BillType = result.BillType;
                userDefine.DId = 0;
                userDefine.EId = result.EID;
                userDefineService.UserDefineIndexDataBind(userDefine, result);

                //详细页自定义明细
                QueryBillUserDefineDetailsDto getDetails = new QueryBillUserDefineDetailsDto();
                getDetails.BillNumberId = result.BillNumberID;
                getDetails.BillType = result.BillType;
                //服务获取
                var getDetails1 = userDefineService.GetDetailsData(getDetails);
                // Serial columns are fetched once for the whole bill and then applied to each row.
                var serPro = new SerialProvider();
                //序列号列
                var serialList = serPro.GetSerialColumns(new SerialProvider_InParams { BillNumberId = result.BillNumberID.ToString(), billtype = result.BillType });

                // In the first pass each row is marked with InOrOut = 1 before its serial columns
                // and user-defined details are bound.
                result.details.ForEach(item =>
                {
                    //序列号
                    item.InOrOut = 1;
                    serPro.SetSerialColumns(serialList, item, 0);
                    //自定义详细
                    SetUserDefineDetailsDataBinder(getDetails1, item);

                });
                // Builds one batch request from the header and all details; the returned
                // dictionary is not used here.
                MultGoodsStocksQTYAndVirtualStockQty(result); 

                //设置自定义列表数据的绑定
                result.details.ForEach(item =>
                {
                    // The second pass sets InOrOut to 0 and binds the user-defined details again,
                    // after stock quantities have been looked up.
                    item.InOrOut = 0;
                    SetUserDefineDetailsDataBinder(getDetails1, item);
                });
            }
            return result;
        }

        /// <summary>
        /// Returns an empty dictionary for a null bill or no details. Otherwise it builds one
        /// request per detail, taking BillType and SID from the header and the rest from the
        /// detail. It keys the results by detail ID, so details with IDs 5 and 6 give keys 5 and 6.
        /// Duplicate IDs would make ToDictionary throw.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeStockCheckBillIndex_LoadBillDto dto)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var details = dto.details;

            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();

            details.ForEach(item =>
            {
                var inModel = new PtypeStockDto();
                inModel.__rowIndex = item.ID;
                inModel.PID = item.PID;
                inModel.BillType = dto.BillType;
                inModel.SID = dto.SID;
                inModel.WID = item.WID;
                inModel.ItemID = item.ItemID;
                inModel.ProduceDate = item.ProduceDate;
                inModel.ValidDate = item.ValidDate;
                inModel.GoodsNumber = item.GoodsNumber;
                plist.Add(inModel);
            });

            var outList = PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false);

            return outList.ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Calls the service once per detail with a single-item list and takes only the first
        /// result. An empty result leaves WorkShopQty unchanged. Here SID comes from the detail
        /// row, not the header.
        /// </summary>
        public void MultGoodsWorkShopsQTY(List<SelfMadeStockCheckBillDetail_LoadBillDto> details)
        {
            foreach (var item in details)
            {
                var t = new PtypeStockDto
                {
                    ItemID = item.ItemID,
                    GoodsNumber = item.GoodsNumber,
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    WID = item.WID,
                    SID = item.SID,
                    PID = item.PID
                };
                var l = new List<PtypeStockDto>();
                l.Add(t);
                var r = PublicAppService.MultGoodsWorkShopsQTY(l);
                if (r.Count > 0)
                {
                    item.WorkShopQty = r[0].WorkShopQty.Value;
                }
            }
        }

        #endregion

        #region 单据操作

        /// <summary>
        /// 保存&审核one-click
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SelfMadeStockCheckBillIndex_SaveDto input)
        {
            // A null input returns an error result instead of throwing.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", typeof(SelfMadeStockCheckBillIndex_SaveDto).Name),
                });
            }
            //【主要】提交审核的单据，不能是新单据ID小于0
            if (input.BillNumberID <= 0)
            {
                // Only saved bills can be audited; an ID of 0 or below means the bill has never
                // been saved.
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            #region 自定义字段值的绑定

            // The mapper is configured on every call. TotalQty is the sum of detail Qty, so
            // details of 3 and 4.5 give 7.5.
            var mapperConfiguration = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeStockCheckBillIndex_SaveDto, AuditingReasonParams>().ForMember(a => a.TotalQty, c => c.MapFrom(src => src.Details.Sum(detail => detail.Qty)));
                configExpression.CreateMap<SelfMadeStockCheckBillDetail_SaveDto, AuditingReasonDetailsParams>();
            });

            var auditParam = mapperConfiguration.CreateMapper().Map<AuditingReasonParams>(input);

            // 设置自定义信息返回
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditParam.UserDefineIndex);
            // User-defined header and detail values are copied into the audit parameters so
            // verification can see them.
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditParam.UserDefineDetail);

            #endregion
            // If verification fails, nothing further runs. The returned message says the bill
            // stays saved as a draft and includes the verifier's reason.
            var resultAuditing = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditParam);
            if (resultAuditing.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = auditParam.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, resultAuditing.Msg)
                });
            }
            // The audit operation is logged only after verification passes and before the maker
            // audit is submitted.
            base.RecordBillOperationLog(input.BillNumberID,
                                        (int)input.BillType,
                                        input.BillCode,
                                        input.BillDate,
                                        0,
                                        0,
                                        input.EID,
                                        0,
                                        0,
                                        BillOperationType.Auditing,
                                        true);
            #region 开始审核过程

            //构造审核数据
            var auditContext = new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            };

            //提交审核
            var resultSugAuditAction = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(auditContext);


            #endregion

            #region 保存单据成功，检测审核是否成功，审核发生异常的单据为保存状态，需要作出特别的提示

            // The auto-post path needs verification success, action success and an AuditedPass
            // status. It also requires a non-draft bill and the auto-pass setting to be on.
            if (resultAuditing.IsSuccess() && resultSugAuditAction.IsSuccess()
                && resultSugAuditAction.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID,
                                            (int)input.BillType,
                                            input.BillCode,
                                            input.BillDate,
                                            0,
                                            0,
                                            input.EID,
                                            0,
                                            0,
                                            BillOperationType.Pass,
                                            true);
                //单据非草稿且启用审核自动过账
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    //执行单据批准
                    var passOutput = SavePass(input);

                    if (passOutput.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID,
                                                   (int)input.BillType,
                                                   input.BillCode,
                                                   input.BillDate,
                                                   0,
                                                   0,
                                                   input.EID,
                                                   0,
                                                   0,
                                                   BillOperationType.AuditTurnDown,
                                                   false);
                    }
                    // The returned result is marked AuditedPass and given the bill ID, whatever
                    // SavePass reported.
                    passOutput.Result.AuditStatu = Models.Auditing.IfAuditStatus.AuditedPass;
                    passOutput.Result.BillNumberid = input.BillNumberID;

                    return passOutput;
                }
            }


            // If the audit is not needed, the suffix says so. If the bill passed and is not a
            // draft, it says the audit is complete; this is reached only when auto-pass is off,
            // since the other case returned above. Otherwise it says the bill was submitted.
            string appendMsg = null;

            //判断是否无需审核
            if (resultAuditing.Result(AuditingResult.NotSet)) //如果无需审核
            {
                appendMsg = "\n 单据无需审核！";
            }
            else if (!input.Draft && resultAuditing.IsSuccess() && resultSugAuditAction.IsSuccess()
                && resultSugAuditAction.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
            {
                appendMsg = "\n 单据审核完成！";
            }
            else
            {
                appendMsg = "\n 单据已经提交审核！";
            }

            // Reports success even when the bill is only submitted; MetaData carries the
            // verifier's message.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = auditParam.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = resultAuditing.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + appendMsg
            });

            #endregion
        }


        /// <summary>
        /// 批准/过账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // Unlike Auditing, a wrong or null input type throws a BillHandleResultException
            // instead of returning an error result.
            var input = obj as SelfMadeStockCheckBillIndex_SaveDto;
            if (input == null)
            {
                var handleResult = new BillHandleResult();
                handleResult.Message = "参数{0}错误。".FormatString(nameof(SelfMadeStockCheckBillIndex_SaveDto));
                handleResult.State = BillHandleState.Error;
                handleResult.Type = MsgType.WithError;

                throw new BillHandleResultException(handleResult);
            }

            return savePassProvider.SavePass(input);
        }

        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // The bill type is converted with ToInt, and the SID, poster and post time come from
            // the API input. The caller's dbContext is passed through; this method neither opens
            // nor disposes it.
            var passDto = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID)
            {
                SID = obj.SID,
                Poster = obj.Poster,
                PostTime = obj.PostTime
            };
            var resultDto = savePassProvider.Pass(dbContext, passDto);
            return resultDto;
        }

        #endregion
    }
}
