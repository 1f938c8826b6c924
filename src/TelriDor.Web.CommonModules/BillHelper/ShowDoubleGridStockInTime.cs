/*
 * Prepares the context for a page showing two stock-in-time grids, one for the incoming side and
 * one for the outgoing side of a bill. Initialize copies the in- and out-suffixed page parameters
 * into two separate ShowSingleGridStockInTimePageParam objects. It blanks their cargo fields for
 * certain bill types and stores a data provider for each in Context. It then derives display and
 * permission flags from the bill type, price-view limits, version checks, audit state and
 * cargo-space configuration. All of this is read from pageParams after base.Initialize has run.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class ShowDoubleGridStockInTime : ParamsPagerController<ShowDoubleGridStockInTimePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Wraps the warehouse full names in 【 】 for display, so a null or empty name still
            // yields "【】"; note the incoming name is read from kinfullname.
            Context["inkfullname"] = "【" + pageParams.kinfullname + "】";
            Context["outkfullname"] = "【" + pageParams.koutfullname + "】";

            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;//已启用批号管理的，要求存档字段计算增加批号对应保质期，可选择系统参数扫描增加行数为10行

            // The incoming grid's parameters come only from the in-suffixed fields, plus the
            // shared stypeid and isap.
            ShowSingleGridStockInTimePageParam inpageparam = new ShowSingleGridStockInTimePageParam();
            inpageparam.PtypeID = pageParams.ptypeidin;
            inpageparam.Qty = pageParams.qtyin;
            inpageparam.IsUnittwo = pageParams.isunittwoin;
            inpageparam.ktypeid = pageParams.ktypeidin;
            inpageparam.StypeID = pageParams.stypeid;
            inpageparam.Goodsnumbers = pageParams.ingoodsnumbers;
            inpageparam.ProduceDates = pageParams.inProduceDates;
            inpageparam.ValidDates = pageParams.inValidDates;
            inpageparam.ItemIDs = pageParams.inItemIDs;
            inpageparam.IsCombineds = pageParams.inIsCombineds;
            inpageparam.IsAp = pageParams.isap;
            // For bill type 173 all four cargo fields of the incoming grid are blanked, so its
            // provider gets no cargo location at all; any other bill type passes both the incoming
            // and outgoing cargo ids and names through.
            if (pageParams.billtype == 173)
            {
                inpageparam.CargoIDIn = "";
                inpageparam.CargoFullNameIn = "";
                inpageparam.outcargoid = "";
                inpageparam.outcargofullname = "";
                Context["InStockInTimeDataSource"] = new ShowSingleGridStockInTimetDataProvider(inpageparam);
            }
            else
            {
                inpageparam.CargoIDIn = pageParams.incargoid;
                inpageparam.CargoFullNameIn = pageParams.incargofullname;
                inpageparam.outcargoid = pageParams.outcargoid;
                inpageparam.outcargofullname = pageParams.outcargofullname;
                Context["InStockInTimeDataSource"] = new ShowSingleGridStockInTimetDataProvider(inpageparam);
            }

            // The outgoing grid mirrors the incoming one, filled from the out-suffixed fields with
            // the same shared stypeid and isap.
            ShowSingleGridStockInTimePageParam outpageparam = new ShowSingleGridStockInTimePageParam();
            outpageparam.PtypeID = pageParams.ptypeidout;
            outpageparam.Qty = pageParams.qtyout;
            outpageparam.IsUnittwo = pageParams.isunittwoout;
            outpageparam.ktypeid = pageParams.ktypeidout;
            outpageparam.StypeID =pageParams.stypeid;
            outpageparam.Goodsnumbers = pageParams.outgoodsnumbers;
            outpageparam.ProduceDates = pageParams.outProduceDates;
            outpageparam.ValidDates = pageParams.outValidDates;
            outpageparam.ItemIDs = pageParams.outItemIDs;
            outpageparam.IsCombineds = pageParams.outIsCombineds;
            outpageparam.IsAp = pageParams.isap;
            // Bill type 174 blanks every cargo field of the outgoing grid, the mirror image of the
            // 173 case for the incoming grid.
            if (pageParams.billtype == 174)
            {
                outpageparam.CargoIDIn = "";
                outpageparam.CargoFullNameIn = "";
                outpageparam.outcargoid = "";
                outpageparam.outcargofullname = "";
                Context["OutStockInTimeDataSource"] = new ShowSingleGridStockInTimetDataProvider(outpageparam);
            }
            else
            {
                // Outside bill type 174 the outgoing cargo id and name are always passed through.
                outpageparam.outcargoid = pageParams.outcargoid;
                outpageparam.outcargofullname = pageParams.outcargofullname;

                if (pageParams.billtype == 173)//调拨时 撤销/退回 不用传入库的货位
                {
                    outpageparam.CargoIDIn = "";
                    outpageparam.CargoFullNameIn = "";
                    Context["OutStockInTimeDataSource"] = new ShowSingleGridStockInTimetDataProvider(outpageparam);
                }
                else
                {
                    // For bill types other than 173 and 174, the outgoing grid's CargoIDIn and
                    // CargoFullNameIn are filled from outcargoid and outcargofullname, not from
                    // incargoid.
                    outpageparam.CargoIDIn = pageParams.outcargoid;
                    outpageparam.CargoFullNameIn = pageParams.outcargofullname;
                    Context["OutStockInTimeDataSource"] = new ShowSingleGridStockInTimetDataProvider(outpageparam);
                }
            }

            // Each price flag is an empty string when the user holds the matching limit and "****"
            // otherwise; a user without LIMIT_CHECKCOSTPRICE gets showCostPrice = "****".
            Context["showPrice1"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            Context["showPrice2"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            Context["showPrice3"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            Context["showPrice4"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            Context["showCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["showRecPrice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";

            //是否显示近效期
            Context["showwxqty"] = new List<int> {
                165,
                166,
                167,
                168,
                169,
                170,
                171,
                172,
                173,
                174,
                175
            }.Contains(pageParams.billtype) && (VersionInfo.IsS6Version() || VersionInfo.IsS1OrS3Version());

            //是否有数量可编辑权限
            if (pageParams._auditFlag || pageParams.ismodalform || pageParams.redWordState != 0)
            {
                // Audited, modal or red-word (nonzero redWordState) bills always lock quantity
                // editing and disable saving, whatever _isreadonly says.
                Context["bqtyReadOnly"] = true;
                Context["isCanSave"] = false;
            }
            else
            {
                // Otherwise the quantity lock follows the page's own read-only flag, while saving
                // stays allowed even when _isreadonly is true.
                Context["bqtyReadOnly"] = pageParams._isreadonly;
                Context["isCanSave"] = true;
            }
            //显示货位启用
            if (pageParams.billtype == 175)//货位调拨单存在一行明细因此调入调出货位都显示
            {
                // Bill type 175 turns both cargo-space flags off regardless of the mngcargospace
                // setting.
                Context["IfUseCargoSpacein"] = false;
                Context["IfUseCargoSpaceout"] = false;

            }
            else
            {
                Context["IfUseCargoSpacein"] = UserConfigSetting.mngcargospace;//启用货位管理，活动区为假时不对货位进行操作
                Context["IfUseCargoSpaceout"] = UserConfigSetting.mngcargospace;

                // Types 173 and 174 each switch off one side only, matching the grids whose cargo
                // fields were blanked above: 173 the incoming side, 174 the outgoing side.
                if (pageParams.billtype == 173)
                {
                    Context["IfUseCargoSpacein"] = false;
                }
                if (pageParams.billtype == 174)
                {
                    Context["IfUseCargoSpaceout"] = false;
                }
            }
            // Holds the negation of isVirtualStock, so it is true when virtual stock is off.
            Context["isusevirtualstock"] = !UserConfigSetting.isVirtualStock;
        }
    }
}
