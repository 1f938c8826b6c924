/*
 * Classifies bill types by checking them against fixed sets of BillType values, their bill module,
 * or their code configuration string, and builds the bill-type list query from version checks and
 * user settings. Most predicates go through CheckExists, a plain membership test, and some combine
 * others, such as IfDoubleGrid and IfNotBTypeAllBill. IsPosBill and GetBillTypeList query the
 * database: the first through a caller's DbHelper, the second through a context it creates and
 * disposes.
 */
using System;
using System.Text;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.Config
{
    public class BillTypesHelper
    {
        #region 商品加工单类
        /// <summary>
        /// 成品入库单类型
        /// </summary>
        public static bool IfFactBill(BillType type)
        {
            // True for FacProductInto and its Update and Check variants only.
            return type == BillType.FacProductInto || type == BillType.FacProductIntoUpdate || type == BillType.FacProductIntoCheck;
        }
        #endregion


        //共享费用单类型
        public static bool IfSharedFeeBill(BillType billType)
        {
            return CheckExists(billType, new BillType[] { BillType.BUYSHAREFEEBILL_VCHTYPE, BillType.SALESHAREFEEBILL_VCHTYPE });
        }

        /// <summary>
        /// 检查销售POS信息功能是否有效，商品模块，当前用户设置中“手机号码”有内容且“输入密码” 字段有内容，而且登录账户权限限制中【启用POS】为勾选状态
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="dbHelper"></param>
        /// <returns></returns>
        public static Boolean IsPosBill(string userid, DbHelper dbHelper)
        {
            StringBuilder stb = new StringBuilder();
            // count(1) returns one row even when nothing matches, so the scalar is 0 rather than
            // null, and the conversion below does not fail for an unknown user.
            stb.Append(" select count(1) isposbill from loginuser where ispos=1 and iserp=0 and etypeid=@etypeid ");
            // The user id is bound as the etypeid parameter rather than concatenated into the SQL.
            dbHelper.AddParameter("etypeid", userid);

            return Convert.ToInt32(dbHelper.ExecuteScalerSQL(stb.ToString())) > 0;
        }

        /// <summary>
        /// 获取发票标记类型
        /// </summary>
        public static bool IfInvoiceBill(BillType billType)
        {
            return CheckExists(billType, new BillType[] { BillType.InvoiceSign, BillType.InvoiceSignUpdate });
        }

        /// <summary>
        /// 是否为票据类单据 （票据收取 票据转出）
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public static bool IfReceiptBill(BillType billtype)
        {
            return CheckExists(billtype,
                new BillType[] { BillType.ReceiptReceiving, BillType.ReceiptReceivingUpdate });
        }

        /// <summary>
        /// 是否应收应付单据
        /// </summary>
        public static bool IfGatheringPayBill(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.ARBill, BillType.APBill });
        }

        /// <summary>
        /// 获取移动单据
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public static bool IfMoveBill(BillType billType)
        {
            return CheckExists(billType, new BillType[] { BillType.CoreSale, BillType.CorePurchase });
        }

        /// <summary>
        /// 是否销售单据（销售出库 销售退货 销售换货，主表 Bill_SaleIndex）
        /// </summary>
        public static bool IfSaleBill(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.SALE_VCHTYPE, BillType.SALEBACK_VCHTYPE, BillType.SALEGOODS_EXCHANGE_VCHTYPE });
        }

        /// <summary>
        /// 是否组合商品单据（上下两个表体）
        /// </summary>
        public static bool IfCombinationBill(BillType billType)
        {
            // COMBINATION_ORDERBILL_VCHTYPE is also in IfOrderBill, so a combination order answers
            // true to both.
            return CheckExists(billType, new[] { BillType.COMBINATION_SALEBILL_VCHTYPE, BillType.COMBINATION_SALEBACKBILL_VCHTYPE, BillType.COMBINATION_ORDERBILL_VCHTYPE });
        }

        /// <summary>
        /// 是否采购单据（采购入库 采购退货 采购换货，主表 Bill_BuyIndex）
        /// </summary>
        public static bool IfBuyBill(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.BUY_VCHTYPE, BillType.BUYBACK_VCHTYPE, BillType.BUYGOODS_EXCHANGE_VCHTYPE });
        }

        /// <summary>
        /// 是否订单（主表 Bill_OrderIndex）
        /// </summary>
        public static bool IfOrderBill(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.SALEORDER_VCHTYPE, BillType.BUYORDER_VCHTYPE, BillType.COMBINATION_ORDERBILL_VCHTYPE });
        }

        /// <summary>
        /// 是否生产单据（生产类模块 BM_SelfMade 的单据：自制、委外、生产品质）
        /// </summary>
        public static bool IfManufactureBill(BillType billType)
        {
            // Compares the module number GetBillModule returns with BM_SelfMade; any type in that
            // module counts, with no per-type list.
            return billType.GetBillModule() == (int)BillModuleType.BM_SelfMade;
        }

        /// <summary>
        /// 是否双表体单据：入库出库两个表体（拆装、换货），费用分摊单，及有第二个明细表的生产单据（质检单有三个表体，不在其中）
        /// </summary>
        public static bool IfDoubleGrid(BillType billType)
        {
            // True in three cases: the packet or goods-exchange types, a shared-fee bill, or a
            // manufacturing bill that has a second detail table and is not one of the two QC types
            // listed, which If3GridBill handles. For example, a BM_SelfMade type whose
            // GetDetailTable2 result is empty gives false.
            return CheckExists(billType, new[] { BillType.PACKET_VCHTYPE, BillType.SALEGOODS_EXCHANGE_VCHTYPE, BillType.BUYGOODS_EXCHANGE_VCHTYPE })
                || IfSharedFeeBill(billType)
                || (IfManufactureBill(billType) && !string.IsNullOrEmpty(billType.GetDetailTable2())
                    && !CheckExists(billType, new[] { BillType.SELFMADE_QCBILL_VCHTYPE, BillType.SUBCONTRACT_QCBILL_VCHTYPE }));
        }

        /// <summary>
        /// 是否三表体单据：质检单
        /// </summary>
        public static bool If3GridBill(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.BUY_QCBILL_VCHTYPE, BillType.SELFMADE_QCBILL_VCHTYPE, BillType.SUBCONTRACT_QCBILL_VCHTYPE });
        }

        /// <summary>
        /// 往来单位须为客户的单据（销售类模块）
        /// </summary>
        public static bool IfClientBill(BillType billType)
        {
            // Compares the type's module with BM_Sale; IfSupplierBill does the same with BM_Buy,
            // and IfNotBTypeAllBill combines the two with OR.
            return billType.GetBillModule() == (int)BillModuleType.BM_Sale;
        }

        /// <summary>
        /// 往来单位须为供货商的单据（采购类模块）
        /// </summary>
        public static bool IfSupplierBill(BillType billType)
        {
            return billType.GetBillModule() == (int)BillModuleType.BM_Buy;
        }

        /// <summary>
        /// 审核后是否有打印提示: the bill type's print-at-audit setting (UserConfigSetting.BillPrintOrder)
        /// </summary>
        public static bool IsPrintTipRequired(BillType billType)
        {
            return UserConfigSetting.BillPrintOrder(billType);
        }

        /// <summary>
        /// 是否借入借出单据（借入、借入还、借出、借出还）
        /// </summary>
        public static bool IfLendBorrow(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.BORROW_VCHTYPE, BillType.BORROWBACK_VCHTYPE, BillType.LEND_VCHTYPE, BillType.LENDBACK_VCHTYPE });
        }

        /// <summary>
        /// 是否出库单据（库存减少：销售、零售、组合销售、换货、采购退货、报损、调拨、拆装、其它出库、借出、借入还，及成本价校验所列的调整盘点单）
        /// </summary>
        public static bool IfKoutBill(BillType billType)
        {
            // Pure membership test, so a new outbound type has to be added to this array, since
            // nothing here is derived from the module.
            return CheckExists(billType, new[] { BillType.SALE_VCHTYPE, BillType.RETAILSALE_VCHTYPE, BillType.COMBINATION_SALEBILL_VCHTYPE, BillType.SALEGOODS_EXCHANGE_VCHTYPE,
                BillType.BUYBACK_VCHTYPE, BillType.BUYGOODS_EXCHANGE_VCHTYPE, BillType.LOSE_VCHTYPE, BillType.ALLOT_VCHTYPE, BillType.PRICE_ALLOT_VCHTYPE, BillType.PACKET_VCHTYPE,
                BillType.OTHEROUTBILL_VCHTYPE, BillType.LEND_VCHTYPE, BillType.BORROWBACK_VCHTYPE,
                BillType.Grasp_Bill_AdjustMoreMore, BillType.Grasp_Bill_CheckMoreMore, BillType.Grasp_Bill_AdjustSingle });
        }

        /// <summary>
        /// 表头有仓库的单据：编码流水字段里有仓库（K、KIn、KOut）
        /// </summary>
        public static bool IfHaveStock(BillType billType)
        {
            // A null code configuration counts as empty, so the answer is false. "|K" matches any
            // segment starting with K after a pipe, which covers K, KIn and KOut alike.
            return (billType.GetCodeConfig() ?? string.Empty).Contains("|K");
        }

        /// <summary>
        /// 表头有往来单位的单据：编码流水字段里有往来单位（B1 客户、B2 供货商）
        /// </summary>
        public static bool IfHaveBType(BillType billType)
        {
            var codeConfig = billType.GetCodeConfig() ?? string.Empty;
            // Pipes on both sides make this an exact segment match: "|B1|" matches, but a longer
            // segment such as "|B12|", or "|B1" at the very end of the string, does not.
            return codeConfig.Contains("|B1|") || codeConfig.Contains("|B2|");
        }

        /// <summary>
        /// 往来单位须分客户、供货商的单据（未开启“往来单位不分客户供货商”时检查）：销售类与采购类模块
        /// </summary>
        public static bool IfNotBTypeAllBill(BillType billType)
        {
            return IfClientBill(billType) || IfSupplierBill(billType);
        }

        /// <summary>
        /// 过账时检查批次效期的单据：销售出库、零售、销售换货
        /// </summary>
        public static bool IfCheckValidDate(BillType billType)
        {
            return CheckExists(billType, new[] { BillType.SALE_VCHTYPE, BillType.RETAILSALE_VCHTYPE, BillType.SALEGOODS_EXCHANGE_VCHTYPE });
        }

        /// <summary>
        /// 判断是否存在单据类型
        /// </summary>
        /// <param name="chkBillType">检查类型</param>
        /// <param name="arrBillType">类型数组</param>
        /// <returns></returns>
        public static bool CheckExists(BillType chkBillType, BillType[] arrBillType)
        {
            // Linear search with Enumerable.Contains over the given array; an empty array always
            // gives false, and a null array throws ArgumentNullException.
            return arrBillType.Contains(chkBillType);
        }

        /// <summary>
        /// 获取单据类型List
        /// </summary>
        /// <returns></returns>
        public static IHashObjectList GetBillTypeList()
        {
            // The empty string skips the exclusion step in the overload below.
            return GetBillTypeList("");
        }

        public static IHashObjectList GetBillTypeList(string excludebilltypes)
        {
            // With Assets equal to 1, every column is read unchanged; otherwise only six columns
            // are selected and three bill types get fixed BillName values in place of the stored
            // name.
            string strsql = UserConfigSetting.Assets == 1 ? "select * from sys_billname " :
                "select Billtype, case billtype when 84 then '固定资产购买单'  when 85 then '固定资产变卖单' when 78 then '固定资产折旧单' else billname end as BillName,BillModule,BillModuleName,SortId,detailTable from sys_billname";

            if (TelriDor.Web.Core.VersionInfo.IsS6Version() || TelriDor.Web.Core.VersionInfo.IsS9Version())
            {
                // The later filters append " and ...", so they need a WHERE clause to
                // have been added first. If neither version check matches, a neutral
                // WHERE clause is added before those filters.
                strsql = strsql + " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";
            }
            //商贸一代三代
            if (TelriDor.Web.Core.VersionInfo.IsS1OrS3Version())
            {
                // This list repeats the S6/S9 exclusions and adds further types.
                strsql = strsql + " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }

            if (!strsql.Contains(" where "))
                strsql = strsql + " where 1=1";

            //没有开启铺货
            if (!UserConfigSetting.IfSType)
                strsql = strsql + " and billtype not in (187,188)";

            //没有开启核算
            if (UserConfigSetting.Costing != 0)
                strsql = strsql + " and billtype not in (205)";

            //没有开启序列号
            if (!ApplicationSetting.CheckCanSerial())
                strsql = strsql + " and billtype not in (203)";

            //没有发票功能
            if (!UserConfigSetting.IsInvoice)
                strsql = strsql + " and billtype not in (400,401,402,403,404,405)";

            //排除单据
            if (excludebilltypes != "")
            {
                // Only entries that parse as integers reach the SQL: "12, abc,15" trims and parses
                // to 12 and 15, giving " and billtype not in(12,15) ", while an input with no
                // valid numbers adds nothing.
                List<int> excludeIds = new List<int>();
                // A null argument passes the check above, becomes an empty string here, and splits
                // into one empty item that fails to parse, so it adds no filter.
                foreach (string item in (excludebilltypes ?? "").Split(','))
                {
                    int id;
                    if (int.TryParse(item.Trim(), out id))
                        excludeIds.Add(id);
                }
                if (excludeIds.Count > 0)
                    strsql = strsql + " and billtype not in(" + string.Join(",", excludeIds) + ") ";
            }

            // The result is returned from inside the using block, and the context is disposed as
            // the method exits.
            using (var dbc = IocInstance.Resolve<IDbContextFactory>(String.Empty).Create())
            {
                return dbc.Select(strsql);
            }
        }


    }
}
