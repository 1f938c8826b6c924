/*
 * Validates a purchase order submitted for audit, fills in its derived fields, and gathers stock
 * figures for its lines. Auditing rejects null or unsaved input, then PrepareData rewrites the
 * comment, the settlement accounts, the maker, the money totals and the supplier ID in place. The
 * prepared input is mapped to audit parameters and checked by the audit provider. If the maker's
 * audit status is no-audit-needed or passed, it tries to generate a deposit bill and may auto-post
 * a payment or prepayment bill, appending any failures to the success message instead of failing.
 * The two stock helpers turn order details into PtypeStockDto queries and return the results in a
 * dictionary.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.UserDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{


    /// <summary>
    /// Buy 订价单业务处理
    /// </summary>
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {

        /// <summary>
        /// Builds one stock query covering every line of several orders and returns the results
        /// keyed by keyID. A null or empty order list returns an empty dictionary without calling
        /// the stock service.
        /// </summary>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<BuyOrderBillOutput> dtoList, IDbContext conn)
        {
            if (dtoList == null || dtoList.Count <= 0)
                return new Dictionary<string, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            foreach (BuyOrderBillOutput dto in dtoList)
            {
                var details = dto.Details;
                // An order with no details is skipped; the other orders' lines are still queried.
                if (details == null || details.Count <= 0)
                    continue;

                details.ForEach(item =>
                {
                    var ptypeDto = new PtypeStockDto();
                    ptypeDto.__rowIndex = item.ID;
                    // The composite key is built from the product, bill type, SID, stock, item,
                    // dates, cargo, goods number, units and cost price, so two lines that agree on
                    // all of these produce the same key.
                    ptypeDto.keyID = string.Concat(item.PID, '-', dto.BillType, '-', dto.SID, '-', item.KID, '-', item.ItemID, '-', item.ProduceDate, '-', item.ValidDate, '-', item.CargoID, '-', item.GoodsNumber, item.UID, '-', item.MUID, '-', item.GoodsCostPrice);
                    ptypeDto.PID = item.PID;
                    ptypeDto.BillType = dto.BillType;
                    ptypeDto.SID = dto.SID;
                    ptypeDto.KID = item.KID;
                    ptypeDto.ItemID = item.ItemID;
                    ptypeDto.ProduceDate = item.ProduceDate;
                    ptypeDto.ValidDate = item.ValidDate;
                    ptypeDto.CargoID = item.CargoID;
                    ptypeDto.GoodsNumber = item.GoodsNumber;
                    // A null UID or MUID is sent as 0.
                    ptypeDto.BaseUnitID = item.UID ?? 0;
                    ptypeDto.MUID = item.MUID ?? 0;
                    ptypeDto.GoodsCostPrice = item.GoodsCostPrice;

                    // Only the first line with a given keyID is queried, and later duplicates are
                    // dropped along with their row IDs. Each check scans the whole list, so the
                    // cost grows with the square of the line count.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                    {
                        plist.Add(ptypeDto);
                    }
                });
            }

            // ToDictionary throws if the service returns two entries with the same keyID. Callers
            // find a line's stock by rebuilding the same composite key.
            Dictionary<string, PtypeStockDto> listmap = appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn).ToDictionary(key => key.keyID, keydata => keydata);
            return listmap;
        }


        /// <summary>
        /// 批量获取相关库存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(BuyOrderBillOutput dto)
        {
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();

            var details = dto.Details;
            if (details == null || details.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto ptypeDto = new PtypeStockDto();
                ptypeDto.__rowIndex = item.ID;
                ptypeDto.PID = item.PID;
                ptypeDto.BillType = dto.BillType;
                ptypeDto.SID = dto.SID;
                ptypeDto.KID = item.KID;
                ptypeDto.ItemID = item.ItemID;
                ptypeDto.ProduceDate = item.ProduceDate;
                ptypeDto.ValidDate = item.ValidDate;
                ptypeDto.CargoID = item.CargoID;
                ptypeDto.GoodsNumber = item.GoodsNumber;
                ptypeDto.BaseUnitID = item.UID ?? 0;
                ptypeDto.MUID = item.MUID ?? 0;
                ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(ptypeDto);
            });

            // If two details share an ID, or the service returns duplicate row indexes,
            // ToDictionary throws.
            Dictionary<int, PtypeStockDto> listmap = appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
            return listmap;
        }

        /// <summary>
        /// The input must have at least one detail, because the comment reads Details[0].
        /// DealChecke has to run before Auditing, which passes the resolved Maker to the
        /// maker-audit check.
        /// </summary>
        private void PrepareData(BuyOrderBillInput input)
        {
            //创建备注信息
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);
            //结算账户
            CaculateMultAtype(input);
            //处理制单员
            DealChecke(input);
            //金额计算
            CaculateMoney(input);
            //供应商和供单单位ID要一致
            DealBIDAndDealBID(input);
        }

        //供应商和供单单位ID要一致
        private void DealBIDAndDealBID(BuyOrderBillInput input)
        {
            // The supplier ID is overwritten with DealBID only when third-party payment is off.
            // When it is on, the two IDs may differ.
            if (!UserConfigSetting.UsedThirdPartyPay)
            {
                if (input.BID != input.DealBID)
                {
                    input.BID = input.DealBID;
                }
            }
        }

        /// <summary>
        /// Handles three cases: an empty comment with auto-resume on gets a generated text, a
        /// non-empty comment is returned unchanged, and an empty comment with auto-resume off
        /// becomes string.Empty, so null never comes back.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume) //如果备注为空且自动生成备注
            {
                // For example, dealbname "A", fullname "B" and efullname "C" produce
                // "从【A】购进【B】等：C".
                return string.Format("从【{0}】购进【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        private void CaculateMultAtype(BuyOrderBillInput input)
        {
            // Runs when a multi-account list exists or a single account ID is set. ConvertAtype
            // returns the converted list and reports its total through sumDeposit, which then
            // replaces Deposit. Otherwise Deposit is left as it came. A null CID or Rate is passed
            // as 0.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal sumDeposit = default(decimal);
                input.MultAType = this.PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref sumDeposit);
                input.Deposit = sumDeposit;
            }
        }

        private void DealChecke(BuyOrderBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int id = 0; string name = string.Empty;
                // Maker and MakerName are both replaced with whatever the lookup returns by ref,
                // so the stored name may differ from the one typed in.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref name);
                input.Maker = id;
                input.MakerName = name;
            }
        }

        private void CaculateMoney(BuyOrderBillInput input)
        {
            // PreferenceMoney is derived from NPreferenceMoney through Currency, using CID and
            // Rate with null treated as 0.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            // Header totals are zeroed before the loop, so calling this again recomputes them
            // instead of adding to the old values.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;

            foreach (BuyOrderInputDetail buyOrderInputDetail in input.Details)
            {
                if (buyOrderInputDetail.Qty != null)
                {
                    // Each line value is rounded through ToQty or ToTotal before it is summed, so
                    // the header totals equal the sum of the rounded line values. A null Qty or
                    // total stays null and adds 0, since Convert.ToDecimal turns null into 0.
                    buyOrderInputDetail.Qty = Convert.ToDecimal(buyOrderInputDetail.Qty).ToQty();
                }
                if (buyOrderInputDetail.TaxTotal != null)
                {
                    buyOrderInputDetail.TaxTotal = Convert.ToDecimal(buyOrderInputDetail.TaxTotal).ToTotal();
                }
                if (buyOrderInputDetail.NTaxTotal != null)
                {
                    buyOrderInputDetail.NTaxTotal = Convert.ToDecimal(buyOrderInputDetail.NTaxTotal).ToTotal();
                }
                input.TotalQty += Convert.ToDecimal(buyOrderInputDetail.Qty);
                input.TotalMoney += Convert.ToDecimal(buyOrderInputDetail.TaxTotal);
                input.NTotalMoney += Convert.ToDecimal(buyOrderInputDetail.NTaxTotal);

                if (buyOrderInputDetail.DiscountTotal != null)
                {
                    buyOrderInputDetail.DiscountTotal = Convert.ToDecimal(buyOrderInputDetail.DiscountTotal).ToTotal();
                }
                if (buyOrderInputDetail.NDiscountTotal != null)
                {
                    buyOrderInputDetail.NDiscountTotal = Convert.ToDecimal(buyOrderInputDetail.NDiscountTotal).ToTotal();
                }
                if (buyOrderInputDetail.TaxMoney != null)
                {
                    buyOrderInputDetail.TaxMoney = Convert.ToDecimal(buyOrderInputDetail.TaxMoney).ToTotal();
                }
                if (buyOrderInputDetail.NTaxMoney != null)
                {
                    buyOrderInputDetail.NTaxMoney = Convert.ToDecimal(buyOrderInputDetail.NTaxMoney).ToTotal();
                }

                // Discounts on service lines go to the service discount totals and all other
                // discounts to DiscountMoney. For example, a service line with DiscountTotal 5 and
                // a goods line with 10 give ServiceDiscountMoney 5 and DiscountMoney 10. Tax is
                // summed for every line.
                if (buyOrderInputDetail.IsService)
                {
                    input.ServiceDiscountMoney += (buyOrderInputDetail.DiscountTotal == null ? 0 : Convert.ToDecimal(buyOrderInputDetail.DiscountTotal));
                    input.NServiceDiscountMoney += (buyOrderInputDetail.NDiscountTotal == null ? 0 : Convert.ToDecimal(buyOrderInputDetail.NDiscountTotal));
                }
                else
                {
                    input.DiscountMoney += (buyOrderInputDetail.DiscountTotal == null ? 0 : Convert.ToDecimal(buyOrderInputDetail.DiscountTotal));
                    input.NDiscountMoney += (buyOrderInputDetail.NDiscountTotal == null ? 0 : Convert.ToDecimal(buyOrderInputDetail.NDiscountTotal));
                }

                input.TaxMoney += (buyOrderInputDetail.TaxMoney == null ? 0 : Convert.ToDecimal(buyOrderInputDetail.TaxMoney));
                input.NTaxMoney += (buyOrderInputDetail.NTaxMoney == null ? 0 : Convert.ToDecimal(buyOrderInputDetail.NTaxMoney));
            }
        }

        #region Auditing
        /// <summary>
        /// Returns an error result, without touching data, when the input is null or has not yet
        /// been saved (BillNumberId &lt;= 0).
        /// </summary>
        public BillResultOutput Auditing(BuyOrderBillInput input)
        {

            AuditingReasonParams args;
            if (input == null)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "BuyOrderBillInput")
                });
            if (input.BillNumberId <= 0)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });

            // PrepareData changes the input in place, so the mapped args carry the computed
            // totals, deposit and maker.
            this.PrepareData(input);  //计算数据
            // A new AutoMapper configuration is built on every call. Properties are copied by
            // matching names, including the detail list through the detail map.
            var cfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<BuyOrderBillInput, AuditingReasonParams>();
                configExpression.CreateMap<BuyOrderInputDetail, AuditingReasonDetailsParams>();
            });
            //创建映射
            var mapper = cfg.CreateMapper();
            args = mapper.Map<AuditingReasonParams>(input);
            // User-defined header and detail fields are copied separately through billAppUtils.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, args.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, args.UserDefineDetail);

            var auditingVerifyResult = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(args);

            // On a verification error the result keeps the bill number and reports that the bill
            // stays saved as a draft.
            if (auditingVerifyResult.Result(AuditingResult.Error))
            {//出现异常
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = args.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.Billcode, auditingVerifyResult.Msg)
                });
            }

            StringBuilder sbdepositMsg = new StringBuilder();
            if (auditingVerifyResult.IsSuccess())
            {
                IBillAuditingActionManager action = this.IocManager.Resolve<IBillAuditingActionManager>();
                // Asks the audit manager how this maker's bill is to be audited. This is checked
                // only after verification succeeds.
                MakerAuditResult makerStatus = action.MakerAudit(new AuditingWayOfMakerParams()
                {
                    BillNumberID = input.BillNumberId,
                    BillType = input.Billtype,
                    Maker = input.Maker
                });

                // Deposit handling runs only when no audit is needed or the audit has already
                // passed. Otherwise the bill waits in audit and no deposit bill is made.
                if (makerStatus.IfAudit == IfAuditStatus.NoNeedAudit || makerStatus.IfAudit == IfAuditStatus.AuditedPass) //制单后无需审核
                {
                    sbdepositMsg.AppendLine("");
                    try
                    {
                        // Any exception here is caught below, logged, and added to the message,
                        // and the overall result is still success.
                        BillHandleResult message = BuyOrderBillDomainService.GenerateDepositBill(input.BillNumberId, BillType.BUYORDER_VCHTYPE);

                        if (message.Type == MsgType.WithOk)
                        {
                            sbdepositMsg.AppendLine(string.Format("订金生成关联单据:{0}", message.Message));
                        }

                        // Auto-posting needs a successful deposit result with a positive bill ID
                        // and a non-empty message.
                        if (message.Type == MsgType.WithOk && message.BillNumberid > 0 && !string.IsNullOrEmpty(message.Message))
                        {
                            try
                            {
                                if (UserConfigSetting.AllowAutoPostBuy)
                                {
                                    // With AllowAutoCreatBuyItem 0 and payment permission a
                                    // payment bill is posted. With a nonzero setting and prepay
                                    // permission a prepayment bill is posted. Any other
                                    // combination posts nothing.
                                    if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && LimitSetting.LIMIT_PAY_PASS)
                                    {
                                        BuyOrderBillDomainService.AutoPostPaymentBill(message.BillNumberid);
                                    }
                                    else if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && LimitSetting.LIMIT_PREPAY_PASS)
                                    {
                                        BuyOrderBillDomainService.AutoPostPrePayBill(message.BillNumberid);
                                    }
                                }
                            }
                            catch (BillHandleResultException orderPayE)
                            {
                                sbdepositMsg.AppendLine(string.Format("\n订单生单自动过账失败:{0}", orderPayE.HandleResult.Message));
                            }
                            catch (Exception ex)
                            {
                                string logID = Logger.Error(ex);
                                sbdepositMsg.AppendLine(string.Format("\n订单生单自动过账失败,异常ID:{0}", logID));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string logID = Logger.Error(ex);
                        sbdepositMsg.AppendLine(string.Format("自动生成订金相关单据失败,异常ID:{0}", logID));
                    }
                }
            }

            // A NotSet verification result reports that no audit is needed; any other result
            // reports that the bill was submitted for audit. The verification Msg is returned as
            // MetaData.
            string resultInfo = auditingVerifyResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : "\n 单据已经提交审核！";
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = args.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingVerifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.Billcode) + sbdepositMsg.ToString() + resultInfo
            });
        }
        #endregion
    }
}
