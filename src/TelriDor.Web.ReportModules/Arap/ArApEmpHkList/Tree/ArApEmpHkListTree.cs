/*
 * Prepares a tree report page. Initialize loads a currency list and bill type codes and names,
 * both shaped by version checks and user settings. It stores the codes in pageParams before
 * building ArApEmpHkListTreeDataProvider, then publishes flags, default dates and a code=name list
 * to the view. GetBillTypes and GetBillNames build parallel lists that GetBillTypesNamelist pairs
 * by position, so every option added must be appended to both in matching order.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Tree
{
    public class ArApEmpHkListTree : ReportBaseController<ArApEmpHkListTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The default range runs from the month's first day to the current date setting;
            // cstartdate instead uses a fixed 1980-01-01 start.
            Context["startdate"] = TelriDor.Web.Config.UserConfigSetting.MothFirstDay;
            Context["enddate"] = TelriDor.Web.Config.UserConfigSetting.CruDate;
            Context["cstartdate"] = "1980-01-01";
            Context["cenddate"] = TelriDor.Web.Config.UserConfigSetting.CruDate;
            Context["accurrency"] = GetAC_CURRENCY();
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            Context["billnames"] = GetBillNames();
            string billTypes = GetBillTypes();
            Context["billtypes"] = billTypes;
            // Set before the provider is constructed from pageParams, so the provider is built
            // with this code list rather than one from the request.
            pageParams.BillTypes = billTypes;
            Context["isPrint"] = LimitSetting.LIMIT_BANKMONEY_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BANKMONEY_EXPORT;
            Context["EmpHkListDataSource"] = new ArApEmpHkListTreeDataProvider(pageParams);
            Context["showV3"] = VersionInfo.IsS6Version() || VersionInfo.IsS9Version(); //S9同S6
            Context["showCombin"] = UserConfigSetting.CombinAtionProduct;
            Context["showFY"] = UserConfigSetting.expensetoar == 1;
            Context["billtypes"] = pageParams.BillTypes;
            Context["allbilltypes"] = "4,305,11,45,148,160,93,85,115,128,141,159,149,168,167,172,189,215,181,213,312,450,405,12,46,424,426,36";
            string billTypesNameList=GetBillTypesNamelist();
            Context["BillTypes"] = billTypesNameList;
        }

        /// <summary>
        /// Reads every currency row and inserts a first entry with cid 0 and no rate, labelled as
        /// all currencies; the providers' summary rules check for CID 0.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList list = dbContext.Select(@"SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                list.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return list;
            }
        }

        /// <summary>
        /// Every name, including the last, ends in '\n', so splitting yields a trailing empty
        /// element. The IsS1OrS3Version branch replaces the base list before any optional names are
        /// appended.
        /// </summary>
        private string GetBillNames()
        {
            string billNames = "收款单\n零售单\n销售出库单\n销售退货单\n零售退货单\n委托代销结算单\n应收款增加\n应收款减少\n销售换货单\n预收款单\n其他收入单\n固定资产(项目)变卖\n业务凭证\n返利执行单\n价保执行单\n整机更换单\n上门维修单\n维修取件单\n会员储值充值单\n会员批量储值充值单\n往来核销单\n";
            if (VersionInfo.IsS1OrS3Version())
            {
                billNames = "收款单\n零售单\n销售出库单\n销售退货单\n零售退货单\n应收款增加\n应收款减少\n销售换货单\n预收款单\n其他收入单\n业务凭证\n会员储值充值单\n会员批量储值充值单\n往来核销单\n";
            }
            if (UserConfigSetting.Assets == 1)
            {
                billNames += "固定资产减少单\n";
            }
            if (UserConfigSetting.IsInvoice)
            {
                billNames += "销售发货开票\n";
            }
            if (UserConfigSetting.CombinAtionProduct)
            {
                billNames += "组合品销售出库单\n组合品销售退货单\n";
            }
            return billNames;
        }

        /// <summary>
        /// The base or IsS1OrS3Version list comes first, then the Assets, IsInvoice and
        /// CombinAtionProduct codes in the same order as their names, and the expensetoar code
        /// last.
        /// </summary>
        private string GetBillTypes()
        {
            string billTypes = "4,11,305,45,141,115,116,148,149,93,85,159,160,167,168,172,189,181,312,215,450";
            if (VersionInfo.IsS1OrS3Version())
            {
                billTypes = "4,305,11,45,215,116,115,160,189,93,159,181,312,450";
            }
            if (UserConfigSetting.Assets == 1)
            {
                billTypes = billTypes + ",213";
            }
            if (UserConfigSetting.IsInvoice)
            {
                billTypes = billTypes + ",405";
            }
            if (UserConfigSetting.CombinAtionProduct)
            {
                billTypes = billTypes + ",12,46";
            }

            if (UserConfigSetting.expensetoar == 1)
            {
                billTypes = billTypes + ",36";
            }
            return billTypes;
        }

        /// <summary>
        /// 获取单据类型和对应名称的字符串
        /// </summary>
        /// <returns></returns>
        public string GetBillTypesNamelist()
        {
            // Pairs codes and names by index as code=name. For example, "4,11" with "A\nB\n" gives
            // "4=A,11=B,". The loop runs over the code count, so the trailing empty name is
            // skipped when the counts match.
            string[] billTypeArray = GetBillTypes().Split(',');
            string[] billNameArray = GetBillNames().Split('\n');
            string billTypeNameList = "";
            for (int i = 0; i < billTypeArray.Length; i++)
            {
                billTypeNameList = billTypeNameList + billTypeArray[i] + "=" + billNameArray[i] + ",";
            }
            //去掉最后一个逗号
            billTypeNameList = billTypeNameList.Remove(billTypeNameList.Trim().Length - 1);
            return billTypeNameList;
        }




        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BANKMONEY_SEARCH",
                PageTitle = "职员回款分析树形表"
            };
        }
    }
}
