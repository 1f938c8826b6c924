/*
 * Loads, creates, audits, saves and posts self-made receive bills, mostly by handing work to the
 * domain service, savePassProvider and the auditing providers. LoadTaskBill loads a bill built
 * from a task and binds user-defined values to its header and rows. It prices material rows from
 * workshop cost, then clears row identities so the result is treated as a new bill. Auditing maps
 * the save DTO into audit parameters, runs audit verification and maker audit, and logs each
 * stage. When the bill is not a draft and automatic posting is enabled, Auditing continues into
 * SavePass. NewBill fills a fresh DTO from the session, defaults, a generated bill code and header
 * settings.
 */
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia;
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Attributes;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{

    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        /// <summary>
        /// Returns a task-based bill ready to be saved as a new bill: user-defined data is read
        /// using the task's own IDs, and then every link to stored records is cleared.
        /// </summary>
        public SelfMadeReceiveBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, string ProductDetailID)
        {
            // The context is disposed when the using block ends, including when either catch block
            // rethrows.
            using (var dbContext = dbFactory.Create())
            {
                try
                {
                    var dbContextEntity = new DomainEntityContext(dbContext);
                    // The domain service works on the wrapped context, so everything it reads
                    // comes through this one connection.
                    var dto = domainService.LoadTaskBill(dbContextEntity, billnumberID, orderID, ProductDetailID);
                    QueryBillUserDefineDataProvider queryBillNumberProvider = new QueryBillUserDefineDataProvider();
                    //获取自定义信息
                    if (billnumberID != "")
                    {
                        // Header user-defined fields are bound only when billnumberID is a
                        // non-empty string, keyed by the loaded DTO's bill number, type, DID and
                        // EID before these are overwritten below.
                        var dtoIndex = new QueryBillSelectorIndexDto { BillNumberId = dto.BillNumberID, BillType = dto.BillType, DId = dto.DID, EId = dto.EID };
                        queryBillNumberProvider.UserDefineIndexDataBind(dtoIndex, dto);
                    }
                    // One query object with BillNumberId 0 is reused for the material rows and
                    // then the product rows; only Ids changes between the two lookups.
                    QueryBillUserDefineDetailsDto dtoDetail = new QueryBillUserDefineDetailsDto { BillNumberId = 0, BillType = dto.BillType };
                    if (dto.details.Count > 0)
                    {
                        // Material rows cast TaskBillID to int, while product rows use TaskBillID
                        // as it is.
                        dtoDetail.Ids = dto.details.Select(x => (int)x.TaskBillID).ToList();
                        IList<BillUserDefineEntity> listUserdefineDetail = queryBillNumberProvider.GetDetailsData(dtoDetail);

                        var list = new List<PtypeStockDto>();
                        var wlist = new List<PtypeWtypeDto>();
                        dto.details.ForEach(item =>
                        {
                            // Material rows get InOrOut 1 and product rows get 0, and the same
                            // value is passed to the user-defined binder.
                            item.InOrOut = 1;
                            // ID and BillNumberID temporarily take the task bill's values so the
                            // binder can match user-defined records to this row; both are reset
                            // afterwards.
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            queryBillNumberProvider.SetUserDefineDetailsDataBinder(listUserdefineDetail, item, 1);
                            item.BillNumberID = -1;
                            // Each material row adds one PID/WID pair, so wlist has one entry per
                            // row, and repeated pairs are not merged.
                            var npItem = new PtypeWtypeDto
                            {
                                WID = item.WID,
                                PID = item.PID,
                            };
                            wlist.Add(npItem);
                        });

                        // All workshop cost prices are fetched in one batch call before any row is
                        // priced.
                        var cIndex = PublicAppService.GetWorkShopCostPriceBatch(wlist);
                        // Runs on the material rows before pricing, so CostTotal below uses
                        // whatever Qty holds after this call.
                        MultGoodsWorkShopsQTY(dto.details);
                        // This block runs only when wlist is not empty, so cost prices from cIndex
                        // are applied to every row that has a matching record.
                        if (wlist.Count > 0)
                        {
                            foreach (var item in dto.details)
                            {
                                // Takes the first record whose pid and wid match the row; missing
                                // keys read as 0.
                                var costIndex = cIndex.Where(item1 => item1.GetValue<int>("pid", 0) == item.PID && item1.GetValue<int>("wid", 0) == item.WID)
                                                       .FirstOrDefault();
                                if (costIndex != null)
                                {
                                    // A row without a matching record keeps its existing CostPrice
                                    // and CostTotal. For example, price 2.5 and Qty 4 give 10
                                    // before ToTotal is applied.
                                    item.CostPrice = costIndex.GetValue<decimal>("workshopcostprice", 0);
                                    item.CostTotal = (item.CostPrice * item.Qty).ToTotal();
                                }

                            }

                        }

                        // IDs are cleared only after pricing and binding, so the loaded rows are
                        // saved as new rows.
                        dto.details.ForEach(item =>
                        {
                            item.ID = 0;
                        });

                    }
                    if (dto.products.Count > 0)
                    {
                        dtoDetail.Ids = dto.products.Select(x => x.TaskBillID).ToList();
                        IList<BillUserDefineEntity> listUserdefineDetail = queryBillNumberProvider.GetDetailsData(dtoDetail);
                        dto.products.ForEach(item =>
                        {
                            item.InOrOut = 0;
                            item.ID = item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;

                            // Only product rows with Producttype 1 receive user-defined detail
                            // values from the task.
                            if (item.Producttype == 1)
                                queryBillNumberProvider.SetUserDefineDetailsDataBinder(listUserdefineDetail, item, 0);

                            item.ID = 0;
                            item.BillNumberID = -1;


                        });

                    }
                    // Setting -1 and the fixed self-made receive type makes the DTO a new bill of
                    // this type, whatever the source task bill's type was.
                    dto.BillNumberID = -1;
                    dto.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
                    return dto;
                }
                catch (BillHandleResultException er)
                {
                    // Both catch blocks only rethrow, so failures reach the caller after the
                    // context is disposed.
                    throw er;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }


        }


        /// <summary>
        /// Requires a bill that is already saved. Null or unsaved input returns an error result
        /// instead of throwing.
        /// </summary>
        public BillResultOutput Auditing(SelfMadeReceiveBillIndex_SaveDto input)
        {
            if (input == null)
            {
                var error = new BillHandleResult { State = BillHandleState.Error, Type = MsgType.WithError, Message = string.Format("数据异常：{0}", typeof(SelfMadeReceiveBillIndex_SaveDto).Name) };
                return new BillResultOutput(error);
            }
            // A BillNumberID of zero or below means the bill was never saved. This error result
            // sets Type but leaves State unset.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }
            // The mapper is built on every call. It sums quantities per list; for example, product
            // rows with Qty 3 and 5 give ProductTotalQty 8.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeReceiveBillIndex_SaveDto, AuditingReasonParams>()
                .ForMember(a => a.ProductTotalQty, b => b.MapFrom(src => src.Products.Sum(c => c.Qty)))
                .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                configExpression.CreateMap<SelfMadeReceiveBill_Material_SaveDto, AuditingReasonDetailsParams>();
            });
            var mapper = config.CreateMapper();
            var saveDto = mapper.Map<AuditingReasonParams>(input);

            // Audit detail rows carry only Fullname and __RowIndex. Product rows become Details
            // and material rows become SourceDetails, replacing whatever the mapper put there.
            var ProductDetailsDatas = new List<AuditingReasonDetailsParams>();
            foreach (var pItem in input.Products)
            {
                var detailsDatasRow = new AuditingReasonDetailsParams();
                detailsDatasRow.Fullname = pItem.FullName;
                detailsDatasRow.__RowIndex = pItem.__RowIndex;
                ProductDetailsDatas.Add(detailsDatasRow);
            }
            var MaterialDetailsDatas = new List<AuditingReasonDetailsParams>();
            foreach (var mItem in input.Details)
            {
                var detailsDatasRow = new AuditingReasonDetailsParams();
                detailsDatasRow.Fullname = mItem.FullName;
                detailsDatasRow.__RowIndex = mItem.__RowIndex;
                MaterialDetailsDatas.Add(detailsDatasRow);
            }
            saveDto.Details = ProductDetailsDatas;
            saveDto.SourceDetails = MaterialDetailsDatas;


            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, saveDto.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, saveDto.UserDefineDetail);
            //审核
            var auditingProvider = IocManager.Resolve<IBillAuditingProvider>();
            // If verification returns Error, the method stops here with an Exception state and the
            // verifier's message. Nothing is logged, and the bill stays saved as a draft.
            var auditDto = auditingProvider.SaveAuditingVerify(saveDto);
            if (auditDto.Result(AuditingResult.Error))
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = saveDto.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{auditDto.Msg}"

                });

            // The Modify log records the sum of product Total values, or 0 when that sum is null.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Products.Sum(a => a.Total) ?? 0, BillOperationType.Modify, true);

            var makerProvider = IocManager.Resolve<IBillAuditingActionManager>();
            // Maker audit runs for the bill's maker after verification, whatever the verification
            // result was, as long as it was not Error.
            var makerDto = makerProvider.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });

            // The Pass log is written only when verification and maker audit both succeed and the
            // maker status is AuditedPass.
            if (auditDto.IsSuccess() && makerDto.IsSuccess() && makerDto.IfAudit == IfAuditStatus.AuditedPass)
            {

                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Products.Sum(a => a.Total) ?? 0, BillOperationType.Pass, true);


                // Draft bills, or an auto-pass setting that is off, skip posting and fall through
                // to the message below.
                if (!input.Draft && Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var savePassDto = SavePass(input);

                    // The posting log entry is written only when SavePass succeeds.
                    if (savePassDto.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Products.Sum(a => a.Total) ?? 0, BillOperationType.AutoPass, false);
                    }
                    // Audit status and bill number are set on the result whatever SavePass
                    // returned.
                    savePassDto.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    savePassDto.Result.BillNumberid = input.BillNumberID;
                    return savePassDto;
                }
            }

            // NotSet is checked first. The "completed" text needs the same conditions as the Pass
            // branch plus a non-draft bill, so reaching it means automatic posting was off;
            // otherwise the bill is reported as submitted.
            string postMsg =
            auditDto.Result(AuditingResult.NotSet) ?
                "\n 单据无需审核！" :
            !input.Draft && auditDto.IsSuccess() && makerDto.IsSuccess() && makerDto.IfAudit == IfAuditStatus.AuditedPass ?
                "\n 单据审核完成！" : "\n 单据已经提交审核！";

            // Returns success with the AuditConfirm type, carrying the verifier's message as
            // metadata.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = saveDto.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithAuditConfirm,
                MetaData = auditDto.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！{postMsg}"

            });
        }


        /// <summary>
        /// 保存自制件入库单
        /// </summary> 
        /// <returns></returns>
        public BillResultOutput Save(SelfMadeReceiveBillIndex_SaveDto input)
        {
            // Saving is handled entirely by savePassProvider.
            return savePassProvider.Save(input);
        }

        /// <summary>
        /// 直接生成对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public SelfMadeReceiveBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            // Only the bill number and type are taken from the input; everything else comes from
            // InitLoadBillDto.
            var tdto = new SelfMadeReceiveBillIndex_LoadBillDto
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType,
            };

            InitLoadBillDto(tdto);

            return tdto;

        }

        /// <summary>
        /// 初始化生成单据传入的DTO
        /// </summary>
        void InitLoadBillDto(SelfMadeReceiveBillIndex_LoadBillDto newDto, bool isGen = false)
        {
            // Maker, date and the draft flag come from the session and the current time, so every
            // new bill starts as a draft owned by the current user.
            newDto.Maker = session.UserId;
            newDto.MakerName = session.UserName();
            newDto.BillDate = DateTime.Now.FormatCN();
            // Defaults to true, and header configuration below overwrites it when that
            // configuration exists.
            newDto.ModifyProductionMaterialQty = true;


            var stype = billAppUtils.GetDefaultStype();
            newDto.SID = stype.SID;
            newDto.SFullName = stype.SFullname;

            // The bill-code request is built only after SID is set, so the default stype's SID is
            // included.
            var askDto = new GetBillCodeEntity();
            askDto.BillType = newDto.BillType;
            askDto.BillNumberID = newDto.BillNumberID;
            askDto.BillDate = newDto.BillDate;
            askDto.SID = newDto.SID;
            newDto.Draft = true;

            // When employees cannot be edited and the user is not an admin, the code is generated
            // with the session user's name and department.
            if (Config.UserConfigSetting.BillEditEmployee == false && !SessionManager.IsAdmin)
            {
                askDto.EFullName = SessionManager.UserName;
                askDto.DFullName = Config.UserInfoSetting.DepartmentName;
            }

            // When isGen is set, the DTO's own employee and department names replace the values
            // chosen above. NewBill leaves isGen false.
            if (isGen)
            {
                askDto.EFullName = newDto.EFullName;
                askDto.DFullName = newDto.DFullName;
            }
            askDto.MakerName = SessionManager.UserName;
            // The bill code is requested after every request field is filled.
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(askDto);
            newDto.GridType = userConfig.Gridtype;

            var _otherInOutType = PublicAppService.GetBillOtherInOutType(newDto.BillType);
            // If the lookup returns a record without these keys, the id becomes 0 and the name
            // becomes empty.
            if (_otherInOutType != null)
            {
                newDto.OtherInOutType = _otherInOutType.GetValue<int>("id", 0);
                newDto.OtherTypeFullName = _otherInOutType.GetValue<string>("fullname", "");
            }
            //获取表头配置项
            var billHeaderDto = PublicAppService.GetBillPhysicalMemory(newDto.BillType, SessionManager.EID);
            // Header settings, when present, override the defaults; their values are converted
            // with Convert.ToBoolean.
            if (billHeaderDto != null)
            {
                newDto.IfTrashInStock = billHeaderDto.IfTrashInStock; // 垃圾入库
                newDto.IsAutoGenerateMaterBill = Convert.ToBoolean(billHeaderDto.IsAutoGenerateMaterBill);//联产品自动生成领料单
                newDto.ModifyProductionMaterialQty = Convert.ToBoolean(billHeaderDto.ModifyProductionMaterialQty);//自动修改领料单已领数量
            }


        }
        #region  ISaveBillAppService


        /// <summary>
        /// Input that is not a self-made receive save DTO, including null, throws a
        /// BillHandleResultException instead of returning an error result.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            var passDto = obj as SelfMadeReceiveBillIndex_SaveDto;
            if (passDto == null)
            {
                var r = new BillHandleResult();
                r.Message = "参数{0}错误。".FormatString("SelfMadeMaterialBillIndexDto");
                r.State = BillHandleState.Exception;
                r.Type = MsgType.WithError;
                throw new BillHandleResultException(r);
            }

            //全部修改
            if (passDto.IsAllModify)
            {
                // For a full modification, the stored bill is reloaded and mapped to a save DTO.
                // It is attached as AllModifyInput, so the provider gets both the stored version
                // and the incoming version.
                var dto = LoadBill(new LoadBillInputDto { BillNumberID = passDto.BillNumberID, BillType = passDto.BillType });

                var saveDto = _mapper.Map<SelfMadeReceiveBillIndex_SaveDto>(dto);

                passDto.AllModifyInput = saveDto;

                return this.savePassProvider.AllModify(passDto);
            }


            return this.savePassProvider.SavePass(passDto);
        }




        #endregion

        #region  IPassBillAppService
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // Posting uses the bill type as an int and the caller's dbContext, so the provider's
            // work runs on the caller's context.
            var input = new TelriDor.Web.Models.PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            input.SID = obj.SID;
            input.Poster = obj.Poster;
            input.PostTime = obj.PostTime;
            return this.savePassProvider.Pass(dbContext, input);
        }


        #endregion
    }
}
