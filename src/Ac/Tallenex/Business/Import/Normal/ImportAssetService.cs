/*
 * Turns one spreadsheet row into a fixed-asset edit DTO and saves it through the asset service.
 * SimpleVerification checks each column's presence, length or range, parses the values into dto,
 * and fills the state and data source from the import type. It then checks the rules between the
 * depreciation fields. Import does no checking of its own: it sends the dto built by
 * SimpleVerification to IAssetService.Save and returns that call's message. The order needed is
 * therefore Initialization, then SimpleVerification, then Import.
 */
using Tallenex.Model.Asset;
using System;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using Ac.IBusiness.Asset.Basic;
using Ac.IBusiness.Tools.Asset;
using Ac.Model.Enum.Asset;
using Ac.Sdk.S3.Service.Utils;

namespace Tallenex.Business.Import.Normal
{
    public class ImportAssetService : Ac.IBusiness.Import.ImportBase
    {
        private Ac_Bas_Asset_Import_Dto excelData;
        /// <summary>
        /// Assigned only inside SimpleVerification. Import reads it.
        /// </summary>
        private Ac_Bas_Asset_Edit_Dto dto;
        private ExcelImportType importType;

        public override string Import()
        {
            // Any message from Save, including one describing a failure, is passed straight back
            // as the row's result.
            return IocManager.Resolve<IAssetService>().Save(dto).message;
        }

        public override void Initialization(ImportExportBase currentData, ExcelImportType importType)
        {
            excelData = (Ac_Bas_Asset_Import_Dto)currentData;
            // Kept so that SimpleVerification can choose the asset state and data source.
            this.importType = importType;
        }

