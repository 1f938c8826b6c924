/*
 * Builds the comma-separated list of bill type codes that the bill type picker offers, then hands
 * it to the page and to its data provider. GetBillTypes starts from a fixed list and appends
 * further code groups according to user settings, the product classification and the version
 * checks. Initialize stores the result both in Context and in pageParams, adds the multi-select
 * flag, and then creates a ChooseBillTypeDataProvider from those page params.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 选择单据类型
    /// </summary>
    public class ChooseBillTypeSelector : ParamsPagerController<ChooseBillTypePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            string strBillTypes = GetBillTypes();

            Context["BillTypes"] = strBillTypes;
            // The list is written into pageParams before the data provider below is created from
            // them, so the provider is built with the same list the page receives.
            pageParams.BillTypes = strBillTypes;
            Context["IfMult"] = pageParams.IfMult; //是否多选

            Context["BillTypelist"] = new ChooseBillTypeDataProvider(pageParams);
        }

        /// <summary>
        /// 按配置，控制显示单据类型
        /// </summary>
        /// <returns>要显示的单据类型，逗号分隔</returns>
        private string GetBillTypes()
        {
            /// <summary>
            /// 通用单据
            /// </summary>
            string commBillTypes = "305,215,300,11,45,160,140,142,143,141,301,34,6,161,144,146,147,145,17,21,201,202,205,206,306,9,14,87,71,88,72,116,115,128,129,4,189,66,190,36,158,93,5,10,57,77,159,22,16";
            // Each later group is appended with a leading comma, so the result never starts or
            // ends with a comma. Codes are not de-duplicated.
            commBillTypes += ",162,163";

            if (UserConfigSetting.AllowBuyQC)
            {
                commBillTypes += ",107,108,111";
            }

            /// <summary>
            /// 会员管理
            /// </summary>
            if (UserConfigSetting.UseVipManage)
            {
                commBillTypes += ",312,183";
            }

            /// <summary>
            /// 生产加工
            /// </summary>
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                // Added only when ProdcutClassify is "1" or "999". The two QC groups below are
                // checked only inside this branch, so their flags have no effect otherwise.
                commBillTypes += ",700,701,703,704,705,706,707,708,709,710,711,712,800,801,802,803,804,805,806,807,808,809,810";
                if (UserConfigSetting.AllowSelfMadeQC)
                {
                    commBillTypes += ",727,728,730";
                }

                if (UserConfigSetting.AllowSubcontractQC)
                {
                    commBillTypes += ",827,828,830";
                }
            }

            //固定资产
            if (UserConfigSetting.Assets == 1)
            {
                // Exactly one of the two asset groups is always added: this one when Assets is 1,
                // and the other one for any other value.
                commBillTypes += ",212,213,214";
            }
            else
            {
                commBillTypes += ",78,84,85";
            }

            //组合产品
            if (UserConfigSetting.CombinAtionProduct)
            {
                commBillTypes += ",313,12,46";
            }

            if (UserConfigSetting.IsPhysicalsStock)
            {
                commBillTypes += ",418,419,420";
            }

            ///<summary>
            ///专业版
            ///</summary>
            if (!VersionInfo.IsS1Version())
            { 

                commBillTypes += ",185,184,204";
            }

            if (!VersionInfo.IsS1OrS3Version())
            {
                //保质期管理 有单据类型权限
                if (UserConfigSetting.IfSType)
                {
                    commBillTypes += ",187,188";
                }

                //发票管理
                if (UserConfigSetting.IsInvoice)
                {
                    commBillTypes += ",400,401,402,403,404,405";
                }

                commBillTypes += ",148,150,149,151,139,126,165,166,167,168,169,170,171,172,173,174,175,307,311,209,203";
            }
            // Example: with every flag off, Assets 0, ProdcutClassify neither value, and both
            // version checks returning true, the result is the fixed list followed by
            // ",162,163,78,84,85".
            return commBillTypes;
        }
    }
}
