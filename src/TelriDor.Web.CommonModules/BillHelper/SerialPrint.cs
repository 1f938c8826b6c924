/*
 * Turns grid rows of serial-numbered goods chosen on a bill into a flat print payload, and sets
 * page flags on load. Initialize writes cargo space, free item and warehouse-or-workshop wording
 * into Context for the page script. InitConfigId names the page's stored configuration. The
 * writeData web method first collects every key used by any row, then walks each row through a
 * fixed list of known fields. For every field present it appends one value, then adds the current
 * user name, while row 0 alone builds the matching title and width lists.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// Builds label print rows from serial-numbered goods chosen on a bill; the client page reads
    /// Context values set here to decide which columns and wording to show.
    /// </summary>
    public class SerialPrint : ParamsPagerController
    {
        public override void Initialize()
        {
            // Base page setup runs before any Context key is written in this method.
            base.Initialize();
            // Cargo space and free item flags come from user configuration on each page load, so
            // changing the setting takes effect on the next open.
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//启用货位管理，活动区为假时不对货位进行操作
            // The page script reads this flag under the key IfUserFreeCustom, so the key text must
            // stay exactly as written.
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem; //启用打印自由项
            // Only the presence of the fromPage key matters, not its value; any caller passing it
            // gets the workshop wording instead of warehouse.
            if (this.pageParams.ContainsKey("fromPage"))
                Context["korwname"] = "车间";
            else
                Context["korwname"] = "仓库";
        }

        /// <summary>
        /// This id keys the page's saved configuration; renaming it detaches any stored layout.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            return "Page_SerialPrint";
        }

        /// <summary>
        /// Callable from the page script as a web method; pids is accepted but the result is built
        /// only from griddata and the current user.
        /// </summary>
        [WebMethod]
        public Dictionary<string, List<string>> writeData(string pids, List<IHashObject> griddata)
        {
            // Nothing checks griddata for null; a null list makes the Count read in the first loop
            // throw before the empty-data check is reached.
            Dictionary<string, List<string>> r = new Dictionary<string, List<string>>();
            // Holds every cell of every row in one flat sequence: row 0's columns, then row 1's,
            // and so on; nothing marks where a row ends, so the client must cut it by the title
            // count.
            ArrayList data = new ArrayList();
            // Both arrays start empty; they only seed the lists below and are replaced by the
            // built arrays once the loop finishes.
            string[] title = new string[] { };
            string[] width = new string[] { };
            // Titles and widths grow in step, one pair per printed column, so both lists always
            // have the same length.
            List<string> listTitle = new List<string>(title);
            List<string> listWidth = new List<string>(width);
            // gdHead is the union of keys across all rows, so a field present in any one row
            // becomes a column for every row.
            List<string> gdHead = new List<string>();
            //这是检测有哪些字段，有的话放到gdHead，按gdHead的顺序打印。
            for (int i = 0; i < griddata.Count; i++)
            {
                foreach (string key in griddata[i].Keys)
                {
                    // Example: row 0 has serial and ptypecode, row 1 has ptypecode and unit;
                    // gdHead becomes serial, ptypecode, unit, so both rows print those three
                    // columns plus the user column, and row 0 gets an empty unit cell.
                    if (!gdHead.Contains(key))
                    {
                        // Keys that none of the checks below look for are kept in gdHead but never
                        // printed, so unrecognised grid fields drop out of the label without
                        // error.
                        gdHead.Add(key);
                    }
                }
            }
            // Column order is fixed by the sequence of checks below, not by the order keys arrived
            // in gdHead.
            for (int i = 0; i < griddata.Count; i++)
            {
                // Each row appends the same number of cells, one per recognised key found in
                // gdHead plus the user name, which keeps row boundaries in data at fixed steps.
                IHashObject row = griddata[i];

                // A row lacking a key still gets an empty string for that column, which keeps
                // every row the same width as the title list.
                if (gdHead.Contains("serial"))
                {
                    // GetValue is given an empty default; whatever it returns is stored as is, and
                    // any null left in data is turned into an empty string in the copy loop near
                    // the end.
                    data.Add(row.GetValue<string>("serial", ""));
                    // Titles and widths are added only on the first row; since gdHead is the same
                    // for all rows, row 0 decides the columns for the whole print.
                    if (i == 0)
                    {
                        listTitle.Add("序列号");
                        // Every column gets the same width text 255; nothing in this method
                        // measures the content of a cell.
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("ptypecode"))
                {
                    data.Add(row.GetValue<string>("ptypecode", ""));
                    if (i == 0)
                    {
                        listTitle.Add("商品编号");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("ptypefullname"))
                {
                    data.Add(row.GetValue<string>("ptypefullname", ""));
                    if (i == 0)
                    {
                        listTitle.Add("商品名称");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("Ptype_pid_Pycode"))
                {
                    // Ptype_pid_Pycode and Ptype_pid_Name are checked here among the standard
                    // fields, so they print before the customization region even though they share
                    // its key prefix.
                    data.Add(row.GetValue<string>("Ptype_pid_Pycode", ""));
                    if (i == 0)
                    {
                        listTitle.Add("拼音码");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("Ptype_pid_Name"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Name", ""));
                    if (i == 0)
                    {
                        listTitle.Add("简名");
                        listWidth.Add("255");
                    }
                }


                if (gdHead.Contains("munitcode"))
                {
                    data.Add(row.GetValue<string>("munitcode", ""));
                    if (i == 0)
                    {
                        listTitle.Add("单位条码");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("nmprice"))
                {
                    // The price is read as a string like every other field; no rounding or number
                    // formatting is applied in this method.
                    data.Add(row.GetValue<string>("nmprice", ""));
                    if (i == 0)
                    {
                        listTitle.Add("商品单价");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("unit"))
                {
                    data.Add(row.GetValue<string>("unit", ""));
                    if (i == 0)
                    {
                        listTitle.Add("计量单位");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("btypename"))
                {
                    data.Add(row.GetValue<string>("btypename", ""));
                    if (i == 0)
                    {
                        listTitle.Add("往来单位名称");
                        listWidth.Add("255");
                    }
                }


                if (gdHead.Contains("billdate"))
                {
                    // The bill date is also read as a string, and no date formatting happens here.
                    data.Add(row.GetValue<string>("billdate", ""));
                    if (i == 0)
                    {
                        listTitle.Add("入单日期");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("kfullname"))
                {
                    // This title is fixed and does not follow the korwname value that Initialize
                    // puts in Context.
                    data.Add(row.GetValue<string>("kfullname", ""));
                    if (i == 0)
                    {
                        listTitle.Add("仓库");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("itemname"))
                {
                    // The free item column prints whenever any row carries itemname; this method
                    // does not consult the IfUserFreeCustom setting.
                    data.Add(row.GetValue<string>("itemname", ""));
                    if (i == 0)
                    {
                        listTitle.Add("自由项");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("goodsnumber"))
                {
                    data.Add(row.GetValue<string>("goodsnumber", ""));
                    if (i == 0)
                    {
                        listTitle.Add("批号");
                        listWidth.Add("255");
                    }
                }


                if (gdHead.Contains("usefullifeday"))
                {
                    // usefullifeday is a different key from Ptype_pid_Usefullifeday further down;
                    // grid data holding both keys prints two separate columns.
                    data.Add(row.GetValue<string>("usefullifeday", ""));
                    if (i == 0)
                    {
                        listTitle.Add("效期至");
                        listWidth.Add("255");
                    }
                }

                #region 以下商品信息定制

                // Keys with the Ptype_pid_ prefix are product fields added by customization; they
                // print after the standard fields, in this order.
                if (gdHead.Contains("Ptype_pid_unitentrycode"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_unitentrycode", ""));
                    if (i == 0)
                    {
                        listTitle.Add("基本单位条码");
                        listWidth.Add("255");
                    }
                }
                // This column uses the same title text as the previous one, so a print holding
                // both shows two identically headed columns.
                if (gdHead.Contains("Ptype_pid_baseunitname"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_baseunitname", ""));
                    if (i == 0)
                    {
                        listTitle.Add("基本单位条码");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Validdays"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Validdays", ""));
                    if (i == 0)
                    {
                        listTitle.Add("近效期(天)");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Usefullifeday"))
                {
                    // Paired with the usefullifeday column above, this one has its own title, so
                    // the two can sit side by side in one print.
                    data.Add(row.GetValue<string>("Ptype_pid_Usefullifeday", ""));
                    if (i == 0)
                    {
                        listTitle.Add("有效期(天)");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Type"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Type", ""));
                    if (i == 0)
                    {
                        listTitle.Add("型号");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("Ptype_pid_Standard"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Standard", ""));
                    if (i == 0)
                    {
                        listTitle.Add("规格");
                        listWidth.Add("255");
                    }
                }

                if (gdHead.Contains("Ptype_pid_ProducingArea"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_ProducingArea", ""));
                    if (i == 0)
                    {
                        listTitle.Add("产地");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_TurnoverDays"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_TurnoverDays", ""));
                    if (i == 0)
                    {
                        listTitle.Add("参考周转天数");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Comment"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Comment", ""));
                    if (i == 0)
                    {
                        listTitle.Add("备注");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_CostingMethod"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_CostingMethod", ""));
                    if (i == 0)
                    {
                        listTitle.Add("成本算法");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_CategoryName"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_CategoryName", ""));
                    if (i == 0)
                    {
                        listTitle.Add("商品类别");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_IsService"))
                {
                    // The service flag prints as the string read from the row; no yes or no
                    // wording is substituted here.
                    data.Add(row.GetValue<string>("Ptype_pid_IsService", ""));
                    if (i == 0)
                    {
                        listTitle.Add("是否服务商品");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Topsaleprice"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Topsaleprice", ""));
                    if (i == 0)
                    {
                        listTitle.Add("最高售价");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Topbuyprice"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Topbuyprice", ""));
                    if (i == 0)
                    {
                        listTitle.Add("最高进价");
                        listWidth.Add("255");
                    }
                }
                // The title text here is checked against nothing else; the column simply prints
                // whatever the Lowsaleprice field holds.
                if (gdHead.Contains("Ptype_pid_Lowsaleprice"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Lowsaleprice", ""));
                    if (i == 0)
                    {
                        listTitle.Add("最低售价");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Retailprice"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Retailprice", ""));
                    if (i == 0)
                    {
                        listTitle.Add("零售价");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Saletax"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Saletax", ""));
                    if (i == 0)
                    {
                        listTitle.Add("销售默认税率");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Buytax"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Buytax", ""));
                    if (i == 0)
                    {
                        listTitle.Add("采购默认税率");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Prebuyprice1"))
                {
                    // The five preset buy prices and the ten preset sale prices below follow in
                    // numeric order; each is checked on its own, so any subset of them can appear.
                    data.Add(row.GetValue<string>("Ptype_pid_Prebuyprice1", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设进价1");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Prebuyprice2"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Prebuyprice2", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设进价2");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Prebuyprice3"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Prebuyprice3", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设进价3");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Prebuyprice4"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Prebuyprice4", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设进价4");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Prebuyprice5"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Prebuyprice5", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设进价5");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice1"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice1", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价1");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice2"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice2", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价2");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice3"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice3", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价3");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice4"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice4", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价4");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice5"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice5", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价5");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice6"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice6", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价6");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice7"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice7", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价7");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice8"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice8", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价8");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice9"))
                {
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice9", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价9");
                        listWidth.Add("255");
                    }
                }
                if (gdHead.Contains("Ptype_pid_Presaleprice10"))
                {
                    // This is the last customized field, so a field added to this region prints
                    // before the user name column, which always comes last.
                    data.Add(row.GetValue<string>("Ptype_pid_Presaleprice10", ""));
                    if (i == 0)
                    {
                        listTitle.Add("预设售价10");
                        listWidth.Add("255");
                    }
                }
                #endregion
                //终端用户默认都有
                data.Add(UserInfoSetting.UserName);
                // The user name is appended on every row even when no known field matched, so a
                // row with no recognised keys still contributes exactly one cell.
                if (i == 0)
                {
                    listTitle.Add("终端用户");
                    listWidth.Add("255");
                }

            }

            // Conversion happens after the loop because the lists grow only while row 0 is
            // processed.
            title = listTitle.ToArray();
            // width ends with the same length as title because both lists received one entry in
            // every row-0 block.
            width = listWidth.ToArray();

            // Data is empty only when griddata has no rows, because every row adds at least the
            // user name.
            if (data.Count == 0)
            {
                // ThrowError is expected to abort the call here, so an empty print never reaches
                // the client.
                BillHandleResultException.ThrowError("所选择的商品【打印的条码】都为空，请检查！");
            }

            // s has one slot per cell, so its length is rows times columns; for 3 rows and 5
            // titles it holds 15 entries.
            string[] s = new string[data.Count];
            // The loop writes the empty string back into data before converting, so data and s end
            // holding the same values.
            for (int inxx = 0; inxx < data.Count; inxx++)
            {
                // Null entries become empty strings so ToString cannot fail and each position
                // stays filled.
                if (data[inxx] == null)
                {
                    data[inxx] = "";
                }
                // ToString on each stored value gives the exact text sent to the client for that
                // cell.
                s[inxx] = data[inxx].ToString();
            }

            // Key names title, width and data must match what the client script reads.
            r.Add("title", ((IEnumerable<string>)title).AsList());
            // Width is returned as its own list in the same order as title, so index n of each
            // describes the same column.
            r.Add("width", ((IEnumerable<string>)width).AsList());
            // Example: two rows holding only serial give title 序列号, 终端用户 and data serial0, user,
            // serial1, user, which the client reads as two rows of two cells.
            r.Add("data", ((IEnumerable<string>)s).AsList());
            // All three lists are returned even when only the user column exists, as when no row
            // has a recognised key.
            return r;
        }
    }
}
