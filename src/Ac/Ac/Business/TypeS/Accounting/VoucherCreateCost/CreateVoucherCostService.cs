/*
 * Builds the period-end cost carry-forward vouchers, one for each bill type that has posted bills
 * in the period. CreateVouchers first loads the sid's cost templates (CostType 1) and their
 * account lines. It then deletes the carry-forward vouchers already dated at the period end and
 * walks the bill-type table from GetAllBillName. For each type with matching bills it takes a
 * handler from GetBillImplementation, prepares a voucher header and the template lines keyed by
 * user code, and lets the handler save. Save failures are collected as messages, and the loop goes
 * on to the next type; ExistCostVoucher lets callers check for existing carry-forward vouchers
 * beforehand.
 */
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Vip;
using Ac.Business.Core.Bill;
using Ac.IBusiness.Accounting;
using Ac.IBusiness.Sys;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.S3;
using Ac.Model.Bill;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Produce;
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Stock;
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Buy;
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Sale;

namespace Ac.Business.TypeS.Accounting.VoucherCreateCost
{
    public class CreateVoucherCostService : ICreateVoucherCostService
    {
        /// <summary>
        /// Returns code 200 even when some types fail: data holds one message per failed type and
        /// message summarizes how many there are.
        /// </summary>
        public ObjResult<List<string>> CreateVouchers(Ac_Bas_Period_Dto period)
        {
            // The key is the bill type; Item1 is the index table searched for bills, Item2 the
            // detail table, and Item3 the display name used in failure messages.
            Dictionary<int, Tuple<string, string, string>> efp = GetAllBillName();
            ObjResult<List<string>> result = new ObjResult<List<string>>();
            result.code = 200;
            result.data = new List<string>();
            int sid = LoginUserInfo.Sid;
            // Only templates with CostType 1 for this sid are loaded; each one is matched to a
            // bill type further down.
            var templateIndexList = DbManger.GetList<Ac_Bas_Template_Voucher_Index_Db>(s => s.Sid == sid && s.CostType == 1);

            // Template lines without an account (Aid 0 or less) are dropped, and each remaining
            // line is joined to its account so the account's currency, quantity and check flags
            // travel with it.
            var templateAccountList = DbManger.Queryable<Ac_Bas_Template_Voucher_Item_Db>().LeftJoin<Ac_Bas_Account_Db>((a, b) => a.Aid == b.Id)
                .Where((a, b) => templateIndexList.Select(p => p.Id).ToArray().Contains(a.Mid) && a.Aid > 0)
                .Select((a, b) => new LineConfig()
                {
                    Mid = a.Mid,
                    Aid = a.Aid,
                    Direction = a.Direction,
                    UserCode = a.UserCode,
                    ValidCurrency = b.ValidCurrency,
                    ValidCid = b.ValidCid,
                    CheckStype = b.CheckStype,
                    CheckBtype = b.CheckBtype,
                    CheckDepartment = b.CheckDepartment,
                    CheckEmployee = b.CheckEmployee,
                    CheckPtype = b.CheckPtype,
                    ValidQty = b.ValidQty
                }).ToList();
            int UserId = LoginUserInfo.UserID;
            DateTime now = DateTime.Now;
            int billCount = 0;
            //删除处理
            this.DeleteAllCostVoucher(period);
            foreach (KeyValuePair<int, Tuple<string, string, string>> billKind in efp)
            {
                var existBill = 0;
                // Type 10000 has an empty detail table name and is treated as having bills without
                // a query; every other type needs at least one non-draft, non-red bill dated
                // inside the period for the TOP 1 query to return 1.
                if (billKind.Key == 10000)
                    existBill = 1;
                else existBill = DbManger.Ado.GetInt($"SELECT TOP 1 1  FROM {billKind.Value.Item1}  a WHERE a.BillDate >= '{period.FbeginData.Format("yyyy-MM-dd")}' AND a.BillDate <= '{period.FEndData.Format("yyyy-MM-dd")}' AND a.BillType = {billKind.Key}  AND a.Draft = 0 AND a.RedWord = 0 ");
                if (existBill != 0)
                {
                    // A type without a handler gets null here and is skipped without a message.
                    BaseCostBill bill = this.GetBillImplementation(billKind.Key);
                    if (bill != null)
                    {   //属性设置
                        // A cost template must exist for every type that reaches this point,
                        // because First throws otherwise and ends the whole run; the template
                        // supplies the voucher type and comment.
                        var templateIndex = templateIndexList.First(p => p.BillType == billKind.Key);
                        // The header is dated at the period end, which is the exact date
                        // DeleteAllCostVoucher matches on a later rerun.
                        Ac_Bill_Voucher_Index_Db templateVoucherIndex = new Ac_Bill_Voucher_Index_Db
                        {
                            Type = templateIndex.VoucherType,
                            Comment = templateIndex.Comment,
                            SourceType = 3,  //结转单
                            CreateDate = now,
                            CreateId = UserId,
                            Sid = sid,
                            BillDate = period.FEndData,
                            FYear = period.FYear,
                            FMonth = period.FMonth,
                        };
                        // Each bill type gets its own voucher number, drawn from the header's date
                        // and sid.
                        templateVoucherIndex.VoucherNo = BillCodeService.GetNewVocherNo(new VocherNoCodeDto() { BillDate = templateVoucherIndex.BillDate, Sid = templateVoucherIndex.Sid });
                        templateVoucherIndex.AddFill();
                        Dictionary<string, LineConfig> lineConfigs = new Dictionary<string, LineConfig>();
                        // For type 21 the template lines are picked by position, so their order in
                        // templateAccountList matters: with the setting on, the 2nd and 3rd lines
                        // are used, otherwise only the 1st; ToDictionary throws if the picked
                        // lines share a user code.
                        if (billKind.Key == 21)
                        {
                            bool userGoodsAllotInTranAndCheck= IocManager.Resolve<ISysConfigService>().GetConfigValue("usegoodsallotintranandcheck");
                            IEnumerable<LineConfig> accountboxes = templateAccountList.Where(p => p.Mid == templateIndex.Id);
                            lineConfigs = (userGoodsAllotInTranAndCheck ? accountboxes.Skip(1).Take(2) // 在途调入 + 在途调入已入账
                                : accountboxes.Skip(0).Take(1)) // 库存调入
                                .ToDictionary(s => s.UserCode, s => s);
                        }
                        else
                        {
                            // Other types key their lines by user code; when two lines share a
                            // code, the first one seen is kept.
                            foreach (LineConfig lineConfig in templateAccountList.Where(p => p.Mid == templateIndex.Id))
                            {
                                if (!lineConfigs.ContainsKey(lineConfig.UserCode))
                                {
                                    lineConfigs.Add(lineConfig.UserCode, lineConfig);
                                }
                            }
                        }
                        // Initialization must come before Save: it hands the handler the bill-type
                        // entry, the period, the account lines and the prepared header.
                        bill.Initialization(billKind, period, lineConfigs, templateVoucherIndex);
                        // Save returns empty on success; "-1" is passed over without a message,
                        // and any other text is reported as the failure reason for this type.
                        string saveMessage = bill.Save();
                        if (saveMessage.IsNullOrEmpty())
                        {
                            billCount++;
                        }
                        else
                        {
                            if (saveMessage != "-1")
                            {
                                result.data.Add(string.Format("【{0}】失败原因：{1}", billKind.Value.Item3, saveMessage));
                            }
                        }
                    }
                }              
            }
            // Example: two failed types give a message reporting 2, and with no failures the
            // message is empty.
            result.message = (result.data.Count == 0) ? string.Empty : string.Format("有 {0} 种类型单据转结失败!", result.data.Count);
            return result;
        }

