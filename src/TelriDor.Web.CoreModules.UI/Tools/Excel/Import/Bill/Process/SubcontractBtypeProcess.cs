/*
 * Validates the subcontracting unit code or name held in BCode, from either a bill entity or a raw
 * data row, and returns an error message or an empty string. Both paths look the value up in
 * Bas_BType, reject parent nodes (non-zero sonnum) and rows without a TypeID, and then, unless EID
 * is 2, require that TypeID among the rows F_GetManDetailBType returns for the EID. The bill path
 * lets the config's BaseInfoKey choose the match column, rejects duplicate matches and stores the
 * found bid in the bill's BID. The row path always matches by code and writes nothing back.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System.Linq;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Logger;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// Matches the subcontractor on a bill header or a data row, requiring an active client with
    /// IsClient=2 and IsOutsourcing=1, then checks the operator's rights on that client.
    /// </summary>
    public class SubcontractBtypeProcess : Process
    {
        /// <summary>
        /// The base Process keeps the context and config; every query here goes through _dbContext,
        /// and EID and BaseInfoKey are read from _configInfo.
        /// </summary>
        public SubcontractBtypeProcess(IDbContext dbContext, ConfigInfo _configInfo)
            : base(dbContext, _configInfo)
        {
        }
        /// <summary>
        /// 通用表头的委外供应商，委外加工商编号匹配信息检查
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public string Process<T>(T bill)
        {
            // Stays empty in the header check, so these messages carry no leading title, unlike
            // the row check where the title is the unit's name.
            string excelTitle = string.Empty;

            string whereField = string.Empty;
            StringBuilder sb = null;
            SqlDbParameters param = null;
            string columnName = null;
            string valueErrorMsg = null;
            //生产商或委托商
            switch (this._configInfo.BaseInfoKey)
            {
                // ByCode matches UserCode and ByFullName matches FullName; the label chosen here
                // is used only in the empty-value message.
                case BaseInfoCheckerKey.ByCode:
                    columnName = "UserCode = @Value";
                    valueErrorMsg = "委外加工单位编号";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    columnName = "FullName = @Value";
                    valueErrorMsg = "委外加工单位名称";
                    break;
            }
            whereField = "BCode";
            string value = bill.GetStringValue(whereField);
            if (string.IsNullOrEmpty(value))
            {
                // With ByCode and an empty BCode, this returns "委外加工单位编号不能为空!".
                return string.Format("{0}{1}不能为空!", excelTitle, valueErrorMsg);
            }
            //发行商(类型是客户,是委外加工单位且客户供应页签选中启用委外，并且是否停用,Deleted不等于1的数据)
            // is it disable
            sb = new StringBuilder(500);
            // The cell value travels as the @Value parameter; only the fixed column clause from
            // the switch is spliced into the SQL text.
            sb.AppendFormat("SELECT typeid,bid,sonnum FROM Bas_BType WHERE {0} AND Deleted=0 AND IsClient=2 AND IsOutsourcing=1 ", columnName);
            param = new SqlDbParameters();
            param.Add("@Value", value);
            // All matches are fetched so that a duplicate full name can be reported; a code match
            // is expected to give a single row.
            IEnumerable<IHashObject> dataRows = _dbContext.Select(sb.ToString(), param);
            IHashObject dataRow = null;
            // The duplicate message is returned whenever more than one row matches, whichever key
            // is in use.
            if (dataRows.Count() > 1)
            {
                //如果按名称导入有多个匹配的数据行直接返回空，按编号导入只会取到一个匹配的数据行
                return string.Format("按委外加工单位名称匹配，委外加工单位名称存在重复的情况，无法导入，请选择按照编号匹配再导入");
            }

            // FirstOrDefault yields null when no row matched, which the next check reports.
            dataRow = dataRows.FirstOrDefault();

            if (dataRow is null)
            {
                return string.Format("{0} 委外加工单位不存在或者停用或者不是子类或者没有启用委外加工单位选项", excelTitle);
            }
            // A non-zero sonnum marks a parent node, which cannot be put on a bill.
            if (dataRow.GetValue("sonnum", 0) != 0)
            {
                return string.Format("{0} 委外加工单位不能为父节点!", excelTitle);
            }

            // Missing columns fall back to an empty TypeID and a bid of 0; the empty TypeID is
            // rejected just below.
            var typeId = dataRow.GetValue("typeid", string.Empty);
            var val = dataRow.GetValue("bid", 0);
            if (string.IsNullOrEmpty(typeId))
            {
                return string.Format("{0} 委外加工单位信息不合法!", excelTitle);
            }
            //当前登陆用户的客户供应商树判断，只导入当前登陆用户的客户供应商树	

            //判断当前登陆用户的单据权限中的供应商，只导入当前用户能导入的供应商，返回提示判断用户的供应树权限
            if (_configInfo.EID != 2)
            {
                //获取客户供应树的权限
                dataRow = null;
                sb.Length = 0;
                // Rights are checked by the row's TypeID against the set returned for this EID;
                // EID 2 skips the check.
                sb.Append(" SELECT TOP 1 1 FROM F_GetManDetailBType(@eid) WHERE TypeId=@typeid");
                // A fresh parameter set means only @eid and @typeid go with the rights query.
                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", typeId);
                if (_dbContext.SelectFirstRow(sb.ToString(), param) is null)
                {
                    return string.Format("{0} 当前操作员不具备该委外加工单位的权限!", excelTitle);
                }
            }

            // BID is set on the bill only when every check passes.
            bill.SetPropertyValue("BID", val);
            // An empty string tells the caller the header passed every check.
            return string.Empty;
        }

        /// <summary>
        /// 委外加工单位检查(依据数据行数据)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="btypeOrDealBtype"></param>
        /// <returns></returns>
        public string Process(IHashObject row, int btypeOrDealBtype, ExcelType excelType)
        {
            // The row check always matches by code, takes the first matching row without a
            // duplicate test and never writes a BID back; its messages begin with this title.
            string excelTitle = "委外加工单位";
            string whereField = "BCode";
            string condition = "UserCode = @Value";
            string valueTitle = "委外加工单位编号";
            string value = row.GetValue(whereField, "");
            if (string.IsNullOrEmpty(value))
            {
                return string.Format("{0}{1}不能为空!", excelTitle,valueTitle);
            }

            StringBuilder sb = new StringBuilder(500);
            //clien!=0：供应商 是0：客户,isOutsourcing=1:委外加工单位
            sb.AppendFormat("SELECT typeid,bid,sonnum FROM Bas_BType WHERE {0} AND Deleted=0  AND IsClient=2 AND IsOutsourcing=1 ", condition);
            var param = new SqlDbParameters();
            param.Add("@Value", value);
            // A null result covers a missing code, a deleted unit and a client that is not flagged
            // for outsourcing alike.
            var dataRow = _dbContext.SelectFirstRow(sb.ToString(), param);
            if (dataRow is null)
            {
                return string.Format("{0} 委外加工单位不存在或者停用或者不是子类或者没有启用委外加工单位选项!", excelTitle);
            }
            if (dataRow.GetValue("sonnum",0) != 0)
            {
                return string.Format("{0} 不能为父节点!", excelTitle);
            }
            var typeId = dataRow.GetValue("typeid", string.Empty);
            var val = dataRow.GetValue("bid", 0);
            if (string.IsNullOrEmpty(typeId))
            {
                return string.Format("{0} 信息不合法!", excelTitle);
            }
            // Same rights rule as the header check: EID 2 skips it, otherwise F_GetManDetailBType
            // must list this TypeID for the EID.
            if (_configInfo.EID != 2)
            {
                //获取供应树的权限
                dataRow = null;
                sb.Length = 0;
                sb.Append(" SELECT TOP 1 1 FROM F_GetManDetailBType(@eid) WHERE TypeId=@typeid");
                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", typeId);
                if (_dbContext.SelectFirstRow(sb.ToString(), param) is null)
                {
                    return string.Format(" 当前操作员不具备该{0}的权限!", excelTitle);
                }
            }
            return string.Empty;
        }
    }
}
