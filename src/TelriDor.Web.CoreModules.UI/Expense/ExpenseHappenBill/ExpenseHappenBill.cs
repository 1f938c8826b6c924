/*
 * Sets up the expense-happen bill page. The constructor resolves the bill's own application
 * service and the shared public service. Initialize stores a new expense-happen bill and the page
 * flags in Context. GridColumnsConfig turns the current user's per-column permission rows from the
 * public service into grid column rules. Initialize calls base.Initialize before writing its keys,
 * so these values replace any keys of the same name set there.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill;
using TelriDor.Web.FrameWorks.ControlsEx;
using System;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseHappenBill
{
    public class ExpenseHappenBill : IocResolvePage<ExpenseHappenBillPageAction>, IGridConfigColumns
    {
        public IExpenseHappenBillAppService ExpenseHappenBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public ExpenseHappenBill()
        {
            // Both services are resolved here in the constructor, so they already exist when
            // Initialize or GridColumnsConfig calls PublicAppService.
            ExpenseHappenBillAppService = Resolve<IExpenseHappenBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            //单据类型 BillType
            Context["Bill"] = PublicAppService.NewBill(BillType.EXPENSE_HAPPEN_VCHTYPE);//在Init中new出实体
            Context["GridReadOnly"] = true; //表体只否可以编辑
            Context["RedWordColor"] = string.Empty;//负单标识颜色
            Context["RedWord"] = string.Empty;//负单标识文字
            Context["IsPass"] = false;//是否已通过
            Context["ShowBalanceProcess"] = true;//是否自动显示结存过程
            Context["ShowBillUpFile"] = true; //影像上传是否显示
            Context["ShowBillCustom"] = true; //客户化按钮是否显示
            Context["NoBillCode"] = UserConfigSetting.NoBillCode; //商品手工输入控制
            // This is true only for a non-admin user when employee editing is enabled in config.
            // For example, BillEditEmployee true with IsAdmin true gives false.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin; //控制业务员是否手工录入SessionManager.IfChangeEmployee
            Context["Currencies"] = PublicAppService.GetAccountCurrency(); //外币定义
            //改bug不得不去防备的难题
            Context["ntotalVisible"] = true; //金额按钮 [dn, nt]
            Context["totalVisible"] = true; //价税按钮 [d, t, b]
            Context["baseVisible"] = true; //基本按钮 [t, dn, nt, b]
            Context["ShowAuditBillProcess"] = false;    //是否审核完后自动进入打印页面
            Context["ShowPrintOrder"] = true;   //打印权限
            Context["QueryAtypeVisible"] = true; //是否显示设备预警
            Context["CloseVisible"] = false; //默认不显示关闭按钮
        }

        #region 接口实现

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            //表体列表头不得不防的安全隐患之改造权限
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();

            //调用库表数据表头权限
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            // With zero rows the loop is skipped and an empty collection is returned, so every
            // column keeps its default.
            if (dt.Rows.Count > 0)
            {
                for (int n = 0; n < dt.Rows.Count; n++)//遍历数据库表头权限结果集
                {
                    // Cells are read by position: index 0 is the column key and index 1 is the
                    // status code. The query's column order has to stay fixed.
                    string num = dt.Rows[n][0].ToString(); //列头字符;
                    string field = dt.Rows[n][1].ToString(); //列头控制状态;

                    if (!string.IsNullOrEmpty(field))
                    {
                        // A non-numeric status makes Convert.ToInt32 throw, which ends the whole
                        // method instead of skipping that row.
                        var fields = System.Convert.ToInt32(field);
                        // Only codes 0, 1 and 2 have an effect. A row with code 3, for example,
                        // adds nothing and that column keeps its default.
                        if (fields == 0)
                        {
                            result.AddVisible(num, false); //给隐藏列头赋值
                        }
                        else if (fields == 1)
                        {
                            result.Add(num, DatafieldStatus.Required, DatafieldStatus.Editable); //必填必改
                        }
                        else if (fields == 2)
                        {
                            result.Add(num, DatafieldStatus.Required, DatafieldStatus.ReadOnly); //必填不改
                        }
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
