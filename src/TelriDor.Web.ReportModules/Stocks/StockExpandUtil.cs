/*
 * Builds export columns and summary values for stock reports whose dynamic field names end in
 * fixed suffixes. ExportList maps the provider name to a report type, loads per-operator display
 * flags from Sys_StockDistribute_Config, and appends one ColumnsInfo for each new suffixed field
 * that the flags allow. ExportSummaryItems copies missing summary items across and rounds their
 * values by kind. The display name of each column comes from stripping a trailing suffix and
 * re-adding it after a hyphen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks
{
    public class StockExpandUtil
    {
        //需要去掉的字符串
        private static string GetRemoveSuffixString(string val, string str)
        {
            // The suffix is inserted into the pattern unescaped, and the $ anchor means only a
            // trailing occurrence is removed. For example, "总仓账面库存" with "账面库存" gives "总仓".
            string pattern = string.Format(@"({0})$", str);
            return Regex.Replace(val, pattern, "");
        }

        /// <summary>
        /// All three flags default to true when no config row exists. The float and custom-assist
        /// flags are also cleared unless UserConfigSetting.DoubleUnit is on.
        /// </summary>
        public static HashObject GetStockDistributeConfig(int reporttype)
        {
            bool isShowFloat = true;
            bool isShowCost = true;
            bool isShowCustomassistqty = true;
            HashObject result = new HashObject();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@EID", SessionManager.EID);
                dbParameters.Add("@REPORTTYPE", reporttype);
                DataRow dr = CustomDapperExtensions.ExecuteFirstRowSQL(context, "select * from Sys_StockDistribute_Config where REPORTTYPE=@REPORTTYPE and eid=@EID", dbParameters);
                if (dr != null)
                {
                    // A DBNull in any flag column makes Convert.ToBoolean throw
                    // InvalidCastException.
                    if (!Convert.ToBoolean(dr["IsShowFloatQty"]))
                    {
                        isShowFloat = false;
                    }
                    if (!Convert.ToBoolean(dr["IsShowCost"]))
                    {
                        isShowCost = false;
                    }
                    if (!Convert.ToBoolean(dr["IsShowCustomassistQty"]))
                    {
                        isShowCustomassistqty = false;
                    }
                }
                result["isshowfloat"] = isShowFloat && UserConfigSetting.DoubleUnit;
                result["showcost"] = isShowCost;
                result["isshowcustomassistqty"] = isShowCustomassistqty && UserConfigSetting.DoubleUnit;

                return result;
            }
        }
        /// <summary>
        /// Provider names that are not listed fall back to report type 0, the same type as the
        /// stock-distribute providers.
        /// </summary>
        private static int GetReportType(string privoderName)
        {
            int reporttype = 0;
            switch (privoderName)
            {
                case "StockDistributeTreeDataProvider":
                case "StockDistributeLineDataProvider":
                    reporttype = 0;
                    break;
                case "GoodsAllocateDataProvider":
                case "GoodsAllocateLineDataProvider":
                    reporttype = 1;
                    break;
                default:
                    reporttype = 0;
                    break;
            }
            return reporttype;
        }
        public static List<ColumnsInfo> ExportList(List<ColumnsInfo> list, _ScriptDbItemList dataList, string providername)
        {
            HashObject control = GetStockDistributeConfig(GetReportType(providername));

            foreach (string field in dataList.fields)
            {
                // A field that already has a column is skipped, so existing definitions are never
                // replaced or duplicated.
                if (list.Exists(t => t.Id == field))
                {
                    continue;
                }
                // Because && binds tighter than ||, the DoubleUnit condition applies only to the
                // custom-assist suffix. The other suffixes pass this test regardless of it.
                if (field.EndsWith("账面库存") || field.EndsWith("浮动数量") || field.EndsWith("成本均价") || field.EndsWith("成本金额") || field.EndsWith("车间库存") || field.EndsWith("委外库存") || field.EndsWith("自定义辅助数量") && UserConfigSetting.DoubleUnit)
                {

                    #region  配置
                    // Cost price and cost amount need showcost, float quantity needs isshowfloat,
                    // and custom-assist quantity needs isshowcustomassistqty. The other suffixes
                    // are always exported.
                    if (field.EndsWith("成本均价") || field.EndsWith("成本金额"))
                    {
                        if (!control.GetValue<bool>("showcost"))     //按照是否显示或隐藏成本显示数据            
                            continue;
                    }
                    else if (field.EndsWith("浮动数量"))
                    {
                        if (!control.GetValue<bool>("isshowfloat"))
                            continue;
                    }
                    else if (field.EndsWith("自定义辅助数量") && !control.GetValue<bool>("isshowcustomassistqty"))
                    {
                        continue;
                    }

                    #endregion
                    string fieldname = "";
                    string typename = "";
                    string summary = "";

                    #region 导出字段处理
                    // Each suffix also fixes the TypeName: Qty for stock-like quantities, Price
                    // for average cost, Total for cost amount, and empty for custom-assist
                    // quantity. For example, "总仓成本金额" becomes "总仓-成本金额" with TypeName Total.
                    if (field.EndsWith("账面库存"))
                    {
                        fieldname = GetRemoveSuffixString(field, "账面库存") + "-账面库存";
                        typename = "Qty";
                    }
                    else if (field.EndsWith("浮动数量"))
                    {
                        fieldname = GetRemoveSuffixString(field, "浮动数量") + "-浮动数量";
                        typename = "Qty";
                    }
                    else if (field.EndsWith("成本均价"))
                    {
                        fieldname = GetRemoveSuffixString(field, "成本均价") + "-成本均价";
                        typename = "Price";
                    }
                    else if (field.EndsWith("成本金额"))
                    {
                        fieldname = GetRemoveSuffixString(field, "成本金额") + "-成本金额";
                        typename = "Total";
                    }
                    else if (field.EndsWith("车间库存"))
                    {
                        fieldname = GetRemoveSuffixString(field, "车间库存") + "-车间库存";
                        typename = "Qty";
                    }
                    else if (field.EndsWith("委外库存"))
                    {
                        fieldname = GetRemoveSuffixString(field, "委外库存") + "-委外库存";
                        typename = "Qty";
                    } else if (field.EndsWith("自定义辅助数量"))
                    {
                        fieldname = GetRemoveSuffixString(field, "自定义辅助数量") + "-自定义辅助数量";
                        typename = "";
                    }
                    #endregion

                    // Id keeps the raw field name so the column still binds to the data field,
                    // while Name carries the hyphenated display text.
                    list.Add(new ColumnsInfo
                    {
                        Id = field,
                        Name = fieldname,
                        TypeName = typename,
                        Summary = summary,
                        DisplayEmptyForZero = false,
                        DropDownItems = new List<DropDownItem>(),
                        Format = ""
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Moves each item from items1 whose DataField is not yet in items and whose Value is not
        /// null. The same object is added, so its Value is changed in place. Quantity suffixes are
        /// rounded with the Qty digit setting and cost amount with Total; any other suffix is added
        /// unformatted.
        /// </summary>
        public static SummaryItemCollection ExportSummaryItems(SummaryItemCollection items, SummaryItemCollection items1)
        {
            try
            {
                foreach (SummaryItem temp in items1)
                {
                    if (!items.Exists(t => t.DataField == temp.DataField) && temp.Value != null)
                    {
                        if (temp.DataField.EndsWith("账面库存") || temp.DataField.EndsWith("浮动数量") || temp.DataField.EndsWith("车间库存") || temp.DataField.EndsWith("委外库存"))
                            temp.Value = DigitConfigSetting.FormaDigit(Convert.ToDecimal(temp.Value), TelriDor.DigitType.Qty);
                        else if (temp.DataField.EndsWith("成本金额"))
                            temp.Value = DigitConfigSetting.FormaDigit(Convert.ToDecimal(temp.Value), DigitType.Total);
                        items.Add(temp);
                    }
                }

                return items;
            }
            catch (Exception)
            {
                // If any conversion throws, for example a non-numeric value, the items already
                // moved are kept and the rest of items1 is dropped.
                return items;
            }
        
        }
    }

}
