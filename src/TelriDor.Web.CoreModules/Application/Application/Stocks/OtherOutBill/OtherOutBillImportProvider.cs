/*
 * Imports other-out stock bills from spreadsheet data that arrives as a list of bills, each
 * holding its detail rows and a DetailNum row count. Verify checks each bill with CheckBillDetail
 * and returns one ResultData per detail row, in bill order. SaveExcelData expects a resultList
 * shaped like that. It walks the same bills, skips any that carry an ErrMsg, and builds an entity
 * for each remaining bill with MapperModel. PackageModel then fills in derived values, and
 * domainService.ImportBill saves the bill. Both the cost-price queries and the save use the
 * inherited dbContext, and results are matched to rows only by position.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Application.Stocks.OtherOutBill
{
    /// <summary>
    /// Excel导入服务实现
    /// </summary>
    [IocServiceNamed("OtherOutBillImportProvider")]
    public class OtherOutBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// 领域服务
        /// </summary>
        private readonly IOtherOutBillDomainService domainService;

        /// <summary>
        /// 映射服务
        /// </summary>
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// 日志组件
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

 
        /// <summary>
        /// The domain service and mapper are injected; the logger defaults to the shared instance
        /// but is a settable property.
        /// </summary>
        public OtherOutBillImportProvider(
            IOtherOutBillDomainService domainService,
            ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存导入数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="resultList"></param>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            // t is the row cursor across all bills and advances by DetailNum per bill, saved or
            // skipped, so results land where Verify put them; with bills of 2 and 3 details, the
            // first fills positions 0–1 and the second 2–4.
            int t = 0;
            try
            {
                // If data is not this list type, the cast yields null and list.Count throws, so
                // the catch marks every row from 0 as failed.
                List<WholeIndexModelOther> list = (data as List<WholeIndexModelOther>);
                for (int i = 0; i < list.Count; i++)
                {
                    // Bills already flagged during Verify are not saved, and their rows keep
                    // Verify's results.
                    if (string.IsNullOrEmpty(list[i].ErrMsg))
                    {
                        OtherOutBillEntity order = MapperModel(list[i]);

                        //端处理部分逻辑
                        PackageModel(order);

                        ResultInfo result = domainService.ImportBill(this.dbContext, order);//保存导入边库的单据
                        string ErrMsg = "导入验证失败!";
                        // On success the message is empty; on failure it is the message returned
                        // by the domain service.
                        if (result.IsSuccess())
                        {
                            ErrMsg = "";
                        }
                        else
                        {
                            ErrMsg = result.Msg;
                        }
                        // Every detail row of a bill gets the same bill-level result, with
                        // ReturnID 0 for success and -2 for failure as in Verify; RowID becomes
                        // the zero-based position t, replacing the bill number Verify stored.
                        for (int k = 0; k < list[i].DetailNum; k++)
                        {
                            // resultList is indexed, not appended, so it must already hold one
                            // entry per spreadsheet row (as Verify builds it). A count mismatch
                            // throws, and the catch below then marks every row not yet reported as failed.
                            resultList[t] = new ResultData
                            {
                                ErrMsg = ErrMsg,
                                ReturnID = result.IsSuccess() ? 0 : -2,
                                RowID = t
                            };
                            t++;
                        }
                    }
                    else
                    {
                        // A skipped bill still moves the cursor past all of its rows.
                        t += list[i].DetailNum;
                    }
                }
            }
            catch (Exception ex)
            {
                // The same prefixed message that is logged is also copied into each affected row.
                this.Logger.Error("test2:" + ex.Message);
                // Any exception marks every row from the current bill onward as failed; rows of
                // bills handled earlier in the loop keep their results.
                for (int i = t; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = "test2:" + ex.Message;
                    resultList[i].ReturnID = -2;
                }
            }

        }

        /// <summary>
        /// 单据业务复杂数据二次处理（Entity）
        /// </summary>
        public void PackageModel(OtherOutBillEntity bill)
        {
            // A null bill is returned unchanged.
            if (bill == null)
                return;
            #region 明细封装
            //单据
            bill.BillNumberId = -1;
            // These header values are set for every imported bill regardless of spreadsheet
            // content: a draft in the original-draft audit state, made by the session user, with
            // IsImport set and a null RedReason turned into an empty string.
            bill.BillType = TelriDor.Web.Models.BillType.OTHEROUTBILL_VCHTYPE;
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            bill.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
            bill.SID = TelriDor.Web.Config.UserInfoSetting.SID;
            bill.IsImport = true;
            // index numbers the detail rows from 0 into __RowIndex; it is reset below so the
            // user-defined rows are numbered independently from 0.
            int index = 0;
            foreach (var item in bill.Details)
            {
                // Qty is derived as MQty × MUnitRate (2 × 12 = 24) before the cost lookup, because
                // @qty, Total, MPrice and the float fields below all use the base-unit quantity.
                item.__RowIndex = index;

                //将数量转为基本单位数量
                item.Qty = (item.MQty * item.MUnitRate).ToQty();

                //根据成本核算方式进行处理

                SqlDbParameters pra = new SqlDbParameters();
                // The parameters are built for every row but are only used by the function call in
                // the else branch.
                pra.Add("@pid", item.PID);
                pra.Add("@kid", item.KID);
                pra.Add("@qty", item.Qty);

                //进行匹配所有成本核算方式，先进先出，后进先出，加权平均以及插入法涉及取进货时的价格，其他的则按照现存量计算的成本价格来作为该批价格
                if (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3))
                {
                    // With Costing 3, or Costing 4 and the item's own CostingMethod 3, the price
                    // is the item's GoodsCostPrice and no query runs.
                    item.Price = item.GoodsCostPrice;
                }
                else
                {
                    // In every other case the price comes from dbo.F_GetCostingPrice using PID,
                    // KID and the base-unit Qty. A NULL result becomes 0, so that row saves with
                    // zero price and total.
                    IHashObject hashObject = dbContext.SelectFirstRow("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", pra);
                    item.Price = !hashObject.GetValue<decimal?>("costprice").HasValue
                                     ? 0.0m
                                     : hashObject.GetValue<decimal>("costprice");
                }

                // For example, Price 1.5 and Qty 24 give Total 36; with MUnitRate 12, MPrice is
                // 18, which is the price per entered unit.
                item.Total = (item.Qty * item.Price).ToTotal();
                item.MPrice = (item.Price * item.MUnitRate).ToPrice();
                // FloatUnitRate is recomputed as Qty / FloatQty only when Qty, FloatQty and the
                // existing rate are all nonzero; Qty 24 and FloatQty 4 give 6.
                item.FloatUnitRate = item.Qty == 0 || item.FloatQty == 0 || item.FloatUnitRate == 0
                                         ? item.FloatUnitRate
                                         : (item.Qty / item.FloatQty).ToPercentage();
                // This runs after the rate step and fills FloatQty only when it is 0 and a rate
                // exists; Qty 24 with rate 6 gives 4.
                item.FloatQty = item.FloatUnitRate != 0 && item.FloatQty == 0
                                    ? (item.Qty / item.FloatUnitRate).ToPercentage()
                                    : item.FloatQty;
                // The unit message fields are cleared, and a FloatUID of 0 is stored as -1.
                item.MUnitMsg = "";
                    item.FloatUnitMsg = "";
                    item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;
                index++;
            }
            index = 0;
            // These rows come from the same source rows as Details in MapperModel, so both lists
            // have the same count and order.
            foreach (var item in bill.UserDefineDetail)
            {
                item.__RowIndex = index;
                index++;
            }
            // The totals are summed after the loop, so they add up the already-rounded row Total
            // and Qty values.
            bill.TotalMoney = bill.Details.Sum(t => t.Total);
            bill.TotalQty = bill.Details.Sum(t => t.Qty);
            #endregion 明细封装
        }

        /// <summary>
        /// 导入时验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override List<ResultData> Verify(object data)
        {
            // One entry is added per detail row, so the count equals the sum of DetailNum; every
            // row of a bill shares that bill's RowID.
            List<ResultData> resultList = new List<ResultData>();
            List<WholeIndexModelOther> list = (data as List<WholeIndexModelOther>);
            int RowID = 1;//应为在此处定义了此变量，相同错误在整单导入时需要往下叠加公式，所以在此将其进行定义，将以前的错误更改，提示的的行数都正常请注意！
            foreach (WholeIndexModelOther Index in list)
            {
                if (string.IsNullOrEmpty(Index.ErrMsg))//如果源数据没有错误，则检查明细行
                {
                    CheckBillDetail(Index.list, Index);
                }
                if (!string.IsNullOrEmpty(Index.ErrMsg))//如果字段出错则给单据的明细赋值
                {
                    for (int i = 0; i < Index.DetailNum; i++)
                    {
                        // When CheckBillDetail set ErrNum, only that row gets the specific message
                        // and the others get the generic one; with DetailNum 3 and ErrNum 1 the
                        // rows read generic, specific, generic. Without ErrNum, every row gets the
                        // bill's own ErrMsg.
                        string ErrMsg = Index.ErrNum != null ? "导入验证失败!" : Index.ErrMsg;
                        if (Index.ErrNum != null && i == Index.ErrNum)
                        {
                            ErrMsg = Index.ErrMsg;
                        }
                        ResultData result = new ResultData(RowID, -2, ErrMsg);
                        resultList.Add(result);
                    }
                }
                else//如果此行源记录没有错误这顶出错信息为空
                {
                    for (int i = 0; i < Index.DetailNum; i++)
                    {
                        // Rows of a bill without errors are recorded with ReturnID 0 and an empty
                        // message.
                        resultList.Add(new ResultData(RowID, 0, ""));
                    }
                }
                RowID++;
            }
            return resultList;//返回的值需要和导入的excel数据一一对应
        }

        /// <summary>
        /// 验证每行字符
        /// </summary>
        /// <param name="list"></param>
        public void CheckBillDetail(List<WholeBillModelOther> list, WholeIndexModelOther group)
        {
            // rownum is the zero-based index stored in ErrNum, and it is passed to the validator
            // as rownum + 1. The first failing check breaks the loop, so a bill records at most
            // one error. PID.Value throws if PID is null.
            int rownum = 0;
            foreach (WholeBillModelOther Bill in list)
            {
                var validation = CommonAppValidator.CheckProduceValiGoods(dbContext, Bill.PID.Value, Bill.ProduceDate, Bill.GoodsNumber, Bill.ValidDate, rownum + 1);
                if (validation.HasError())
                {
                    //未启用批号时系统会将非空值清除并保存单据
                    if (validation[0].ErrorMessage == "未启用序列号，不允许录入批号！")
                    {
                        // Only this exact first error text is tolerated: the batch number is
                        // cleared and checking continues. Any other validator error ends the
                        // bill's checks.
                        Bill.GoodsNumber = "";
                    }
                    else
                    {
                        group.ErrNum = rownum;//错误的行数，用来将改行的明细和其他不改行的明细进行区分
                        group.ErrMsg = validation[0].ErrorMessage;
                        break;
                    }
                }
                // Zero is rejected as well as null and negative quantities.
                if (Bill.MQty == null || Bill.MQty <= 0)
                {
                    group.ErrNum = rownum;//错误的行数，用来将改行的明细和其他不改行的明细进行区分
                    group.ErrMsg = "数量不能小于0";
                    break;
                }
                // The decimal places are counted in the value's string form; with 2 allowed
                // digits, "1.234" fails.
                if (!CheckNumberLength(Bill.MQty.ToString(), DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty)))
                {
                    group.ErrNum = rownum;//错误的行数，用来将改行的明细和其他不改行的明细进行区分
                    group.ErrMsg = "数量小数位数不能超过系统配置" + DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty) + "小数位数，请确认后重试！";
                    break;
                }
                // A FloatQty without a FloatUID is discarded rather than rejected, so the later
                // mapping sees null.
                if (Bill.FloatUID == null && Bill.FloatQty != null)
                {
                    Bill.FloatQty = null;
                }
                if (Bill.FloatQty != null)
                {
                    if (!CheckNumberLength(Bill.FloatQty.ToString(), DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty)))
                    {
                        group.ErrNum = rownum;//错误的行数，用来将改行的明细和其他不改行的明细进行区分
                        group.ErrMsg = "浮动数量小数位数不能超过系统配置" + DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty) + "小数位数，请确认后重试！";
                        break;
                    }
                }
                // The item check only applies when the IsFreeItem setting is on.
                if (UserConfigSetting.IsFreeItem && Bill.ItemTypeID > 0 && Bill.ItemID <= 0)//如果商品是自由项商品，自由项的id应该大于0
                {
                    group.ErrNum = rownum;//错误的行数，用来将改行的明细和其他不改行的明细进行区分
                    group.ErrMsg = "该商品必须输入正确的自由项";
                    break;
                }
                rownum++;
            }
        }
        /// <summary>
        /// 检验小数位数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool CheckNumberLength(string value, int length)
        {
            // Only characters after the first '.' are counted, and trailing zeros count too. For
            // "12.345" with length 2, the dot is at index 2, and 6 − 3 = 3 > 2 gives false. A
            // value with no dot, or one starting with '.', passes.
            int index = value.IndexOf('.');
            if (index > 0)
            {
                if ((value.Length - (index + 1)) > length)
                    return false;
                return true;
            }
            return true;
        }
        /// <summary>
        /// 实体映射
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        protected OtherOutBillEntity MapperModel(WholeIndexModelOther model)
        {
            // The header is mapped twice, into the bill entity and the user-defined index entity.
            // Each source row is mapped twice, so both detail lists follow model.list in order and
            // length. KID.Value throws if KID is null, and a null model returns null.
            if (model != null)
            {
                var Entity = mapper.Map<TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain.OtherOutBillEntity>(model, ex => ex.CreateAutoAttributeMaps(typeof(TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain.OtherOutBillEntity)));
                var UserDefind = mapper.Map<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>(model, ex => ex.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity)));
                Entity.KOutID = model.KID.Value;
                List<TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain.OtherOutBillDetailEntity> entityList = new List<TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain.OtherOutBillDetailEntity>();
                foreach (WholeBillModelOther Other in model.list)
                {
                    var detailEntity = mapper.Map<TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain.OtherOutBillDetailEntity>(Other, ex => ex.CreateAutoAttributeMaps(typeof(TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain.OtherOutBillDetailEntity)));
                    entityList.Add(detailEntity);
                }
                List<UserDefineBillDetailEntity> UserDefineDetail = new List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                foreach (WholeBillModelOther Other in model.list)
                {
                    var detailEntity = mapper.Map<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>(Other, ex => ex.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity)));

                    UserDefineDetail.Add(detailEntity);
                }
                // The detail lists are attached only when the header mapping produced an entity.
                if (Entity != null)
                {
                    Entity.Details = entityList;
                    Entity.UserDefineDetail = UserDefineDetail;
                    Entity.UserDefineIndex = UserDefind;

                }
                return Entity;
            }
            return null;
        }

    }
}
