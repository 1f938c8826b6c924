/*
 * Validation checks used while saving bills, all throwing through BillHandleResultException or
 * returning flags, and reading data through the shared DbContext and its current transaction. The
 * serial check reads a product's serial settings and compares the serial string, split on the
 * character 'я', with the row quantity and the configured serial length. The receivable helper
 * fills a customer's credit limit and open receivable balance through ref parameters. The other
 * two report whether a posted price adjustment follows a given post time, and whether a given
 * account entry is paired with a currency other than the system base currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.BType;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// Validates one bill row's serial text against product and user settings; rowIndex is
        /// zero-based and is shown as rowIndex + 1 in messages, and returning normally means the
        /// row passed.
        /// </summary>
        public void CheckSeriaDetails(bool isini, bool draft, BillType billtype, long pid, string fullname, string serial, int rowIndex, bool isBaseUid, decimal qty, bool ifCheckSerialCount = false, bool ifCheckKSQty = false, bool inorout = false, bool IsImport = false)
        {
            string prefix = string.Empty;
            // Only these three bill types get an in/out prefix on messages, chosen by inorout; for
            // others the prefix stays empty.
            if (billtype == BillType.Receive || billtype == BillType.Sell || billtype == BillType.Invoice)
            {
                prefix = inorout ? "出库表体：" : "入库表体：";
            }
            var ifSerial = ApplicationSetting.CheckCanSerial();
            // Initial-balance entries skip every serial check, even when the application allows
            // serials.
            if (isini)
                ifSerial = false;

            if (ifSerial)
            {
                // Leading and trailing separators are trimmed so the split yields no empty first
                // or last entry.
                serial = serial.TrimEnd('я');
                serial = serial.TrimStart('я');
                var serials = serial.Split('я');
                bool ifSerialMng = false;
                int serialCount = 0;
                const string sql = "SELECT TOP 1 IfSerial,SerialCount FROM Bas_PType WHERE PID=@PID AND deleted=0";
                var ptypemodel = DbContext.QueryFirstOrDefault(sql, new { PID = pid }, DbContext.Transaction);
                // With no live product row, serial management counts as off and the serial length
                // as 0.
                if (ptypemodel != null)
                {
                    ifSerialMng = (bool)ptypemodel.IfSerial;
                    serialCount = (int)ptypemodel.SerialCount;
                }

                if (ifSerialMng)
                {
                    // && binds tighter than ||, so drafts are checked when draft-save requires
                    // serials and this is not an import, or whenever the bill type is lend/borrow.
                    if (!draft || (draft && (UserConfigSetting.DraftSaveNeedSerial && !IsImport || BillTypesHelper.IfLendBorrow(billtype))))
                    {
                        BillHandleResultException.ThrowError(string.IsNullOrEmpty(serial),
                                                             string.Format(prefix + "单据第 [ {0} ] 行的商品采用了序列号强制管理，请您输入序列号！",
                                                                           rowIndex + 1));
                        BillHandleResultException.ThrowError(billtype != BillType.CreatePak &&
                                                             qty != Convert.ToDecimal(serials.Length),
                                                             string.Format(prefix + "单据第 [ {0} ] 行的商品数量与序列号数量不一致 ，请确认后重试！",
                                                                           rowIndex + 1));
                        // Compares the absolute quantity, so a row of -3 with three serials passes
                        // this check.
                        BillHandleResultException.ThrowError(Math.Abs(qty) != Convert.ToDecimal(serials.Length),
                                                             string.Format(prefix + "单据第 [ {0} ] 行的商品数量与序列号数量不一致 ，请确认后重试！",
                                                                           rowIndex + 1));
                    }

                    // With fixed-length serials joined by one separator, length + 1 divided by
                    // serialCount + 1 gives the serial count: two five-character serials make
                    // length 11, and (11 + 1) / (5 + 1) = 2.
                    BillHandleResultException.ThrowError(billtype != BillType.AdjustPirce && ifCheckSerialCount && !string.IsNullOrEmpty(serial) && serialCount != 0 && Convert.ToDecimal((serial.Length + 1d) / (serialCount + 1)) != Convert.ToDecimal(serials.Length),
                                                             string.Format( prefix + "单据第 [ {0} ] 行商品[{1}]存在序列号长度与设置长度 {2} 不符的情况，请确认后重试！", rowIndex + 1, fullname, serialCount));
                    // Serial-managed products stop here and skip the checks for unmanaged products
                    // below.
                    return;
                }

                // When the user setting is on, any serial on an unmanaged product is rejected.
                if (UserConfigSetting.mngSerial)
                {
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(serial),
                                                         string.Format(prefix + "单据第 [ {0} ] 行的商品没有采用序列号强制管理，不能录入序列号，请确认后重试！",
                                                                       rowIndex + 1));
                    return;
                }

                // Serials are only allowed when the row uses the base unit.
                BillHandleResultException.ThrowError(!isBaseUid && !string.IsNullOrEmpty(serial),
                                                     string.Format(prefix + "单据第 [ {0} ] 行的商品已录入了序列号，必须使用小计量单位，不能换算为大计量单位！",
                                                                   rowIndex + 1));
                BillHandleResultException.ThrowError(ifCheckKSQty && !string.IsNullOrEmpty(serial) && qty < Convert.ToDecimal(serials.Length),
                                                     string.Format(prefix + "单据第 [ {0} ] 行的商品数量小于序列号数量，请确认后重试！",
                                                                   rowIndex + 1));
            }
        }

        /// <summary>
        /// Sets arLimit to the credit for bid/sid, or -1 when there is no row or the credit is
        /// null; sets arapTotal to the open balance, or 0.
        /// </summary>
        public void AchieveARValue(int bid, int sid, ref decimal arapTotal, ref decimal arLimit)
        {
            var vreditModel = DbContext.QueryFirstOrDefault(
                " SELECT ISNULL(Credit, -1) AS arlimit FROM Bas_Btype_Credit WHERE BID = @bid AND SID = @sid",
                new { bid, sid }, DbContext.Transaction);
            if (vreditModel != null)
            {
                arLimit = (decimal)vreditModel.arlimit;
            }
            else
            {
                arLimit = -1;
            }

            var sql = string.Empty;
            // Balance is AR minus AP minus prepaid receipts plus prepaid payments, summed over
            // every matching row; ISNULL on the sum returns 0 when nothing matches.
            sql += " SELECT  ISNULL(SUM(ISNULL(ARTotal, 0) - ISNULL(APTotal, 0) - ISNULL(PreARTotal, 0) ";
            if (UserConfigSetting.ArapTotalStatisticYFZG)
            {
                // The GRIR amount is subtracted only when this user setting is on.
                sql += " - ISNULL(GRIRTotal,0) ";
            }
            sql += " + ISNULL(PreAPTotal, 0)),0) AS araptotal ";
            sql += " FROM Main_BType_ARAPTotal ";
            sql += " WHERE BID = @bid ";
            sql += " AND SID = @sid ";

            vreditModel = null;
            vreditModel = DbContext.QueryFirstOrDefault(sql, new { bid, sid }, DbContext.Transaction);

            if (vreditModel != null)
            {
                arapTotal = (decimal)vreditModel.araptotal;
            }
            else
            {
                arapTotal = 0;
            }
        }

        /// <summary>
        /// Returns true when any non-red, non-draft price adjustment on the bill's index table
        /// matches the item, batch and dates and was posted after PostTime.
        /// </summary>
        public bool HasAdPriceAfterPosted(BillType billtype, long pid, int kid, int sid, int cargoid, string goodsnumber, int itemid, string producedate, string validdate, DateTime PostTime)
        {
            var indexTableName = TelriDor.Web.Config.BillIndexHelper.GetIndexTableName(billtype);
            // A row matches when its KID and CargoID equal the given ones, or when both are 0.
            var sql = string.Format("SELECT 1 FROM Bill_AdPriceBill A INNER JOIN {0} B ON A.BillNumberID=B.BillNumberID AND B.RedWord=0 AND B.Draft=0 WHERE A.PID=@PID AND ((A.KID=@KID AND A.CargoID=@CargoID) OR (A.KID=0 AND A.CargoID=0)) AND A.SID=@SID AND A.GoodsNumber=@GoodsNumber AND A.ItemID=@ItemID AND A.ProduceDate=@producedate AND A.ValidDate=@validdate AND B.Posttime>@PostTime", indexTableName);
            var args = new SqlDbParameters();
            args.Add("@PID", pid);
            args.Add("@KID", kid);
            args.Add("@SID", sid);
            args.Add("@CargoID", cargoid);
            args.Add("@GoodsNumber", goodsnumber);
            args.Add("@ItemID", itemid);
            args.Add("@producedate", producedate);
            args.Add("@validdate", validdate);
            args.Add("@PostTime", PostTime);
            IEnumerable<dynamic> query = DbContext.Query(sql, args);
            if (query == null)
            {
                return false;
            }

            // Any returned row counts; a null result counts as no match.
            return query.Count() > 0;
        }

        /// <summary>
        /// Returns true as soon as an entry has AID 34 while cid differs from the base currency; a
        /// null or empty list gives false.
        /// </summary>
        public bool VipCardIsSysBaseAccount(List<ATypeDetailEntity> multAtype, int cid)
        {
            if (multAtype == null || multAtype.Count <= 0)
            {
                return false;
            }

            var baseCurrency = GetSysBaseAccountCurrency();
            foreach (var item in multAtype)
            {
                if (item.AID == 34 && cid != baseCurrency)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
