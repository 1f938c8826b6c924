using System.Collections.Generic;
using System.Linq;
using Ac.Core.Cache;
using Ac.Model.Enum.Permission;
using Ac.Model.System;
using Ac.Model.User;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Linq.Expressions;
using System;
using Ac.IBusiness.User;

namespace Ac.Web.Ui.Pages.BasicSet
{
    public class PermissionSetting : Page
    {
        private Ac_Sys_Finacial_Setting sysConfig = CacheFinancialParameterSetting.Data;
        private int[] userLimit;
        public override void Initialize()
        {
            base.Initialize();
            ModuleBind();
            Context["FullName"] = pageParams.GetValue("FullName", string.Empty);
            userLimit = IocManager.Resolve<IUserLimitService>().GetLimit(pageParams.GetValue("EID", 0));
            BindLimit();
        }
        private void ModuleBind()
        {
            List<v<int, string>> lst = new List<v<int, string>>
            {
                new v<int, string>(10, "基础设置")
            };
            lst.Add(new v<int, string>(20, "财务处理"));
            lst.Add(new v<int, string>(30, "报表权限"));
            if (sysConfig.UseAsset)
            {
                lst.Add(new v<int, string>(40, "固定资产"));
            }
            lst.Add(new v<int, string>(50, "现金流量"));
            if (sysConfig.UseCashier)
            {
                lst.Add(new v<int, string>(60, "出纳管理"));
            }
            Context["ModuleList"] = lst;
            Context["ModuleIdStr"] = string.Join<int>(",", (from p in lst select p.moduleId).ToArray());
        }
        private int GetValue(Limit value)
        {
            if (userLimit == null ||userLimit.Length == 0)
            {
                return 0;
            }
            if (!userLimit.Contains((short)value))
                return 0;
            return 1;
        }
        private void BindLimit()
        {
            List<LimitDetail> baseset = new List<LimitDetail>();
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选",
                BasLimitTypeName2 = "查看",
                BasLimitTypeName3 = "添加",
                BasLimitTypeName4 = "修改",
                BasLimitTypeName5 = "分类",
                BasLimitTypeName6 = "停用",
                BasLimitTypeName7 = "删除",
                BasLimitTypeName8 = "打印",
                BasLimitTypeName9 = "导出",


                LimitId1 = 0,
                LimitValue1 = 0,



                LimitId2 = 0,
                LimitValue2 = 0,


                LimitId3 = 0,
                LimitValue3 = 0,


                LimitId4 = 0,
                LimitValue4 = 0,


                LimitId5 = 0,
                LimitValue5 = 0,


                LimitId6 = 0,
                LimitValue6 = 0,


                LimitId7 = 0,
                LimitValue7 = 0,


                LimitId8 = 0,
                LimitValue8 = 0,


                LimitId9 = 0,
                LimitValue9 = 0
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "财务参数设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.AccountingParameterSettingView,
                LimitValue2 = GetValue(Limit.AccountingParameterSettingView)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "会计科目",
                
                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.VoucherSubjectView,
                LimitValue2 = GetValue(Limit.VoucherSubjectView),


                LimitId3 = (int)Limit.VoucherSubjectAdd,
                LimitValue3 = GetValue(Limit.VoucherSubjectAdd),

                LimitId4 = (int)Limit.VoucherSubjectModify,
                LimitValue4 = GetValue(Limit.VoucherSubjectModify),

                LimitId5 = (int)Limit.VoucherSubjectClassify,
                LimitValue5 = GetValue(Limit.VoucherSubjectClassify),

                LimitId6 = (int)Limit.VoucherSubjectStop,
                LimitValue6 = GetValue(Limit.VoucherSubjectStop),

                LimitId7 = (int)Limit.VoucherSubjectDel,
                LimitValue7 = GetValue(Limit.VoucherSubjectDel),

                LimitId8 = (int)Limit.VoucherSubjectPrint,
                LimitValue8 = GetValue(Limit.VoucherSubjectPrint),

                LimitId9 = (int)Limit.VoucherSubjectDerive,
                LimitValue9 = GetValue(Limit.VoucherSubjectDerive)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "财务期初数据",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.InitialFinanceView,
                LimitValue2 = GetValue(Limit.InitialFinanceView),

                LimitId4 = (int)Limit.InitialFinanceModify,
                LimitValue4 = GetValue(Limit.InitialFinanceModify),

                LimitId8 = (int)Limit.InitialFinancePrint,
                LimitValue8 = GetValue(Limit.InitialFinancePrint),

                LimitId9 = (int)Limit.InitialFinanceDerive,
                LimitValue9 = GetValue(Limit.InitialFinanceDerive)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "总账期间设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.GlPeriodSetView,
                LimitValue2 = GetValue(Limit.GlPeriodSetView),

                LimitId4 = (int)Limit.GlPeriodSetModify,
                LimitValue4 = GetValue(Limit.GlPeriodSetModify)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "常用凭证模板",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.VoucherTempView,
                LimitValue2 = GetValue(Limit.VoucherTempView),

                LimitId3 = (int)Limit.CusVoucherTempAdd,
                LimitValue3 = GetValue(Limit.CusVoucherTempAdd),

                LimitId4 = (int)Limit.CusVoucherTempModify,
                LimitValue4 = GetValue(Limit.CusVoucherTempModify),

                LimitId7 = (int)Limit.CusVoucherTempDel,
                LimitValue7 = GetValue(Limit.CusVoucherTempDel),

                LimitId8 = (int)Limit.CusVoucherTempPrint,
                LimitValue8 = GetValue(Limit.CusVoucherTempPrint),

                LimitId9 = (int)Limit.CusVoucherTempDerive,
                LimitValue9 = GetValue(Limit.CusVoucherTempDerive)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "结算方式",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.VoucherSettleMethodView,
                LimitValue2 = GetValue(Limit.VoucherSettleMethodView),

                LimitId3 = (int)Limit.VoucherSettleMethodAdd,
                LimitValue3 = GetValue(Limit.VoucherSettleMethodAdd),

                LimitId4 = (int)Limit.VoucherSettleMethodModify,
                LimitValue4 = GetValue(Limit.VoucherSettleMethodModify),

                LimitId7 = (int)Limit.VoucherSettleMethodDel,
                LimitValue7 = GetValue(Limit.VoucherSettleMethodDel),

                LimitId8 = (int)Limit.VoucherSettleMethodPrint,
                LimitValue8 = GetValue(Limit.VoucherSettleMethodPrint),

                LimitId9 = (int)Limit.VoucherSettleMethodDerive,
                LimitValue9 = GetValue(Limit.VoucherSettleMethodDerive)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "权限设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.UserAssignmentView,
                LimitValue2 = GetValue(Limit.UserAssignmentView)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期初开账",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.BeginAccount,
                LimitValue2 = GetValue(Limit.BeginAccount)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期初反开账",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.BeginAccountBack,
                LimitValue2 = GetValue(Limit.BeginAccountBack)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "财务重建",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.FinanceReBuild,
                LimitValue2 = GetValue(Limit.FinanceReBuild)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "总账年结存",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.GlSaveMoney,
                LimitValue2 = GetValue(Limit.GlSaveMoney)
            });
            baseset.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证模板",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.VoucherTemplateModify,
                LimitValue2 = GetValue(Limit.VoucherTemplateModify),
                LimitId4 = (int)Limit.VoucherTempVersionMgr,
                LimitValue4 = GetValue(Limit.VoucherTempVersionMgr)
            });
            Context["basSetList"] = baseset;

            List<LimitDetail> finance = new List<LimitDetail>();
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选"
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证查找",
                LimitId1 = (int)Limit.VoucherFind,
                LimitValue1 = GetValue(Limit.VoucherFind),
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证录入",
                LimitId1 = (int)Limit.VoucherInput,
                LimitValue1 = GetValue(Limit.VoucherInput)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证修改",
                LimitId1 = (int)Limit.VoucherAmend,
                LimitValue1 = GetValue(Limit.VoucherAmend)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证删除",
                LimitId1 = (int)Limit.VoucherDel,
                LimitValue1 = GetValue(Limit.VoucherDel)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证打印",
                LimitId1 = (int)Limit.VoucherPrint,
                LimitValue1 = GetValue(Limit.VoucherPrint)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证导出",
                LimitId1 = (int)Limit.ExportVoucher,
                LimitValue1 = GetValue(Limit.ExportVoucher)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证作废",
                LimitId1 = (int)Limit.VoucherAbolish,
                LimitValue1 = GetValue(Limit.VoucherAbolish)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证取消作废",
                LimitId1 = (int)Limit.VoucherAntiAbolish,
                LimitValue1 = GetValue(Limit.VoucherAntiAbolish)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证标错",
                LimitId1 = (int)Limit.VoucherMark,
                LimitValue1 = GetValue(Limit.VoucherMark)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证取消标错",
                LimitId1 = (int)Limit.VoucherUnMark,
                LimitValue1 = GetValue(Limit.VoucherUnMark)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证审核",
                LimitId1 = (int)Limit.VoucherAudit,
                LimitValue1 = GetValue(Limit.VoucherAudit)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证反审核",
                LimitId1 = (int)Limit.VoucherAntiAudit,
                LimitValue1 = GetValue(Limit.VoucherAntiAudit)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "出纳签字",
                LimitId1 = (int)Limit.VoucherCashierVerify,
                LimitValue1 = GetValue(Limit.VoucherCashierVerify)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "出纳取消签字",
                LimitId1 = (int)Limit.VoucherCashierAntiVerify,
                LimitValue1 = GetValue(Limit.VoucherCashierAntiVerify)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证记账",
                LimitId1 = (int)Limit.VoucherBookKeep,
                LimitValue1 = GetValue(Limit.VoucherBookKeep)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证反记账",
                LimitId1 = (int)Limit.VoucherAntiBookKeep,
                LimitValue1 = GetValue(Limit.VoucherAntiBookKeep)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证红字反冲",
                LimitId1 = (int)Limit.VoucherRedRush,
                LimitValue1 = GetValue(Limit.VoucherRedRush)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "结转损益",
                LimitId1 = (int)Limit.TransferPlAndLr,
                LimitValue1 = GetValue(Limit.TransferPlAndLr)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期末结账",
                LimitId1 = (int)Limit.VoucherMonCheckOut,
                LimitValue1 = GetValue(Limit.VoucherMonCheckOut)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期末反结账",
                LimitId1 = (int)Limit.VoucherUnMonCheckOut,
                LimitValue1 = GetValue(Limit.VoucherUnMonCheckOut)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "业务单据凭证引入",
                LimitId1 = (int)Limit.VoucherBusinessImport,
                LimitValue1 = GetValue(Limit.VoucherBusinessImport)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "期末调汇",
                LimitId1 = (int)Limit.UnrealizedGainAndLoss,
                LimitValue1 = GetValue(Limit.UnrealizedGainAndLoss)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "查看他人制作的凭证",
                LimitId1 = (int)Limit.VoucherCheckOthers,
                LimitValue1 = GetValue(Limit.VoucherCheckOthers)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "业务成本结转",
                LimitId1 = (int)Limit.BusinessCostTransfer,
                LimitValue1 = GetValue(Limit.BusinessCostTransfer)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证号重排",
                LimitId1 = (int)Limit.VoucherResort,
                LimitValue1 = GetValue(Limit.VoucherResort)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "出纳联查会计凭证",
                LimitId1 = (int)Limit.CashierVoucher,
                LimitValue1 = GetValue(Limit.CashierVoucher)
            });
            finance.Add(new LimitDetail
            {
                BasLimitTypeName1 = "凭证来源单据调阅",
                LimitId1 = (int)Limit.VoucherSourceInvoiceView,
                LimitValue1 = GetValue(Limit.VoucherSourceInvoiceView)
            });
            Context["financeList"] = finance;

            List<LimitDetail> report = new List<LimitDetail>();
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选",
                BasLimitTypeName2 = "查看",
                BasLimitTypeName8 = "打印",
                BasLimitTypeName9 = "导出",
                BasLimitTypeName10 = "设置",



                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = 0,
                LimitValue2 = 0,


                LimitId8 = 0,
                LimitValue8 = 0,


                LimitId9 = 0,
                LimitValue9 = 0,


                LimitId10 = 0,
                LimitValue10 = 0

            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "明细分类账",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.DetailAccountView,
                LimitValue2 = GetValue(Limit.DetailAccountView),

                LimitId8 = (int)Limit.DetailAccountPrint,
                LimitValue8 = GetValue(Limit.DetailAccountPrint),

                LimitId9 = (int)Limit.DetailAccountDerive,
                LimitValue9 = GetValue(Limit.DetailAccountDerive),
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "总分类账",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.GeneralLedgerView,
                LimitValue2 = GetValue(Limit.GeneralLedgerView),

                LimitId8 = (int)Limit.GeneralLedgerPrint,
                LimitValue8 = GetValue(Limit.GeneralLedgerPrint),

                LimitId9 = (int)Limit.GeneralLedgerDerive,
                LimitValue9 = GetValue(Limit.GeneralLedgerDerive)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "多栏账",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.VoucherMultiColumnView,
                LimitValue2 = GetValue(Limit.VoucherMultiColumnView),

                LimitId8 = (int)Limit.VoucherMultiColumnPrint,
                LimitValue8 = GetValue(Limit.VoucherMultiColumnPrint),

                LimitId9 = (int)Limit.VoucherMultiColumnDerive,
                LimitValue9 = GetValue(Limit.VoucherMultiColumnDerive)

            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "科目余额表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.SubjectBalanceView,
                LimitValue2 = GetValue(Limit.SubjectBalanceView),

                LimitId8 = (int)Limit.SubjectBalancePrint,
                LimitValue8 = GetValue(Limit.SubjectBalancePrint),

                LimitId9 = (int)Limit.SubjectBalanceDerive,
                LimitValue9 = GetValue(Limit.SubjectBalanceDerive)
            });

            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "科目汇总表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.SubjectAccountView,
                LimitValue2 = GetValue(Limit.SubjectAccountView),

                LimitId8 = (int)Limit.SubjectAccountPrint,
                LimitValue8 = GetValue(Limit.SubjectAccountPrint),

                LimitId9 = (int)Limit.SubjectAccountDerive,
                LimitValue9 = GetValue(Limit.SubjectAccountDerive)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "辅助核算汇总表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.AssistAccountView,
                LimitValue2 = GetValue(Limit.AssistAccountView),

                LimitId8 = (int)Limit.AssistAccountPrint,
                LimitValue8 = GetValue(Limit.AssistAccountPrint),

                LimitId9 = (int)Limit.AssistAccountDerive,
                LimitValue9 = GetValue(Limit.AssistAccountDerive)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "辅助核算余额表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.AssistBalanceView,
                LimitValue2 = GetValue(Limit.AssistBalanceView),

                LimitId8 = (int)Limit.AssistBalancePrint,
                LimitValue8 = GetValue(Limit.AssistBalancePrint),

                LimitId9 = (int)Limit.AssistBalanceDerive,
                LimitValue9 = GetValue(Limit.AssistBalanceDerive)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "利润表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.ProfitTableView,
                LimitValue2 = GetValue(Limit.ProfitTableView),

                LimitId8 = (int)Limit.ProfitTablePrint,
                LimitValue8 = GetValue(Limit.ProfitTablePrint),

                LimitId9 = (int)Limit.ProfitTableDerive,
                LimitValue9 = GetValue(Limit.ProfitTableDerive),

                LimitId10 = (int)Limit.ProfitTableSet,
                LimitValue10 = GetValue(Limit.ProfitTableSet)

            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "资产负债表",

                LimitId1 = 0,
                LimitValue1 = 0,


                LimitId2 = (int)Limit.BalanceSheetView,
                LimitValue2 = GetValue(Limit.BalanceSheetView),

                LimitId8 = (int)Limit.BalanceSheetPrint,
                LimitValue8 = GetValue(Limit.BalanceSheetPrint),

                LimitId9 = (int)Limit.BalanceSheetDerive,
                LimitValue9 = GetValue(Limit.BalanceSheetDerive),

                LimitId10 = (int)Limit.BalanceSheetSet,
                LimitValue10 = GetValue(Limit.BalanceSheetSet)
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "部门损益表",


                LimitId1= 0,
                LimitValue1= 0,


                LimitId2 = (int)Limit.DeptPlView,
                LimitValue2 = GetValue(Limit.DeptPlView),

                LimitId8= (int)Limit.DeptPlPrint,
                LimitValue8= GetValue(Limit.DeptPlPrint),

                LimitId9 = (int)Limit.DeptPlDerive,
                LimitValue9 = GetValue(Limit.DeptPlDerive),
            });
            report.Add(new LimitDetail
            {
                BasLimitTypeName1 = "年度损益分析表",


                LimitId1= 0,
                LimitValue1= 0,


                LimitId2 = (int)Limit.YearlyIncomeView,
                LimitValue2 = GetValue(Limit.YearlyIncomeView),

                LimitId8 = (int)Limit.YearlyIncomePrint,
                LimitValue8 = GetValue(Limit.YearlyIncomePrint),

                LimitId9 = (int)Limit.YearlyIncomeDerive,
                LimitValue9 = GetValue(Limit.YearlyIncomeDerive)

            });
            Context["reportList"] = report;

            #region 资产
            List<LimitDetail> assetList = new List<LimitDetail>();
            if (sysConfig.UseAsset)
            {
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "全选",
                    BasLimitTypeName2 = "查看",
                    BasLimitTypeName3 = "添加",
                    BasLimitTypeName4 = "修改",
                    BasLimitTypeName5 = "删除",
                    BasLimitTypeName6 = "打印",
                    BasLimitTypeName7 = "导出",
                    BasLimitTypeName8 = "导入",


                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = 0,
                    LimitValue2 = 0,

                    LimitId3 = 0,
                    LimitValue3 = 0,

                    LimitId4 = 0,
                    LimitValue4 = 0,

                    LimitId5 = 0,
                    LimitValue5 = 0,

                    LimitId6 = 0,
                    LimitValue6 = 0,

                    LimitId7 = 0,
                    LimitValue7 = 0,

                    LimitId8 = 0,
                    LimitValue8 = 0,
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产类别",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetTypeView,
                    LimitValue2 = GetValue(Limit.AssetTypeView),

                    LimitId3 = (int)Limit.AssetTypeAdd,
                    LimitValue3 = GetValue(Limit.AssetTypeAdd),

                    LimitId4 = (int)Limit.AssetTypeModify,
                    LimitValue4 = GetValue(Limit.AssetTypeModify),

                    LimitId5 = (int)Limit.AssetTypeDel,
                    LimitValue5 = GetValue(Limit.AssetTypeDel),

                    LimitId6 = (int)Limit.AssetTypePrint,
                    LimitValue6 = GetValue(Limit.AssetTypePrint),

                    LimitId7 = (int)Limit.AssetTypeDerive,
                    LimitValue7 = GetValue(Limit.AssetTypeDerive)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "变动方式",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AlterWayView,
                    LimitValue2 = GetValue(Limit.AlterWayView),

                    LimitId3 = (int)Limit.AlterWayAdd,
                    LimitValue3 = GetValue(Limit.AlterWayAdd),

                    LimitId4 = (int)Limit.AlterWayModify,
                    LimitValue4 = GetValue(Limit.AlterWayModify),

                    LimitId5 = (int)Limit.AlterWayDelete,
                    LimitValue5 = GetValue(Limit.AlterWayDelete),

                    LimitId6 = (int)Limit.AlterWayPrint,
                    LimitValue6 = GetValue(Limit.AlterWayPrint),

                    LimitId7 = (int)Limit.AlterWayDerive,
                    LimitValue7 = GetValue(Limit.AlterWayDerive)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "使用状态",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.StatusView,
                    LimitValue2 = GetValue(Limit.StatusView),

                    LimitId3 = (int)Limit.StatusAdd,
                    LimitValue3 = GetValue(Limit.StatusAdd),

                    LimitId4 = (int)Limit.StatusModify,
                    LimitValue4 = GetValue(Limit.StatusModify),

                    LimitId5 = (int)Limit.StatusDelete,
                    LimitValue5 = GetValue(Limit.StatusDelete),

                    LimitId6 = (int)Limit.StatusPrint,
                    LimitValue6 = GetValue(Limit.StatusPrint),

                    LimitId7 = (int)Limit.StatusDerive,
                    LimitValue7 = GetValue(Limit.StatusDerive)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "存放地点",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.PlaceView,
                    LimitValue2 = GetValue(Limit.PlaceView),

                    LimitId3 = (int)Limit.PlaceAdd,
                    LimitValue3 = GetValue(Limit.PlaceAdd),

                    LimitId4 = (int)Limit.PlaceModify,
                    LimitValue4 = GetValue(Limit.PlaceModify),

                    LimitId5 = (int)Limit.PlaceDelete,
                    LimitValue5 = GetValue(Limit.PlaceDelete),

                    LimitId6 = (int)Limit.PlacePrint,
                    LimitValue6 = GetValue(Limit.PlacePrint),

                    LimitId7 = (int)Limit.PlaceDerive,
                    LimitValue7 = GetValue(Limit.PlaceDerive)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "固定资产初始数据",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetItemView,
                    LimitValue2 = GetValue(Limit.AssetItemView),

                    LimitId3 = (int)Limit.AssetItemAdd,
                    LimitValue3 = GetValue(Limit.AssetItemAdd),

                    LimitId4 = (int)Limit.AssetItemModify,
                    LimitValue4 = GetValue(Limit.AssetItemModify),

                    LimitId5 = (int)Limit.AssetItemDel,
                    LimitValue5 = GetValue(Limit.AssetItemDel),

                    LimitId6 = (int)Limit.AssetItemPrint,
                    LimitValue6 = GetValue(Limit.AssetItemPrint),

                    LimitId7 = (int)Limit.AssetItemDerive,
                    LimitValue7 = GetValue(Limit.AssetItemDerive),

                    LimitId8 = (int)Limit.AssetItemScan,
                    LimitValue8 = GetValue(Limit.AssetItemScan)
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产减少",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetReduceView,
                    LimitValue2 = GetValue(Limit.AssetReduceView),

                    LimitId3 = (int)Limit.AssetReduceAdd,
                    LimitValue3 = GetValue(Limit.AssetReduceAdd),

                    LimitId4 = (int)Limit.AssetReduceAudit,
                    LimitValue4 = GetValue(Limit.AssetReduceAudit),

                    LimitId5 = (int)Limit.AssetReduceUnAudit,
                    LimitValue5 = GetValue(Limit.AssetReduceUnAudit),

                    LimitId6 = (int)Limit.AssetReduceDel,
                    LimitValue6 = GetValue(Limit.AssetReduceDel),

                    LimitId7 = (int)Limit.AssetReduceVoucher,
                    LimitValue7 = GetValue(Limit.AssetReduceVoucher),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产变更",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetAlterView,
                    LimitValue2 = GetValue(Limit.AssetAlterView),

                    LimitId3 = (int)Limit.AssetAlterAdd,
                    LimitValue3 = GetValue(Limit.AssetAlterAdd),

                    LimitId6 = (int)Limit.AssetAlterDel,
                    LimitValue6 = GetValue(Limit.AssetAlterDel),

                    LimitId7 = (int)Limit.AssetAlterVoucher,
                    LimitValue7 = GetValue(Limit.AssetAlterVoucher),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产减值准备",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetDevaluationView,
                    LimitValue2 = GetValue(Limit.AssetDevaluationView),

                    LimitId3 = (int)Limit.AssetDevaluationAdd,
                    LimitValue3 = GetValue(Limit.AssetDevaluationAdd),

                    LimitId6 = (int)Limit.AssetDevaluationDel,
                    LimitValue6 = GetValue(Limit.AssetDevaluationDel),

                    LimitId7 = (int)Limit.AssetDevaluationVoucher,
                    LimitValue7 = GetValue(Limit.AssetDevaluationVoucher),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产批量入账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetBatchRecVouchView,
                    LimitValue2 = GetValue(Limit.AssetBatchRecVouchView),

                    LimitId3 = (int)Limit.AssetBatchRecVouchAdd,
                    LimitValue3 = GetValue(Limit.AssetBatchRecVouchAdd),

                    LimitId4 = (int)Limit.AssetBatchRecVouchMod,
                    LimitValue4 = GetValue(Limit.AssetBatchRecVouchMod),

                    LimitId5 = (int)Limit.AssetBatchRecVouchDel,
                    LimitValue5 = GetValue(Limit.AssetBatchRecVouchDel),

                    LimitId6 = (int)Limit.AssetBatchRecVouchPrint,
                    LimitValue6 = GetValue(Limit.AssetBatchRecVouchPrint),

                    LimitId7 = (int)Limit.AssetBatchRecVouchDerive,
                    LimitValue7 = GetValue(Limit.AssetBatchRecVouchDerive),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "计提折旧",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AccrualDepreciationView,
                    LimitValue2 = GetValue(Limit.AccrualDepreciationView),

                    LimitId3 = (int)Limit.AccrualDepreciationAdd,
                    LimitValue3 = GetValue(Limit.AccrualDepreciationAdd),

                    LimitId6 = (int)Limit.AccrualDepreciationPrint,
                    LimitValue6 = GetValue(Limit.AccrualDepreciationPrint),

                    LimitId7 = (int)Limit.AccrualDepreciationDerive,
                    LimitValue7 = GetValue(Limit.AccrualDepreciationDerive),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "反计提折旧",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CounDepreciationView,
                    LimitValue2 = GetValue(Limit.CounDepreciationView),

                    LimitId3 = (int)Limit.CounDepreciationPrint,
                    LimitValue3 = GetValue(Limit.CounDepreciationPrint),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "固定资产清单",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetInventoryView,
                    LimitValue2 = GetValue(Limit.AssetInventoryView),

                    LimitId3 = (int)Limit.AssetInventoryAdd,
                    LimitValue3 = GetValue(Limit.AssetInventoryAdd),

                    LimitId4 = (int)Limit.AssetInventoryModify,
                    LimitValue4 = GetValue(Limit.AssetInventoryModify),

                    LimitId5 = (int)Limit.AssetInventoryDel,
                    LimitValue5 = GetValue(Limit.AssetInventoryDel),

                    LimitId6 = (int)Limit.AssetInventoryPrint,
                    LimitValue6 = GetValue(Limit.AssetInventoryPrint),

                    LimitId7 = (int)Limit.AssetInventoryDerive,
                    LimitValue7 = GetValue(Limit.AssetInventoryDerive),

                    LimitId8 = (int)Limit.AssetInventoryImport,
                    LimitValue8 = GetValue(Limit.AssetInventoryImport),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "固定资产折旧表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetDepreciationView,
                    LimitValue2 = GetValue(Limit.AssetDepreciationView),

                    LimitId6 = (int)Limit.AssetDepreciationPrint,
                    LimitValue6 = GetValue(Limit.AssetDepreciationPrint),

                    LimitId7 = (int)Limit.AssetDepreciationDerive,
                    LimitValue7 = GetValue(Limit.AssetDepreciationDerive),
                });
                assetList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资产条码打印",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.AssetBarCodeView,
                    LimitValue2 = GetValue(Limit.AssetBarCodeView),

                    LimitId6 = (int)Limit.AssetBarCodePrint,
                    LimitValue6 = GetValue(Limit.AssetBarCodePrint),

                    LimitId7 = (int)Limit.AssetBarCodeDerive,
                    LimitValue7 = GetValue(Limit.AssetBarCodeDerive),
                });
            }
            Context["assetList"] = assetList;

            #endregion
            #region 现金流量
            List<LimitDetail> flowList = new List<LimitDetail>();
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "全选",
                BasLimitTypeName2 = "查看",
                BasLimitTypeName3 = "添加",
                BasLimitTypeName4 = "修改",
                BasLimitTypeName5 = "删除",
                BasLimitTypeName6 = "打印",
                BasLimitTypeName7 = "导出",
                BasLimitTypeName8 = "设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = 0,
                LimitValue2 = 0,

                LimitId3 = 0,
                LimitValue3 = 0,

                LimitId4 = 0,
                LimitValue4 = 0,

                LimitId5 = 0,
                LimitValue5 = 0,

                LimitId6 = 0,
                LimitValue6 = 0,

                LimitId7 = 0,
                LimitValue7 = 0,

                LimitId8 = 0,
                LimitValue8 = 0,

            });
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量项目设置",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.CashflowItemView,
                LimitValue2 = GetValue(Limit.CashflowItemView),

                LimitId3 = (int)Limit.CashflowItemAdd,
                LimitValue3 = GetValue(Limit.CashflowItemAdd),

                LimitId4 = (int)Limit.CashflowItemModify,
                LimitValue4 = GetValue(Limit.CashflowItemModify),

                LimitId5 = (int)Limit.CashflowItemDel,
                LimitValue5 = GetValue(Limit.CashflowItemDel),

                LimitId6 = (int)Limit.CashflowItemPrint,
                LimitValue6 = GetValue(Limit.CashflowItemPrint),

                LimitId7 = (int)Limit.CashflowItemDerive,
                LimitValue7 = GetValue(Limit.CashflowItemDerive),
            });
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量初始数据",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.CashflowInitView,
                LimitValue2 = GetValue(Limit.CashflowInitView),

                LimitId4 = (int)Limit.CashflowInitModify,
                LimitValue4 = GetValue(Limit.CashflowInitModify),

                LimitId6 = (int)Limit.CashflowInitPrint,
                LimitValue6 = GetValue(Limit.CashflowInitPrint),

                LimitId7 = (int)Limit.CashflowInitDerive,
                LimitValue7 = GetValue(Limit.CashflowInitDerive),
            });
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量数据分配",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.CashflowAllotView,
                LimitValue2 = GetValue(Limit.CashflowAllotView),

                LimitId4 = (int)Limit.CashflowAllotModify,
                LimitValue4 = GetValue(Limit.CashflowAllotModify),

                LimitId6 = (int)Limit.CashflowAllotPrint,
                LimitValue6 = GetValue(Limit.CashflowAllotPrint),

                LimitId7 = (int)Limit.CashflowAllotDerive,
                LimitValue7 = GetValue(Limit.CashflowAllotDerive),
            });
            flowList.Add(new LimitDetail
            {
                BasLimitTypeName1 = "现金流量表",

                LimitId1 = 0,
                LimitValue1 = 0,

                LimitId2 = (int)Limit.CashflowTableView,
                LimitValue2 = GetValue(Limit.CashflowTableView),

                LimitId6 = (int)Limit.CashflowTablePrint,
                LimitValue6 = GetValue(Limit.CashflowTablePrint),

                LimitId7 = (int)Limit.CashflowTableDerive,
                LimitValue7 = GetValue(Limit.CashflowTableDerive),

                LimitId8 = (int)Limit.CashflowTableSet,
                LimitValue8 = GetValue(Limit.CashflowTableSet),
            });
            Context["flowList"] = flowList;
            #endregion
            #region 出纳管理
            List<LimitDetail> cashierList = new List<LimitDetail>();
            if (sysConfig.UseCashier)
            {
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "全选",
                    BasLimitTypeName2 = "查看",
                    BasLimitTypeName3 = "添加",
                    BasLimitTypeName4 = "修改",
                    BasLimitTypeName5 = "删除",
                    BasLimitTypeName6 = "打印",
                    BasLimitTypeName7 = "导出",
                    BasLimitTypeName8 = "导入",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = 0,
                    LimitValue2 = 0,

                    LimitId3 = 0,
                    LimitValue3 = 0,

                    LimitId4 = 0,
                    LimitValue4 = 0,

                    LimitId5 = 0,
                    LimitValue5 = 0,

                    LimitId6 = 0,
                    LimitValue6 = 0,

                    LimitId7 = 0,
                    LimitValue7 = 0,

                    LimitId8 = 0,
                    LimitValue8 = 0,

                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳启用期间设置",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasPeriodView,
                    LimitValue2 = GetValue(Limit.CasPeriodView),

                    LimitId4 = (int)Limit.CasPeriodModify,
                    LimitValue4 = GetValue(Limit.CasPeriodModify),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳账户设置",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccView,
                    LimitValue2 = GetValue(Limit.CasAccView),

                    LimitId3 = (int)Limit.CasAccAdd,
                    LimitValue3 = GetValue(Limit.CasAccAdd),

                    LimitId4 = (int)Limit.CasAccModify,
                    LimitValue4 = GetValue(Limit.CasAccModify),

                    LimitId5 = (int)Limit.CasAccDel,
                    LimitValue5 = GetValue(Limit.CasAccDel),

                    LimitId6 = (int)Limit.CasAccPrint,
                    LimitValue6 = GetValue(Limit.CasAccPrint),

                    LimitId7 = (int)Limit.CasAccDerive,
                    LimitValue7 = GetValue(Limit.CasAccDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳账户期初余额",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccInitView,
                    LimitValue2 = GetValue(Limit.CasAccInitView),

                    LimitId4 = (int)Limit.CasAccInitModify,
                    LimitValue4 = GetValue(Limit.CasAccInitModify),

                    LimitId6 = (int)Limit.CasAccInitPrint,
                    LimitValue6 = GetValue(Limit.CasAccInitPrint),

                    LimitId7 = (int)Limit.CasAccInitDerive,
                    LimitValue7 = GetValue(Limit.CasAccInitDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行对账期初",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasBankInitView,
                    LimitValue2 = GetValue(Limit.CasBankInitView),

                    LimitId4 = (int)Limit.CasBankInitModify,
                    LimitValue4 = GetValue(Limit.CasBankInitModify),

                    LimitId6 = (int)Limit.CasBankInitPrint,
                    LimitValue6 = GetValue(Limit.CasBankInitPrint),

                    LimitId7 = (int)Limit.CasBankInitDerive,
                    LimitValue7 = GetValue(Limit.CasBankInitDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳日记账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccJoural,
                    LimitValue2 = GetValue(Limit.CasAccJoural),

                    LimitId3 = (int)Limit.CasAccJouralAdd,
                    LimitValue3 = GetValue(Limit.CasAccJouralAdd),

                    LimitId4 = (int)Limit.CasAccJouralModify,
                    LimitValue4 = GetValue(Limit.CasAccJouralModify),

                    LimitId5 = (int)Limit.CasAccJouralDel,
                    LimitValue5 = GetValue(Limit.CasAccJouralDel),

                    LimitId6 = (int)Limit.CasAccJouralPrint,
                    LimitValue6 = GetValue(Limit.CasAccJouralPrint),

                    LimitId7 = (int)Limit.CasAccJouralDerive,
                    LimitValue7 = GetValue(Limit.CasAccJouralDerive),

                    LimitId8 = (int)Limit.CasAccJouralVouch,
                    LimitValue8 = GetValue(Limit.CasAccJouralVouch),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳会计对账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccountAcc,
                    LimitValue2 = GetValue(Limit.CasAccountAcc),

                    LimitId4 = (int)Limit.CasAccountAccModify,
                    LimitValue4 = GetValue(Limit.CasAccountAccModify),

                    LimitId6 = (int)Limit.CasAccountAccPrint,
                    LimitValue6 = GetValue(Limit.CasAccountAccPrint),

                    LimitId7 = (int)Limit.CasAccountAccDerive,
                    LimitValue7 = GetValue(Limit.CasAccountAccDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行对账单",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasBankBillView,
                    LimitValue2 = GetValue(Limit.CasBankBillView),

                    LimitId3 = (int)Limit.CasBankBillAdd,
                    LimitValue3 = GetValue(Limit.CasBankBillAdd),

                    LimitId4 = (int)Limit.CasBankBillModify,
                    LimitValue4 = GetValue(Limit.CasBankBillModify),

                    LimitId5 = (int)Limit.CasBankBillDel,
                    LimitValue5 = GetValue(Limit.CasBankBillDel),

                    LimitId6 = (int)Limit.CasBankBillPrint,
                    LimitValue6 = GetValue(Limit.CasBankBillPrint),

                    LimitId7 = (int)Limit.CasBankBillDerive,
                    LimitValue7 = GetValue(Limit.CasBankBillDerive),

                    LimitId8 = (int)Limit.CasBankBillImport,
                    LimitValue8 = GetValue(Limit.CasBankBillImport),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行存款对账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasBankAccView,
                    LimitValue2 = GetValue(Limit.CasBankAccView),

                    LimitId4 = (int)Limit.CasBankAccModify,
                    LimitValue4 = GetValue(Limit.CasBankAccModify),

                    LimitId6 = (int)Limit.CasBankAccPrint,
                    LimitValue6 = GetValue(Limit.CasBankAccPrint),

                    LimitId7 = (int)Limit.CasBankAccDerive,
                    LimitValue7 = GetValue(Limit.CasBankAccDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳余额表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccBalanceView,
                    LimitValue2 = GetValue(Limit.CasAccBalanceView),

                    LimitId6 = (int)Limit.CasAccBalancePrint,
                    LimitValue6 = GetValue(Limit.CasAccBalancePrint),

                    LimitId7 = (int)Limit.CasAccBalanceDerive,
                    LimitValue7 = GetValue(Limit.CasAccBalanceDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "资金日报表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccDayBillView,
                    LimitValue2 = GetValue(Limit.CasAccDayBillView),

                    LimitId6 = (int)Limit.CasAccDayBillPrint,
                    LimitValue6 = GetValue(Limit.CasAccDayBillPrint),

                    LimitId7 = (int)Limit.CasAccDayBillDerive,
                    LimitValue7 = GetValue(Limit.CasAccDayBillDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "银行余额调节表",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasBankAccBalView,
                    LimitValue2 = GetValue(Limit.CasBankAccBalView),

                    LimitId6 = (int)Limit.CasBankAccBalPrint,
                    LimitValue6 = GetValue(Limit.CasBankAccBalPrint),

                    LimitId7 = (int)Limit.CasBankAccBalDerive,
                    LimitValue7 = GetValue(Limit.CasBankAccBalDerive),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳启用",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccSetUp,
                    LimitValue2 = GetValue(Limit.CasAccSetUp),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳反启用",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccSetUpAnt,
                    LimitValue2 = GetValue(Limit.CasAccSetUpAnt),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳结账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccCheckOut,
                    LimitValue2 = GetValue(Limit.CasAccCheckOut),
                });
                cashierList.Add(new LimitDetail
                {
                    BasLimitTypeName1 = "出纳反结账",

                    LimitId1 = 0,
                    LimitValue1 = 0,

                    LimitId2 = (int)Limit.CasAccCheckOutAnt,
                    LimitValue2 = GetValue(Limit.CasAccCheckOutAnt),
                });
            }
            Context["cashierList"] = cashierList;
            #endregion
        }

        [WebMethod]
        public ObjResult<bool> Save(int eid, List<int> limitId)
        {
            if (eid <= 0)
            {
                return new ObjResult<bool>("操作员为空!");
            }
            return IocManager.Resolve<IUserLimitService>().Set(eid, limitId.ToArray());
        }
    }
}
