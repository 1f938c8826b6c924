/*
 * Builds the sales two-dimensional report page: Initialize loads base state, then fills Context
 * with permission limits, grid and unit flags from user configuration, localized captions, a
 * dimension picker string, default filter values and a MultiReportDataProvider bound to
 * pageParams. The constructor resolves IPublicAppService and loads the user's visible report
 * columns before Initialize runs. GetPageInfo gives the permission page ID and title, and
 * FillDataSource picks default bill types from InputType and the product tag.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService.Common;
using Galbenia.Language;
using TelriDor.Web.CoreModules.UI.Sale.SaleBill.Config;
namespace TelriDor.Web.ReportModules.Sale.MultiReport
{
    /// <summary>
    /// Controller for the report; its paging, totals and extra columns come from
    /// MultiReportDataProvider, which is built from the same MultiReportPageParams type.
    /// </summary>
    public class MultiReport : ReportBaseController<MultiReportPageParams>
    {
        #region Initialize

        /// <summary>
        /// 控制层初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Each button entry holds a permission limit value from LimitSetting under the key of
            // the button it governs.
            Context["SearchButton"] = LimitSetting.LIMIT_SALES_REMITTANCE_STATISTICS;
            Context["PrintButton"] = LimitSetting.LIMIT_SALES_REMITTANCE_STATISTICS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SALES_REMITTANCE_STATISTICS_EXPORT;
            // ST_YST sets both discountgridtype and taxgridtype; ST sets only the discount flag
            // and YST only the tax flag.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == (int)Gridtype.YST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            Context["startdate"] = UserConfigSetting.MothFirstDay; //起始日期
            Context["enddate"] = UserConfigSetting.NowDate;  //结束日期
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["isfreeitem"] = UserConfigSetting.IsFreeItem;
            Context["useserviceproduct"] = UserConfigSetting.UseServiceProduct;
            // The provider receives pageParams as it stands when Initialize runs, after
            // base.Initialize.
            Context["saleStatSource"] = new MultiReportDataProvider(pageParams); //客户明细表
            Context["PrintName"] = GetPrintTitle();
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["ismulunit"] = UserConfigSetting.DoubleUnit;
            // isptype is true only when InputType is exactly "P"; any other value, including null,
            // gives false.
            Context["isptype"] = pageParams.InputType == "P";
            Context["showcustomassist"] = UserConfigSetting.DoubleUnit;
            // obj carries the default filter values that FillDataSource builds for the query form.
            Context["obj"] = FillDataSource();
            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit ? true : false;
            Context["dimensiontext"] = GetDimensionText();
            Context["useserviceproduct"] = UserConfigSetting.UseServiceProduct ? true : false;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["PtypeUserCode"] = AppLanguage.GetText("PTYPE_USERCODE", "商品编号");
            Context["PtypeFullName"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称");
            Context["ItemUserCode"] = AppLanguage.GetText("PTYPE_ITEMNAMEUSERCODE", "自由项编号");
            Context["ItemFullName"] = AppLanguage.GetText("PTYPE_ITEMNAMEFULLNAME", "自由项名称");


        }

        /// <summary>
        /// Builds comma-separated code=label pairs for the dimension picker; code 2 is added only
        /// when free items are enabled, so without them the result is
        /// "1=商品,3=往来单位,4=职员,5=仓库,6=地区,7=部门".
        /// </summary>
        private string GetDimensionText()
        {
            var result = string.Empty;
            result += "1=商品,";
            if (UserConfigSetting.IsFreeItem)
            {
                result += "2=商品+自由项,";
            }
            result += "3=往来单位,";
            result += "4=职员,";
            result += "5=仓库,";
            result += "6=地区,";
            result += "7=部门";
            return result;
        }

        private string GetPrintTitle()
        {

                return "销售二维表";           
        }

        #endregion Initialize

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public IPublicAppService PublicAppService;
        public MultiReport()
        {
            // Resolve must run before DtColumns is set, because the visible-column lookup goes
            // through the resolved service for the current EID.
            PublicAppService = Resolve<IPublicAppService>();
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);//获取用户显示列
        }
        #endregion

        /// <summary>
        /// 报表列表页面信息
        /// </summary>
        /// <returns>ReportPageInfo</returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageID = "LIMIT_SALES_REMITTANCE_STATISTICS_QUREY", PageTitle = "销售二维表" };
        }


        /// <summary>
        /// 填充表格对象
        /// </summary>
        /// <returns></returns>
        private IHashObject FillDataSource()
        {
            IHashObject objData = new HashObject();
            // "BR" gets a two-entry billtype list; otherwise the five-entry list is set when the
            // product tag is S6, S3 or T9 or InputType is "S", and in every other case objData has
            // no billtype or billname key.
            if (pageParams.InputType == "BR")
            {
                objData["billtype"] = "305,215";
                objData["billname"] = "零售单,零售退货单";
            }
            else
            {
				 var tag =  VersionInfo.ProductTag.ToString();
                 if(tag == "S6" || tag == "S3"){
					objData["billtype"] = "11,45,305,160,215";
					objData["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";
				}
				else if(VersionInfo.ProductTag.ToString() == "T9")
				{
					objData["billtype"] = "11,45,305,160,215";
					objData["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";					
				}
				if (pageParams.InputType == "S")
				{
					objData["billtype"] = "11,45,305,160,215";
					objData["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";
				}
            }
            // The fixed defaults are set in every branch: the date range runs from the month's
            // first day to now, and ispass starts true.
            objData["ptypeproperty"] = "0";
            objData["startdate"] = UserConfigSetting.MothFirstDay;
            objData["enddate"] = UserConfigSetting.NowDate;
            objData["ispass"] = true;

            return objData;
        }


    }



}
