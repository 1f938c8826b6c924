/*
 * Validates and normalizes the date fields of imported bill detail rows, writing results back
 * through SetPropertyValue. ProduceValidDateProcess keeps production and expiry dates only when
 * the row's costing method is not 1 and the matching user setting is on. Otherwise it clears them,
 * or rejects the row when the import is not a detail import. StartDateEndDateProcess checks a
 * start/end pair for order and a lower bound, reformats given dates, and falls back to
 * ConfigInfo's start and end dates when one is missing. Both return null on success and the
 * message for the first failed rule otherwise.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class DateProcess : Process
    {
        public DateProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }
        #region 生产日期验证
        /// <summary>
        /// 生产日期之前没验证，只有界面上才验证
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail">单据的每一行数据</param>
        /// <returns></returns>
        public string ProduceValidDateProcess<T>(T detail)
        {
            // DateTime.MinValue means "not given". Empty text, or text GetDateTimeValue cannot
            // turn into a date, leaves the value at MinValue, and every later check then skips it.
            DateTime produceDate = DateTime.MinValue;
            DateTime validDate = DateTime.MinValue;
            int? intCostMethod = detail.GetIntValue("CostingMethod");
            int iCostMethod = 1;
            // A missing CostingMethod is null, which also differs from 1, so such rows still get
            // their dates checked. Only method 1 reaches the else branch that clears both dates.
            bool costingNo = intCostMethod != iCostMethod;
            if (costingNo)
            {
                DateTime? dtTemp;
                if (!string.IsNullOrEmpty(detail.GetStringValue("ProduceDate")))
                {
                    dtTemp = detail.GetDateTimeValue("ProduceDate");
                    produceDate = dtTemp.HasValue ? dtTemp.GetValueOrDefault() : DateTime.MinValue;
                }
                if (!string.IsNullOrEmpty(detail.GetStringValue("ValidDate")))
                {
                    dtTemp = detail.GetDateTimeValue("ValidDate");
                    validDate = dtTemp.HasValue ? dtTemp.GetValueOrDefault() : DateTime.MinValue;
                }
                if (UserConfigSetting.IfUseProduceDate)
                {
                    // Dates before DefaultNumberValue.MiniDateTime are rejected, and the message
                    // states that bound as 1900-01-01.
                    if (produceDate != DateTime.MinValue && produceDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
                    {
                        return "生产日期不能小于1900-01-01";
                    }
                    else if (produceDate != DateTime.MinValue)
                    {
                        // An accepted date is stored back as its short date string passed through
                        // FormatDateCN, replacing whatever text the sheet held.
                        detail.SetPropertyValue("ProduceDate", produceDate.ToShortDateString().FormatDateCN());
                    }
                }
                else if (produceDate != DateTime.MinValue)
                {
                    // With the production-date setting off, a detail import silently drops a
                    // supplied date, while other imports reject the whole row.
                    if (_configInfo.IsDetail)
                    {
                        detail.SetPropertyValue("ProduceDate", string.Empty);
                    }
                    else
                    {
                        return "物流单据商品未采用生产日期不能填写生产日期";
                    }
                }
                // The expiry date follows the same rules as the production date, under its own
                // setting.
                if (UserConfigSetting.IfUseValidDate)
                {
                    //效期至不能小于1900-01-01
                    if (validDate != DateTime.MinValue && validDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
                    {
                        return "效期至不能小于1900-01-01";
                    }
                    else if (validDate != DateTime.MinValue)
                    {
                        detail.SetPropertyValue("ValidDate", validDate.ToShortDateString().FormatDateCN());
                    }
                }
                else if (validDate != DateTime.MinValue)
                {
                    if (_configInfo.IsDetail)
                    {
                        detail.SetPropertyValue("ValidDate", string.Empty);
                    }
                    else
                    {
                        return "物流单据商品未采用效期至不能填写效期至";
                    }
                }
            }
            else
            {
                // Rows with costing method 1 leave with both dates cleared, whatever the sheet
                // supplied.
                detail.SetPropertyValue("ProduceDate", string.Empty);
                detail.SetPropertyValue("ValidDate", string.Empty);
            }
            return null;
        }
        #endregion
        #region 计划加工的开完日期验证
        public string StartDateEndDateProcess<T>(T detail)
        {
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            // GridType only selects the wording of each error message. The checks themselves are
            // the same for every grid.
            string strGridType = detail.GetStringValue("GridType");
            DateTime? dtTmp;
            if (!string.IsNullOrEmpty(detail.GetStringValue("StartDate")))
            {
                dtTmp = detail.GetDateTimeValue("StartDate");
                startDate = dtTmp.HasValue ? dtTmp.GetValueOrDefault() : DateTime.MinValue;
            }
            if (!string.IsNullOrEmpty(detail.GetStringValue("EndDate")))
            {
                dtTmp = detail.GetDateTimeValue("EndDate");
                endDate = dtTmp.HasValue ? dtTmp.GetValueOrDefault() : DateTime.MinValue;
            }

            // Order is checked before the lower bound, and only when both dates are given. For
            // example, a start one day after the end fails here, while a start with no end never
            // does.
            if (endDate != DateTime.MinValue && startDate != DateTime.MinValue && startDate > endDate)
            {
                if (strGridType == "Product")
                    return "开工日期不能大于完工日期";
                if (strGridType == "Procedure")
                    return "计划开工时间不能大于计划完工时间";
                if (strGridType == "Product" && (int)_configInfo.billtype == 801001)
                    return "计划加工日期不能大于计划完工日期";
                return "生效日期不能大于失效日期";
            }
            //开始日期不能小于1900-01-01
            if (startDate != DateTime.MinValue && startDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                if (strGridType == "Product")
                    return "开工日期不能小于1900-01-01";
                if (strGridType == "Procedure")
                    return "计划开工时间不能小于1900-01-01";
                if (strGridType == "Product" && (int)_configInfo.billtype == 801001)
                    return "计划加工日期不能小于1900-01-01";
                return "生效日期不能小于1900-01-01";
            }
            //未输入开始日期，则默认为单据详情的开始日期
            if (startDate != DateTime.MinValue)
            {
                //开始日期

                detail.SetPropertyValue("StartDate", startDate.ToShortDateString().FormatDateCN());

            }
            else
            {
                // A row without a start date takes _configInfo.StartDate. The start is written
                // before the end-date bound check below, so a row rejected for its end date has
                // already had StartDate rewritten.
                detail.SetPropertyValue("StartDate", _configInfo.StartDate);
            }

            //截至日期不能小于1900-01-01
            if (endDate != DateTime.MinValue && endDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                if (strGridType == "Product")
                    return "完工日期不能小于1900-01-01";
                if (strGridType == "Procedure")
                    return "计划完工时间不能小于1900-01-01";
                if (strGridType == "Product" && (int)_configInfo.billtype == 801001)
                    return "计划完工日期不能小于1900-01-01";
                return "失效日期不能小于1900-01-01";
            }
            //结束日期
            if (endDate != DateTime.MinValue)
            {
                // A given end date is normalized the same way as the start date; a missing one
                // takes _configInfo.EndDate.
                detail.SetPropertyValue("EndDate", endDate.ToShortDateString().FormatDateCN());
            }
            else
            {
                //未输入结束日期，则默认为单据详情的结束日期
                detail.SetPropertyValue("EndDate", _configInfo.EndDate);
            }
            return null;
        }
        #endregion
    }
}
