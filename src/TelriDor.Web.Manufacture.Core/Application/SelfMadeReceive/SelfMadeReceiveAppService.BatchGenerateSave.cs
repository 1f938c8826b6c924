/*
 * Turns selected source-bill rows into completion receive bills, saves them one by one, can then
 * pass (post) the saved bills, and returns one result row per bill. The public entry builds save
 * DTOs from the input, hands them to the DTO-list overload for coding and saving, and feeds that
 * overload's ids to the pass service and its metadata to the result builder. LoadSelfMadeTaskBill
 * builds a single draft receive bill from one audited production task bill. It checks the task
 * bill's state, maps header fields, loads product and material rows through stored procedures, and
 * links each material to its product row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        public List<GenBillOutputPro> BatchSelfMadeReceiveBillGenerateSave(GenSelfMadeReceiveBillInput input)
        {
            var result = new List<GenBillOutputPro>();
            #region---获取数据
            // The product lookup is built from the input, and the material lookup is built from
            // the product lookup, so these two calls must run in this order.
            var ProductLookUp = GetGenSelfMadeReceiveBillOutputIookup(input);
            var MaterialLoolUp = GetGenSelfMadeReceiveBillMaterialIookup(ProductLookUp);
            #endregion
            var dtoList = new List<SelfMadeReceiveBillIndex_SaveDto>();
            // dtoList starts empty and is passed in to be filled. Nothing is saved when it comes
            // back empty.
            GenSelfMadeReceiveBillInput(input, ProductLookUp, MaterialLoolUp, dtoList);
            if (dtoList.Count <= 0)
            {
                // The failure text lists at most three distinct source bill codes, each wrapped in
                // brackets and followed by a full-width comma.
                string billcode = "单据编号：";
                foreach (string item in input.Details.Select(s => s.BillCode).Distinct().Take(3).ToList())
                {
                    billcode = billcode + "【" + item + "】，";
                }

                // Drops the last character, which is the trailing comma. If Details is empty, the
                // colon of the prefix is dropped instead.
                billcode = billcode.Remove(billcode.Length - 1);
                // This counts detail rows, not distinct codes, so the suffix is added whenever
                // there are more than three rows.
                if (input.Details.Count() > 3)
                {
                    billcode += "等";
                }

                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = billcode + "没有单据明细可生成完工验收单，请重新选择后重试" });
                return result;
            }
            // Bills that fail to save are still reported in the metadata, but only ids of
            // successful saves go on to passing.
            var resultHandle = BatchSelfMadeReceiveBillGenerateSave(dtoList);
            // vchids starts empty and is handed to BatchPass. Whatever ids end up in it are later
            // paired by position with the messages in msgErp.
            var vchids = new List<long>();
            var msgErp = new List<string>();
            // Passing runs only when GenBillIsPass is 1. Any other value leaves both lists empty,
            // so every saved bill reports its code.
            if (input.GenBillIsPass == 1)
            {
                var passinfo = new Models.Bill.BillBatchPassInfoDto();
                var passRepository = IocInstance.Resolve<CoreModules.Application.Common.IPassVchBatch>("");
                // The saved index rows are reread by id and bill type, and become the bill list
                // that the pass call works on.
                var bis = this.GetGenSelfMadeReceiveBillSavedData(resultHandle.BillNumberid, Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
                passinfo.BillInfos = bis.ToList();
                passinfo.IfCheckBillCode = true;
                var output = passRepository.BatchPass(passinfo, 0, vchids);

                if (output.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                {
                    if (output.Result.MetaData != null)
                    {
                        // On an OK result, the metadata replaces msgErp outright. The cast throws
                        // if MetaData is not a List<string>.
                        msgErp = (List<string>)output.Result.MetaData;
                    }
                }
                else
                {
                    // A failed pass adds one message with no bill id. The result builder then
                    // shows it against every saved bill.
                    msgErp.Add(output.Result.Message);
                }
            }

            var outresult = GetGenSelfMadeReceiveBillResult(resultHandle.MetaData, vchids, msgErp);
            // With GenType 0, each source bill (grouped by BillNumberID) that produced no DTO gets
            // its own failure row after the per-bill results.
            if (input.GenType == 0)
            {
                var ids = dtoList.ToLookup(a => a.FromBillNumberID);
                foreach (var d in input.Details.GroupBy(a => a.BillNumberID))
                {
                    if (!ids.Contains(d.Key))
                    {
                        outresult.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "单据编号【" + d.FirstOrDefault().BillCode + "】没有数据可生成完工验收单，请重新选择后重试" });
                    }
                }
            }
            return outresult;

        }

        /// <summary>
        /// Runs the configured value handler over every DTO, then codes and saves each bill that
        /// has detail rows. The batch State is always Success. A failure on any one bill shows only
        /// in that bill's metadata entry.
        /// </summary>
        public BillBatchHandleResult BatchSelfMadeReceiveBillGenerateSave(List<SelfMadeReceiveBillIndex_SaveDto> dtos)
        {
            if (this.Configuration.ValueHandler != null)
            {
                foreach (var billIndex in dtos)
                {
                    Configuration.ValueHandler.HandleObject(new object[] { billIndex });
                }
            }
            // The session EID is read once and passed to every GenerateSave call in the loop.
            var eid = SessionManager.EID;

            List<BatchGenerateMetaData> metaList = new List<BatchGenerateMetaData>();
            List<long> resultbillnumberidList = new List<long>();
            foreach (var dto in dtos)
            {
                // A bill with no detail rows is skipped before a bill code is taken, and the rest
                // of the batch goes on. Bills saved in this loop keep their ids and metadata in
                // the result.
                if (!dto.Details.Any())
                {
                    continue;
                }
                // NeedUpdateCodeSeed is true, so a bill code is requested for each bill before it
                // is saved. A bill whose save then fails still carries the code in its metadata.
                dto.BillCode = this.PublicAppService.GetBillCode(new TelriDor.Web.BillPublicService.Common.Dto.BillCodeDto
                {
                    BillType = dto.BillType,
                    BillDate = dto.BillDate,
                    KFullName = dto.KInFullName,
                    SID = dto.SID,
                    DFullName = dto.DFullName,
                    BillnumberId = 0,
                    MakerName = dto.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = dto.EFullName,
                    EID = dto.EID,
                });

                BatchGenerateMetaData meta = new BatchGenerateMetaData { BillCode = dto.BillCode };

                BillResultOutput outputresult = this.savePassProvider.GenerateSave(dto, eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchGenBill, false);
                // A save counts as done only when State is Success and Type is WithOk. Otherwise
                // only the message is kept, BillNumberID stays at its default, and the id does not
                // reach the pass step.
                if (outputresult.Result.State == BillHandleState.Success && outputresult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                {
                    meta.BillNumberID = outputresult.Result.BillNumberid;
                    resultbillnumberidList.Add(outputresult.Result.BillNumberid);
                }
                else
                {
                    meta.Message = outputresult.Result.Message;
                }
                meta.State = outputresult.Result.State;
                metaList.Add(meta);
            }

            return new BillBatchHandleResult { State = BillHandleState.Success, BillNumberid = resultbillnumberidList, MetaData = metaList };
        }

        /// <summary>
        /// Builds an unsaved draft receive bill from one task bill. It throws when the task bill is
        /// missing, unaudited, stopped or already received, or when no product row qualifies. The
        /// header supplies date, type, id, maker and SID. The task bill supplies EID, DID and
        /// explain.
        /// </summary>
        private SelfMadeReceiveBillIndex_LoadBillDto LoadSelfMadeTaskBill(long billnumberID, BillPublicService.Common.Dto.BillHeaderDto header)
        {
            var dto = new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillType.SELFMADE_TASKBILL_VCHTYPE };
            var taskBillObj = this.IocManager.Resolve<Application.SelfMadeTask.ISelfMadeTaskAppService>();
            var taskBillOutput = taskBillObj.LoadBill(dto);

            if (taskBillOutput.BillNumberID <= 0)
            {
                throw new Exception("单据不存在，生单失败!");
            }
            if (!taskBillOutput.IfAudit)
            {
                throw new Exception("单据未审核，生单失败!");
            }
            if (taskBillOutput.IsStop)
            {
                throw new Exception("任务单已中止，生单失败!");
            }
            if (taskBillOutput.IsReceive)
            {
                throw new Exception("任务单已完工，生单失败!");
            }

            #region 构建实体
            var outputEntity = new SelfMadeReceiveBillIndex_LoadBillDto();
            outputEntity.BillDate = header.BillDate;
            outputEntity.BillType = header.BillType;
            outputEntity.BillNumberID = header.BillNumberId;
            outputEntity.Maker = header.Maker;
            outputEntity.MakerName = header.MakerName;
            outputEntity.ImportType = -888; //调任务单生成
            outputEntity.Draft = true;
            outputEntity.SID = header.SID;
            outputEntity.SFullName = header.SFullName;
            outputEntity.EID = taskBillOutput.EID;
            outputEntity.EFullName = taskBillOutput.EFullName;
            outputEntity.DID = taskBillOutput.DID;
            outputEntity.DFullName = taskBillOutput.DFullName;
            outputEntity.Explain = taskBillOutput.Explain;
            outputEntity.IfGetLastMatr = 0;
            outputEntity.IsNormalCost = 0;
            // InitLoadBillDto runs after the fields above are set and before the user-defined
            // index data is bound onto the same entity.
            this.InitLoadBillDto(outputEntity, false);
            #endregion


            #region---自定义项
            var dataProvider = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDataProvider();
            TelriDor.Web.BillPublicService.UserDefine.QueryBillSelectorIndexDto inputDto = new TelriDor.Web.BillPublicService.UserDefine.QueryBillSelectorIndexDto();
            inputDto.BillNumberId = taskBillOutput.BillNumberID;
            inputDto.BillType = taskBillOutput.BillType;
            inputDto.DId = taskBillOutput.DID;
            inputDto.EId = taskBillOutput.EID;

            dataProvider.UserDefineIndexDataBind(inputDto, outputEntity);

            var initProducts = new List<int>();
            var initDetails = new List<int>();
            var procedureTypeDic = new System.Collections.Generic.Dictionary<int, int>();
            foreach (var item in taskBillOutput.Products)
            {
                //扣除报废品
                if (item.PQType != 1 && item.PQType != 2 && item.ProcedureType == 1 && !item.IsStop && !item.IsReceive)
                {
                    initProducts.Add(item.ID);
                    // Materials join their product through RelativeProductRowID, so a product
                    // brings along every detail row that shares its row id.
                    initDetails.AddRange(taskBillOutput.Details.Where(a => a.RelativeProductRowID == item.RelativeProductRowID).Select(a => a.ID));
                    // Dictionary.Add throws if two qualifying products share an ID.
                    procedureTypeDic.Add(item.ID, item.ProcedureType);
                }

            }

            if (initProducts.Count() <= 0)
            {
                throw new Exception("无可生成完工验收单数据，生单失败！");
            }

            // The stored procedures take the ids as comma-joined strings, for example products 7
            // and 9 give "7,9".
            var productDetailIds = string.Join(",", initProducts); //任务制造产品表体ID
            var detailIds = string.Join(",", initDetails); //任务制造领用表体ID
            var taskBillNumderIds = taskBillOutput.BillNumberID.ToString(); //任务单ID

            using (var dbContext = dbFactory.Create())
            {
                var param = new TelriDor.DbConnection.SqlDbParameters();
                param.Add("@BillNumberID", taskBillNumderIds); //任务单ID
                param.Add("@DetailID", detailIds);
                param.Add("@ProductDetailID", productDetailIds);
                var products = dbContext.Query<SelfMadeReceiveBill_Product_LoadBillDto>("Gp_LoadUpBill_Product_TaskBillDetail", param, null, true, null, CommandType.StoredProcedure).ToList();

                // FillInfo gets the open context, so it runs inside the same using block as both
                // queries.
                FillInfo(dbContext, products);

                outputEntity.products = products;

                var materials = dbContext.Query<SelfMadeReceiveBill_Material_LoadBillDto>("Gp_LoadUpBill_Material_TaskBillDetail", new { DetailIDs = detailIds }, null, true, null, CommandType.StoredProcedure).ToList();
                outputEntity.details = materials;
            }

            var inputDetails = new BillPublicService.UserDefine.QueryBillUserDefineDetailsDto();
            List<long> taskBillIDs = new List<long>();
            inputDetails.BillNumberId = 0;
            inputDetails.BillType = taskBillOutput.BillType;
            // User-defined detail data is requested for the selected product IDs plus each
            // material's TaskBillID. Union drops duplicates, and Convert.ToInt32 throws if an id
            // exceeds the int range. With no materials, Ids is left unset.
            if (outputEntity.details.Count > 0)
            {
                foreach (var m in outputEntity.details)
                {
                    taskBillIDs.Add(m.TaskBillID);
                }
            }
            if (taskBillIDs.Count() > 0)
            {
                inputDetails.Ids = initProducts.Union(taskBillIDs.Select(a => Convert.ToInt32(a))).ToList();
            }
            var getDetails = dataProvider.GetDetailsData(inputDetails);

            #endregion

            #region---默认仓库
            List<BillPublicService.Common.Dto.StockDto> stockResult = null;
            BillPublicService.Common.Dto.StockDto onlyStock = null;
            BillPublicService.Common.Dto.CargoStockDto onlyStockDefaultCargo = null;
            // The stock list is queried only when no loaded product already has a KID.
            if (outputEntity.products.Where(a => a.KID > 0).Count() <= 0)
            {
                stockResult = this.PublicAppService.QueryStock();
            }
            // A default stock applies only when exactly one stock exists. Its default cargo is
            // fetched along with it.
            if (stockResult != null && stockResult.Count == 1)
            {
                onlyStock = stockResult.FirstOrDefault();
                onlyStockDefaultCargo = this.PublicAppService.GetDefaultCargo(onlyStock.Kid);
            }
            #endregion


            // Each distinct TaskBillID gets a row index, starting at 0. For example, product
            // TaskBillIDs 11, 11, 15 get indexes 0, 0, 1, and materials find the same index
            // through TaskProductDetailID.
            int maxRowIndex = -1;
            Dictionary<long, int> map = new Dictionary<long, int>();
            Dictionary<long, SelfMadeReceiveBill_Product_LoadBillDto> map_task = new Dictionary<long, SelfMadeReceiveBill_Product_LoadBillDto>();
            SelfMadeReceiveBill_Product_LoadBillDto mainproduct = null;
            outputEntity.products.ForEach(item =>
            {
                item.InOrOut = 0;
                // ID and BillNumberID hold the task-bill values only while user-defined data is
                // bound. They are then reset to 0 and -1 so the row reads as new.
                item.ID = (int)item.TaskBillID;
                item.BillNumberID = item.TaskBillNumberID;
                var relativeproductrowid = 0;
                if (map.Keys.Contains(item.TaskBillID))
                {
                    relativeproductrowid = map[item.TaskBillID];
                }
                else
                {
                    relativeproductrowid = ++maxRowIndex;
                    map.Add(item.TaskBillID, relativeproductrowid);
                }
                item.RelativeProductRowID = relativeproductrowid;
                //主产品信息
                if (map_task.Keys.Contains(item.TaskBillID))
                {
                    mainproduct = map_task[item.TaskBillID];
                }
                else
                {
                    mainproduct = item;
                    map_task.Add(item.TaskBillID, mainproduct);
                }
                item.MainProductUsercode = mainproduct.UserCode;
                item.MainProductName = mainproduct.FullName;
                item.MainProductPID = mainproduct.PID;
                item.WFullName = mainproduct.WFullName;
                item.WID = mainproduct.WID;
                item.SelfMadeType = mainproduct.SelfMadeType;


                // Only rows with no KID take the single default stock and its cargo.
                if (item.KID <= 0 && onlyStock != null)
                {
                    item.KID = onlyStock.Kid;
                    item.KFullName = onlyStock.Kfullname;
                    item.CargoId = onlyStockDefaultCargo.CargoID;
                    item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                }

                // The bill's inbound stock comes from the first product row, in list order, that
                // ends up with a KID.
                if (item.KID > 0 && outputEntity.KInId <= 0)
                {
                    outputEntity.KInId = item.KID;
                    outputEntity.KInFullName = item.KFullName;
                }

                dataProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                item.BillNumberID = -1;
                item.ID = 0;
                // ProcedureType is overwritten only when the loaded row's TaskBillID matches a
                // selected product ID.
                if (procedureTypeDic.Keys.Contains(item.TaskBillID))
                {
                    item.ProcedureType = procedureTypeDic[item.TaskBillID];
                }

            });
            if (outputEntity.details.Count > 0)
            {
                // Materials are marked as outflow rows (InOrOut 1) and go through the same
                // temporary-id binding as the products.
                outputEntity.details.ForEach(item =>
                {
                    item.InOrOut = 1;
                    item.ID = (int)item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    item.MaterialSource = "调单";
                    // A material whose TaskProductDetailID matches no product keeps the
                    // RelativeProductRowID it was loaded with.
                    if (map.Keys.Contains(item.TaskProductDetailID))
                    {
                        item.RelativeProductRowID = map[item.TaskProductDetailID];
                    }

                    dataProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                    item.ID = 0;
                    item.BillNumberID = -1;
                });
            }

            if (outputEntity.products != null && outputEntity.products.Count > 0)
            {
                // The comment names only the first product, even when the bill holds several.
                outputEntity.Comment = string.Format("由生产任务单【{0}】生成【{1}】完工验收单：{2}", taskBillOutput.BillCode, outputEntity.products.FirstOrDefault().FullName, header.MakerName);
            }

            return outputEntity;
        }

    

        /// <summary>
        /// 批量生成后已保存的单据（过账用）
        /// </summary>
        private IEnumerable<BillBatchPassInfoDetail> GetGenSelfMadeReceiveBillSavedData(IList<long> billNumberIds, BillType billType)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillType", billType);
                parameters.Add("@BillNumberIds", string.Join(",", billNumberIds));
                return db.Query<BillBatchPassInfoDetail>(@"select * from Bill_SelfMadeIndex
where BillNumberID in(select t.a from dbo.f_split(@BillNumberIds,',') t) and BillType=@BillType", parameters, null, true);
            }
        }

        /// <summary>
        /// 批量生成的结果：每张单据一行，过账的错误按单据号对上
        /// </summary>
        private List<GenBillOutputPro> GetGenSelfMadeReceiveBillResult(object metaData, IList<long> errorBillNumberID, IList<string> errorMsg)
        {
            var results = new List<GenBillOutputPro>();
            foreach (var meta in metaData as List<BatchGenerateMetaData>)
            {
                if (!string.IsNullOrWhiteSpace(meta.Message))
                {
                    results.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = meta.Message });
                    continue;
                }
                var index = errorBillNumberID.IndexOf(meta.BillNumberID);
                // A message is matched by position only when an entry exists at that index. When
                // no ids were returned at all, the first message, or null, applies to every bill.
                var message = index != -1 && errorMsg.Count > index ? errorMsg[index] : errorBillNumberID.Count == 0 ? errorMsg.FirstOrDefault() : null;
                results.Add(new GenBillOutputPro { IsOk = true, Result = GenBillOutputStatus.Success, data = string.IsNullOrWhiteSpace(message) ? "生成的完工验收单单据编号为:【" + meta.BillCode + "】" : message });
            }
            return results;
        }
    }
}