        /// <summary>
        /// 获取存在业务单据
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, Tuple<string, string, string>> GetAllBillName()
        {
            // Each type listed here also needs a case in GetBillImplementation and a cost
            // template; the whole tuple is passed to the handler through Initialization.
            Dictionary<int, Tuple<string, string, string>> dictionary = new Dictionary<int, Tuple<string, string, string>>
            {
                {
                    10000,
                    new Tuple<string, string, string>("Main_InOutStockTable", "", "调拨验收单")
                },
                {
                    305,
                    new Tuple<string, string, string>("Bill_RetailIndex", "Main_InOutStockTable", "零售单")
                },
                {
                    215,
                    new Tuple<string, string, string>("Bill_RetailIndex", "Main_InOutStockTable", "零售退货单")
                },
                {
                    11,
                    new Tuple<string, string, string>("Bill_SaleIndex", "Main_InOutStockTable", "销售出库单")
                },
                {
                    45,
                    new Tuple<string, string, string>("Bill_SaleIndex", "Main_InOutStockTable", "销售退货单")
                },
                {
                    160,
                    new Tuple<string, string, string>("Bill_SaleIndex", "Main_InOutStockTable", "销售换货单")
                },
                {
                    6,
                    new Tuple<string, string, string>("Bill_BuyIndex", "Main_InOutStockTable", "采购退货单")
                },
                {
                    161,
                    new Tuple<string, string, string>("Bill_BuyIndex", "Main_InOutStockTable", "采购换货单")
                },
                {
                    17,
                    new Tuple<string, string, string>("Bill_StockIndex", "Bill_MoveBill", "同价调拨单")
                },
                {
                    21,
                    new Tuple<string, string, string>("Bill_StockIndex", "Bill_MovebjBill", "变价调拨单")
                },
                {
                    202,
                    new Tuple<string, string, string>("Bill_StockIndex", "Main_InOutStockTable", "其他出库单")
                },
                {
                    9,
                    new Tuple<string, string, string>("Bill_StockIndex", "Main_InOutStockTable", "报损单")
                },
                { 
                    23, 
                    new Tuple<string, string, string>("Bill_StockIndex", "Bill_AllotBackBill", "调拨退回单") 
                },
                {
                    16,
                    new Tuple<string, string, string>("Bill_StockIndex", "Bill_PacketBill", "组装拆卸单")
                },
                {
                    183,
                    new Tuple<string, string, string>("Bill_VipPointExchangeIndex", "Main_InOutStockTable", "积分兑换单")
                },
                {
                    703,
                    new Tuple<string, string, string>("Bill_SelfMadeIndex", "Bill_SelfMadeMaterialBill", "领料单")
                },
                {
                    704,
                    new Tuple<string, string, string>("Bill_SelfMadeIndex", "Bill_SelfMadeMaterialBackBill", "退料单")
                },
                {
                    705,
                    new Tuple<string, string, string>("Bill_SelfMadeIndex", "Bill_SelfMadeReceiveBill", "完工验收单")
                },
                {
                    711,
                    new Tuple<string, string, string>("Bill_SelfMadeStockIndex", "Main_InOutStockTable_WorkShop", "车间报损单")
                },
                {
                    802,
                    new Tuple<string, string, string>("Bill_SubcontractIndex", "Bill_SubcontractMaterialBill", "委外加工发料单")
                },
                {
                    803,
                    new Tuple<string, string, string>("Bill_SubcontractIndex", "Bill_SubcontractMaterialBackBill", "委外加工退料单")
                },
                {
                    804,
                    new Tuple<string, string, string>("Bill_SubcontractIndex", "Bill_SubcontractReceiveBill", "委外完工验收单")
                },
                {
                    805,
                    new Tuple<string, string, string>("Bill_SubcontractIndex", "Bill_SubcontractBackBill", "委外完工退货单")
                },
                {
                    809,
                    new Tuple<string, string, string>("Bill_SubcontractStockIndex", "Bill_SubcontractLossBill", "委外加工报损单")
                }
            };
            // Entries are removed in place before the map is returned, so callers only see the
            // filtered set.
            BillTypeFilter(dictionary);
            return dictionary;
        }

