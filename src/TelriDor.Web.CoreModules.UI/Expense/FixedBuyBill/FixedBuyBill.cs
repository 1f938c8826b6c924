/*
 * Prepares the FixedBuy bill page. The constructor resolves the FixedBuy application service and
 * the shared public service. Initialize puts a new FIXED_BUY_VCHTYPE bill, display flags and two
 * limit-setting values into Context. GridColumnsConfig maps the user's per-column permission rows
 * into a column configuration. Several keys differ in spelling and case from the expense-happen
 * page (ispass, btnCloseVisible, auditBillProcess), so whatever reads Context has to use these
 * exact names.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill;
using TelriDor.Web.FrameWorks.ControlsEx;
using System;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.FixedBuyBill
{
    public class FixedBuyBill : IocResolvePage<FixedBuyBillPageAction>, IGridConfigColumns
    {
        public IFixedBuyBillAppService FixedBuyBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public FixedBuyBill()
        {
            // Resolved once per page instance. GridColumnsConfig relies on PublicAppService
            // already being set here.
            FixedBuyBillAppService = Resolve<IFixedBuyBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            //单据类型 BillType
            Context["Bill"] = PublicAppService.NewBill(BillType.FIXED_BUY_VCHTYPE);//在Init中new出实体
            //不得不防的安全隐患之DOM改造
            Context["PrintOrder"] = true;//打印权限
            Context["PrintDraft"] = true;//无用，打印另一方法BillPreserve.SetPrintDraft()来控制
            Context["isini"] = 0;//当前状态 0草稿1通过页面 2变更页面
            Context["RedWordColor"] = string.Empty;//负单标识颜色
            Context["RedWord"] = string.Empty;//负单标识文字
            Context["ispass"] = false;//是否已通过
            Context["BalanceProcess"] = true;//是否自动显示结存过程
            Context["BillUpFileVisible"] = true; //影像上传是否显示
            Context["isCustom"] = true; //客户化按钮是否显示
            Context["NoBillCode"] = UserConfigSetting.NoBillCode; //商品手工输入控制
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin; //控制业务员是否手工录入SessionManager.IfChangeEmployee
            Context["Currencies"] = PublicAppService.GetAccountCurrency(); //外币定义
            Context["IfNeedsDtype"] = false; //该单据是否需要支持单价方案
            Context["billiscustom"] = false;//是否采用存货核算
            //改bug不得不去防备的难题
            Context["ntotalVisible"] = true; //金额按钮 [dn, nt]
            Context["totalVisible"] = true; //价税按钮 [d, t, b]
            Context["baseVisible"] = true; //基本按钮 [t, dn, nt, b]
            Context["auditBillProcess"] = false;    //是否审核完后自动进入打印页面

            //工行限制配置
            Context["LoadAuditBill"] = LimitSetting.LIMIT_FIXED_BUY_ITEMS_LOAD; //修改工行限制，增加通过查询到单据，点击“加载比对历史单据”按钮 
            // This reads the same LIMIT_FIXED_BUY_ITEMS_BILL setting that FixedBuyBillPageAction
            // combines with the Save power item for its "save" check.
            Context["VaildataSave"] = LimitSetting.LIMIT_FIXED_BUY_ITEMS_BILL; //无条件检验，保存按钮置灰防止重复提交

            Context["btnQueryAtypeVisible"] = false; //是否显示设备预警
            Context["btnCloseVisible"] = false; //默认不显示关闭按钮
        }

        #region 接口实现

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            //表体列表头不得不防的安全隐患之改造权限
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();

            //调用库表数据表头权限
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            // An empty permission table gives an empty collection, so no column is hidden or made
            // required.
            if (dt.Rows.Count > 0)
            {
                for (int n = 0; n < dt.Rows.Count; n++)//遍历数据库表头权限结果集
                {
                    string num = dt.Rows[n][0].ToString(); //列头字符;
                    // Column 0 holds the key and column 1 the status. Both are read by index, so a
                    // change in the query's column order would swap them.
                    string field = dt.Rows[n][1].ToString(); //列头控制状态;

                    // Rows with an empty status cell are skipped, including DBNull, since
                    // DBNull.ToString gives an empty string.
                    if (!string.IsNullOrEmpty(field))
                    {
                        // A status that is not numeric makes this throw FormatException, so no
                        // configuration is returned at all.
                        var fields = System.Convert.ToInt32(field);
                        // Code 0 hides the column, 1 makes it required and editable, and 2 makes
                        // it required and read-only. Any other code leaves the column untouched.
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
