/*
 * Builds the view context for a bill's header detail panel. Initialize reads the page parameters,
 * then calls one setter per header section (employee, store, partner, settlement partner, vehicle,
 * stock) and two total methods, each writing display values and visibility flags into Context.
 * Most sections load one row through GetContent, which picks a fixed SQL query by base name, and
 * turn a missing row into empty strings plus an error label. A section shows only when a row was
 * found and a permission flag is set, and hard-coded bill-type lists then force some sections
 * hidden. Several setters write the same Context keys, so the call order in Initialize decides
 * which value survives.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor.Web.Caches;
using TelriDor.Repository;
using TelriDor.Web.Core.Pages;
using System.Collections;
using TelriDor.Web;
using TelriDor.Web.BaseModules;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class HeadBaseDetail : ParamsPagerController<HeadBaseDetailPageParam>
    {
        /// <summary>
        /// Bill type held as the decimal text of a bill-type code; it stays "" unless the page
        /// passes one. "" matches none of the bill-type lists below, so no section is force-hidden
        /// and both totals return false.
        /// </summary>
        private string billtype = "";
        public override void Initialize()
        {
            base.Initialize();
            string btypeid = pageParams.btypeid;
            string btype1id = pageParams.denominatedid;
            // A missing btype1 becomes the sentinel "nothingbtype1", which SetBxBTypeContext tests
            // to skip its lookup; the other ids keep whatever the page passed, including null.
            string btype1 = pageParams.btype1 != null ? pageParams.btype1 : "nothingbtype1";
            string cid = pageParams.cid;
            if (!string.IsNullOrEmpty(pageParams.billtype))
            {
                this.billtype = pageParams.billtype;
            }

            string company = "";
            // ToString("d") renders the enum as its numeric value, so it compares directly with
            // the numeric text in billtype; only this one bill type gets the first company label.
            if (this.billtype == LocalBillType.LPAY.ToString("d"))
            {
                company = "索赔单位";
            }
            else
            {
                company = "保险公司";
            }
            Context["company"] = company;

            string etype = pageParams.etype;
            string stockOut = pageParams.stockout;
            string stockIn = pageParams.stockin;
            string stock = pageParams.stock;
            string flag = pageParams.flag;
            string ratype = pageParams.ratype;

            // The two store flags exclude each other: with a store id the store details show,
            // without one only the title shows, and both also need the multi-store setting and the
            // store view permission.
            Context["stypeIsVisible"] = !string.IsNullOrEmpty(pageParams.stypeid)
                && UserConfigSetting.IfSType
                && LimitSetting.LIMIT_STYPE_BASE_VIEW; //是否配置多店
            Context["stypeTitleIsVisible"] = string.IsNullOrEmpty(pageParams.stypeid)
                && UserConfigSetting.IfSType
                && LimitSetting.LIMIT_STYPE_BASE_VIEW;

            string sid = pageParams.stypeid;
            // Default partner labels; the cancel-full-loss bill type replaces both with numbered
            // settlement labels.
            Context["btypename1"] = "往来单位";
            Context["btypename2"] = "结算单位";
            if (this.billtype == LocalBillType.PTYPE_CANCELFULLLOSS.ToString("d"))
            {
                Context["btypename1"] = "结算单位1";
                Context["btypename2"] = "结算单位2";
            }

            // The employee row is fetched once and passed as dw to every setter, but each setter
            // other than SetEmployeeContext either replaces dw or never reads it, so only
            // SetEmployeeContext uses this row.
            DataRow dw = GetContent("employee", etype, sid);
            SetEmployeeContext(dw, etype);

            SetStypeContext(dw, sid);

            // Order matters here: SetBxBTypeContext writes suffix-1 keys plus plain "fax" and
            // "address". SetBTypeContext then overwrites "fax" and "address", and
            // SetDenominatedTypeContext overwrites the shared suffix-1 keys, so of this method's
            // output only noHavVis is left unchanged.
            SetBxBTypeContext(dw, btype1, sid);

            SetBTypeContext(dw, btypeid, sid);

            SetDenominatedTypeContext(dw, btype1id, sid);

            SetRaContext(dw, ratype, sid, this.billtype);

            SetKTypeContext(dw, flag, stockOut, stockIn, stock, sid);

            // The totals run last and fetch the partner rows again themselves; cid is used only on
            // the receivable/payable balance path.
            SetBtypeTotalContextValue(this.billtype, btypeid, sid, cid);

            SetDenominatedtypeTotalContextValue(this.billtype, btype1id, sid, cid);
        }
        private void SetStypeContext(DataRow dw, string stypeid)
        {
            Context["susercode"] = "";
            Context["sfullname"] = "";
            Context["saddress"] = "";
            Context["stel"] = "";

            // The incoming row is discarded. The stype query keys only on the store id and ignores
            // baseID, and the four keys keep their empty values when no store row matches.
            dw = GetContent("stype", "", stypeid);

            if (dw != null)
            {
                Context["susercode"] = dw["usercode"];
                Context["sfullname"] = dw["fullname"];
                Context["saddress"] = dw["address"];
                Context["stel"] = dw["tel"];
            }
        }
        private void SetEmployeeContext(DataRow dw, string etype)
        {
            object eusercode;
            object efulllname;
            object tel;
            object department;
            object eaddress;
            object ecomment;
            bool visible = false;
            bool hidden = false;
            // There are three outcomes: a found row shows the details, an empty etype or missing
            // row shows only the title (hidden true), and the sentinel "noneetype" then turns both
            // flags off whichever branch ran.
            if (etype == "" || dw == null)
            {
                eusercode = "";
                efulllname = "";
                tel = "";
                department = "";
                eaddress = "";
                ecomment = "";
                hidden = true;
                visible = false;
            }
            else
            {
                eusercode = dw["usercode"];
                efulllname = dw["fullname"];
                tel = dw["tel"];
                department = dw["department"];
                eaddress = dw["address"];
                ecomment = dw["comment"];
                hidden = false;
                visible = true;
            }
            if (etype == "noneetype")
            {
                visible = false;
                hidden = false;
            }
            // Both flags also require the employee view permission, so without it neither title
            // nor details show, though the field values are still written.
            Context["employeeTitleIsVisible"] = hidden && LimitSetting.LIMIT_EMPLOYEE_BASE_VIEW;
            Context["employeeIsVisible"] = visible && LimitSetting.LIMIT_EMPLOYEE_BASE_VIEW;
            Context["eusercode"] = eusercode;
            Context["efullname"] = efulllname;
            Context["tel"] = tel;
            Context["department"] = department;
            Context["eaddress"] = eaddress;
            Context["ecomment"] = ecomment;
        }
        private void SetBxBTypeContext(DataRow dw, string btype1, string stypeid)
        {
            string busercode;
            string bfullname;
            string tt;
            string fax;
            string adress;
            string linkman;
            string postcode;
            string bank;
            string taxnumber;
            string bcomment;
            decimal arlimit = 0; //应匡
            int isclient = 0; //是否客户
            bool isVisible = false;
            string ErrText = "";
            // Only a real btype1 triggers a lookup, with the store id defaulting to the user's
            // store when none was passed. With the sentinel the incoming row is never read,
            // because the next test short-circuits on btype1.
            if (btype1 != "nothingbtype1")
            {
                if (string.IsNullOrEmpty(stypeid)) stypeid = UserInfoSetting.StypeID;
                dw = GetContent("btype", btype1, stypeid);
            }
            bool isvis = false;
            if (btype1 == "nothingbtype1" || dw == null)
            {
                busercode = "";
                bfullname = "";
                tt = "";
                fax = "";
                adress = "";
                linkman = "";
                postcode = "";
                bank = "";
                taxnumber = "";
                bcomment = "";
                arlimit = 0;
                ErrText = "名称为空或者不正确！";
                // noHavVis means an id was given but no partner row matched, so it stays false
                // when btype1 was absent altogether.
                if (btype1 != "nothingbtype1")
                {
                    isvis = true;
                }
            }
            else
            {
                // These direct string casts require non-null string values; the btype query wraps
                // most columns in isnull, but usercode, fullname and comment come back as stored.
                busercode = (string)dw["usercode"];
                bfullname = (string)dw["fullname"];
                tt = (string)dw["tt"];
                fax = (string)dw["fax"];
                adress = (string)dw["address"];
                linkman = (string)dw["linkman"];
                postcode = (string)dw["postcode"];
                bank = (string)dw["bank"];
                taxnumber = (string)dw["taxnumber"];
                bcomment = (string)dw["comment"];
                arlimit = Convert.ToDecimal(dw["arlimit"]);
                // isclient picks customer or supplier labels below; when no row is found it stays
                // 0, so the supplier labels are used.
                isclient = Convert.ToInt32(dw["isclient"]);
                isVisible = true;
            }
            Context["noHavVis"] = isvis && LimitSetting.LIMIT_CLIENT_BASE_VIEW;
            Context["btypeIsVisible1"] = isVisible && LimitSetting.LIMIT_CLIENT_BASE_VIEW;
            Context["busercode1"] = busercode;
            Context["bfullname1"] = bfullname;
            Context["postcode1"] = postcode;
            Context["tt1"] = tt;
            Context["fax"] = fax;
            Context["address"] = adress;
            Context["linkman1"] = linkman;
            Context["taxnumber1"] = taxnumber;
            // arlimit is 0 when no row is found and is formatted with the digit count configured
            // for totals.
            Context["arlimit1"] = arlimit.FormatNumberZeroNew(DigitConfigSetting.GetRountDigit(DigitType.Total));
            Context["bank1"] = bank;
            Context["bcomment1"] = bcomment;
            Context["btypeText1"] = ErrText;
            Context["btypeFullNameText1"] = isclient == 1 ? "客户全名" : "供应商名";
            Context["btypeUserCodeText1"] = isclient == 1 ? "客户编号" : "供应商码";
        }
        private void SetBTypeContext(DataRow dw, string btype, string stypeid)
        {
            string busercode;
            string bfullname;
            string tt;
            string fax;
            string adress;
            string linkman;
            string postcode;
            string bank;
            string taxnumber;
            string bcomment;
            string arlimit; //应匡
            int isclient = 0; //是否客户
            bool isVisible = false;
            string ErrText = "";
            // Same lookup pattern as SetBxBTypeContext, but with the sentinel "nothingbtype",
            // which Initialize never substitutes, so a null btypeid is passed straight to
            // GetContent.
            if (btype != "nothingbtype")
            {
                if (string.IsNullOrEmpty(stypeid)) stypeid = UserInfoSetting.StypeID;
                dw = GetContent("btype", btype, stypeid);
            }
            string typeid = string.Empty;
            if (btype == "nothingbtype" || dw == null)
            {
                busercode = "";
                bfullname = "";
                tt = "";
                fax = "";
                adress = "";
                linkman = "";
                postcode = "";
                bank = "";
                taxnumber = "";
                bcomment = "";
                arlimit = "0";
                ErrText = "【往来单位】名称为空或者不正确！";
            }
            else
            {
                busercode = (string)dw["usercode"];
                bfullname = (string)dw["fullname"];
                tt = (string)dw["tt"];
                fax = (string)dw["fax"];
                adress = (string)dw["address"];
                linkman = (string)dw["linkman"];
                postcode = (string)dw["postcode"];
                bank = (string)dw["bank"];
                taxnumber = (string)dw["taxnumber"];
                bcomment = (string)dw["comment"];
                // A credit limit whose text is exactly "0" becomes an empty string, so the field
                // shows blank; any other value, e.g. 5000.00, keeps its decimal text.
                arlimit = dw["arlimit"].ToString() != "0" ? Convert.ToDecimal(dw["arlimit"]).ToString() : "";
                isclient = Convert.ToInt32(dw["isclient"]);
                typeid = (string)dw["typeid"];
                isVisible = true;
            }
            // The permission tested follows isclient: a customer uses the client view permission,
            // while a supplier or a missing row (isclient 0) uses the supply view permission.
            Context["noHaveBtype"] = !isVisible && (isclient == 1 ? LimitSetting.LIMIT_CLIENT_BASE_VIEW : LimitSetting.LIMIT_SUPPLY_BASE_VIEW);
            Context["btypeIsVisible"] = isVisible && (isclient == 1 ? LimitSetting.LIMIT_CLIENT_BASE_VIEW : LimitSetting.LIMIT_SUPPLY_BASE_VIEW);
            //基础资料限权修改
            if (billtype == "17" || billtype == "21" || billtype == "16" || billtype == "116" || billtype == "115" || billtype == "9" || billtype == "14" || billtype == "173" || billtype == "174" || billtype == "175" || billtype == "57" || billtype == "158" || billtype == "5" || billtype == "10" || billtype == "77" || billtype == "159" || billtype == "208" || billtype == "209" || billtype == "205" || billtype == "204" || billtype == "187" || billtype == "188" || billtype == "206" || billtype == "128" || billtype == "129" || billtype == "130" || billtype == "131" || billtype == "78" || billtype == "214"
                || billtype == "418" || billtype == "419" || billtype == "420" || billtype == "22")
            {
                // For the listed bill types both partner flags are forced false after being
                // computed, so neither the details nor the not-found hint appear; the text values
                // below are still written.
                Context["noHaveBtype"] = false;
                Context["btypeIsVisible"] = false;
            }
            //往来单位
            Context["busercode"] = busercode;
            Context["bfullname"] = bfullname;
            Context["postcode"] = postcode;
            Context["tt"] = tt;
            Context["fax"] = fax;
            Context["address"] = adress;
            Context["linkman"] = linkman;
            Context["taxnumber"] = taxnumber;
            Context["arlimit"] = arlimit.ToString();
            Context["bank"] = bank;
            Context["bcomment"] = bcomment;
            Context["btypeText"] = ErrText;
            Context["btypeFullNameText"] = isclient == 1 ? "客户全名" : "供货商名";
            Context["btypeUserCodeText"] = isclient == 1 ? "客户编号" : "供货商码";
            // The category path is looked up whenever an id was given, even if no row matched, in
            // which case typeid is still empty.
            Context["btypepath"] = btype != "nothingbtype" ? GetCategoryPath(typeid, 2) : "";
        }

        /// <summary>
        /// Calls the Web_GetParentPath stored procedure with the current operator, the category id
        /// and a base-type flag (2 for partners here). Returns the path column of its first row,
        /// passing an empty string as the fallback argument to GetValue.
        /// </summary>
        public string GetCategoryPath(string typeid, int basetype)
        {
            SqlDbParameters paramList = new SqlDbParameters();
            paramList.Add("@operaterid", SessionManager.EID);
            paramList.Add("@typeid", typeid);
            paramList.Add("@flag", basetype);

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.SelectFirstRow("Web_GetParentPath", paramList, null, null, CommandType.StoredProcedure, true).GetValue("path", string.Empty);
            }
        }

        private void SetDenominatedTypeContext(DataRow dw, string btype, string stypeid)
        {
            string busercode;
            string bfullname;
            string tt;
            string fax;
            string adress;
            string linkman;
            string postcode;
            string bank;
            string taxnumber;
            string bcomment;
            decimal arlimit; //应匡
            bool isVisible = false;
            string ErrText = "";
            // Settlement-partner counterpart of SetBTypeContext writing suffix-1 keys. Unlike
            // SetBTypeContext, arlimit stays a decimal, so a zero limit is formatted rather than
            // blanked.
            if (btype != "nothingbtype")
            {
                if (string.IsNullOrEmpty(stypeid)) stypeid = UserInfoSetting.StypeID;
                dw = GetContent("btype", btype, stypeid);
            }
            string typeid = "";
            int isclient = 0;
            if (btype == "nothingbtype" || dw == null)
            {
                busercode = "";
                bfullname = "";
                tt = "";
                fax = "";
                adress = "";
                linkman = "";
                postcode = "";
                bank = "";
                taxnumber = "";
                bcomment = "";
                arlimit = 0;
                ErrText = "【结算单位】名称为空或者不正确！";
            }
            else
            {
                busercode = (string)dw["usercode"];
                bfullname = (string)dw["fullname"];
                tt = (string)dw["tt"];
                fax = (string)dw["fax"];
                adress = (string)dw["address"];
                linkman = (string)dw["linkman"];
                postcode = (string)dw["postcode"];
                bank = (string)dw["bank"];
                taxnumber = (string)dw["taxnumber"];
                bcomment = (string)dw["comment"];
                arlimit = dw["arlimit"].ToString() != "0" ? Convert.ToDecimal(dw["arlimit"]) : 0;
                typeid = (string)dw["typeid"];
                isclient = Convert.ToInt32(dw["isclient"]);
                isVisible = true;
            }
            // Visibility combines the found flag with SetBtypeIsVisible1, which applies its own
            // bill-type hide list and picks the client or supply permission.
            Context["noHaveBtype1"] = !isVisible && SetBtypeIsVisible1(this.billtype, isclient);
            Context["btypeIsVisible1"] = isVisible && SetBtypeIsVisible1(this.billtype, isclient);
            Context["busercode1"] = busercode;
            Context["bfullname1"] = bfullname;
            Context["postcode1"] = postcode;
            Context["tt1"] = tt;
            Context["fax1"] = fax;
            Context["address1"] = adress;
            Context["linkman1"] = linkman;
            Context["taxnumber1"] = taxnumber;
            Context["arlimit1"] = arlimit.FormatNumberZeroNew(DigitConfigSetting.GetRountDigit(DigitType.Total));
            Context["bank1"] = bank;
            Context["bcomment1"] = bcomment;
            Context["btypeText1"] = ErrText;
            Context["btypeFullNameText1"] = isclient == 1 ? "客户全名" : "供货商名";
            Context["btypeUserCodeText1"] = isclient == 1 ? "客户编号" : "供货商码";
            Context["btypepath1"] = btype != "nothingbtype" ? GetCategoryPath(typeid, 2) : "";
        }

        /// <summary>
        /// Returns false for bill types in the list whatever the permissions are. Otherwise it
        /// returns the client view permission when isclient is 1, and the supply view permission
        /// for any other value, including 0 from a missing row.
        /// </summary>
        private bool SetBtypeIsVisible1(string billtype, int isclient)
        {
            //是否隐藏结算单位
            if (ListContains("87,88,71,72,17,21,16,116,115,9,14,173,174,175,57,158,5,10,77,204,159,208,209,205,187,188,128,129,206,78,214,215,418,419,420,22", billtype))
            {
                return false;
            }
            if (isclient == 1)
                return LimitSetting.LIMIT_CLIENT_BASE_VIEW;
            return LimitSetting.LIMIT_SUPPLY_BASE_VIEW;
        }
        private void SetRaContext(DataRow dw, string ratype, string stypeid, string billtype)
        {
            //是否显示车辆信息
            if (!ListContains("177,178,179,186,191,192,195,196,197,198,200", billtype))
            {
                Context["noHaveRa"] = false;
                Context["raTypeVisible"] = false;
                Context["raTypeText"] = "";
                Context["rafullname"] = "";
                Context["autotypename"] = "";
                Context["color"] = "";
                Context["vin"] = "";
                Context["enginenumber"] = "";
                Context["driver"] = "";
                Context["drivermobilephone"] = "";
                Context["ChargingStandardsname"] = "";
                return;
            }
            // noHaveRa is set true before the lookup and cleared only in the found branch, while
            // raTypeVisible stays false in both branches.
            Context["noHaveRa"] = true;
            Context["raTypeVisible"] = false;
            dw = GetContent("ratype", ratype, stypeid);
            if (dw == null || ratype == "")
            {
                Context["raTypeVisible"] = false;
                Context["raTypeText"] = "【车辆信息】名称为空或不正确！";
                Context["rafullname"] = "";
                Context["autotypename"] = "";
                Context["color"] = "";
                Context["vin"] = "";
                Context["enginenumber"] = "";
                Context["driver"] = "";
                Context["drivermobilephone"] = "";
                Context["ChargingStandardsname"] = "";
            }
            else
            {
                Context["noHaveRa"] = false;
                Context["raTypeText"] = "";
                // as string yields null for DBNull or non-string values instead of throwing,
                // unlike the direct casts used in the partner and stock setters.
                Context["rafullname"] = dw["rafullname"] as string;
                Context["autotypename"] = dw["autotypename"] as string;
                Context["color"] = dw["color"] as string;
                Context["vin"] = dw["vin"] as string;
                Context["enginenumber"] = dw["enginenumber"] as string;
                Context["driver"] = dw["driver"] as string;
                Context["drivermobilephone"] = dw["drivermobilephone"] as string;
                Context["ChargingStandardsname"] = dw["ChargingStandardsname"] as string;
            }
        }
        private void SetKTypeContext(DataRow dw, string flag, string stockout, string stockin, string stock, string stypeid)
        {
            string Text = "";
            string TextKO = "";
            string TextKI = "";
            string kousercode = "";
            string kofullname = "";
            string koname = "";
            string kocomment = "";
            string kiusercode = "";
            string kifullname = "";
            string kiname = "";
            string kicomment = "";
            bool stockInIsVisible = false;
            bool stockOutIsVisible = false;
            bool IsVisable = false;
            bool noHavestock = false;
            bool noHavestockOut = false;
            bool noHavestockIn = false;
            string usercode = "";
            string fullname = "";
            string name = "";
            string comment = "";
            // flag selects the stock layout. "0" reports a missing single stock without any
            // lookup, "1" loads an out/in pair, and "2" loads one stock; any other value leaves
            // every stock flag false and every text empty.
            switch (flag)
            {
                case "0":
                    noHavestock = true;
                    Text = "【仓库】名称为空或不正确！";
                    break;
                case "1":
                    // In pair mode each side is looked up on its own, so one side can show details
                    // while the other shows its not-found text; an empty id skips the query for
                    // that side.
                    if (stockout != "")
                    {
                        dw = GetContent("stock", stockout, stypeid);
                        if (dw == null)
                        {
                            noHavestockOut = true;
                            TextKO = "【出货仓库】名称为空或不正确！";
                        }
                        else
                        {
                            stockOutIsVisible = true;
                            kousercode = (string)dw["usercode"];
                            kofullname = (string)dw["fullname"];
                            koname = (string)dw["name"];
                            kocomment = (string)dw["comment"];
                        }
                    }
                    else
                    {
                        noHavestockOut = true;
                        TextKO = "【出货仓库】名称为空或不正确！";
                    }
                    if (stockin != "")
                    {
                        dw = GetContent("stock", stockin, stypeid);
                        if (dw == null)
                        {
                            noHavestockIn = true;
                            TextKI = "【入库仓库】名称为空或不正确！";
                        }
                        else
                        {
                            stockInIsVisible = true;
                            kiusercode = (string)dw["usercode"];
                            kifullname = (string)dw["fullname"];
                            kiname = (string)dw["name"];
                            kicomment = (string)dw["comment"];
                        }
                    }
                    else
                    {
                        noHavestockIn = true;
                        TextKI = "【入库仓库】名称为空或不正确！";
                    }
                    break;
                case "2":
                    // The single stock falls back in the order stock, stockout, stockin. For
                    // example, an empty stock with stockout "7" and stockin "9" looks up "7".
                    if (!string.IsNullOrEmpty(stock))
                    {
                        stock = stock;
                    }
                    else if (!string.IsNullOrEmpty(stockout))
                    {
                        stock = stockout;
                    }
                    else if (!string.IsNullOrEmpty(stockin))
                    {
                        stock = stockin;
                    }
                    else
                    {
                        stock = "";
                    }
                    if (stock == "")
                    {
                        noHavestock = true;
                        Text = "【仓库】名称为空或不正确！";
                    }
                    else
                    {
                        dw = GetContent("stock", stock, stypeid);
                        if (dw == null)
                        {
                            noHavestock = true;
                            Text = "【仓库】名称为空或不正确！";
                        }
                        else
                        {
                            IsVisable = true;
                            usercode = (string)dw["usercode"];
                            fullname = (string)dw["fullname"];
                            name = (string)dw["name"];
                            comment = (string)dw["comment"];
                        }
                    }
                    break;
                default:
                    break;
            }
            Context["stockOutText"] = TextKO;
            Context["stockInText"] = TextKI;
            Context["stockText"] = Text;
            // Every stock flag also requires the stock view permission; texts and field values are
            // written either way.
            Context["stockInIsVisible"] = stockInIsVisible && LimitSetting.LIMIT_STOCK_BASE_VIEW;
            Context["stockOutIsVisible"] = stockOutIsVisible && LimitSetting.LIMIT_STOCK_BASE_VIEW;
            Context["stockIsVisible"] = IsVisable && LimitSetting.LIMIT_STOCK_BASE_VIEW;
            Context["noHaveStock"] = noHavestock && LimitSetting.LIMIT_STOCK_BASE_VIEW;
            Context["noHaveStockOut"] = noHavestockOut && LimitSetting.LIMIT_STOCK_BASE_VIEW;
            Context["noHaveStockIn"] = noHavestockIn && LimitSetting.LIMIT_STOCK_BASE_VIEW;
            Context["kiusercode"] = kiusercode;
            Context["kifullname"] = kifullname;
            Context["kiname"] = kiname;
            Context["kicomment"] = kicomment;
            Context["kousercode"] = kousercode;
            Context["kofullname"] = kofullname;
            Context["koname"] = koname;
            Context["kocomment"] = kocomment;
            Context["usercode"] = usercode;
            Context["fullname"] = fullname;
            Context["name"] = name;
            Context["comment"] = comment;
            //基础资料限权修改
            if (billtype == "4" || billtype == "66" || billtype == "189" || billtype == "190" || billtype == "116" || billtype == "115" || billtype == "36" || billtype == "93" || billtype == "84" || billtype == "85" || billtype == "78" || billtype == "77" || billtype == "158" || billtype == "5" || billtype == "10" || billtype == "159" || billtype == "208" || billtype == "209" || billtype == "205" || billtype == "184" || billtype == "185" || billtype == "204" || billtype == "149" || billtype == "150" || billtype == "151" || billtype == "128" || billtype == "129" || billtype == "148" || billtype == "147" || billtype == "145" || billtype == "143" || billtype == "141" || billtype == "206" || billtype == "212" || billtype == "214" || billtype == "213" || billtype == "450")
            {
                // For the listed bill types all six stock flags are forced false after the
                // permission checks, so no stock panel or not-found hint shows; the error texts
                // remain set.
                Context["noHaveStock"] = false;
                Context["stockIsVisible"] = false;
                Context["noHaveStockIn"] = false;
                Context["stockInIsVisible"] = false;
                Context["noHaveStockOut"] = false;
                Context["stockOutIsVisible"] = false;
            }
        }

        public DataRow GetContent(string baseName, string baseID, string SID)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@baseID", baseID);
            param.Add("@SID", SID);
            DataTable dt;
            string sql = string.Empty;
            if (baseName == "employee")
            {
                // Only employees with sonnum 0 match. The assist and department joins are LEFT
                // joins, so missing assist or department data yields nulls rather than dropping
                // the employee.
                sql = @"select e.usercode,e.fullname,ea.tel,bd.FullName AS department,ea.address,ea.comment
                        from dbo.Bas_Employee e
                        LEFT JOIN dbo.Bas_Employee_Assist ea ON e.EID = ea.EID
                        LEFT JOIN dbo.Bas_Department bd ON e.DID=bd.DID
                        where e.EID = @baseID and e.sonnum = 0";
            }
            else if (baseName == "stype")
            {
                sql = "select * from Bas_SType where SID=@SID";
            }
            else if (baseName == "btype")
            {
                // Most text columns go through isnull so the setters' casts see empty strings. tt
                // joins three phones with spaces (tel1 'A', tel2 null, tel3 'C' gives 'A  C'), and
                // ARLimit sums the partner's credit for the store or gives 0. bank joins name and
                // account with '/' only when both are non-empty ('X' and '' gives 'X').
                sql = @"SELECT typeid,usercode,fullname,isnull(postcode, '') AS postcode,isnull(TelAndAddress, '') AS address
	                        ,isnull(fax, '') AS fax, isnull(tel1, '') +' ' + isnull(tel2, '') + ' ' + isnull(tel3, '') AS tt
                            , ARLimit = (SELECT TOP 1 ISNULL(sum(Credit), 0) FROM dbo.Bas_Btype_Credit WHERE BID = bb.BID AND SID = @SID)
	                        ,isnull(taxnumber, '') AS taxnumber
                            , CASE WHEN isnull(Bank, '') = '' OR isnull(BankAndAcount, '') = '' THEN isnull(Bank, '') +isnull(BankAndAcount, '')

                                ELSE isnull(Bank, '') +'/' + isnull(BankAndAcount, '') END AS bank
	                        ,comment,isclient
                        FROM dbo.Bas_BType bb
                        LEFT JOIN dbo.Bas_BType_Assist bba ON bb.BID = bba.BID
                        WHERE bb.BID = @baseID AND bb.sonnum = 0";
            }
            else if (baseName == "stock")
            {
                sql = "select usercode,fullname,name,comment from Bas_Stock where kid=@baseID and sonnum=0";
            }
            else
            {
                throw new InvalidOperationException();
            }

            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = dc.QueryDataTable(sql, param, null, null, CommandType.Text, true);

                if (baseName == "btype" && dt.Rows.Count > 0)
                {
                    // linkman is not a query column, so it is added to the result table and filled
                    // only on the first row, using the same open context and parameters.
                    dt.Columns.Add(new DataColumn("linkman"));

                    // FOR XML PATH collapses every non-empty contact of the partner into one
                    // string, each value prefixed by a comma inside a LinkMan element; a null
                    // result is stored as empty.
                    const string sqlstr = "SELECT ','+LinkMan FROM dbo.Bas_BType_LinkMan WHERE BID=@baseID AND ISNULL(LinkMan,'')<>'' FOR XML PATH('LinkMan')";
                    string linkmanstr = dc.QueryFirstOrDefault(sqlstr, param);
                    dt.Rows[0]["linkman"] = linkmanstr ?? "";
                }
            }

            if (dt.Rows.Count > 0)
                return dt.Rows[0];
            return null;
        }
        /// <summary>
        /// Fetches the partner row only to confirm it exists. Both totals are computed only when
        /// the id is not the sentinel and a row was found; otherwise the seven keys get zeros,
        /// empty texts and false. The panel flag is the OR of the two section flags.
        /// </summary>
        private void SetBtypeTotalContextValue(string billtype, string btype, string stypeid, string cid)
        {
            DataRow dw = null;
            if (btype != "nothingbtype")
            {
                if (string.IsNullOrEmpty(stypeid)) stypeid = UserInfoSetting.StypeID;
                dw = GetContent("btype", btype, stypeid);
            }
            double arapvalue = 0;
            string arapText = string.Empty;
            double total = 0;
            string totalText = string.Empty;
            bool isarapVisible = false;
            bool isbuySaleVisible = false;
            // Both totals use the partner's own id as the id passed to the totals helpers.
            if (!(btype == "nothingbtype") && dw != null)
            {
                isarapVisible = btypeArApTotal(billtype, btype, stypeid, cid, out arapText,
                    out arapvalue);
                isbuySaleVisible = btypeTotal(billtype, btype, stypeid, out totalText, out total);
            }
            Context["btypeTotalPannelVisible"] = isarapVisible | isbuySaleVisible;
            Context["btypeArApTotalVisible"] = isarapVisible;
            Context["btypeTotalVisible"] = isbuySaleVisible;
            Context["btypeArApTotalText"] = arapText;
            Context["btypeArApTotal"] = arapvalue;
            Context["btypeTotalText"] = totalText;
            Context["btypeTotal"] = total;
        }

        /// <summary>
        /// Mirrors SetBtypeTotalContextValue for the settlement partner, writing suffix-1 keys.
        /// </summary>
        private void SetDenominatedtypeTotalContextValue(string billtype, string btype, string stypeid, string cid)
        {
            DataRow dw = null;
            if (btype != "nothingbtype")
            {
                if (string.IsNullOrEmpty(stypeid)) stypeid = UserInfoSetting.StypeID;
                dw = GetContent("btype", btype, stypeid);
            }
            double arapvalue = 0;
            string arapText = string.Empty;
            double total = 0;
            string totalText = string.Empty;
            bool isarapVisible = false;
            bool isbuySaleVisible = false;
            if (!(btype == "nothingbtype") && dw != null)
            {
                isarapVisible = btypeArApTotal(billtype, btype, stypeid, cid, out arapText,
                    out arapvalue);
                isbuySaleVisible = btypeTotal(billtype, btype, stypeid, out totalText, out total);
            }
            Context["btypeTotalPannelVisible1"] = isarapVisible | isbuySaleVisible;
            Context["btypeArApTotalVisible1"] = isarapVisible;
            Context["btypeTotalVisible1"] = isbuySaleVisible;
            Context["btypeArApTotalText1"] = arapText;
            Context["btypeArApTotal1"] = arapvalue;
            Context["btypeTotalText1"] = totalText;
            Context["btypeTotal1"] = total;
        }

        /// <summary>
        /// <remarks>
        /// 应收应付余额
        /// </remarks>
        /// </summary>
        /// <param name="billtype">当前单据类型</param>
        /// <param name="Text"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool btypeArApTotal(string billtype, string btypeid, string stypeid, string cid, out string Text,
            out double val)
        {
            Text = "";
            val = 0;

            // Only these six bill types show a balance. "300,11,45" take the receivable permission
            // and label, and the remaining three take the payable ones.
            if (!ListContains("300,11,45,301,34,6", billtype))
                return false;
            bool isShow = ListContains("300,11,45", billtype) ? LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL : LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
            //限权:获取应收账款余额弹出框的可见性
            if (!isShow) return isShow;

            Text = string.Format("应{0}余额", ListContains("300,11,45", billtype) ? "收" : "付");

            // Each id goes through Convert.ToInt32, so a non-numeric partner, store or bill-type
            // id throws FormatException, while a null cid becomes 0.
            YSYFTotalDto entity = GetBtypeArapInfo(Convert.ToInt32(btypeid), Convert.ToInt32(stypeid), Convert.ToInt32(cid), Convert.ToInt32(billtype));

            //应收账款     销售不含预收款 末系金额  、收款单不含预收款 末系金额
            if (ListContains("300,11,45", billtype))
            {
                // The balance is the total minus its prepaid part, rounded to two decimals with
                // midpoints away from zero. For example, ARTotal 800 and PreARTotal 150 give 650,
                // and a difference of 0.125 gives 0.13.
                val = Math.Round(Convert.ToDouble(entity.ARTotal) - Convert.ToDouble(entity.PreARTotal), 2, MidpointRounding.AwayFromZero);
            }
            //应付账款
            else
            {
                val = Math.Round(Convert.ToDouble(entity.APTotal) - Convert.ToDouble(entity.PreAPTotal), 2, MidpointRounding.AwayFromZero);
            }
            return true;
        }

        /// <summary>
        /// Sums the four receivable/payable columns for one partner and store, plus an arapbalance
        /// whose sign depends on the bill type. An empty result becomes an all-zero DTO with
        /// IsArapOverCredit false, and only a found result runs the credit check.
        /// </summary>
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            string sql = @" select sum(isnull(artotal,0)) as artotal,
                                sum(isnull(preartotal,0)) as preartotal,
                                sum(isnull(aptotal,0)) as aptotal,
                                sum(isnull(preaptotal,0)) as preaptotal,";
            // For the two buy bill types the balance is payable minus receivable; for others it is
            // receivable minus payable, each net of prepayments. For example, artotal 500,
            // preartotal 100, aptotal 200 and preaptotal 50 give 250 normally and -250 for buy
            // types.
            if (billType == (int)BillType.BUYORDER_VCHTYPE ||
                billType == (int)BillType.BUY_VCHTYPE)
            {
                sql += "sum(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as arapbalance ";
            }
            else
            {
                sql += "sum(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as arapbalance ";
            }
            // Filtering on one bid and grouping by bid yields at most one row, which
            // FirstOrDefault then takes.
            sql += " from MAIN_btype_araptotal where bid=@bid and sid=@sid ";
            sql += " group by bid";

            YSYFTotalDto entity = null;
            using (IDbContext _dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                entity = _dc.Query<YSYFTotalDto>(sql, new { cid, bid, sid }).FirstOrDefault();
            }
            if (entity != null)
            {
                entity.IsArapOverCredit = JudgeCredit(bid, sid);
            }
            else
            {
                entity = new YSYFTotalDto();
                entity.ARTotal = 0;
                entity.APTotal = 0;
                entity.PreARTotal = 0;
                entity.PreAPTotal = 0;
                entity.ArapBalance = 0;
                entity.IsArapOverCredit = false;
            }
            return entity;
        }

        /// <summary>
        /// 是否超额
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        private bool JudgeCredit(int bid, int sid)
        {
            // The right join starts from the credit table, so a partner with no credit row for
            // this store yields no rows and a false result. With a credit row but no totals row,
            // the isnull terms make result equal to minus the credit.
            string sql = @"select
                            isnull(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0) +
                            isnull(ARTotal00,0)  -isnull(PreARTotal00,0)-isnull(APTotal00,0)+isnull(PreAPTotal00,0)-b.credit as result
                            from Main_BType_ARAPTotal  a
                            right join
                            Bas_Btype_Credit b on a.bid=b.bid and a.sid=b.sid where b.credit is not null and b.bid=@bid and b.sid=@sid
                            ";
            //vm是否启用往来单位初始余额【启用】
            if (UserConfigSetting.IniCanModify == "1")
            {
                // When IniCanModify is "1" the ...00 columns are left out of the sum; otherwise
                // both column sets are added before the credit is subtracted.
                sql= @"select
                            isnull(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0)-b.credit as result
                            from Main_BType_ARAPTotal  a
                            right join
                            Bas_Btype_Credit b on a.bid=b.bid and a.sid=b.sid where b.credit is not null and b.bid=@bid and b.sid=@sid
                            ";
            }

            bool isResult;
            using (IDbContext _dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var list = _dc.Query(sql, new { bid, sid }).ToList();
                // True when at least one row exists and the first row's result is zero or more.
                // For example, a net balance of 3000 against a credit of 3000 gives 0, which
                // counts as exceeded.
                dynamic result = (list.Count >= 1) && list[0].result >= 0 ? true : false;
                isResult = result;
            }
            return isResult;
        }
        /// <summary>
        /// <remarks>
        /// 累计销售|采购实际同/累计业务量
        /// </remarks>
        /// </summary>
        /// <param name="billtype">当前单据类型</param>
        /// <param name="Text"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool btypeTotal(string billtype, string btypeid, string stypeid, out string Text, out double val)
        {
            Text = ""; val = 0;

            // Uses the same six bill types as the balance, but here "301,34,6" are the purchase
            // side, taking the buy-total permission and label, and the rest are sale.
            if (!ListContains("300,11,45,301,34,6", billtype))
                return false;

            bool isShow = ListContains("301,34,6", billtype) ? LimitSetting.LIMIT_BTYPE_BUYTOTAL_VIEW : LimitSetting.LIMIT_BTYPE_SALETOTAL_VIEW;
            //限权:获取累计采购|销售的可见性
            if (!isShow) return isShow;

            Text = string.Format("累计{0}额(本位币)", ListContains("301,34,6", billtype) ? "采购" : "销售");

            //累计数量
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@stypeid", stypeid);
                param.Add("@btypeid", btypeid);

                // The chosen query returns one row because its outer aggregate has no GROUP BY,
                // and ISNULL turns an empty match into 0 before sumtotal is converted to double.
                string sqlstr = ListContains("301,34,6", billtype) ? BuySqlString() : SaleSqlString();

                val = Convert.ToDouble(((IDictionary<string, object>)dc.SelectFirstRow(sqlstr, param, null, null, CommandType.Text, true))["sumtotal"]);
            }
            return true;
        }

        /// <summary>
        /// Sums Total per bill type over the four listed types for the store and partner, negating
        /// bill type 145, then adds the groups. For example, 1000 under type 34 and 200 under 145
        /// give 800.
        /// </summary>
        private string BuySqlString()
        {
            StringBuilder sqllist = new StringBuilder();
            sqllist.AppendLine("SELECT ISNULL(sum( sumtotal),0) as sumtotal");
            sqllist.AppendLine("FROM");
            sqllist.AppendLine("(");
            sqllist.AppendLine("    SELECT (CASE  billtype WHEN 145 THEN  SUM(-Total) ELSE  SUM(Total) END ) as sumtotal");
            sqllist.AppendLine("    FROM Main_InOutStockTable");
            sqllist.AppendLine("    WhERE BillType in (34,6,161,145) AND SID=@stypeid AND bid=@btypeid");
            sqllist.AppendLine("    GROUP BY BillType");
            sqllist.AppendLine(") a");
            return sqllist.ToString();
        }
        /// <summary>
        /// Sums the negated Total over the five listed types, so stored totals of -500 and 100 give
        /// 400; with no rows it returns 0.
        /// </summary>
        private string SaleSqlString()
        {
            string sql = "SELECT  ISNULL(SUM(-Total),0) as sumtotal\tFROM Main_InOutStockTable\tWhere BillType in (11,45,160,305,141) AND SID=@stypeid AND bid=@btypeid";
            return sql;
        }

        /// <summary>
        /// Exact match against the comma-separated entries with no trimming, so "1" does not match
        /// "11" and " 11" would not match "11". A null or empty list returns false, and a null str
        /// matches nothing.
        /// </summary>
        public static bool ListContains(string list, string str)
        {
            if (String.IsNullOrEmpty(list))
            {
                return false;
            }
            string[] strs = list.Split(',');
            return Array.IndexOf(strs, str) >= 0;
        }
    }
}
