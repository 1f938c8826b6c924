/*
 * Builds the context for the procedure table page, which serves as either the linear table or the
 * query view. It creates a ProcedureDataProvider from the page parameters, chooses captions from
 * isline and Deleted, and copies the procedure permission flags and the salary mask for the
 * template to read.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.Manufacture.Base.Procedure
{
    /// <summary>
    /// 工序资料-工序线性表
    /// </summary>
    public class ProcedureLine : ProcedurePage<ProcedurePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            var prods = new ProcedureDataProvider(this.pageParams, false);

            this.Context["Procedures"] = prods;

            // isline true gives the linear-table caption; false gives the query caption.
            this.Context["title"] = this.pageParams.isline ? "工序线性表" : "工序信息查询";
            // With Deleted 0 stopped records are hidden, so the button offers to show them. Any
            // other value offers to hide them.
            this.Context["ShowStopTitle"] = this.pageParams.Deleted == 0 ? "显示停用资料" : "不显示停用资料";
            this.Context["isAdd"] = LimitSetting.LIMIT_PROCEDURE_BASE_ADD;
            this.Context["isModify"] = LimitSetting.LIMIT_PROCEDURE_BASE_MODIFY;
            this.Context["isClassify"] = LimitSetting.LIMIT_PROCEDURE_BASE_ADDLOWERLIMIT;
            this.Context["isStop"] = LimitSetting.LIMIT_PROCEDURE_BASE_STOP;
            this.Context["isDelete"] = LimitSetting.LIMIT_PROCEDURE_BASE_DELETE;
            this.Context["isPrint"] = LimitSetting.LIMIT_PROCEDURE_BASE_PRINT;
            // The import button uses the procedure import permission.
            this.Context["isImport"] = LimitSetting.LIMIT_PROCEDURE_BASE_IMPORT;
            this.Context["isExport"] = LimitSetting.LIMIT_PROCEDURE_BASE_EXPORT;
            this.Context["ShowPath"] = this.pageParams.ShowPath;
            // "****" hides salary columns from users without the salary permission.
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
        }
    }
}
