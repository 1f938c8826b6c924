/*
 * Backs a look-back page that shows detail rows passed in by the caller. Initialize copies the
 * bill type and the Details object from the page parameters into Context, together with four user
 * settings. GetLoadUrl gives the page the load address for a bill type.
 */
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;


using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.CoreModules.UI.Sale.BackBillRefer
{
    /// <summary>
    /// 回看界面初始化
    /// </summary>
    public class BackBillRefer : ParamsPagerController<BackBillReferPageParams>
    {
        /// <summary>
        /// 界面初始化，页面只构建一次
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //初始化界面
            this.Context["billtype"] = base.pageParams.BillType;
            // Details is passed on as given, so a null value reaches the page as null.
            this.Context["dataSource"] = base.pageParams.Details != null ? base.pageParams.Details : null; //子表数据
            this.Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The address depends only on the bill type; PID and DealBID from the page parameters
            // are not read by this controller.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// 页面入参
    /// </summary>
    [Serializable]
    public class BackBillReferPageParams : PageBaseParams
    {
        /// <summary>
        /// 录单单据类型
        /// </summary>
        public BillType BillType { get; set; }


        /// <summary>
        ///  商品PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 子表数据
        /// </summary>
        public object Details { get; set; } 
    }
}
