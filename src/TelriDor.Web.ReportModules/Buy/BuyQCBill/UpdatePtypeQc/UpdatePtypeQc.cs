/*
 * Page controller for changing the quality-check items of selected products. Initialize copies the
 * product ids and the item type from the page parameters into the page context. Save passes the
 * edited option to IQcOptionAppService and returns its result, and GetQcItemAfterChoose fetches
 * details for the chosen item ids through BillUISearchUtil. GetPageConfigID gives the page's grid
 * a fixed config id.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Application.Services.QcOption;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.UIServices;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UIServices.Dtos;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill.UpdatePtypeQc
{
    public class UpdatePtypeQc: ParamsPagerController<UpdatePtypeQcPageParams>
    {
        private readonly IQcOptionAppService qcOptionAppService;
        protected BillUISearchUtil billUISearchUtils;
        public UpdatePtypeQc()
        {
            this.qcOptionAppService = Resolve<IQcOptionAppService>();
            this.billUISearchUtils = new BillUISearchUtil();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["pids"] = base.pageParams.pids;
            Context["type"] = base.pageParams.type;
            // showpqradius is set to true every time this page initialises.
            Context["showpqradius"] = true;
            
        }


        [WebMethod]
        public ResultInfo Save(QcOptionInput obj)
        {
            return qcOptionAppService.SaveQcOption(obj);
        }

        
        [WebMethod]
        public List<OutSearchPtypePQItemDto> GetQcItemAfterChoose(List<int> PQItemID)
        {
            return this.billUISearchUtils.GetPQItemAfterChoose(PQItemID);
        }

        /// <summary>
        /// The incoming list is ignored; the result always holds the single entry
        /// UpdatePtypeQc_Grid with the value "100".
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            Dictionary<string, string> dt = new Dictionary<string, string>();
            dt.Add("UpdatePtypeQc_Grid", "100");
            return dt;
        }
    }

    public class UpdatePtypeQcPageParams : PageBaseParams
    {
        /// <summary>
        /// Product ids kept as a single string and copied unchanged into the page context by
        /// Initialize.
        /// </summary>
        public string pids { get; set; }
        /// <summary>
        /// 要修改为的质检项目的类型
        /// 1：重检的商品质检项目
        /// 2：送检的商品质检项目
        /// 3：质检的商品质检项目
        /// </summary>
        public int type { get; set; }
    }
}
