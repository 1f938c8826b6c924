/*
 * Drives the procedure list page, which shows a category tree next to a procedure grid. Initialize
 * copies the permission flags and the salary mask, creates the list provider and builds a tree
 * under pageParams.ParID. The TreeView web method rebuilds the tree from a fixed root code, and
 * Delete removes a node through the inherited Service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;
using System;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.Manufacture.Base.Procedure
{
    /// <summary>
    /// 工序资料
    /// </summary>
    public class Procedurelist : ProcedurePage<ProcedurePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["isAdd"] = LimitSetting.LIMIT_PROCEDURE_BASE_ADD;
            this.Context["isModify"] = LimitSetting.LIMIT_PROCEDURE_BASE_MODIFY;
            this.Context["isClassify"] = LimitSetting.LIMIT_PROCEDURE_BASE_ADDLOWERLIMIT;
            this.Context["isStop"] = LimitSetting.LIMIT_PROCEDURE_BASE_STOP;
            this.Context["isDelete"] = LimitSetting.LIMIT_PROCEDURE_BASE_DELETE;
            this.Context["isPrint"] = LimitSetting.LIMIT_PROCEDURE_BASE_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_PROCEDURE_BASE_EXPORT;
            // The key here is lowercase "isimport", so this page's template must read that exact
            // spelling.
            this.Context["isimport"] = LimitSetting.LIMIT_PROCEDURE_BASE_IMPORT;
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";

            var prods = new ProcedureDataProvider(this.pageParams, false);
            this.Context["dataSourceA"] = prods;
            // The initial tree starts from the parent code in the page parameters.
            this.Context["tre1"] = GetTree(this.pageParams.ParID);
        }
        
        #region webmethod
        /// <summary>输出树型结构</summary>
        [WebMethod]
        public object TreeView()
        {
            // Always starts from the fixed code "00000", whatever ParID the page was opened with.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(this.GetTree("00000"));
        }
        /// <summary>输出树型结构</summary>
        public DbTreeDataSource GetTree(string parId)
        {
            // Tree rows come from bas_procedure. Each node takes its text from fullname, its id
            // from typeid and its parent from parid.
            return new DbTreeDataSource(
                BaseUtils.GetTreeViewData(parId, "bas_procedure", 0),
                "fullname", "typeid", "parid", "root");
        }

        /// <summary>删除树型结构节点</summary>
        [WebMethod]
        public string Delete(string typeid)
        {
            // An empty string means success; any failure comes back as the exception message, so
            // the client must check the text.
            try
            {
                Service.DeleteProcedure(typeid);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion
    }
}
