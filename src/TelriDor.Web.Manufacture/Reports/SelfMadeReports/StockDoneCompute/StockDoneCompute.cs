/*
 * Runs the kit-completion (库存配套计算) report. Initialize fills the script context with a usage
 * notice, feature flags, bill-generation permission flags, masking texts for restricted columns,
 * and two data providers built from the page parameters: one for the product grid and one for the
 * material grid. The computation web method passes the product rows to an IStockDoneComputing
 * service while holding a static lock. The bill methods wrap the submitted rows in a ResultOutput.
 * GetPageInfo and GetLimitPageID supply the page's permission key and title.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;
using System.Collections.Generic;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    /// <summary>
    /// 库存配套计算
    /// </summary>
    public class StockDoneCompute : ReportBaseController<StockDoneComputeParam>, TelriDor.Web.FrameWorks.ControlsEx.IGridConfigColumns, ILimitPageID
    {
        /// <summary>
        /// 公共服务
        /// </summary>
        public IPublicAppService PublicAppService;
        /// <summary>
        /// 多个线程并行运算时，需要加锁的，防止产生一些问题
        /// </summary>
        private static object __locker = new object();
        public StockDoneCompute() : base()
        {
            // The public-service dependency is resolved from the container once per controller
            // instance.
            PublicAppService = Resolve<IPublicAppService>();
        }


        public override void Initialize()
        {
            base.Initialize();
            if (UserConfigSetting.EnableBomVersion)
            {
                // The notice depends on the BOM version setting. It tells the user that rows are
                // computed in the order they were checked, so sorting or switching versions must
                // come first.
                Context["notice"] = "注意：请排序或切换版本号后，再勾选要计算的行，计算的顺序是按勾选先后来算的。";
            }
            else
            {
                Context["notice"] = "注意：请排序后，再勾选要计算的行，计算的顺序是按勾选先后来算的。";
            }
            Context["EnableBomVersion"] = UserConfigSetting.EnableBomVersion;
            Context["ShowStype"] = UserConfigSetting.IfSType;
            Context["isGnerateSaleOrderBill"] = LimitSetting.LIMIT_SALE_ORDER_BILL;
            Context["isGnerateSelfMadePlanBill"] = LimitSetting.LIMIT_SELFMADEPLAN_BILL;
            Context["isGnerateSelfMadeTaskBill"] = LimitSetting.LIMIT_SELFMADETASK_BILL;
            Context["isGnerateSubcontractPlanBill"] = LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL;
            Context["isGnerateSubcontractTaskBill"] = LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL;
            // The generic generate-bill flag is true when any one of the five bill permissions is
            // granted.
            Context["isGenerateBill"] = LimitSetting.LIMIT_SALE_ORDER_BILL || LimitSetting.LIMIT_SELFMADEPLAN_BILL || LimitSetting.LIMIT_SELFMADETASK_BILL
                || LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL || LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL;
            Context["ExportButton"] = LimitSetting.LIMIT_STOCK_COMPLETESET_EXPORT;
            Context["PrintButton"] = LimitSetting.LIMIT_STOCK_COMPLETESET_PRINT;
            // 对敏感字段进行替换
            BindReplaceText(Context);

            // The product grid provider receives the whole page parameter object.
            Context["DataSource"] = new StockDoneDataProvider(pageParams);
            // The material provider gets only the BOM level and the initial product and material
            // lists copied from the page parameters; its other fields keep their defaults.
            Context["MaterialDataSource"] = new StockDoneComputeMaterialDataProvider(new StockDoneComputeMaterialParam()
            {
                BomLevel = pageParams.BomLevel,
                StockDoneProduct = pageParams.StockDoneProduct,
                StockDoneMaterial = pageParams.StockDoneMaterial,
            });
        }

        /// <summary>
        /// 对敏感字段进行替换
        /// </summary>
        /// <param name="context"></param>
        public void BindReplaceText(ScriptContext context)
        {

            // An empty string means the field may be shown, and "****" is the mask text otherwise.
            // The report-level Btype setting needs both the page flag and the column flag.
            context["ReportSettings_BtypeReplaceText"] = (LimitSetting.LIMIT_BTYPE_NAME_VIEV && LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV) ? "" : "****";
            context["PtypeCodeReplaceText"] = (LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV) ? "" : "****";
            context["PtypeNameReplaceText"] = (LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV) ? "" : "****";
            context["BtypeCodeReplaceText"] = (LimitSetting.LIMITCOLUMN_BTYPE_CODE_VIEV) ? "" : "****";
            context["BtypeNameReplaceText"] = (LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV) ? "" : "****";
            context["EtypeCodeReplaceText"] = (LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV) ? "" : "****";
            context["EtypeNameReplaceText"] = (LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV) ? "" : "****";
            context["DtypeCodeReplaceText"] = (LimitSetting.LIMITCOLUMN_DTYPE_CODE_VIEV) ? "" : "****";
            context["DtypeNameReplaceText"] = (LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV) ? "" : "****";
            context["WtypeCodeReplaceText"] = (LimitSetting.LIMITCOLUMN_WTYPE_CODE_VIEV) ? "" : "****";
            context["WtypeNameReplaceText"] = (LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV) ? "" : "****";
            context["PtypeBrandNameReplaceText"] = (LimitSetting.LIMITCOLUMN_PTYPEBRAND_NAME_VIEV) ? "" : "****";
        }



        #region 数据计算
        /// <summary>
        /// 库存配套计算
        /// </summary>
        /// <param name="configInput">配置参数</param>
        /// <param name="inputs">数据</param>
        /// <param name="rounding">是否将计算结果取整</param>
        /// <returns></returns>
        [WebMethod("", false)]
        public ResultOutput StockDoneComputing(StockDoneComputingConfig configInput, List<StockDoneProduct> inputs, bool rounding)
        {
            // The lock object is static, so every controller instance in the process shares it and
            // only one computation runs at a time.
            lock (__locker)
            {
                ResultOutput result = new ResultOutput();
                // The service is resolved on every call, inside the lock.
                result = IocInstance.Resolve<IStockDoneComputing>().Compute(configInput, inputs, rounding);

                return result;
            }
        }
        #endregion


        #region 生成单据
        /// <summary>
        /// 生成单据
        /// </summary>
        /// <returns></returns>
        [WebMethod("", false)]
        public ResultOutput GenBill(List<StockDoneProduct> inputs, int toBillType)
        {
            ResultOutput result = new ResultOutput();

            // The submitted rows are returned unchanged as ResultData, whatever the bill type.
            result.ResultData = inputs;

            switch (toBillType)
            {
                case (int)BillType.SUBCONTRACT_PLAYBILL_VCHTYPE://委外计划单
                    break;
                case (int)BillType.SELFMADE_PLAYBILL_VCHTYPE://自制计划单
                    break;

                default:
                    break;
            }

            return result;
        }
        /// <summary>
        /// 生成相关单据
        /// </summary>
        /// <returns></returns>
        [WebMethod("", false)]
        public ResultOutput GenRelativeBill(List<StockDoneProduct> inputs, List<StockDoneMaterial> materials, int toBillType)
        {
            ResultOutput result = new ResultOutput();

            // Products and materials are bundled into one entity, so the client receives both
            // lists in a single ResultData.
            StockDoneEntity input = new StockDoneEntity();
            input.StockDoneProduct = inputs;
            input.StockDoneMaterial = materials;
            result.ResultData = input;

            switch (toBillType)
            {

                case (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE://委外任务单
                    break;
                case (int)BillType.SELFMADE_TASKBILL_VCHTYPE://自制任务单
                    break;

                default:
                    break;
            }

            return result;
        }

        #endregion

        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo pageInfo = new ReportPageInfo();
            // This page ID is a different key from the one GetLimitPageID returns.
            pageInfo.PageID = "LIMIT_STOCK_COMPLETESET_SEARCH";
            pageInfo.PageTitle = "库存配套计算";

            return pageInfo;
        }

        #region 需要保存指定仓库设置，必须要加上以下方法

        //获取PageID，权限用到
        public string GetLimitPageID()
        {
            // The returned key is used for permission checks, as the region comment states.
            return "Reports.SelfMadeReports.StockDoneCompute";
        }
        #endregion
    }
}
