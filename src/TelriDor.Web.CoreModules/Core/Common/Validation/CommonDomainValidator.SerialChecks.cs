/*
 * Adds bill-row checks and lookups to the validator: serial-number validation for one line item,
 * reading a partner's credit limit and running receivable/payable balance, detecting later posted
 * price-adjustment bills for a stock slot, and testing an account list against the system base
 * currency. Each check queries through IDbContext. The serial and balance queries pass
 * IDbContext.Transaction so they read inside the caller's transaction. Validation failures are
 * reported by passing a condition and a message to BillHandleResultException.ThrowError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.MultipleAccount;
using System.Data.SqlClient;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// Serials arrive as one string with 'я' between entries. Leading and trailing separators
        /// are trimmed before splitting, so the array length is taken as the serial count. An empty
        /// string still splits into one element, which is why the later checks test for an empty
        /// string separately.
        /// </summary>
        public void CheckSeriaDetails(bool isini, bool draft, BillType billtype, int pid, string fullname, string serial, int rowIndex, bool isBaseUid, decimal qty, bool ifCheckSerialCount = false, bool ifCheckKSQty = false, bool inorout = false ,bool IsImport=false)
        {
            // The message prefix is set only for sale orders, buy orders and counterpart-price
            // bills; inorout true selects the outbound label.
            string type = string.Empty;
            if (billtype == BillType.SALEORDER_VCHTYPE || billtype == BillType.BUYORDER_VCHTYPE || billtype == BillType.CounterpartPrice)
            {
                type = inorout ? "出库表体：" : "入库表体：";
            }
            bool ifReview = ApplicationSetting.CheckCanSerial();
            // When isini is true, every serial check below is skipped.
            if (isini) { ifReview = false; }
            serial = serial ?? "";
            if (ifReview)
            {
                serial = serial.TrimEnd(new char[] { 'я' });
                serial = serial.TrimStart(new char[] { 'я' });
                string[] arr = serial.Split(new char[] { 'я' });
                bool ifSerial = false;
                int serialcount = 0;
                string query = "SELECT TOP 1 IfSerial,SerialCount FROM Bas_PType WHERE PID=@PID AND deleted=0";
                // If the product is missing or deleted, ifSerial stays false and the non-serial
                // branch runs.
                var querydata = IDbContext.QueryFirstOrDefault(query, new { PID = pid }, IDbContext.Transaction);
                if (querydata != null)
                {
                    ifSerial = querydata.IfSerial;
                    serialcount = querydata.SerialCount;
                }
                if (ifSerial)
                {
                    //草稿且配置了出入库不校验序列号时不需要验证
                    if (!draft || (draft && (!(!UserConfigSetting.DraftSaveNeedSerial || IsImport) || BillTypesHelper.IfLendBorrow(billtype))))
                    {
                        BillHandleResultException.ThrowError(String.IsNullOrEmpty(serial), string.Format(type + "单据第 [ {0} ] 行的商品采用了序列号强制管理，请您输入序列号！", rowIndex + 1));
                        BillHandleResultException.ThrowError(billtype != BillType.SerialCollection && qty != Convert.ToDecimal(arr.Length), string.Format(type + "单据第 [ {0} ] 行的商品数量与序列号数量不一致 ，请确认后重试！", rowIndex + 1));//序列号集合单据序列号数量和单据数量不一致时，允许超出数量的序列号
                        BillHandleResultException.ThrowError(Math.Abs(qty) != Convert.ToDecimal(arr.Length), string.Format(type + "单据第 [ {0} ] 行的商品数量与序列号数量不一致 ，请确认后重试！", rowIndex + 1));
                    }
                    // Every serial is expected to be exactly serialcount characters long, so n
                    // serials plus n-1 separators give (length+1)/(serialcount+1) = n. For
                    // example, with serialcount 4, "ABCDяEFGH" has length 9, 10/5 = 2 and there
                    // are 2 entries, so it passes; "ABCDEяFGHI" has length 10, 11/5 = 2.2 against
                    // 2 entries, so it fails.
                    BillHandleResultException.ThrowError(((billtype != BillType.ExportDeclaration) && ifCheckSerialCount && !String.IsNullOrEmpty(serial) && serialcount!= 0 && Convert.ToDecimal((serial.Length+1d)/(serialcount + 1))!= Convert.ToDecimal(arr.Length)), string.Format(type + "单据第 [ {0} ] 行商品[{1}]存在序列号长度与设置长度 {2} 不符的情况，请确认后重试！", rowIndex + 1, fullname, serialcount));
                }
                else
                {
                    // With mngSerial on, a product without serial management may not carry serials
                    // at all. Otherwise serials are allowed, but only in the base unit, and, when
                    // ifCheckKSQty is set, only when the quantity is not below the serial count.
                    if (UserConfigSetting.mngSerial)
                    {
                        BillHandleResultException.ThrowError(!String.IsNullOrEmpty(serial), string.Format(type + "单据第 [ {0} ] 行的商品没有采用序列号强制管理，不能录入序列号，请确认后重试！", rowIndex + 1));
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(!isBaseUid && !String.IsNullOrEmpty(serial), string.Format(type + "单据第 [ {0} ] 行的商品已录入了序列号，必须使用小计量单位，不能换算为大计量单位！", rowIndex + 1));
                        BillHandleResultException.ThrowError(!String.IsNullOrEmpty(serial) && ifCheckKSQty && qty < Convert.ToDecimal(arr.Length), string.Format(type + "单据第 [ {0} ] 行的商品数量小于序列号数量，请确认后重试！", rowIndex + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Both results come back through the ref parameters. arLimit is -1 when there is no credit
        /// row or when Credit is null.
        /// </summary>
        public void AchieveARValue(int bid, int sid, ref decimal arapTotal , ref decimal arLimit)
        {
            var qLimit = IDbContext.QueryFirstOrDefault(" SELECT ISNULL(Credit, -1) AS arlimit FROM Bas_Btype_Credit WHERE BID = @bid AND SID = @sid", new
            {
                bid,
                sid
            }, IDbContext.Transaction);
            if (qLimit != null)
                arLimit = (decimal)qLimit.arlimit;
            else
                arLimit = -1;

            var ss = "";
            // The balance is AR - AP - PreAR + PreAP, minus GRIR when ArapTotalStatisticYFZG is
            // set. For example, AR 1000, AP 200, PreAR 100 and PreAP 50 give 750. The outer ISNULL
            // yields 0 when no rows match.
            ss += " SELECT  ISNULL(SUM(ISNULL(ARTotal, 0) - ISNULL(APTotal, 0) - ISNULL(PreARTotal, 0) ";
            if (TelriDor.Web.Config.UserConfigSetting.ArapTotalStatisticYFZG)
            {
                ss += " - ISNULL(GRIRTotal,0) ";
            }
            ss += " + ISNULL(PreAPTotal, 0)),0) AS araptotal ";
            ss += " FROM Main_BType_ARAPTotal ";
            ss += " WHERE BID = @bid ";
            ss += " AND SID = @sid ";

            qLimit = null;
            qLimit = IDbContext.QueryFirstOrDefault(ss, new
            {
                bid,
                sid
            }, IDbContext.Transaction);
            if (qLimit != null)
                arapTotal = qLimit.araptotal;
            else
                arapTotal = 0;
        }

        /// <summary>
        /// Returns true if a non-red, non-draft price-adjustment bill posted after PostTime matches
        /// the product, unit, batch and date keys. A row with KID 0 and CargoID 0 matches any
        /// warehouse slot. The index table name is formatted into the SQL, and all other values are
        /// parameters.
        /// </summary>
        public bool HasAdPriceAfterPosted(BillType billtype, int pid, int kid, int sid, int cargoid, string goodsnumber, int itemid, string producedate, string validdate, DateTime PostTime)
        {
            var billTable = BillIndexHelper.GetIndexTableName(billtype);
            string sqlWhere = string.Format("SELECT 1 FROM Bill_AdPriceBill A INNER JOIN {0} B ON A.BillNumberID=B.BillNumberID AND B.RedWord=0 AND B.Draft=0 WHERE A.PID=@PID AND ((A.KID=@KID AND A.CargoID=@CargoID) OR (A.KID=0 AND A.CargoID=0)) AND A.SID=@SID AND A.GoodsNumber=@GoodsNumber AND A.ItemID=@ItemID AND A.ProduceDate=@producedate AND A.ValidDate=@validdate AND B.Posttime>@PostTime", billTable);
            var p = new SqlDbParameters();
            p.Add("@PID", pid);
            p.Add("@KID", kid);
            p.Add("@SID", sid);
            p.Add("@CargoID", cargoid);
            p.Add("@GoodsNumber", goodsnumber);
            p.Add("@ItemID", itemid);
            p.Add("@producedate", producedate);
            p.Add("@validdate", validdate);
            p.Add("@PostTime", PostTime);
            var adprice = IDbContext.Query(sqlWhere, p);
            if (adprice == null) return false;
            return adprice.Count() > 0;
        }
        
        /// <summary>
        /// A null or empty list returns false. The base currency is read once, then the method
        /// returns true on the first entry with AID 34 while cid differs from that currency.
        /// </summary>
        public bool VipCardIsSysBaseAccount(List<ATypeDetailEntity> multAtype, int cid)
        {
            if (multAtype == null || !(multAtype.Count > 0))
                return false;

            int sysBaseCurrencyId = GetSysBaseAccountCurrency();
            foreach (var atl in multAtype)
            {
                if (atl.AID == 34 && cid != sysBaseCurrencyId)
                    return true;
            }

            return false;
        }
    }
}
