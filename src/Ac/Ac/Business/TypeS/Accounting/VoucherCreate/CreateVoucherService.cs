/*
 * Turns a set of source bills of one bill type into accounting vouchers, or previews them.
 * CreateVouchers first loads the voucher template for the bill type into a line dictionary and a
 * header model, then queries the bills, groups them by the summary key and accounting period, and
 * hands each group to a bill-specific BaseBill implementation whose Save builds the voucher. The
 * per-call inputs, the template and the result are kept in instance fields, so the private helpers
 * read state set earlier in the same call. A failed group adds its bill count to errorCount and a
 * message naming its bill codes to the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.Enum.Voucher;
using Ac.Model.Enum.Bill;
using Ac.Model.System;
using Models;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.IBusiness.Sys;
using Ac.Model.Bill;
using Ac.IBusiness.BasicSet;
using Ac.Business.Core.Bill;

namespace Ac.Business.TypeS.Accounting.VoucherCreate
{
    /// <summary>
    /// Chooses the BaseBill subclass for each numeric bill type and supplies it with the template,
    /// the header and one bill group at a time.
    /// </summary>
    public class CreateVoucherService : ICreateVoucherService
    {
        /// <summary>
        /// Set at the start of every CreateVouchers call and read by the template query, the SQL
        /// builder and GetBillImplementation.
        /// </summary>
        protected int billType;
        protected VoucherSummaryType summaryType;
        /// <summary>
        /// Ids of the last call; successCount derives from its length.
        /// </summary>
        protected long[] billNumberIds;

        /// <summary>
        /// One result object per service instance; each call sets code and replaces data, and
        /// GetVoucherTemplateInfo writes code -1 and a message into it when the template is
        /// missing.
        /// </summary>
        protected ObjResult<List<string>> result = new ObjResult<List<string>>();

        /// <summary>
        /// 凭证模板配置信息字典
        /// </summary>
        protected Dictionary<string, LineConfig> templateItemsDic;

        /// <summary>
        /// Voucher header built from the template; it is passed through ObjectMapper.Mapping for
        /// every group before Initialization.
        /// </summary>
        protected Ac_Bill_Voucher_Index_Db indexModel;

        protected List<Ac_Bill_Voucher_Item_Db> itemModel;

        /// <summary>
        /// Number of bills, not groups, whose voucher failed in the last call, because a failing
        /// group counts all of its bill ids.
        /// </summary>
        public int errorCount;

        /// <summary>
        /// 生成成功的单据数: the bills of the last call less the failed ones
        /// </summary>
        public int successCount => (billNumberIds?.Length ?? 0) - errorCount;

        /// <summary>
        /// Returns code -1 with a message when no template exists, otherwise code 200 with one
        /// failure message per failed group in data; isPreview is forwarded to each bill through
        /// SetVoucherPreview.
        /// </summary>
        public ObjResult<List<string>> CreateVouchers(int billType, VoucherSummaryType summaryType, long[] billNumberId, bool isPreview)
        {
            this.billType = billType;
            this.summaryType = summaryType;
            this.billNumberIds = billNumberId;
            // Cleared here so successCount and the summary message reflect only this call.
            errorCount = 0;
            GetVoucherTemplateInfo();
            // GetVoucherTemplateInfo reports a missing template only through result.code, so it
            // must run before code is set to 200.
            if (result.code == -1)
            {
                return result;
            }

            result.code = 200;
            result.data = new List<string>();

            // 凭证按设置分组
            List<VoucherIndexDto> billDic = GetBillGroup();

            // Financial parameter settings read from the cache and passed unchanged to every bill.
            Ac_Sys_Finacial_Setting _isOpen = Ac.Core.Cache.CacheFinancialParameterSetting.Data;
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            Dictionary<string, Models.Ac_Bas_Account_Dto> _dic2 = new Dictionary<string, Models.Ac_Bas_Account_Dto>();
            // Only bill type 36 summarised by ItemClass or Serial fills the two extra
            // dictionaries; for every other case both stay empty but are still passed to
            // Initialization.
            if ((billType == 36 && (summaryType == VoucherSummaryType.ItemClass || summaryType == VoucherSummaryType.Serial)))
            {
                // When the expensetoar setting is "1", the account with code 1122 is looked up
                // and, if found, stored under key "1122" for the bill implementation.
                _dic = IocManager.Resolve<ISysConfigService>().GetConfigDictionary("expensetoar");
                if (_dic["expensetoar"] == "1")
                {
                    var _account1122 = IocManager.Resolve<IAccountService>().Get("1122", false, true);
                    if (_account1122 != null)
                    {
                        _dic2.Add("1122", _account1122);
                    }
                }
            }


            // Each group produces its own voucher, so one bad group does not stop the others.
            foreach (var item in billDic)
            {
                // A new implementation is created per group, so state from one group's Save does
                // not carry over to the next.
                BaseBill bill = GetBillImplementation();

                bill.Initialization(templateItemsDic, ObjectMapper.Mapping<Ac_Bill_Voucher_Index_Db>(indexModel), item, summaryType, _isOpen, _dic, _dic2);
                bill.SetVoucherPreview(isPreview);
                // A non-empty string from Save means the group failed and is the reason shown to
                // the user.
                string msg = bill.Save();
                if (!string.IsNullOrEmpty(msg))
                {
                    errorCount += item.BillNumberIds.Count();
                    // Example: a group with codes A01 and A02 that fails with reason R adds
                    // "【A01，A02】失败原因：R".
                    result.data.Add(string.Format("【{0}】失败原因：{1}", string.Join("，", item.BillCodes), msg));
                }
            }

            // Empty when every group succeeded; otherwise it reports how many bills succeeded and
            // how many failed, using the length of the requested id array.
            result.message = result.data.Count == 0 ? string.Empty : string.Format("已有 {0} 张单据生成成功，已有 {1} 张单据生成失败!", billNumberId.Length - errorCount, errorCount);
            return result;
        }


        /// <summary>
        /// 获取凭证模板信息
        /// </summary>
        private void GetVoucherTemplateInfo()
        {
            // The template header must match Sid 2, the current bill type and CostType 0; a null
            // result means no template is configured.
            var templateIndex = DbManger.Queryable<Ac_Bas_Template_Voucher_Index_Db>().First(s => s.Sid == 2 && s.BillType == billType && s.CostType == 0);
            if (templateIndex == null)
            {
                result.code = -1;
                result.message = "未找到凭证模板！";
                return;
            }

            // Left-joins the template lines to the account table so each LineConfig carries the
            // line's direction, code and extra data together with the account's currency, quantity
            // and auxiliary check flags; lines with Aid 0 or less are left out.
            var templateItems = DbManger.Queryable<Ac_Bas_Template_Voucher_Item_Db>().LeftJoin<Ac_Bas_Account_Db>((a, b) => a.Aid == b.Id).
                Where((a, b) => a.Mid == templateIndex.Id && a.Aid > 0).
                Select((a, b) => new LineConfig
                {
                    Aid = a.Aid,
                    Direction = a.Direction,
                    UserCode = a.UserCode,
                    OtherData = a.OtherData,
                    ValidCurrency = b.ValidCurrency,
                    ValidCid = b.ValidCid,
                    CheckStype = b.CheckStype,
                    CheckBtype = b.CheckBtype,
                    CheckDepartment = b.CheckDepartment,
                    CheckEmployee = b.CheckEmployee,
                    CheckPtype = b.CheckPtype,
                    ValidQty =  b.ValidQty
                }).ToList();
            if (templateItems == null)
            {
                result.code = -1;
                result.message = "未找到凭证模板明细！";
                return;
            }
            // Header shared by all vouchers of this call: voucher type and comment from the
            // template, ERP push as the source, creator and Sid from the logged-in user.
            indexModel = new Ac_Bill_Voucher_Index_Db()
            {
                Type = templateIndex.VoucherType,
                Comment = templateIndex.Comment ?? "",
                SourceType = (byte)BillSourceType.ERP推单,
                CreateDate = DateTime.Now,
                CreateId = LoginUserInfo.UserID,
                Sid = LoginUserInfo.Sid
            };

            // ToDictionary throws on duplicate keys, so for this type each combination of
            // UserCode, OtherData and Direction must be unique in the template, e.g. key "U_X_1";
            // for other types each UserCode alone must be unique.
            if (billType == 450) // 销售核销单
            {
                this.templateItemsDic = templateItems.ToDictionary(s => string.Format("{0}_{1}_{2}", s.UserCode, s.OtherData, Convert.ToInt32(s.Direction)), s => s);

            }
            else
            {
                this.templateItemsDic = templateItems.ToDictionary(s => s.UserCode, s => s);
            }
        }


        /// <summary>
        /// 获取分组单据
        /// </summary>
        /// <returns></returns>
        private List<VoucherIndexDto> GetBillGroup()
        {
            // ItemClass and BillNumberId summaries keep each bill's own date; other summary types
            // use the end date of the period containing the bill.
            string group = summaryType == VoucherSummaryType.ItemClass || summaryType == VoucherSummaryType.BillNumberId ?
                " , a.BillDate " : " , b.FEndData as BillDate  ";

            // The column named after the enum value becomes the grouping key, e.g. BillNumberId
            // gives "a.BillNumberId as GroupKey", so every bill forms its own group.
            group = group + $" , a.{ summaryType.ToString()} as GroupKey";

            if (summaryType == VoucherSummaryType.ItemClass)
            {
                // ItemClass summaries also read the bill comment, which becomes the voucher header
                // comment.
                group += ", a.Comment ";
            }

            // The inner join to Ac_Bas_Period drops bills whose date lies in no period, and NOT
            // EXISTS drops bills that already have an ERP-push relation row for this bill type;
            // dropped ids produce no group and add nothing to errorCount.
            string sql = $@"SELECT b.FYear ,b.FMonth ,b.FEndData ,
                                                a.BillNumberId , a.BillCode  {group}
                                         FROM {tableIndexDic[billType]}  a JOIN dbo.Ac_Bas_Period b ON a.BillDate BETWEEN b.FbeginData AND b.FEndData
                                         WHERE a.BillNumberId IN ({string.Join(",", billNumberIds)})  AND NOT EXISTS( SELECT TOP 1 1 FROM Ac_Bill_Voucher_Relation vr WHERE vr.SourceType = {(int)BillSourceType.ERP推单} AND vr.BillType = {billType} and vr.BillNumberId = a.BillNumberId)  ";

            // Bills are grouped by summary key and accounting year and month, so bills with the
            // same key in different months go to separate vouchers.
            var billByGroup = DbManger.Ado.SqlQuery<VoucherBillDto>(sql).GroupBy(p => new { p.GroupKey, p.FYear, p.FMonth });
            List<VoucherIndexDto> list = new List<VoucherIndexDto>(billByGroup.Count());

            // 是否是年初建账
            var isOpen = PeriodService.IsAccountOpening(2);
            DateTime accountBeginDate = DateTime.MinValue;
            // The start date of the first used period is read only when the account is not in
            // opening mode and period data exists; otherwise AcStartDate stays DateTime.MinValue.
            if (!isOpen && PeriodService.HasPeriodInfo(2))
            {
                accountBeginDate = PeriodService.GetStartUsingPeroidInfo(2).FbeginData;
            }

            foreach (var p in billByGroup)
            {
                VoucherIndexDto index = new VoucherIndexDto();
                index.GroupKey = p.Key.GroupKey;
                index.FYear = p.Key.FYear;
                index.FMonth = p.Key.FMonth;
                // Marks whether the group's date has been taken, so BillDate comes from the first
                // row of the group.
                bool isFirst = false;
                index.BillType = billType;
                index.summaryType = summaryType;

                // Ids and codes keep the query's row order and stay aligned by position.
                index.BillNumberIds = new List<long>(p.Count());
                index.BillCodes = new List<string>(p.Count());
                foreach (var item in p)
                {
                    if (!isFirst)
                    {
                        index.BillDate = item.BillDate;
                    }
                    index.BillNumberIds.Add(item.BillNumberId);
                    index.BillCodes.Add((item.BillCode));
                    // Each row overwrites IndexComment, so for example two bills with comments "a"
                    // then "b" in one ItemClass group leave "b".
                    if (summaryType == VoucherSummaryType.ItemClass)
                    {
                        index.IndexComment = item.Comment ?? string.Empty;
                    }
                    isFirst = true;
                }
                // Comma-joined id list, e.g. ids 5 and 9 give "5,9".
                index.BillNumberIdStr = string.Join(",", index.BillNumberIds);
                index.IsOpen = isOpen;
                index.AcStartDate = accountBeginDate;
                list.Add(index);
            }

            return list;
        }


        /// <summary>
        /// 根据单据获取其实现类
        /// </summary>
        /// <returns></returns>
        private BaseBill GetBillImplementation()
        {
            // Maps each supported bill type to its implementation class; 181 and 312 share
            // VipChargeBill, and any type not listed returns null.
            if (billType == 215)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale.RetailBackBill();

            }
            else if (billType == 305)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale.RetailBill();

            }
            else if (billType == (int)BillType.销售退货单)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale.SaleBackBill();

            }
            else if (billType == 11)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale.SaleOutStockBill();

            }
            else if (billType == 160)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale.SaleGoodsExchangeBill();

            }
            else if (billType == (int)BillType.采购退货单)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Buy.BuyBackBill();

            }
            else if (billType == 34)
            {
                return new Buy.BuyInStockBill();

            }
            else if (billType == 161)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Buy.BuyGoodsExchangeBill();

            }
            else if (billType == 116)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.ArAddBill();

            }
            else if (billType == 115)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.ArReduceBill();

            }
            else if (billType == 128)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.APAddBill();

            }
            else if (billType == 129)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.ApReduceBill();

            }
            else if (billType == 4)
            {
                return new Pay.PayInBill();

            }
            else if (billType == 66)
            {
                return new Pay.PayOutBill();

            }
            else if (billType == 450)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.ChargeOffBill();

            }
            else if (billType == 189)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.PrePayInBill();

            }
            else if (billType == 190)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay.PrePayOutBill();

            }
            else if (billType == 36)
            {
                return new Cost.FeeBIll();

            }
            else if (billType == 77)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Cost.TransferBill();

            }
            else if (billType == 158)
            {
                return new Cost.MoneyFeeBIll();

            }
            else if (billType == 93)
            {
                return new Cost.OtherIncomeBill();

            }
            else if (billType == 205)
            {
                return new Cost.InStockFeeFtBill();

            }
            else if (billType == 159)
            {
                return new Cost.ItemVoucherBill();

            }
            else if (billType == 57)
            {
                return new Cost.CostPriceBill();

            }
            else if (billType == 181)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Vip.VipChargeBill();

            }
            else if (billType == 312)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Vip.VipChargeBill();
            }
            else if (billType == 706)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.ProduceFeeFtBill();
            }
            else if (billType == 806)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.SubcontractingFeeBill();
            }
            else if (billType == 807)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.SubcontractingFeeFt();
            }
            else if (billType == 805)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.SubcontractBackBill();
            }
            else if (billType == 810)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.SubcontractOverFlowBill();
            }
            else if (billType == 14)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Stock.OverFlowBill();
            }
            else if (billType == 201)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Stock.OtherInBill();
            }
            else if (billType == 804)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.SubcontractReceiveBill();
            }
            else if (billType == 712)
            {
                return new Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce.WorkshopOverflowBill();
            }
            return null;
        }

        /// <summary>
        /// Maps a bill type to the index table queried in GetBillGroup; several types share one
        /// table, and the padding spaces in the names only add whitespace to the SQL text.
        /// </summary>
        Dictionary<int, string> tableIndexDic = new Dictionary<int, string>()
        {
            { 305, "Bill_RetailIndex                        " },
            { 215, "Bill_RetailIndex                        " },
            { 11, "Bill_SaleIndex                          " },
            { 45, "Bill_SaleIndex                          " },
            { 160, "Bill_SaleIndex                          " },
            { 34, "Bill_BuyIndex                           " },
            { 6, "Bill_BuyIndex                           " },
            { 161, "Bill_BuyIndex                           " },

            { 116, "Bill_ARAPIndex                          " },
            { 115, "Bill_ARAPIndex                          " },
            { 128, "Bill_ARAPIndex                          " },
            { 129, "Bill_ARAPIndex                          " },
            { 189, "Bill_ARAPIndex                          " },
            { 190, "Bill_ARAPIndex                          " },
            { 4, "Bill_ARAPIndex                          " },
            { 66, "Bill_ARAPIndex                          " },
            {450, "Bill_ARAPIndex                          " },

            { 36, "Bill_FundIndex                          " },
            { 158, "Bill_FeeIndex                           " },
            { 93, "Bill_FundIndex                          " },

            { 181, "Bill_VIPChargeIndex                     " },
            { 312, "Bill_VIPChargeIndex                     " },
            { 806, "Bill_SubcontractShareFeeIndex           " },

            { 804, "Bill_SubcontractIndex                   " },
            { 805, "Bill_SubcontractIndex                   " },

            { 205, "Bill_SharedFeeIndex                     " },

            { 201, "Bill_StockIndex                         " },
            { 14, "Bill_StockIndex                         " },
            { 57, "Bill_AdjustPriceIndex                   " },
            { 159, "Bill_CredenceIndex                      " },
            { 706, "Bill_SelfMadeShareFeeIndex              " },
            { 712, "Bill_SelfMadeStockIndex                 " },
            { 807, "Bill_SubcontractShareFeeIndex           " },
            { 810, "Bill_SubcontractStockIndex              " },
            { 77, "Bill_FundIndex                          " }
        };


    }
}
