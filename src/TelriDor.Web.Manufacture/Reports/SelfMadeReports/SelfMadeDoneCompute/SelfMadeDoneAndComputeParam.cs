/*
 * Backs the production-task kit-completeness report page: on load it sets permission flags,
 * masking text, default dates and a default stock value in the script context, then builds product
 * and material data sources from one shared parameter object. Dates are written into pageParams
 * before either data source is built, so both query the same range. Ajax callbacks run the kit
 * computation, resolve bill load URLs and package product and material rows for a related bill.
 * SelfMadeDoneComputeParam carries the filter values between the page and the providers.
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
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;
using System;
using System.Collections.Generic;
using System.IO;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDoneCompute
{
    public class SelfMadeDone : ReportBaseController<SelfMadeDoneComputeParam>, IGridConfigColumns,ILimitPageID
    {
        #region 全局变量
        public IPublicAppService PublicAppService;
        private static object __locker = new Object();

        public SelfMadeDone()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        #endregion

        #region Initialize
        public override void Initialize()
        {
            base.Initialize();

            // Each flag copied here is a plain setting or permission value that the page script
            // reads by this key.
            Context["ShowStype"] = UserConfigSetting.IfSType;
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADE_COMPLETESET_EXPORT;
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADE_COMPLETESET_PRINT;
            Context["selfmadematerialbill"] = LimitSetting.LIMIT_SELFMADEMATERIAL_BILL;
            Context["EnableBomVersion"] = UserConfigSetting.EnableBomVersion;

            // Masking text must be in the context before the grids render so that restricted code
            // and name columns show "****".
            BindReplaceText(Context);
            // Defaults the range to the first day of the current month up to today; the same
            // strings are copied into pageParams below so the page and the providers start in
            // step.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
           
            pageParams.StartDate = Context["startdate"].ToString();
            pageParams.EndDate = Context["enddate"].ToString();

            Context["stock"] = GetStock();
            Context["DataSource"] = new SelfMadeDoneDataProvider(pageParams);

            // The material provider gets its own parameter object that copies the dates, the
            // WIDS/EIDS/DIDS/PIDS filters, makers, bill text fields, ShowData and both row lists;
            // SIDS, OperatorID, BillNumberID, RelativeProductRowID and IsFirst are not copied.
            Context["MaterialDataSource"] = new SelfMadeDoneMaterialDataProvider(
                new SelfMadeDoneMaterialComputeParam()
                {
                    StartDate = pageParams.StartDate,
                    EndDate = pageParams.EndDate,
                    WIDS = pageParams.WIDS,
                    EIDS=pageParams.EIDS,
                    DIDS=pageParams.DIDS,
                    PIDS=pageParams.PIDS,
                    Makers =pageParams.Makers,
                    BillCode=pageParams.BillCode,
                    Comment=pageParams.Comment,
                    Explain= pageParams.Explain,
                    Remarks=pageParams.Remarks,

                    ShowData = pageParams.ShowData,
                    SelfDoneProduct = pageParams.SelfDoneProduct,
                    SelfDoneMaterial = pageParams.SelfDoneMaterial
                }
                );
        }

        /// <summary>
        /// Each key gets "" when the matching column permission is granted and "****" otherwise;
        /// the btype key under ReportSettings needs both the general and the column btype-name
        /// permission to be true.
        /// </summary>
        public void BindReplaceText(ScriptContext context)
        {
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

        /// <summary>
        /// Returns the first row of the report stock configuration, or a new HashObject with kid
        /// set to "0" when no row comes back, so the page always receives a stock value.
        /// </summary>
        private IHashObject GetStock()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@reporttype", SessionManager.EID);
                var stock = db.SelectFirstRow("SELECT KID FROM Report_StockConfig WHERE ReportType=803001", dbParameters);
                if (stock == null || stock.Count == 0)
                {
                    stock = new Galbenia.Web.Script.HashObject();
                    stock.Add("kid", "0");
                }
                return stock;
            }
        }
        #endregion

        #region Callback
        [WebMethod]
        public ResultOutput SelfMadeDoneComputing(
           SelfMadeDoneComputingConfig configInput,
           List<SelfMadeDoneProduct> inputs,
           bool rounding)
        {
            // The lock object is static, so it serialises Compute calls from every instance of
            // this controller: two simultaneous requests run one after the other.
            lock (__locker)
            {
                ResultOutput output = new ResultOutput();
                output = IocInstance.Resolve<ISelfMadeDoneComputing>().Compute(configInput, inputs, rounding);
                return output;
            }
        }
        /// <summary>
        /// PageID is the permission key used for the search right on this page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADE_COMPLETESET_SEARCH",
                PageTitle = "生产任务齐套计算"
            };
        }
        public string GetLimitPageID()
        {
            return "Reports.SelfMadeReports.SelfMadeDoneCompute";
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Builds nothing new: it wraps the posted product and material lists in a
        /// SelfMadeDoneEntity and returns it as ResultData, so the client gets back what it sent in
        /// entity form.
        /// </summary>
        [WebMethod]
        public ResultOutput GenRelativeBill(List<SelfMadeDoneProduct> inputs, List<SelfMadeDoneMaterial> materials, int toBillType)
        {
            var result = new ResultOutput();
            var entity = new SelfMadeDoneEntity();
            entity.SelfMadeDoneProduct = inputs;
            entity.SelfMadeDoneMaterial = materials;
            result.ResultData = entity;

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Serializable filter object for this page; BillNumberID and RelativeProductRowID start as ""
    /// rather than null, and IsFirst stays null until it is set.
    /// </summary>
    [Serializable]
    public class SelfMadeDoneComputeParam : DiyConditionPageBasePamras
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int OperatorID { get; set; }

        public string SIDS { get; set; }
        public string WIDS { get; set; }
        public string EIDS { get; set; }
        public string DIDS { get; set; }
        public string PIDS { get; set; }
        public string Makers { get; set; }

        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Remarks { get; set; }

        public string BillNumberID { get; set; } = "";
        public string RelativeProductRowID { get; set; } = "";
        public bool? IsFirst { get; set; }
        public List<SelfMadeDoneProduct> SelfDoneProduct { get; set; }
        public List<SelfMadeDoneMaterial> SelfDoneMaterial { get; set; }
        public int ShowData { get; set; }
    }
}
