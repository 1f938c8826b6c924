/*
 * Turns selected subcontract source bill rows into completion-acceptance bills, saves them one by
 * one, and can then approve the saved bills as a batch. The public entry builds detail and
 * material lookups from the input and turns them into save DTOs. It hands these to the list
 * overload, which assigns bill codes, saves each DTO and collects per-bill metadata. The entry
 * then optionally runs batch approval on the saved ids and merges save outcomes, approval errors
 * and unmatched source bills into one result list.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Models.Bill;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
        #region 批量生产完工单
        /// <summary>
        /// Returns one entry per outcome; when nothing can be generated it returns a single Fail
        /// entry and never calls save or approval.
        /// </summary>
        public List<GenBillOutputPro> BatchSubcontractReceiveBillGenerateSave(GenSubcontractReceiveBillInput input)
        {
            var result = new List<GenBillOutputPro>();
            var billBatchHandleResult = new BillBatchHandleResult();
            //获取生成完工单参数            
            var productDetailGroup = GetGenSubcontractReceiveBillOutputIookup(input);
            //获取生成识样材料参数            
            var productMaterialDetailGroup = GetGenSubcontractReceiveBillMaterialIookup(productDetailGroup);
            //获取批量保存参数  
            var listSaveDto = new List<SubcontractReceiveBillIndex_SaveDto>();
            // Fills listSaveDto in place from the two lookups; it returns nothing, so the list
            // count is the only sign of what can be generated.
            GenSubcontractReceiveBillInput(input, productDetailGroup, productMaterialDetailGroup, listSaveDto);
            if (listSaveDto.Count <= 0)
            {
                var billocde = "单据编号：";
                foreach (var s in input.Details.Select(s => s.BillCode).Distinct().Take(3).ToList())
                {
                    billocde = $"{billocde}【{s}】，";
                }
                // Drops the trailing full-width comma. For codes A and B the text goes from
                // 单据编号：【A】，【B】， to 单据编号：【A】，【B】.
                billocde = billocde.Remove(billocde.Length - 1);
                // Only the first three codes are listed, and 等 is appended when the detail rows
                // number more than three.
                if (input.Details.Count() > 3)
                {
                    billocde += "等";
                }
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = $"{  billocde}没有单据明细可生成完工验收单，请重新选择后重试" });
                return result;
            }
            //批量保存
            billBatchHandleResult = this.BatchSubcontractReceiveBillGenerateSave(listSaveDto);
            List<long> passBillNumberids = new List<long>();
            List<string> passErrInfos = new List<string>();
            // Approval runs only when GenBillIsPass is exactly 1; any other value leaves
            // passBillNumberids and passErrInfos empty.
            if (input.GenBillIsPass == 1)
            {//批量审核            
                var batchPassInfo = new BillBatchPassInfoDto();
                var generater = IocInstance.Resolve<IPassVchBatch>("");
                // Reloads the just-saved bills by id so the approval works on stored data rather
                // than the in-memory DTOs.
                var billBatchPassInfoDetail = GetGenSubcontractReceiveBillSavedData(billBatchHandleResult.BillNumberid, BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
                batchPassInfo.BillInfos = billBatchPassInfoDetail.ToList();
                batchPassInfo.IfCheckBillCode = true;
                // passBillNumberids is handed over empty and is passed on unchanged to the result
                // builder below.
                var passDtoRt = generater.BatchPass(batchPassInfo, 0, passBillNumberids);
                if (passDtoRt.Result.Type == MsgType.WithOk)
                {
                    if (passDtoRt.Result.MetaData != null)
                    {
                        // With an OK result, any per-bill approval errors come back in MetaData as
                        // a list of strings; a null MetaData means no errors were reported.
                        passErrInfos = (List<string>)passDtoRt.Result.MetaData;  //这里的单据审核可能成功也可能失败  
                    }
                }
                else
                {
                    // A failed batch call yields its single message as the only approval error.
                    passErrInfos.Add(passDtoRt.Result.Message);
                }

            }
            // Save outcomes, approval ids and approval errors are combined here; MetaData is cast
            // to the list type built by the overload.
            var genList = GetGenSubcontractReceiveBillResult((List<BatchGenerateMetaData>)billBatchHandleResult.MetaData, passBillNumberids, passErrInfos);
            // With GenType 0, every selected source bill that produced no save DTO gets its own
            // Fail entry, so it is not silently missing from the results.
            if (input.GenType == 0)
            {
                var saveListGroup = listSaveDto.ToLookup(a => a.FromBillNumberID);

                foreach (var item in input.Details.GroupBy(a => a.BillNumberID))
                {
                    if (!saveListGroup.Contains(item.Key))
                    {
                        genList.Add(new GenBillOutputPro
                        {
                            Result = GenBillOutputStatus.Fail,
                            data = $"单据编号【{item.FirstOrDefault().BillCode}】没有数据可生成完工验收单，请重新选择后重试"
                        });
                    }

                }
            }
            return genList;
        }


        /// <summary>
        /// Reports State Success for the batch even when individual saves fail; callers must read
        /// each BatchGenerateMetaData entry for the real outcome.
        /// </summary>
        public BillBatchHandleResult BatchSubcontractReceiveBillGenerateSave(List<SubcontractReceiveBillIndex_SaveDto> dtos)
        {
            int userID = SessionManager.EID;
            // Every DTO goes through the value handler before any bill code is taken or any save
            // happens.
            if (this.Configuration.ValueHandler != null)
            {
                foreach (var item in dtos)
                {
                    this.Configuration.ValueHandler.HandleObject(item);
                }
            }
            List<BatchGenerateMetaData> generateMetaData = new List<BatchGenerateMetaData>();
            IList<long> passBillNumberids = new List<long>();
            foreach (var dto in dtos)
            {
                // A source bill with no details is skipped before a bill code is taken, so the
                // rest of the batch is still saved and reported in MetaData and BillNumberid.
                if (!dto.Details.Any())
                {
                    continue;
                }
                // A fresh code is requested per DTO with NeedUpdateCodeSeed set, so every
                // generated bill in the batch gets its own code.
                dto.BillCode = PublicAppService.GetBillCode(new BillCodeDto { BillType = dto.BillType, BillDate = dto.BillDate, KFullName = dto.KInFullName, SID = dto.SID, DFullName = dto.DFullName, DealBFullName = dto.DealBName, BillnumberId = 0, MakerName = dto.MakerName, NeedUpdateCodeSeed = true, EFullName = dto.EFullName, EID = dto.EID });

                BatchGenerateMetaData meta = new BatchGenerateMetaData { BillCode = dto.BillCode };
                var saveRes = savePassProvider.GenerateSave(dto, userID, BillOperationType.BatchGenBill, false);
                // A save counts as successful only when both the handle state is Success and the
                // message type is WithOk; otherwise only the message is kept and no id is
                // recorded.
                if (saveRes.Result.State == BillHandleState.Success && saveRes.Result.Type == MsgType.WithOk)
                {
                    meta.BillNumberID = saveRes.Result.BillNumberid;
                    passBillNumberids.Add(saveRes.Result.BillNumberid);
                }
                else
                {
                    meta.Message = saveRes.Result.Message;
                }
                // The state is recorded for failures too, so each attempted DTO has an entry with
                // its code.
                meta.State = saveRes.Result.State;
                generateMetaData.Add(meta);
            }
            return new BillBatchHandleResult { State = BillHandleState.Success, BillNumberid = passBillNumberids, MetaData = generateMetaData };
        }
        #endregion
    }
}