        public override string SimpleVerification()
        {
            CustomError.Check(BasicVerify.Required(excelData.UserCode, "资产编号", 500));
            CustomError.Check(BasicVerify.Required(excelData.FullName, "资产名称", 500));
            CustomError.Check(BasicVerify.Length(excelData.Location, "存放地点", 500));
            CustomError.Check(BasicVerify.RequiredDateTime(excelData.PostingDate, "入账日期", "yyyy-MM-dd"));
            CustomError.Check(BasicVerify.Required(excelData.ClassUserCode, "资产类别编号", 500));
            CustomError.Check(BasicVerify.Length(excelData.Standards, "规格型号", 500));
            CustomError.Check(BasicVerify.Length(excelData.UserName, "使用人", 500));
            CustomError.Check(BasicVerify.Required(excelData.DUserCode, "使用部门编号", 200));
            // Only these seven method names are accepted. The same list, with an empty entry in
            // front, is used below to turn the name into an enum value.
            CustomError.Check(BasicVerify.Range(excelData.DepreciationType, "折旧方法", new string[] { "平均年限法", "平均年限法二", "年数总和法", "双倍余额递减法", "工作量法", "不折旧", "手工折旧" }));
            CustomError.Check(BasicVerify.Range(excelData.ResidualsRate, "预计净残值率", 0.00M, 100.00M, 2));
            // The expected life is capped at 720 months with no decimals.
            CustomError.Check(BasicVerify.Range(excelData.UsageMonth, "预计使用月份", 0.00M, 720M, 0));
            CustomError.Check(BasicVerify.Range(excelData.IniComputeMonth, "初始已计提月份", 0.00M, decimal.MaxValue, 0));
            CustomError.Check(BasicVerify.Required(excelData.ChangeTypeUserCode, "变动方式编号", 200));
            CustomError.Check(BasicVerify.Required(excelData.StateUserCode, "使用状况编号", 200));
            CustomError.Check(BasicVerify.Range(excelData.OriginalTotal, "入账原值", 0.00M, decimal.MaxValue, 2));
            CustomError.Check(BasicVerify.Range(excelData.IniDepreciationTotal, "初始已折旧金额", 0.00M, decimal.MaxValue, 2));
            CustomError.Check(BasicVerify.Range(excelData.IniImpairmentProvision, "初始减值准备", 0.00M, decimal.MaxValue, 2));
            CustomError.Check(BasicVerify.Range(excelData.InputTax, "进项税额", 0.00M, decimal.MaxValue, 2));
            CustomError.Check(BasicVerify.Length(excelData.Unit, "计量单位", 500));
            CustomError.Check(BasicVerify.Range(excelData.AssetsQty, "资产数量", 0.00M, decimal.MaxValue, 0));
            CustomError.Check(BasicVerify.Range(excelData.ExpectWorkload, "预计工作总量", 0.00M, decimal.MaxValue, 2));
            CustomError.Check(BasicVerify.Range(excelData.IniExpectWorkload, "初始已提工作量", 0.00M, decimal.MaxValue, 2));
            CustomError.Check(BasicVerify.Length(excelData.WorkUnit, "工作量单位", 500));
            CustomError.Check(BasicVerify.Length(excelData.BarCode, "固定资产条码", 500));
            CustomError.Check(BasicVerify.Required(excelData.AssetUserCode, "固定资产科目编号", 50));
            CustomError.Check(BasicVerify.Required(excelData.DepreciationUserCode, "累计折旧科目编号", 50));
            CustomError.Check(BasicVerify.Required(excelData.AllocationUserCode, "折旧分配科目编号", 50));
            CustomError.Check(BasicVerify.Length(excelData.ImpairmentUserCode, "减值准备科目编号", 50));
            CustomError.Check(BasicVerify.Length(excelData.TaxUserCode, "税金科目编号", 50));
            CustomError.Check(BasicVerify.Length(excelData.Comment, "备注", 2000));

            // Every blank numeric column is parsed as 0. The code columns are copied into the
            // *FullName properties unchanged, for the save logic to resolve.
            dto = new Ac_Bas_Asset_Edit_Dto()
            {
                IsExcelImport = true,//必须设定为true，用于防止国际化导致的数据不一致
                UserCode = excelData.UserCode,//编号
                FullName = excelData.FullName,//名称
                Location = excelData.Location,//存放地点
                PostingDate = DateTime.Parse(excelData.PostingDate),//入账日期
                ClassFullName = excelData.ClassUserCode,//资产类别
                Standards = excelData.Standards,//规格型号
                UserName = excelData.UserName,//使用人
                DFullName = excelData.DUserCode,//使用部门
                //使用年限法的折旧方法索引
                DepreciationType = (DepreciationType)Array.IndexOf(new string[] { "", "平均年限法", "平均年限法二", "年数总和法", "双倍余额递减法", "工作量法", "不折旧", "手工折旧" }, excelData.DepreciationType),
                ResidualsRate = excelData.ResidualsRate.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.ResidualsRate),//预计净残值率
                UsageMonth = excelData.UsageMonth.IsNullOrEmpty() ? 0 : int.Parse(excelData.UsageMonth),//预计使用月份
                IniComputeMonth = excelData.IniComputeMonth.IsNullOrEmpty() ? 0 : int.Parse(excelData.IniComputeMonth),//初始已计提月份
                ChangeTypeFullName = excelData.ChangeTypeUserCode,//变动方式
                StateFullName = excelData.StateUserCode,//使用状态
                OriginalTotal = excelData.OriginalTotal.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.OriginalTotal),//入账原值
                IniDepreciationTotal = excelData.IniDepreciationTotal.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.IniDepreciationTotal),//初始已折旧金额
                IniImpairmentProvision = excelData.IniImpairmentProvision.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.IniImpairmentProvision),//初始减值准备
                InputTax = excelData.InputTax.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.InputTax),//进项税额
                Unit = excelData.Unit,//计量单位
                AssetsQty = excelData.AssetsQty.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.AssetsQty),//资产数量
                ExpectWorkload = excelData.ExpectWorkload.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.ExpectWorkload),//预计工作总量
                IniExpectWorkload = excelData.IniExpectWorkload.IsNullOrEmpty() ? 0 : decimal.Parse(excelData.IniExpectWorkload),//初始已提工作量
                WorkUnit = excelData.WorkUnit,//工作量单位
                BarCode = excelData.BarCode,//固定资产条码
                AssetAFullName = excelData.AssetUserCode,//固定资产科目
                DepreciationAFullName = excelData.DepreciationUserCode,//累计折旧科目
                AllocationAFullName = excelData.AllocationUserCode,//折旧分配科目
                ImpairmentAFullName = excelData.ImpairmentUserCode,//减值准备科目
                TaxAFullName = excelData.TaxUserCode,//税金科目
                Comment = excelData.Comment//备注
            };
            // AssetInit rows start as 正常 (normal) with DataSources 1. AssetInventory rows are 折旧中
            // (depreciating) when IsAccountOpening(0) is true, otherwise normal, with DataSources
            // 2. Depreciating inventory rows also drop the initial impairment to 0. Any other
            // import type leaves these fields unset.
            switch (importType)
            {
                case ExcelImportType.AssetInit:
                    {
                        dto.AssetState = AssetStateType.正常;
                        dto.DataSources = 1;
                    }
                break;
                case ExcelImportType.AssetInventory:
                    {
                        dto.AssetState = Ac.Business.Core.Bill.PeriodService.IsAccountOpening(0) ? AssetStateType.折旧中 : AssetStateType.正常;
                        dto.DataSources = 2;
                        dto.IniImpairmentProvision = dto.AssetState == AssetStateType.折旧中 ? 0 : dto.IniImpairmentProvision;
                    }
                    break;
            }
            // The workload method ignores the month fields, and every other method ignores the
            // workload fields. These are cleared before the cross-field checks, so the month and
            // workload checks only see the fields that matter for the chosen method.
            if (dto.DepreciationType == DepreciationType.Production)
            {
                dto.IniComputeMonth = 0;
                dto.UsageMonth = 0;
            }
            if (dto.DepreciationType != DepreciationType.Production)
            {
                dto.ExpectWorkload = 0;
                dto.IniExpectWorkload = 0;
            }
            if (dto.DepreciationType == DepreciationType.Production)//工作量法无需折旧月份的填写
            {
                CustomError.Check(dto.UsageMonth != 0, "折旧方法为【工作量法】时，不能录入预计使用月份");
            }
            if (dto.DepreciationType == DepreciationType.SumOfYear)
            {
                // The condition given to Check describes the failing case. For sum-of-years, 60
                // months passes, while 30 and 0 fail.
                CustomError.Check(dto.UsageMonth < 12 || dto.UsageMonth % 12 != 0, "折旧方法为【年数总和法】时，预计使用月份必须是12的倍数");
            }

            if (dto.DepreciationType == DepreciationType.DoubleDecliningBalance)
            {
                // For double declining balance the life must be a multiple of 12 and at least 24
                // months. So 24 and 36 pass, while 12 and 30 fail.
                CustomError.Check(dto.UsageMonth < 24 || dto.UsageMonth % 12 != 0, "折旧方法为【双倍余额递减法】，预计使用月份必须是12的倍数，且必须是>=24的数值");
            }
            if (dto.DepreciationType != DepreciationType.Production)
            {
                CustomError.Check(dto.IniComputeMonth > dto.UsageMonth, "初始已计提月份不能 > 预计使用月份");
            }
            CustomError.Check((dto.IniDepreciationTotal > dto.OriginalTotal), "初始已折旧金额不能 > 入账原值");
            // The impairment must fit in what remains after depreciation. With an original value
            // of 1000 and 300 already depreciated, it may be at most 700.
            CustomError.Check((dto.OriginalTotal - dto.IniDepreciationTotal < dto.IniImpairmentProvision), "初始减值准备不能大于入账原值-初始已折旧金额");
            CustomError.Check(dto.DepreciationType == DepreciationType.Production && (dto.IniExpectWorkload > dto.ExpectWorkload), "初始已提工作量不能 > 预计工作总量");
            CustomError.Check((dto.IniImpairmentProvision > 0) && (dto.ImpairmentAFullName.IsNullOrEmpty()), "初始减值准备录入金额则减值准备科目为必填");

            // The residual value is the original value times the rate. For example, 1000 at 5
            // percent gives 50, which is then passed through ToTotal.
            dto.ResidualsRateValue = (dto.OriginalTotal * (dto.ResidualsRate / 100)).ToTotal();//导入设定值
            CustomError.Check(dto.ResidualsRateValue > dto.OriginalTotal, "预计净残值必须<=入账原值");
            // Only the two average-life methods run the depreciation algorithm on the dto before
            // the final check.
            if (dto.DepreciationType == DepreciationType.Average || dto.DepreciationType == DepreciationType.Average2)
            {
                //有预估月折旧额
                IocManager.Resolve<IDepreciationAlgorithm>().ExecuteCompute(dto);
            }
            // Net value is the original value minus the initial and opening depreciation and the
            // initial and opening impairment. For example, 1000 − 300 − 0 − 100 − 0 = 600, which
            // must not be below a residual value of 50.
            CustomError.Check(dto.OriginalTotal-(dto.IniDepreciationTotal+dto.OpenDepreciationTotal)-dto.IniImpairmentProvision- dto.OpenImpairmentProvision < dto.ResidualsRateValue, "固定资产净值不能小于预计净残值");
            // An empty string means the row passed and dto is ready for Import.
            return string.Empty;
        }
    }
}