        private void BillTypeFilter(Dictionary<int, Tuple<string, string, string>> billNamesDic)
        {
            var data = DbManger.Queryable<S3_Sys_SysData>().Where(p => p.SubName == "Version").First();
            if (data?.SubValue == "6.2.0.0")
            {
                billNamesDic.Remove(711);
                billNamesDic.Remove(809);
            }

            var userGoodsAllotInTranAndCheck = IocManager.Resolve<ISysConfigService>().GetConfigValue("usegoodsallotintranandcheck");
            // With this setting off, types 10000, 23 and 17 are dropped; the same setting also
            // decides which template lines type 21 uses in CreateVouchers.
            if(!userGoodsAllotInTranAndCheck)
            {
                billNamesDic.Remove(10000);
                billNamesDic.Remove(23);
                billNamesDic.Remove(17);
            }
        }
        /// <summary>
        /// 计算业务单据的操作类
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private BaseCostBill GetBillImplementation(int billType)
        {
            // A plain lookup from bill type to a new handler object; each call returns a fresh
            // instance.
            if (billType == 305)
            {
                return new RetailBill();
            }
            if (billType == 215)
            {
                return new RetailBackBill();
            }
            if (billType == 11)
            {
                return new SaleOutStockBill();
            }
            // Two of the cases compare against enum members rather than literal numbers.
            if (billType == (int)Ac.Model.Enum.Bill.BillType.销售退货单)
            {
                return new SaleBackBill();
            }
            if (billType == 160)
            {
                return new SaleGoodsExchangeBill();
            }
            if (billType == (int)Ac.Model.Enum.Bill.BillType.采购退货单)
            {
                return new BuyBackBill();
            }
            if (billType == 161)
            {
                return new BuyGoodsExchangeBill();
            }
            if (billType == 17)
            {
                return new SameAllotBill();
            }
            if (billType == 21)
            {
                return new DifferentAllotBill();
            }               
            if (billType == 23)
            {
                return new AllotBackBill();
            }
            if (billType == 202)
            {
                return new OtherOutBill();
            }
            if (billType == 9)
            {
                return new LoseBill();
            }
            if (billType == 16)
            {
                return new PacketBill();
            }
            if (billType == 10000)
            {
                return new AllotAcceptBill();
            }
            if (billType == 183)
            {
                return new PointExchangeBill();
            }
            if (billType == 703)
            {
                return new SelfMadeMaterialBill();
            }
            if (billType == 704)
            {
                return new SelfMadeMaterialBackBill();
            }
            if (billType == 705)
            {
                return new CompletionAcceptBill();
            }
            if (billType == 802)
            {
                return new SubcontractMaterialBill();
            }
            if (billType == 803)
            {
                return new SubcontractMaterialBackBill();
            }
            if (billType == 804)
            {
                return new SubcontractReceiveBill();
            }
            if (billType == 805)
            {
                return new SubcontractBackBill();
            }
            if (billType == 809)
            {
                return new SubcontractLossBill();
            }
            if (billType == 711)
            {
                return new SelfMadeLossBill();
            }
            // Null tells CreateVouchers to skip the type.
            return null;
        }
        /// <summary>
        /// 是否存在转结凭证
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public ObjResult<bool> ExistCostVoucher(Ac_Bas_Period_Dto period)
        {
            // This checks SourceType 3, the marker on the vouchers built and deleted here.
            bool exist = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Any(p => p.Sid == LoginUserInfo.Sid && p.BillDate >= period.FbeginData && p.BillDate <= period.FEndData && p.SourceType == 3);
            // True when any carry-forward voucher of the logged-in sid is dated anywhere in the
            // period, not only at its end.
            return new ObjResult<bool>(exist);
        }

        /// <summary>
        /// Deletes only the vouchers dated exactly at the period end for period.Sid, which is where
        /// CreateVouchers dates the vouchers it makes.
        /// </summary>
        public void DeleteAllCostVoucher(Ac_Bas_Period_Dto period)
        {
            // The ids go into a temp table first so the item and relation deletes can still find
            // them after the index rows are gone; the temp table is dropped in the same batch.
            string sql = $@" SELECT b.Id INTO #TempId FROM  Ac_Bill_Voucher_Index B WHERE  B.Sid = {period.Sid} AND B.BillDate =  '{period.FEndData.Format("yyyy-MM-dd")}' AND B.SourceType = 3 
                                DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId);
                                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId);
                                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId);
                                DROP TABLE #TempId ";
            // All the statements run as one batch through a single command call.
            DbManger.Ado.ExecuteCommand(sql);
        }
    }
}
