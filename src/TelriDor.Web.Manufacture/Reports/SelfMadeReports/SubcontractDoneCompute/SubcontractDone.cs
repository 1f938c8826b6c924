/*
 * Serves the subcontract-done computation report page. Initialize fills the page script context
 * with permission flags, masking text, a default date range, a stock config row and two data
 * providers, one for products and one for materials, both built from the same pageParams. Web
 * methods run the computation through the resolved ISubcontractDoneComputing service under a
 * process-wide lock, return load URLs for bill types, and wrap product and material lists for
 * related bills. GetPageInfo and GetLimitPageID supply this page's limit identifiers.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using TelriDor.Web.Manufacture.Reports.SubcontractMadeReports.SubcontractDoneCompute;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SubcontractDoneCompute
{
    public class SubcontractDone : ReportBaseController<SubcontractDoneComputeParam>, IGridConfigColumns, ILimitPageID
    {
        /// <summary>
        /// Static, so every instance of this controller in the process shares the lock taken in
        /// SubcontractDoneComputing. Only one computation runs at a time, and concurrent requests
        /// wait their turn.
        /// </summary>
        private static object __locker = new object();

        public IPublicAppService PublicAppService;

        public SubcontractDone()
        {
            // Resolved from the container once per controller instance, when the controller is
            // constructed.
            this.PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["ShowStype"] = UserConfigSetting.IfSType;
            Context["ExportButton"] = LimitSetting.LIMIT_SUBCONTRACT_COMPLETESET_EXPORT;
            Context["PrintButton"] = LimitSetting.LIMIT_SUBCONTRACT_COMPLETESET_PRINT;
            Context["subcontractmaterialbill"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL;
            Context["EnableBomVersion"] = UserConfigSetting.EnableBomVersion;
            BindReplaceText(Context);
            // The default range runs from UserConfigSetting.MothFirstDay to NowDate. The values
            // are copied into pageParams before either provider is created, so both data sources
            // start with that range.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            pageParams.StartDate = Context["startdate"].ToString();
            pageParams.EndDate = Context["enddate"].ToString();
            // GetStock does not return null, because a missing config row falls back to a row
            // whose kid is "0".
            Context["stock"] = GetStock();
            Context["DataSource"] = new SubcontractDoneDataProvider(pageParams);

            var materialCompute = new SubcontractDoneMaterialComputeParam();
            materialCompute.BillNumberID = pageParams.BillNumberID;
            materialCompute.RelativeProductRowID = pageParams.RelativeProductRowID;
            materialCompute.SubcontractDoneMaterial = pageParams.SubcontractDoneMaterial;
            // The material provider gets a new parameter object carrying the dates, filter
            // strings, ShowData and the same product and material list references as pageParams.
            // It therefore filters the same way as the product provider built above.
            Context["MaterialDataSource"] = new SubcontractDoneMaterialProviderData(new SubcontractDoneMaterialComputeParam()
            {
                StartDate = pageParams.StartDate,
                EndDate = pageParams.EndDate,
                DealBIDS = pageParams.DealBIDS,
                EIDS = pageParams.EIDS,
                DIDS = pageParams.DIDS,
                PIDS = pageParams.PIDS,
                Makers = pageParams.Makers,
                BillCode = pageParams.BillCode,
                Comment = pageParams.Comment,
                Explain = pageParams.Explain,
                Remarks = pageParams.Remarks,
                ShowData = pageParams.ShowData,
                SubcontractDoneProduct = pageParams.SubcontractDoneProduct,
                SubcontractDoneMaterial = pageParams.SubcontractDoneMaterial
            });
            Context["PageTitle"] = "委外加工任务齐套计算";
        }

        public void BindReplaceText(ScriptContext context)
        {
            // Each mask is empty when the user may view that column and "****" otherwise. This
            // first key needs both the BTYPE name view limit and the column limit, so lacking
            // either one masks it.
            context["ReportSettings_BtypeReplaceText"] = LimitSetting.LIMIT_BTYPE_NAME_VIEV && LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV ? "" : "****";
            context["PtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV ? "" : "****";
            context["PtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****";
            context["BtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_BTYPE_CODE_VIEV ? "" : "****";
            context["BtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV ? "" : "****";
            context["EtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV ? "" : "****";
            context["EtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";
            context["DtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_DTYPE_CODE_VIEV ? "" : "****";
            context["DtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? "" : "****";
            context["WtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_CODE_VIEV ? "" : "****";
            context["WtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? "" : "****";
        }
        private IHashObject GetStock()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@reporttype", 807002);
                var kid = db.SelectFirstRow(@"SELECT KID FROM Report_StockConfig WHERE ReportType=@reporttype", parameter);
                // SelectFirstRow may give null or an empty row when no config exists for this
                // report type. Both cases are replaced by a row holding kid "0", so
                // Context["stock"] always has a value.
                if (kid == null || kid.Count == 0)
                {
                    kid = new HashObject();
                    kid.Add("kid", "0");
                }
                return kid;
            }
        }

        /// <summary>
        /// 委外加工完成数齐套计算
        /// </summary>
        [WebMethod]
        public ResultOutput SubcontractDoneComputing(SubcontractDoneComputingConfig configInput, List<SubcontractDoneProduct> inputs, bool rounding)
        {
            lock (__locker)
            {
                ResultOutput ro = new ResultOutput();
                ro = IocInstance.Resolve<ISubcontractDoneComputing>().Compute(configInput, inputs, rounding);
                return ro;
            }
        }

        ///<inheritdoc/>
        public override ReportPageInfo GetPageInfo()
        {
            // PageID uses the same LIMIT_SUBCONTRACT_COMPLETESET key family as the export and
            // print flags in Initialize. GetLimitPageID below returns a separate path-style
            // identifier.
            return new ReportPageInfo() { PageID = "LIMIT_SUBCONTRACT_COMPLETESET_SEARCH", PageTitle = "委外加工任务齐套计算" };
        }
        public string GetLimitPageID()
        {
            return "Reports.SelfMadeReports.SubcontractDoneCompute";
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public ResultOutput GenRelativeBill(List<SubcontractDoneProduct> inputs, List<SubcontractDoneMaterial> materials, int toBillType)
        {
            ResultOutput ro = new ResultOutput();            
            // No database work happens here. The posted product and material lists are wrapped in
            // a SubcontractDoneEntity and returned unchanged as ResultData.
            SubcontractDoneEntity seDone = new SubcontractDoneEntity();
            seDone.SubcontractDoneProduct = inputs;
            seDone.SubcontractDoneMaterial = materials;            
            ro.ResultData = seDone;
            return ro;
        }
    }
}
