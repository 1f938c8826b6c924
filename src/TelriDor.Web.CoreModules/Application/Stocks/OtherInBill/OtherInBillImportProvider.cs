/*
 * Imports grouped inbound-stock bills from spreadsheet rows. Verify checks each group's detail
 * rows and returns one result per row. SaveExcelData maps each group that passed to a bill entity,
 * fills defaults and derived amounts through PackageModel, saves it through the domain service,
 * and writes one result per detail row into the caller's list. Groups occupy consecutive rows, so
 * a running row index advances by each group's DetailNum whether the group is skipped or saved. A
 * ReturnID of 0 marks success and -2 marks failure. Validation and saving both use the inherited
 * dbContext.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill
{
    [IocServiceNamedAttribute("OtherInBillImportProvider")]
    public class OtherInBillImportProvider : WholeBillImport, ITransientDependency
    {
        /// <summary>
        /// Saves each built bill through ImportBill, which returns the per-group outcome.
        /// </summary>
        private IOtherInBillDomainService domainService;
        /// <summary>
        /// Builds the bill, detail and user-defined entities in MapperModel.
        /// </summary>
        private Galbenia.AutoMappers.ICreateMapper mapper { get; set; }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public OtherInBillImportProvider(IOtherInBillDomainService domainService, ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// Assigns results by index rather than appending, so resultList must already hold at least
        /// as many entries as the total DetailNum. Example: with groups of 2 and 3 rows where the
        /// first has ErrMsg, indexNum jumps to 2 and entries 2, 3 and 4 are written.
        /// </summary>
        public override void SaveExcelData(object data, List<ResultData> resultList)
        {
            int indexNum = 0;
            try
            {
                // If data is not this list type, loadInfo is null, the Count access throws, and
                // the catch below marks rows from index 0 as failed.
                List<WholeIndexModelOther> loadInfo = data as List<WholeIndexModelOther>;
                for (int i = 0; i < loadInfo.Count; i++)
                {
                    // A group that failed Verify keeps its existing results; only the index moves
                    // past its rows.
                    if (!string.IsNullOrEmpty(loadInfo[i].ErrMsg))
                    {
                        indexNum += loadInfo[i].DetailNum;
                        continue;
                    }

                    //整单验证
                    var d1 = MapperModel(loadInfo[i]);
                    PackageModel(d1);
                    // ImportBill's outcome applies to the whole group, so every detail row below
                    // gets the same message and code.
                    var result = domainService.ImportBill(this.dbContext,d1);

                    string ErrMsg = "导入验证失败!";
                    if (result.IsSuccess())
                    {
                        ErrMsg = "";
                    }
                    else
                    {
                        ErrMsg = result.Msg;
                    }


                    for (int j = 0; j < loadInfo[i].DetailNum; j++)
                    {
                        // RowID records the absolute row position across all groups, not the
                        // position within the group.
                        resultList[indexNum] = new ResultData()
                        {
                            ErrMsg = ErrMsg,
                            ReturnID = (result.IsSuccess() ? 0 : -2),
                            RowID = indexNum
                        };
                        indexNum++;
                    }
                }
            }
            catch (Exception e)
            {
                this.Logger.Error(e.Message);
                // Any exception marks the rows not yet handled as failed; rows whose groups were
                // already processed keep their results.
                for (int i = indexNum; i < resultList.Count; i++)
                {
                    resultList[i].ErrMsg = e.Message;
                    resultList[i].ReturnID = -2;
                }
            }
        }

        /// <summary>
        /// Stamps header defaults that make the bill a draft awaiting audit, numbers the rows,
        /// converts entered unit values to base-unit values, and then recomputes the header totals.
        /// A null bill is left untouched.
        /// </summary>
        public void PackageModel(OtherInBillEntity bill)
        {
            if (bill == null)
            {
                return;
            }
            bill.BillNumberId = -1;
            bill.BillType = BillType.OTHERINBILLL_VCHTYPE;
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;

            int i = 0;
            foreach (var item in bill.Details)
            {
                item.__RowIndex = i;
                //未录入单价导入时需要处理，否则会审核不通过
                item.Price = (item.MPrice / item.MUnitRate).ToPrice();
                item.Qty = (item.MQty * item.MUnitRate).ToQty();
                item.Total = (item.MQty * item.MPrice).ToTotal();
              
                item.MUnitMsg = "";
                item.FloatUnitMsg = "";
                // A zero float unit id is stored as -1.
                item.FloatUID = (item.FloatUID == 0 ? -1 : item.FloatUID);
                // Recomputes the rate only when Qty, FloatQty and the existing rate are all
                // nonzero. Example: Qty 12 and FloatQty 4 give a rate of 3. This must run before
                // the next line, which reads the new rate.
                item.FloatUnitRate = item.Qty == 0 || item.FloatQty == 0 || item.FloatUnitRate == 0
                    ? item.FloatUnitRate : (item.Qty / item.FloatQty).ToPercentage();
                // Fills FloatQty from the rate only when it is zero and the rate is nonzero.
                // Example: Qty 12 and rate 3 give 4.
                item.FloatQty = (item.FloatUnitRate != 0 && item.FloatQty == 0)
                    ? (item.Qty / item.FloatUnitRate).ToPercentage() : item.FloatQty;
                i++;
            }

            i = 0;
            foreach (var item in bill.UserDefineDetail)
            {
                item.__RowIndex = i;
                i++;
            }

            //变成自动计算
            bill.TotalMoney = bill.Details.Sum(t => t.Total);
            bill.TotalQty = bill.Details.Sum(t => t.Qty);
        }

        /// <summary>
        /// Appends one result per detail row in group order. The group's 1-based position is passed
        /// as the first constructor argument, so every row of a group shares it.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            List<ResultData> result = new List<ResultData>();
            List<WholeIndexModelOther> loadInfo = data as List<WholeIndexModelOther>;

            int i = 1;
            foreach (var item in loadInfo)
            {
                // This is a separate check and not an else, because CheckBillDetail can set ErrMsg
                // and the test below must see it.
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    CheckBillDetail(item.list, item);
                }
                if (!string.IsNullOrEmpty(item.ErrMsg))
                {
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        // If ErrNum names a row, only that row gets the specific message and the
                        // others get the generic one. If it is null, every row gets the group
                        // message. Example: DetailNum 3 and ErrNum 1 put the detail message on row
                        // 1 only.
                        string errMsg = (item.ErrNum != null ? "导入验证失败!" : item.ErrMsg);
                        if (item.ErrNum != null && j == item.ErrNum)
                        {
                            errMsg = item.ErrMsg;
                        }
                        ResultData res = new ResultData(i, -2, errMsg);
                        result.Add(res);
                    }
                }
                else
                {
                    for (int j = 0; j < item.DetailNum; j++)
                    {
                        result.Add(new ResultData(i, 0, ""));
                    }
                }
                i++;
            }

            return result;
        }


        /// <summary>
        /// Checks every row even after a failure. Each failing check overwrites ErrNum and ErrMsg,
        /// so the group reports the last failing check of the last failing row. It can also change
        /// rows in place by clearing GoodsNumber or FloatQty. PID.Value throws if PID is missing.
        /// </summary>
        public void CheckBillDetail(List<WholeBillModelOther> list, WholeIndexModelOther group)
        {
            int index = 0;
            foreach (var item in list)
            {
                //获取基本信息
                var checkResult = CommonAppValidator.CheckProduceValiGoods(this.dbContext, item.PID.Value, item.ProduceDate,
                    item.GoodsNumber, item.ValidDate, index + 1);
                if (checkResult.HasError())
                {
                    // This one validator message is not fatal: the batch number is blanked and the
                    // row continues.
                    if (checkResult[0].ErrorMessage == "未启用序列号，不允许录入批号！")
                    {
                        item.GoodsNumber = "";
                    }
                    else
                    {
                        group.ErrNum = index;
                        group.ErrMsg = checkResult[0].ErrorMessage;
                    }
                }

                // && binds tighter than ||. The row fails when the price is missing, when it is
                // negative while zero prices are allowed, or when it is zero or negative while
                // they are not.
                if (!item.MPrice.HasValue || item.MPrice < 0 && LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO || item.MPrice <= 0 && !LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO)
                {
                    group.ErrNum = index;
                    group.ErrMsg = LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO ? "单价不能小于0" : "单价不能小于等于0";
                }
                else
                {
                    // Counts decimal places in the price's text against the configured price
                    // precision.
                    int len = DigitConfigSetting.GetRountDigit(DigitType.Price);
                    if (!CheckNumberLength(item.MPrice.ToString(), len))
                    {
                        group.ErrNum = index;
                        group.ErrMsg = "单价小数位数不能超过系统配置" + len + "小数位数，请确认后重试！";
                    }
                }
                if (!item.MQty.HasValue || item.MQty <= 0)
                {
                    group.ErrNum = index;
                    group.ErrMsg = "数量不能小于0";
                }
                else
                {
                    int len = DigitConfigSetting.GetRountDigit(DigitType.Qty);
                    if (!CheckNumberLength(item.MQty.ToString(), len))
                    {
                        group.ErrNum = index;
                        group.ErrMsg = "数量小数位数不能超过系统配置" + len + "小数位数，请确认后重试！";
                    }
                }

                // A float quantity without a float unit is dropped rather than rejected.
                if (!item.FloatUID.HasValue && item.FloatQty.HasValue)
                {
                    item.FloatQty = null;
                }
                else if (item.FloatQty != null)
                {
                    int len = DigitConfigSetting.GetRountDigit(DigitType.Qty);
                    if (!CheckNumberLength(item.FloatQty.ToString(), len))
                    {
                        group.ErrNum = index;
                        group.ErrMsg = "浮动数量小数位数不能超过系统配置" + len + "小数位数，请确认后重试！";
                    }
                }


                index++;
            }
        }

        /// <summary>
        /// Counts the characters after the first '.' in the text. Example: "1.2345" with length 2
        /// gives 4 &gt; 2, so it returns false. Text with no '.', or with '.' at position 0,
        /// returns true.
        /// </summary>
        public bool CheckNumberLength(string value, int length)
        {
            int index = value.IndexOf('.');
            if (index > 0)
            {
                return !(value.Length - index - 1 > length);
            }
            return true;
        }







        /// <summary>
        /// Builds the bill and its user-defined header from the same model, then one detail and one
        /// user-defined detail per source row in the same order. A null model gives null. KID.Value
        /// throws if KID is missing.
        /// </summary>
        protected OtherInBillEntity MapperModel(WholeIndexModelOther model)
        {
            if (model != null)
            {
                var d1 = mapper.Map<OtherInBillEntity>(model, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(OtherInBillEntity));
                });
                UserDefineBillIndexEntity userDefineBillIndexEntity = mapper.Map<UserDefineBillIndexEntity>(model, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(UserDefineBillIndexEntity));
                });
                // The target field name differs from the source, so this value is copied by hand.
                d1.KInID = model.KID.Value;
                List<OtherInBillDetailEntity> details = new List<OtherInBillDetailEntity>();

                foreach (var item in model.list)
                {
                    OtherInBillDetailEntity detail = mapper.Map<OtherInBillDetailEntity>(item, ex =>
                    {
                        ex.CreateAutoAttributeMaps(typeof(OtherInBillDetailEntity));
                    });
                    details.Add(detail);
                }

                List<UserDefineBillDetailEntity> userDefineBillDetailEntities = new List<UserDefineBillDetailEntity>();
                foreach (var item in model.list)
                {
                    UserDefineBillDetailEntity detail = mapper.Map<UserDefineBillDetailEntity>(item, ex =>
                    {
                        ex.CreateAutoAttributeMaps(typeof(UserDefineBillDetailEntity));
                    });
                    userDefineBillDetailEntities.Add(detail);
                }

                if (d1 != null)
                {
                    d1.Details = details;
                    d1.UserDefineDetail = userDefineBillDetailEntities;
                    d1.UserDefineIndex = userDefineBillIndexEntity;
                }
                return d1;
            }
            return null;
        }
    }
}
