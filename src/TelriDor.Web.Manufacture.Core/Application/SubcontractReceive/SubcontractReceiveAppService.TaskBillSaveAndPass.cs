/*
 * Builds a subcontract receive bill from a task bill, fills defaults for a new bill, and submits a
 * saved bill for audit, with saving and posting handed to savePassProvider. LoadTaskBill reads the
 * task bill through domainService in its own database context. It then copies user-defined values
 * from the source rows onto each header, material and product row, and resets the IDs so the
 * result reads as a new unsaved receive bill. Auditing maps the save DTO into audit parameters and
 * runs audit verification and then the maker audit, writing operation logs as it goes; when the
 * bill passes it may call SavePass for automatic posting. NewBill takes its defaults from
 * InitLoadBillDto, which draws on the session, the default stype, bill-code generation, the
 * account currency and per-bill-type header settings.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Exceptions;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using SqlSugar;
using System.Linq.Expressions;
using System.Data;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Caches;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// 外发模块的AppService
    /// </summary>
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
        #region 构造函数

        /// <summary>
        /// 加载工序汇报单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public SubcontractReceiveBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, string ProductDetailID)
        {
            // The context is disposed when the block ends, after the domain service and every
            // user-defined binding call below have finished.
            using (IDbContext dbcontext = dbFactory.Create())
            {

                try
                {

                    // Wrapping the context lets the domain service's reads share this one
                    // connection.
                    DomainEntityContext domainEntityContext = new DomainEntityContext(dbcontext);
                    SubcontractReceiveBillIndex_LoadBillDto loadData = this.domainService.LoadTaskBill(domainEntityContext, billnumberID, orderID, ProductDetailID);
                    //自定义
                    QueryBillUserDefineDataProvider billUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                    QueryBillUserDefineDetailsDto userDefineMDto;
                    // Header user-defined fields are bound only when a bill number ID is passed;
                    // an empty string skips this step. The values used are those on the loaded
                    // data, not the raw arguments.
                    if (billnumberID != "")
                    {
                        QueryBillSelectorIndexDto userDefineDto = new QueryBillSelectorIndexDto()
                        {
                            BillNumberId = loadData.BillNumberID,
                            BillType = loadData.BillType,
                            DId = loadData.DID,
                            EId = loadData.EID,
                            KId = loadData.KInId,
                            BId = loadData.Bid,
                            DealBId = loadData.DealBid
                        };
                        billUserDefineDataProvider.UserDefineIndexDataBind(userDefineDto, loadData);
                    }

                    // One details query object serves both row kinds: BillNumberId 0 and the
                    // loaded bill type stay fixed, and Ids is replaced before each GetDetailsData
                    // call.
                    userDefineMDto = new QueryBillUserDefineDetailsDto();
                    userDefineMDto.BillNumberId = 0;
                    userDefineMDto.BillType = loadData.BillType;
                    // The check keeps GetDetailsData from being called when there are no material
                    // rows; each row's TaskBillID is cast to int to form the ID list.
                    if (loadData.details.Count > 0)
                    {
                        userDefineMDto.Ids = loadData.details.Select(x => (int)x.TaskBillID).ToList();
                        IList<BillUserDefineEntity> getDatas = billUserDefineDataProvider.GetDetailsData(userDefineMDto);

                        loadData.details.ForEach(item =>
                        {
                            // InOrOut 1 marks the material side, and the binder gets the same
                            // flag. Each row briefly takes its source task bill's ID and bill
                            // number ID so the binder can match it against getDatas. Afterwards
                            // the row is reset to ID 0 and BillNumberID -1, so it is saved as a
                            // new row.
                            item.InOrOut =1;
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            billUserDefineDataProvider.SetUserDefineDetailsDataBinder(getDatas, item,1);
                            item.ID = 0;
                            item.BillNumberID = -1;
                            // Material rows take the header's DealBid after binding.
                            item.DealBid = loadData.DealBid;
                        });
                    }

                    //单据明细
                    if (loadData.products.Count > 0)
                    {
                        userDefineMDto.Ids = loadData.products.Select(x => x.TaskBillID).ToList();
                        IList<BillUserDefineEntity> getDatas = billUserDefineDataProvider.GetDetailsData(userDefineMDto);

                        loadData.products.ForEach(item =>
                        {
                            // Product rows use InOrOut 0. Only rows whose Producttype is 1 receive
                            // user-defined values, but every product row is reset to ID 0 and
                            // BillNumberID -1 afterwards.
                            item.InOrOut = 0;
                            item.ID = item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            if (item.Producttype == 1)
                            {
                                billUserDefineDataProvider.SetUserDefineDetailsDataBinder(getDatas, item, 0);
                            }
                           
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });

                    }


                    // The header is marked as unsaved (-1) and retyped as a subcontract receive
                    // bill, so the caller gets a new receive bill prefilled from the task bill.
                    loadData.BillNumberID = -1;
                    loadData.BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
                    // The grid type falls back to 3 when the user setting is zero or negative. For
                    // example, a Gridtype of 0 gives 3 and a Gridtype of 2 gives 2.
                    loadData.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;


                    return loadData;

                }
                catch (BillHandleResultException bhre)
                {
                    // Both catch blocks pass the exception on to the caller; nothing is handled or
                    // logged here.
                    throw bhre;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 单据提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SubcontractReceiveBillIndex_SaveDto input)
        {
            // A null input, or a bill that has not been saved (BillNumberID 0 or below), returns
            // an error before any audit work begins.
            if (input == null)
            {
                return BillOutput.Error(HttpStatusCode.NoContent, "数据异常：{0}", typeof(SubcontractReceiveBillIndex_SaveDto).Name);
            }
            if (input.BillNumberID <= 0)
            {
                return BillOutput.Error(HttpStatusCode.NoContent, "提交审核的单据必须已经保存");
            }
            // Header totals for the audit come from the rows: product Qty, product Total and
            // product OtherFee sum into the quantity, processing and other-fee totals, and
            // material Qty sums into MaterialTotalQty. For example, products with Qty 3 and 5 give
            // a ProductTotalQty of 8.
            MapperConfiguration mapper = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SubcontractReceiveBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.ProductTotalQty, b => b.MapFrom(src => src.Products.Sum(c => c.Qty)))
                    .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)))
                    .ForMember(a => a.ProcessingTotalMoney, b => b.MapFrom(src => src.Products.Sum(c => c.Total)))
                    .ForMember(a => a.OtherFeesTotalMoney, b => b.MapFrom(src => src.Products.Sum(c => c.OtherFee)));

                configExpression.CreateMap<SubcontractReceiveBill_Material_SaveDto, AuditingReasonDetailsParams>();
            });
            AuditingReasonParams data = mapper.CreateMapper().Map<AuditingReasonParams>(input);
            // Audit detail rows carry only the full name and the grid row index: products go into
            // Details and materials into SourceDetails.
            List<AuditingReasonDetailsParams> extrasRow = new List<AuditingReasonDetailsParams>();
            foreach (var p in input.Products)
            {
                AuditingReasonDetailsParams item = new AuditingReasonDetailsParams();
                item.Fullname = p.FullName;
                item.__RowIndex = p.__RowIndex;
                extrasRow.Add(item);
            }

            List<AuditingReasonDetailsParams> extrasMaterialRow = new List<AuditingReasonDetailsParams>();
            foreach (var p in input.Details)
            {
                AuditingReasonDetailsParams item = new AuditingReasonDetailsParams();
                item.Fullname = p.FullName;
                item.__RowIndex = p.__RowIndex;
                extrasMaterialRow.Add(item);
            }
            data.Details = extrasRow;
            data.SourceDetails = extrasMaterialRow;
            // User-defined header and detail values are copied into the audit parameters so the
            // audit rules can check them as well.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, data.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, data.UserDefineDetail);
            // Verification runs first. An Error result returns at once with a message saying the
            // bill stays a draft, so no log is written and no maker audit takes place.
            AuditingVerifyResult result = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(data);
            if (result.Result(AuditingResult.Error))
            {
                return BillOutput.Error(input.BillNumberID, "编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}",
                    input.BillCode, result.Msg);
            }
          
            // An Add operation log is written for any verification result other than Error; a null
            // material cost total is logged as 0.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0,
    input.BID ?? 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal) ?? 0, BillOperationLog.BillOperationType.Add, true);
            // The maker audit runs against this bill number, type and maker whatever the
            // verification result was, provided it was not Error.
            var makerResult = this.IocManager.Resolve<IBillAuditingActionManager>()
                                   .MakerAudit(new AuditingWayOfMakerParams()
                                   {
                                       BillNumberID = input.BillNumberID,//单据内码
                                       BillType = input.BillType,//单据类别
                                       Maker = input.Maker//单据制单人
                                   });
            if (result.IsSuccess() && makerResult.IsSuccess())
            {
                // The AuditedPass log is written only when verification and maker audit both
                // succeed and the maker audit reports AuditedPass.
                if (makerResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0,
                                                input.BID ?? 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal) ?? 0, BillOperationLog.BillOperationType.AuditedPass, true);

                    // Automatic posting runs only for non-draft bills when the auto-pass limit
                    // setting is on. The SavePass result is returned either way, with its audit
                    // status and bill number set; the AutoPass log is written only when posting
                    // returns WithOk.
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        var passResult = SavePass(input);
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0,
                                                        input.BID ?? 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal) ?? 0, BillOperationLog.BillOperationType.AutoPass, false);
                        }
                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberID;
                        return passResult;
                    }

                }
            }
            // The message depends on the outcome. A NotSet verification gives "no audit needed"; a
            // full pass on a non-draft bill gives "audit complete"; anything else gives
            // "submitted". For example, success plus AuditedPass on a draft bill gives
            // "submitted".
            var resultDesc = result.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : result.IsSuccess() && makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass && !input.Draft ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            return BillOutput.Success(input.BillNumberID, result.Msg, "编号为：{0}的单据保存成功！{1}", input.BillCode, resultDesc);

        }

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SubcontractReceiveBillIndex_SaveDto input)
        {
            // Saving is handed entirely to the shared save/pass provider.
            return savePassProvider.Save(input);
        }

        /// <summary>
        /// 新建单据 
        /// </summary>
        /// <returns></returns>
        public SubcontractReceiveBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            // Only the caller's bill number ID and bill type are kept; InitLoadBillDto fills in
            // everything else.
            SubcontractReceiveBillIndex_LoadBillDto newDto = new SubcontractReceiveBillIndex_LoadBillDto()
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType
            };
            InitLoadBillDto(newDto);
            return newDto;

        }
        /// <summary>
        /// When isGen is true, the currency ID and rate already on the DTO are kept. NewBill uses
        /// the default false.
        /// </summary>
        private void InitLoadBillDto(SubcontractReceiveBillIndex_LoadBillDto newDto, bool isGen = false)
        {
            newDto.Maker = this.session.UserId;
            newDto.MakerName = this.session.UserName();
            // BillDate, SID and BillType must be set before the bill-code entity is built from
            // them, because GetBillCode reads them from that entity.
            newDto.BillDate = DateTime.Now.FormatCN();
            newDto.ModifyProductionMaterialQty = true;
            var sType = this.billAppUtils.GetDefaultStype();
            newDto.SID = sType.SID;
            newDto.SFullName = sType.SFullname;

            GetBillCodeEntity entity = new GetBillCodeEntity();
            entity.BillType = newDto.BillType;
            entity.BillNumberID = newDto.BillNumberID;
            entity.BillDate = newDto.BillDate;
            entity.DealBFullName = newDto.DealBname;
            newDto.Draft = true;
            entity.SID = newDto.SID;
            // Employee and department names go into the bill code only when employees cannot be
            // edited on bills and the current user is not an admin.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                entity.EFullName = SessionManager.UserName;
                entity.DFullName = UserInfoSetting.DepartmentName;
            }
            entity.MakerName = SessionManager.UserName;
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(entity);
            newDto.GridType = userConfig.Gridtype;

            // The first account currency entry supplies the ID and rate, and also SysRow and
            // BasisType, which are set even when isGen is true.
            AcCurrencyDto account = this.billAppUtils.GetAccountCurrency().FirstOrDefault();
            if (!isGen)
            {
                newDto.Cid = account.CID;
                newDto.Rate = account.Rate;
            }
           
            newDto.SysRow = account.SysRow; //	1系统固定行 <> 0 系统非固定行
            newDto.BasisType = account.BasisType; //	计价方式 1折算率 2汇率
            newDto.Draft = true; //保存为草稿

            IHashObject otherType = this.PublicAppService.GetBillOtherInOutType(newDto.BillType);
            // The other in/out type is filled only when one is configured for this bill type.
            if (otherType != null)
            {
                newDto.OtherInOutType = otherType.GetValue<int>("id");
                newDto.OtherTypeFullName = otherType.GetValue<string>("fullname");
            }
            newDto.Tax = UserConfigSetting.Alltaxrate;
            // Header settings for this bill type and employee override the earlier
            // ModifyProductionMaterialQty default of true; if there is no header, true remains.
            BillHeaderDto header = PublicAppService.GetBillPhysicalMemory(newDto.BillType, SessionManager.EID);
            if (header != null)
            {
                newDto.IfTrashInStock = header.IfTrashInStock;
                newDto.IsAutoGenerateMaterBill = Convert.ToBoolean(header.IsAutoGenerateMaterBill);
                newDto.ModifyProductionMaterialQty = Convert.ToBoolean(header.ModifyProductionMaterialQty);
            }
        }

        #region 单据其他操作

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>        
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // The pass entity takes the bill type, number, stype, poster and post time, and
            // posting runs within the caller's database context.
            var input = new PassBillIndexEntity((int)obj.BillType, obj.BillNumberID)
            {
                SID = obj.SID,
                Poster = obj.Poster,
                PostTime = obj.PostTime
            };
            return savePassProvider.Pass(dbContext, input);
        }

        #endregion

        #region 数据编辑验证

        /// <summary>
        /// 是否有共享单据(开票 结算单)
        /// (prompt:请先删除【出库单，费用单】，才能修改【含税总金额】)
        /// 1.出库单
        /// 2.费用单
        /// 3.发票
        /// </summary>

        public void canNotModifyTotalAfterInvoice(SubcontractReceiveBillIndex_SaveDto billData,
                                                  SubcontractReceiveBillIndex_SaveDto entity,
                                                  int makeOutMode,
                                                  string promptbillcode,
                                                  ref string showError)
        {
            // showError is cleared first, so any text it holds afterwards was set by
            // IfInvoiceValidModify.
            showError = string.Empty;
            IfInvoiceValidModify(billData, entity, makeOutMode, promptbillcode, ref showError);
        }
        /// <summary>
        /// 是否有共享单据(收款)
        /// (prompt:请先删除核算单据后才能修改【含税折扣金额】)
        /// </summary>
        public void canNotModifyTotalAfterSettled(SubcontractReceiveBillIndex_SaveDto billData,
                                                  SubcontractReceiveBillIndex_SaveDto entity,
                                                  string promptbillcode,
                                                  ref string showError)
        {
            // As with the invoice check, showError is cleared first, so a non-empty value
            // afterwards comes from ifSettleBillInvalidModify.
            showError = string.Empty;
            ifSettleBillInvalidModify(billData, entity, promptbillcode, ref showError);
        }


        #endregion

        #endregion

    }
}
