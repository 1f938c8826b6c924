/*
 * Serves a popup for the modify conditions of bill auditing. Initialize puts the passed-in reason
 * data, bill type, operate type and audit level into the context. It also adds the bill type's
 * preset reasons from GetDefaultReason, their "id=title" text from GetReasonText and their count.
 * GetDefaultReason reads the preset reason id list, loads the matching Sys_AuditingReason rows and
 * hands them to ReplaceBillAuditingReason for the bill type. The web method GetReasonValue turns
 * one dropdown reason's "value=text" list into a two-column table, leaving out the values that
 * ExcludeReasonValue lists for the bill type.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BillPublicService.Auditing;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    /// <summary>
    /// 单据级别设置修改弹窗
    /// </summary>
    public class BillAuditConfigReason : ParamsPagerController<BillAuditConfigReasonPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            //含修改条件
            Context["reasondata"] = pageParams.ReasonData;
            //默认修改条件
            var defaultreasondata = GetDefaultReason(this.pageParams.BillType);
            Context["billtype"] = this.pageParams.BillType;
            Context["defaultreasondata"] = defaultreasondata;
            Context["operatetype"] = pageParams.OperateType;
            Context["reasontext"] = GetReasonText(defaultreasondata, this.pageParams.BillType);
            Context["auditinglevel"] = this.pageParams.AuditingLevel;
            // GetDefaultReason never returns null, so a bill type with no preset reasons gives a
            // count of zero here and an empty text from GetReasonText.
            Context["count"] = defaultreasondata.Count();
        }
        /// <summary>
        /// 默认修改条条件
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public List<AuditingReasonPreData> GetDefaultReason(BillType billtype)
        {
            // Stays empty when the bill type has no preset reason ids; callers get an empty list,
            // not null.
            List<AuditingReasonPreData> returnmodel = new List<AuditingReasonPreData>();
            // The result is a comma-separated list of reason ids, split on commas below.
            string reasonids = AuditingReasonEntity.GetDefaultAuditingReason(billtype); //获取预设reasonid
            //单据系统预设修改条件描述
            if (!string.IsNullOrEmpty(reasonids))
            {
                // Each piece is trimmed and kept only if it parses as an int, so only integers
                // reach the IN list built below. For example, "3, 5,x" becomes "3,5".
                var safereasonids = string.Join(",", reasonids.Split(',')
                    .Select(s => s.Trim())
                    .Where(s => { int id; return int.TryParse(s, out id); }));
                var reason = new ReplaceBillAuditingReason();
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // ReasonKey and ReasonType come back lower-cased. This matches the lower-case
                    // type checks in GetReasonValue.
                    string sql = "SELECT ReasonID,LOWER(ReasonKey) as reasonkey,ReasonTitle,LOWER(ReasonType) as reasontype,ReasonValue,MaxValue,MinValue FROM Sys_AuditingReason WHERE ReasonID IN (" + safereasonids + ")  ";
                    returnmodel = db.Query<AuditingReasonPreData>(sql).ToList();
                    // ModifyReasonValue gets the open context and the loaded list before the
                    // context is disposed at the end of the using block.
                    reason.ModifyReasonValue(db, returnmodel, (int)billtype);
                }
            }
            return returnmodel;
        }
        /// <summary>
        /// 获取修改条件
        /// </summary>
        /// <param name="data"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        private string GetReasonText(List<AuditingReasonPreData> data, BillType BillType)
        {
            var returnreasontext = string.Empty;
            string tempreasontitle = string.Empty;
            var reason = new ReplaceBillAuditingReason();
            // Each reason adds "id=title," with the title as returned by ModifyReasonTitle for
            // this bill type.
            foreach (var item in data)
            {
                tempreasontitle = reason.ModifyReasonTitle(item.ReasonID, item.ReasonTitle, (int)BillType);
                returnreasontext += item.ReasonID + "=" + tempreasontitle + ",";
            }
            // Empty data gives an empty string. Without this check, Substring(0, -1) below would
            // throw.
            if (returnreasontext.Length == 0)
            {
                return returnreasontext;
            }
            // Drops the trailing comma. For example, reasons 3 "A" and 5 "B" give "3=A,5=B," and
            // then "3=A,5=B".
            return returnreasontext.Substring(0, returnreasontext.Length - 1);
        }
        /// <summary>
        /// 获取修改条件的下拉值
        /// </summary>
        /// <param name="reasonid"></param>
        /// <param name="billtype"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetReasonValue(int reasonid, int billtype, List<AuditingReasonPreData> data)
        {
            string reasonvalue = String.Empty;
            DataTable dt = new DataTable();
            dt.Columns.Add("reasonvalue1");
            dt.Columns.Add("reasonvaluetext1");
            // The first reason whose id matches and whose type is dropdown or regionanddropdown
            // supplies the values. A matching reason of another type is passed over and the search
            // goes on. A null list throws.
            foreach (var item in data)
            {
                if (reasonid == item.ReasonID)
                {
                    if (item.ReasonType.ToLower() == "dropdown" || item.ReasonType.ToLower() == "regionanddropdown")
                    {
                        reasonvalue = item.ReasonValue;
                        break;
                    }
                }
            }
            // If no reason matched or its ReasonValue is empty, the table keeps its two columns
            // and has no rows.
            if (!string.IsNullOrEmpty(reasonvalue))
            {
                var excludeValue = ExcludeReasonValue(billtype); //获取不需要展示的修改条件值
                // ReasonValue holds comma-separated "value=text" pairs. For example, "1=A,2=B"
                // gives the rows (1, A) and (2, B).
                var reasonvaluearr = reasonvalue.Split(',');
                for (int i = 0; i < reasonvaluearr.Length; i++)
                {
                    var item = reasonvaluearr[i];
                    // The exclusion test uses the text after the first '='. Every pair must
                    // contain '=', because Split('=')[1] throws on a pair without one.
                    if (!excludeValue.Any(a => a.Equals(item.Split('=')[1])))
                    {
                        var dr = dt.NewRow();
                        dr["reasonvalue1"] = item.Split('=')[0];
                        dr["reasonvaluetext1"] = item.Split('=')[1];
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// 某些单据类型，排除指定值搜索条件
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        List<string> ExcludeReasonValue(int billtype)
        {
            // Only the sale invoice type excludes a value. Every other bill type gets an empty
            // list, so nothing is filtered.
            List<string> excludeValue = new List<string>();

            if (billtype == (int)BillType.INVOICE_SALE_VCHTYPE)
            {
                excludeValue.Add("最近售价");
            }

            return excludeValue;
        }
    }

    /// <summary>
    /// 参数实体
    /// </summary>
    [Serializable]
    public class BillAuditConfigReasonPageParams : PageBaseParams
    {

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 操作类型 1修改  2重新审核
        /// </summary>
        public int OperateType { get; set; } = 1;

        /// <summary>
        /// 含修改条件
        /// </summary>
        public List<AuditingReasonPreData> ReasonData { get; set; }

        /// <summary>
        /// 审核Id
        /// </summary>
        public int AuditingId { get; set; }

        /// <summary>
        /// 审核进度Id
        /// </summary>
        public int AuditingStepId { get; set; }

        /// <summary>
        /// 审核级别
        /// </summary>
        public int AuditingLevel { get; set; }


    }
}
