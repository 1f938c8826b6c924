/*
 * Resolves an imported detail's ProcedureInfo text to an undeleted bas_procedure row, matched by
 * user code or full name, together with the names of its work group, workshop and equipment. Which
 * detail properties are written depends on the config's DesignaTion. The two recognised values
 * fill only the procedure fields, under plain or Next-prefixed names. Any other value also copies
 * the procedure's pricing, salaries, remarks, work group, workshop and equipment into fields the
 * imported row left blank. An empty return means success; otherwise it is the row's error message.
 */
using System.Data;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class ProcedureDetailProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        public ProcedureDetailProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {
        }

        public string Process<T>(T detail)
        {
            
            string str = string.Empty;
            string errorInfo = string.Empty;
            string condition = null;
            string TypeMc = "";
            // TypeMc stays empty for any other designation, so it selects the default branch below
            // and adds nothing to the error texts. With 物料, the not-found message reads
            // 该物料加工工序信息不存在或停用!
            if (this._configInfo.DesignaTion == "物料" || this._configInfo.DesignaTion == "下一道")
            {
                TypeMc = this._configInfo.DesignaTion;
            }
            switch (this._configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    // Columns carry the a prefix because the joined tables also have a fullname
                    // column.
                    condition = "a.UserCode = @Value";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    condition = "a.FullName = @Value";
                    break;
            }

            var sqlScript = new StringBuilder(500);
            // The left joins keep a procedure that has no matching work group, workshop or
            // equipment; those name columns then come back as NULL.
            sqlScript.AppendFormat(@"select a.typeid,a.procedureid,a.sonnum,a.fullname,a.usercode
                                        ,a.Salary,Salaryhor,a.PricingType,a.Remarks,
                                        a.WorkGroupid, b.fullname as WorkGroupFullName,
                                        a.wid, c.fullname as WFullName,
                                        a.EquipmentID, e.fullname as EqFullName
                                        from bas_procedure a
                                        left join bas_WorkGroup b on a.WorkGroupid = b.WorkGroupid
                                        left join bas_WorkShop c on a.wid = c.wid
                                        left join bas_Equipment e on a.EquipmentID = e.EquipmentID WHERE {0} AND a.Deleted=0", condition);
            var dbParams = new SqlDbParameters();
            dbParams.Add("@Value", detail.GetStringValue("ProcedureInfo"));
            // Field names come back in lower case, so WorkGroupFullName is read below as
            // workgroupfullname.
            var procedure = this._dbContext.SelectFirstRow(sqlScript.ToString(), dbParams, fieldNameToLower: true);
            if (procedure == null) return "该" + TypeMc + "加工工序信息不存在或停用!";
            int sonNum = procedure.GetValue("sonnum", 0);
            // Rows with a non-zero sonnum are refused, and every check returns before any property
            // is set.
            if (sonNum != 0) return "该" + TypeMc + "加工工序信息不能为父节点!";

            string typeid = procedure.GetValue("typeid", string.Empty);
            int procedureid = procedure.GetValue("procedureid", 0);
            string FullName = procedure.GetValue("fullname", "");
            string usercode = procedure.GetValue("usercode", "");
            if (string.IsNullOrEmpty(typeid)) return TypeMc + "加工工序信息信息不合法!";
            if (TypeMc == "物料")
            {
                detail.SetPropertyValue("ProcedureID", procedureid);
                detail.SetPropertyValue("ProcedureFullName", FullName);
            }
            else if (TypeMc == "下一道")
            {
                detail.SetPropertyValue("NextProcedureID", procedureid);
                detail.SetPropertyValue("NextUserCode", usercode);
                detail.SetPropertyValue("NextFullName", FullName);
            }
            else
            {
                detail.SetPropertyValue("ProcedureID", procedureid);
                detail.SetPropertyValue("UserCode", usercode);
                detail.SetPropertyValue("FullName", FullName);
                // Each value below comes from the procedure only when the imported row left its
                // own field empty, so spreadsheet values take precedence. The field that is
                // checked can differ from the one written: an empty PricingTypeInfo is what lets
                // PricingType be filled.
                if (string.IsNullOrEmpty(detail.GetStringValue("PricingTypeInfo")))
                {
                    detail.SetPropertyValue("PricingType", procedure.GetValue("pricingtype", decimal.Zero).ToPrice());
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("Salaryhor")))
                {
                    detail.SetPropertyValue("Salaryhor", procedure.GetValue("salaryhor", decimal.Zero).ToPrice());
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("Salary")))
                {
                    detail.SetPropertyValue("Salary", procedure.GetValue("salary", decimal.Zero).ToPrice());
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("GRemarks")))
                {
                    detail.SetPropertyValue("GRemarks", procedure.GetValue("remarks", ""));
                }
                // An empty WorkGroupInfo takes both the id and the joined name from the procedure;
                // a filled one leaves both untouched.
                if (string.IsNullOrEmpty(detail.GetStringValue("WorkGroupInfo")))
                {
                    detail.SetPropertyValue("WorkGroupID", procedure.GetValue("workgroupid", 0));
                    detail.SetPropertyValue("WorkGroupFullName", procedure.GetValue("workgroupfullname", ""));
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("GWTypeInfo")))
                {
                    detail.SetPropertyValue("WID", procedure.GetValue("wid", 0));
                    detail.SetPropertyValue("WFullName", procedure.GetValue("wfullname", ""));
                }
                if (string.IsNullOrEmpty(detail.GetStringValue("EQtypeInfo")))
                {
                    detail.SetPropertyValue("EquipmentID", procedure.GetValue("equipmentid", 0));
                    detail.SetPropertyValue("EqFullName", procedure.GetValue("eqfullname", ""));
                }
            }
            
            return string.Empty;
        }
    }
}
