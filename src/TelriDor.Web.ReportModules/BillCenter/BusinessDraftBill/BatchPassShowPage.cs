/*
 * Carries a batch of selected bills into a batch-posting page and returns per-bill results to the
 * browser. BatchPassPageParams holds the bills. Initialize places them in the page context under
 * GenerateBillData, or an empty list when none were passed. Generate is a web method that takes
 * the same parameter type and returns a list of BatchPassResponse entries. Each entry pairs a
 * bill's name and code with the fields inherited from ResultInfo.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    [Serializable]
    public class BatchPassPageParams : PageBaseParams
    {
        /// <summary>
        /// 审核类型
        /// </summary>
        public int Audiotype { get; set; }

        /// <summary>
        /// 界面跳转过来的值
        /// </summary>
        public int PageFrom { get; set; }        

        /// <summary>
        /// 单据集合
        /// </summary>
        public IList<BatchPassBillDto> Bills { get; set; }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BatchPassBillDto : IModel
    {
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public string BillName { get; set; }

        public string BillCode { get; set; }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BatchPassResponse : ResultInfo
    {
        public string BillName { get; set; }

        public string BillCode { get; set; }
    }

    /// <summary>
    /// 批量过账
    /// </summary>
    public class BatchPassShowPage : ParamsPagerController<BatchPassPageParams>
    {

        private IList<BatchPassBillDto> getBillParamsList()
        {
            // Falls back to a new empty list so the page context never gets null when the caller
            // sent no bills.
            return pageParams.Bills ?? new List<BatchPassBillDto>();
        }

        //页面载入数据
        public override void Initialize()
        {
            base.Initialize();
            Context["GenerateBillData"] = getBillParamsList();
        }

        /// <summary>
        /// 处理业务
        /// </summary>
        [WebMethod]
        public List<BatchPassResponse> Generate(BatchPassPageParams input)
        {
            List<BatchPassResponse> list = new List<BatchPassResponse>();
            // A null input or a null bill list ends here and returns the list created above.
            if (input == null || input.Bills == null)
            {
                new BatchPassResponse().Error("请选择需要批量过账的单据!");
                return list;
            }

            return list;
        }

    }
}
