/*
 * Page controller for the expense allocation bill. The constructor resolves the bill and public
 * application services from the container, and Initialize needs PublicAppService to create a new
 * bill of EXPENSE_ALLOCATE_VCHTYPE. Initialize also fills the context with fixed display flags and
 * with values from user and configuration settings. GridColumnsConfig turns a per-user rights
 * table into column visibility and edit-status overrides for the bill grid.
 */
using Galbenia;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseAllocateBill
{
    public class ExpenseAllocateBill : IocResolvePage<ExpenseAllocateBillPageAction>, IGridConfigColumns
    {


        #region 服务

        public IExpenseAllocateBillAppService ExpenseAllocateBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        #endregion

        public ExpenseAllocateBill()
        {
            this.ExpenseAllocateBillAppService = Resolve<IExpenseAllocateBillAppService>();
            this.PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["Bill"] = PublicAppService.NewBill(BillType.EXPENSE_ALLOCATE_VCHTYPE);

            //是否处于修改状态
            Context["GridReadOnly"] = false;

            // 保存时是否有标红
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;

            Context["IsPass"] = false;

            //允许业务流程
            Context["ShowBalanceProcess"] = true;

            //允许关联单据
            Context["ShowBillUpFile"] = true;

            //允许业务自定义流程
            Context["ShowBillCustom"] = true;

            // Comes from UserConfigSetting instead of a fixed value.
            Context["NoBillCode"] = UserConfigSetting.NoBillCode;

            //修改跨部门时则操作人变成修改时的操作人
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            // The currency list for the page comes from PublicAppService.
            Context["Currencies"] = PublicAppService.GetAccountCurrency();

            //是否显示合计
            Context["ntotalVisible"] = true;
            Context["totalVisible"] = true;
            Context["baseVisible"] = true;
            
            Context["ShowAuditBillProcess"] = false;

            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;

        }
        /// <summary>
        /// 控制表体表格列配置，默认显示所有列
        /// 这里不设置时，从配置表读取，其优先级低于这里
        /// </summary>
        /// <param name="configParams">参数</param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // If no rights rows apply, an empty collection is returned and no column is
            // overridden.
            var columns = new FxGridColumnsConfigCollection();
            // Each row has the column name in cell 0 and its status code, as text, in cell 1.
            var tb = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            if (tb.Rows.Count > 0)
            {
                for (int i = 0; i < tb.Rows.Count; i++)
                {
                    var columnName = tb.Rows[i][0].ToString();
                    var columnValue = tb.Rows[i][1].ToString();
                    // An empty status leaves that column alone; non-numeric text makes
                    // Convert.ToInt32 throw a FormatException.
                    if (!String.IsNullOrEmpty(columnValue))
                    {
                        int statusInt = Convert.ToInt32(columnValue);
                        // Code 0 hides the column, 1 adds it as ReadOnly/ReadOnly, 2 as
                        // ReadOnly/Auto, and any other code is ignored. For example, the row
                        // ("price", "2") becomes Add("price", ReadOnly, Auto).
                        if (statusInt == 0)
                        {
                            columns.AddVisible(columnName, false);
                        }
                        else if (statusInt == 1)
                        {
                            columns.Add(columnName, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                        }
                        else if (statusInt == 2)
                        {
                            columns.Add(columnName, DatafieldStatus.ReadOnly, DatafieldStatus.Auto);
                        }
                    }
                }
            }
            return columns;

        }
    }
}
