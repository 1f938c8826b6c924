/*
 * Checks an imported bill row's workshop against Bas_WorkShop by matching the row's WTypeInfo
 * value to UserCode or FullName, as the configured key selects, and ignores deleted rows. A match
 * must be a leaf (sonnum zero) with a non-empty typeid. Only then are its wid and full name
 * written onto the row as WID and WFullName. A failure returns a Chinese message and success
 * returns an empty string.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using Newtonsoft.Json;
using Galbenia.Web;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 车间校验
    /// </summary>
    public class WorkshopDetailProcess : Process
    {
        public WorkshopDetailProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo)
        {

        }

        public string Process<T>(T detail)
        {
            string filterParam = null, designation = "";
            string designation1 = "";
            // The designation is spliced into the not-found and parent-node messages. For "产成品" it
            // stays empty, so the message reads "该车间不存在或停用!" with no label.
            if (_configInfo.DesignaTion != "产成品")
            {
                designation = _configInfo.DesignaTion;
            }

            switch (_configInfo.BaseInfoKey)
            {
                // designation1 names the lookup kind, code or name, and prefixes only the
                // invalid-typeid message.
                case BaseInfoCheckerKey.ByCode:
                    filterParam = @"UserCode = @Value";
                    designation1 = "编号";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    filterParam = @"FullName = @Value";
                    designation1 = "名称";
                    break;
            }

            var sb = new StringBuilder(500);
            sb.AppendFormat(@"SELECT typeid,wid,sonnum,fullname FROM Bas_WorkShop WHERE {0} AND Deleted=0", filterParam);

            var sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@Value", detail.GetStringValue("WTypeInfo"));
            var obj = _dbContext.SelectFirstRow(sb.ToString(), sqlDbParameters, commandType: CommandType.Text);
            if (obj == null)
            {
                return "该" + designation + "车间不存在或停用!";
            }
            // A nonzero sonnum marks a workshop with children, and such a row is rejected before
            // anything is copied.
            if (obj.GetValue<int>("sonnum") != 0)
            {
                return "该" + designation + "车间不能为父节点!";
            }
            string typeID = obj.GetValue<string>("typeid", string.Empty);
            int WID = obj.GetValue<int>("wid", 0);
            string fullName = obj.GetValue<string>("fullname", "");
            if (string.IsNullOrEmpty(typeID))
            {
                return designation1 + "车间信息不合法!";
            }
            detail.SetPropertyValue("WID", WID);
            detail.SetPropertyValue("WFullName", fullName);
            return string.Empty;
        }
    }
}
