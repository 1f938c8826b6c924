using Ac.Model.Report.Template;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using Ac.Model.Enum.Report;
using Ac.IBusiness.Report.Ledger;
using Ac.Business.Core.Extension;

namespace Ac.Web.Ui.Pages.Report.ProfitStatement
{
    /// <summary>
    /// 考核表公式编辑
    /// </summary>
    [NeedLogin]
    public class ProfitStatementEditFormula : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // TemplateType comes from the page parameters and defaults to the profit statement;
            // each known template is checked against its own Set permission.
            byte templateType = pageParams.GetValue("TemplateType", (byte)TemplateType.ProfitStatement);
            if (templateType == (byte)TemplateType.ProfitStatement)
            {
                if (!UserPermission.Limit_Report_ProfitStatement_Set)
                {
                    this.RedirectToNoPermissionPage();
                }
            }
            if (templateType == (byte)TemplateType.BalanceSheet)
            {
                if (!UserPermission.Limit_Report_BalanceSheet_Set)
                {
                    this.RedirectToNoPermissionPage();
                }
            }
            

            // Any template other than the profit statement gets the balance-sheet rule list; the
            // strings are value=label pairs, the profit statement's rules working on period
            // amounts and the balance sheet's on balances, including auxiliary balances.
            Context["ValueRuleSourse"] = templateType == (byte) TemplateType.ProfitStatement
                ? "0=净额,1=借方发生额,2=贷方发生额"
                : "0=余额,1=借方余额,2=贷方余额,3=辅助核算借方余额,4=辅助核算贷方余额";
        }

        /// <summary>
        /// 获取科目项目数据列表
        /// </summary>
        /// <param name="mid">公式表母表标识</param>
        /// <param name="columnType">报表列类型</param>
        /// <returns>返回科目项目数据列表</returns>
        [WebMethod]
        public object GetItems(long mid, int columnType)
        {
            // columnType arrives as an int and is cast to ReportColumnType for the match;
            // SetFullName then fills each row's FullName from Atype base data keyed by Aid.
            var data = DbManger.GetList<Ac_Report_Formula_Db>(p => p.Mid == mid && p.ColumnType == (ReportColumnType)columnType).MappingList<Ac_Report_Formula_Dto>();
            data.SetFullName(s=>s.Aid,f=>f.FullName, BasType.Atype);

            return new ObjResult<List<Ac_Report_Formula_Dto>>(data);
        }

        /// <summary>
        /// 获取辅助项目数据列表
        /// </summary>
        /// <param name="mid">公式表母表标识</param>
        /// <param name="columnType">报表列类型</param>
        /// <param name="auxiliaryType">报表辅助核算类型</param>
        /// <returns>返回辅助项目数据列表</returns>
        [WebMethod]
        public object GetAuxiliaryItems(long mid, byte columnType, byte auxiliaryType)
        {
            var data = DbManger.GetList<Ac_Report_Formula_Auxiliary_Db>(p => p.Mid == mid && p.ColumnType == (ReportColumnType)columnType && p.AuxiliaryType == auxiliaryType).MappingList<Ac_Report_Formula_Auxiliary_Dto>();
            // Dtype is the default, so Department and any unlisted auxiliary type both look up
            // names in Dtype; the chain maps Person to Btype, Inventory to Ptype, ObjItem to Etype
            // and Project to AcItem before names are filled by BaseId.
            var basType = BasType.Dtype;//基础数据表中类型
            if (auxiliaryType == (byte)Auxiliary.Department) { basType = BasType.Dtype; }
            else if (auxiliaryType == (byte)Auxiliary.Person) { basType = BasType.Btype; }
            else if (auxiliaryType == (byte)Auxiliary.Inventory) { basType = BasType.Ptype; }
            else if (auxiliaryType == (byte)Auxiliary.ObjItem) { basType = BasType.Etype; }
            else if (auxiliaryType == (byte)Auxiliary.Project) { basType = BasType.AcItem; }
            data.SetFullName(s => s.BaseId, f => f.FullName, basType);

            return new ObjResult<List<Ac_Report_Formula_Auxiliary_Dto>>(data);
        }

        /// <summary>
        /// Prepares either the cell-formula text or the account grid for one column from page
        /// parameters, leaving the other context entry null.
        /// </summary>
        private void BindData()
        {
            // ColumnType defaults to 0, and the formula type is read from a parameter named after
            // the column type's enum name, so CurrentYearTotal reads the parameter called
            // CurrentYearTotal.
            var columnType = (ReportColumnType)pageParams.GetValue("ColumnType", 0);
            var formulaType =
                (ReportFormulaType)pageParams.GetValue<int>(columnType.ToString(), 0);

            //1.取数规则，非列表时，对列表数据赋空
            Context["GridDataSourceAtype"] = null;
            //2.取数规则，为公式设置时，对公式赋值
            Context["CellDataSource"] = null;

            // Both context entries were cleared just above, so only the one that fits the formula
            // type ends up set.
            if (formulaType == ReportFormulaType.Cells)//取数规则为公式类型
            {
                string parName = string.Empty;
                // Each column type maps to the page parameter that holds its formula text; an
                // unlisted column type leaves parName empty.
                switch (columnType)
                {
                    case ReportColumnType.CurrentPeriodTotal:
                        parName = "CurrentPeriodFormula";
                        break;
                    case ReportColumnType.CurrentYearTotal:
                        parName = "CurrentYearFormula";
                        break;
                    case ReportColumnType.BeginTotal1:
                        parName = "BeginTotal1Formula";
                        break;
                    case ReportColumnType.EndTotal1:
                        parName = "EndTotal1Formula";
                        break;
                    case ReportColumnType.BeginTotal2:
                        parName = "BeginTotal2Formula";
                        break;
                    case ReportColumnType.EndTotal2:
                        parName = "EndTotal2Formula";
                        break;
                }
                Context["CellDataSource"] = pageParams.GetValue<string>(parName, string.Empty);
            }
            else if (formulaType == ReportFormulaType.Atype)//取数规则为科目
            {
                // The Id page parameter is used as the Mid of the formula rows, the same key
                // GetItems takes.
                var id = pageParams.GetValue("Id", 0L);
                var data = DbManger.GetList<Ac_Report_Formula_Db>(p => p.Mid == id && p.ColumnType == columnType).MappingList<Ac_Report_Formula_Dto>();
                data.SetFullName(s => s.Aid, f => f.FullName, BasType.Atype);
                Context["GridDataSourceAtype"] = data;
            }
        }


        [WebMethod]
        public ObjResult<object> Save(ReportItemDto indexData, List<Ac_Report_Formula_Dto> atypeData, List<Ac_Report_Formula_Auxiliary_Dto> auxiliaryData)
        {
            // The row data, account rows and auxiliary rows go to the service in one call, and its
            // result is returned as is.
            return IocManager.Resolve<IReportFormulaEditService>().Save(indexData, atypeData, auxiliaryData);       
        }
    }
}
