/*
 * Validates the workshop held in WCode, from either a bill entity or a raw data row, and returns
 * an error message or an empty string. Each path finds the workshop row among active entries,
 * rejects parent nodes (non-zero sonnum) and rows without a TypeID, and then, unless EID is 2,
 * requires that TypeID among the rows F_GetManDetailWType returns for the EID. The bill path
 * follows the config's BaseInfoKey for the match column, rejects duplicates and writes wid into
 * the bill's WID. The row path always matches by code and only reports.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System.Linq;
using TelriDor.Web.Config;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// Matches the workshop on a bill header or a data row, then checks the operator's workshop
    /// rights.
    /// </summary>
    public class WtypeProcess : Process
    {
        /// <summary>
        /// The base Process keeps the context and config; every query uses _dbContext, and EID and
        /// BaseInfoKey come from _configInfo.
        /// </summary>
        public WtypeProcess(IDbContext dbContext, ConfigInfo _configInfo)
            : base(dbContext, _configInfo)
        {
        }
        /// <summary>
        /// 车间编号匹配信息检查(依据表头数据，不是数据行数据)
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public string Process<T>(T bill)
        {
            // This title prefixes every header message, so a missing workshop reads "车间:
            // 车间不存在或停用!".
            string excelTitle =  "车间";
            //车间编码导入判断
            string whereField = "WCode";
            StringBuilder sb = null;
            SqlDbParameters param = null;
            string columnName = null;
            string valueErrorMsg = null;
            // Like the subcontractor check, the match column follows BaseInfoKey; any other key
            // leaves it null.
            switch (this._configInfo.BaseInfoKey)
            {
                // ByCode matches UserCode and ByFullName matches FullName; the label completes the
                // empty-value message, e.g. "车间名称不能为空!" for an empty WCode matched by name.
                case BaseInfoCheckerKey.ByCode:
                    columnName = "UserCode = @Value";
                    valueErrorMsg = "编号";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    columnName = "FullName = @Value";
                    valueErrorMsg = "名称";
                    break;
            }

            string value = bill.GetStringValue(whereField);
            if (string.IsNullOrEmpty(value))
            {
                return string.Format("{0}{1}不能为空!", excelTitle,valueErrorMsg);
            }
            //取得车间Id
            sb = new StringBuilder(500);
            // The cell value goes in as the @Value parameter; only the fixed column clause from
            // the switch is spliced into the SQL.
            sb.AppendFormat("SELECT typeid,wid,sonnum FROM Bas_Workshop WHERE {0} AND Deleted=0", columnName);
            param = new SqlDbParameters();
            param.Add("@Value", value);
            // Select is used so that duplicate names return a message instead of taking an
            // arbitrary row.
            IEnumerable<IHashObject> dataRows = _dbContext.Select(sb.ToString(), param);
            IHashObject dataRow = null;
            // This message is returned for any count above one, whichever key is in use.
            if (dataRows.Count() > 1)
            {
                //如果按名称导入有多个匹配的数据行直接返回空，按编号导入只会取到一个匹配的数据行
                return string.Format("按车间名称匹配，车间名称存在重复的情况，无法导入，请选择按照编号匹配再导入");
            }
            // FirstOrDefault gives null when nothing matched, which the next check reports.
            dataRow = dataRows.FirstOrDefault();
            if (dataRow is null)
            {
                return string.Format("{0}: 车间不存在或停用!", excelTitle);
            }
            if (dataRow.GetValue("sonnum",0) != 0)
            {
                return string.Format("{0}: 车间不能为父节点!", excelTitle);
            }
            // Missing columns fall back to an empty TypeID and a wid of 0; the empty TypeID is
            // rejected below.
            var typeId = dataRow.GetValue("typeid", string.Empty);
            var val = dataRow.GetValue("wid", 0);
            if (string.IsNullOrEmpty(typeId))
            {
                return string.Format("{0}: 车间信息不合法!", excelTitle);
            }
            //当前登陆用户的车间树判断，只导入当前登陆用户的车间树	
            //判断当前登陆用户的单据权限中的车间，只导入当前用户能导入的车间，返回提示判断用户的车间树权限
            if (_configInfo.EID != 2)
            {
                //获取车间树的权限
                dataRow = null;
                sb.Length = 0;
                // Rights are keyed on TypeID from the matched row and skipped for EID 2.
                sb.Append(" SELECT TOP 1 1 FROM F_GetManDetailWType(@eid) WHERE TypeId=@typeid");
                // A new parameter set is built so only @eid and @typeid go with the rights query.
                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", typeId);
                if (_dbContext.SelectFirstRow(sb.ToString(), param) is null)
                {
                    return string.Format("{0}: 当前操作员不具备该车间的权限!", excelTitle);
                }
            }
            // WID is written only after the rights check passes.
            bill.SetPropertyValue("WID", val);
            // An empty string tells the caller the header passed every check.
            return string.Empty;
        }

        /// <summary>
        ///车间检查(依据数据行数据，不是表头行数据)
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public string Process(IHashObject row, int btypeOrDealBtype, ExcelType excelType)
        {
            // The row check always matches by code, takes the first matching row without a
            // duplicate test and does not set WID; its messages have no colon after the title.
            string excelTitle = "车间";
            string whereField = "WCode";
            string condition = "UserCode = @Value";
            string valueTitle = "车间编号";
            string value = row.GetValue(whereField, "");
            if (string.IsNullOrEmpty(value))
            {
                return string.Format("{0}{1}不能为空!", excelTitle,valueTitle);
            }
            //取得车间ID
            StringBuilder sb = new StringBuilder(500);
            // This queries Bas_WorkShop while the header version queries Bas_Workshop; the two
            // names differ only in case.
            sb.AppendFormat("SELECT typeid,wid,sonnum FROM Bas_WorkShop WHERE {0} AND Deleted=0", condition);
            var param = new SqlDbParameters();
            param.Add("@Value", value);
            // SelectFirstRow returns null for a code that is missing or belongs to a deleted
            // workshop.
            var dataRow = _dbContext.SelectFirstRow(sb.ToString(), param);
            if (dataRow is null)
            {
                return string.Format("{0}不存在或停用!", excelTitle);
            }
            if (dataRow.GetValue("sonnum",0) != 0)
            {
                return string.Format("{0}不能为父节点!", excelTitle);
            }
            var typeId = dataRow.GetValue("typeid", string.Empty);
            var val = dataRow.GetValue("wid", 0);
            if (string.IsNullOrEmpty(typeId))
            {
                return string.Format("{0}信息不合法!", excelTitle);
            }
            // Same rights rule as the header check: EID 2 skips it, otherwise F_GetManDetailWType
            // must list this TypeID for the EID.
            if (_configInfo.EID != 2)
            {
                //获取车间树的权限
                dataRow = null;
                sb.Length = 0;
                sb.Append(" SELECT TOP 1 1 FROM F_GetManDetailWType(@eid) WHERE TypeId=@typeid");
                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", typeId);
                if (_dbContext.SelectFirstRow(sb.ToString(), param) is null)
                {
                    return string.Format("当前操作员不具备该{0}的权限!", excelTitle);
                }
            }
            // An empty string means the row passed; the caller receives no workshop id from this
            // path.
            return string.Empty;
        }
    }
}
