/*
 * Routes an import request to a bill or a normal importer by the numeric range of its import type.
 * It first builds the parameters the importer receives.
 */
using System;
using System.Linq;
using Ac.IBusiness.Import;
using Ac.Model.Enum;
using Ac.Model.System.ExcelNew;
using Ac.Business.ImportNew.Base;
using Ac.Model.System;
using Ac.Model.System.Excel;

namespace Tallenex.Business.ImportNew
{
    public class ImportNewService : IImportNewService
    {
        public ObjResult<bool> Import(ExcelPreviewConfigDto par)
        {
            var intType = (int)par.ImportType;

            var para = GetParameters(par.ImportType);
            para.ExcelConfig = par;
            BaseImport import;
            // 201 to 400 is a bill import, and 200 or below is a normal import. Above 400 throws.
            if (201 <= intType && intType <= 400)
            {
                import = new BillImport(para);
            }
            else if (intType <= 200)
            {
                import = new NormalImport(para);
            }
            else
            {
                throw new Exception("未匹配到导入类型 " + intType);
            }
            return import.ExecuteImport();
        }

        private ImportParametersDto GetParameters(ExcelImportType importType)
        {
            ImportParametersDto par = new();
            // Only voucher imports get the financial settings and digit configuration from the
            // caches. Other types receive empty parameters apart from ExcelConfig.
            if (new[] { ExcelImportType.Export_Voucher }.Contains(importType))
            {
                par.AcConfig = Ac.Core.Cache.CacheFinancialParameterSetting.Data;
                par.DigitConfig = Ac.Core.Cache.CacheDigit.Data;
            }
            return par;
        }
    }
}
