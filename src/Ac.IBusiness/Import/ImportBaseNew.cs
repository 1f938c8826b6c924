using System.Collections.Generic;
using System.Linq;
using Ac.Model.Enum;
using Ac.Model.System.Excel;

namespace Ac.IBusiness.Import
{
    /// <summary>
    /// 导入基类new
    /// </summary>
    public abstract class ImportBaseNew
    {
        /// <summary>
        /// 导入类型
        /// </summary>
        protected ExcelImportType importType;

        /// <summary>
        /// 导入配置
        /// </summary>
        protected Dictionary<string, string> dicImportColumn;

        /// <summary>
        /// config
        /// </summary>
        protected Model.System.Ac_Sys_Finacial_Setting configAc;

        /// <summary>
        /// config
        /// </summary>
        protected Dictionary<string, string> configBusiness;

        /// <summary>
        /// config
        /// </summary>
        public Dictionary<string, int> configDigit { get; set; }

        /// <summary>
        /// msg
        /// </summary>
        public string msg;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="currentData"></param>
        /// <param name="par"></param>
        public virtual void Initialization(ImportExportBase currentData, Model.System.ExcelNew.ImportParametersDto par)
        {
            // Both overloads ignore the row data here and only load the shared configuration;
            // overrides should call base so these fields are set before Import or
            // SimpleVerification runs.
            FieldInitialization(par);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="list"></param>
        /// <param name="par"></param>
        public virtual void Initialization(IEnumerable<ImportExportBase> list, Model.System.ExcelNew.ImportParametersDto par)
        {
            FieldInitialization(par);
        }

        /// <summary>
        /// 字段初始化
        /// </summary>
        /// <param name="par"></param>
        private void FieldInitialization(Model.System.ExcelNew.ImportParametersDto par)
        {
            importType = par.ExcelConfig.ImportType;
            // ToDictionary throws on a repeated PropertyName, so each column config must name a
            // property once.
            dicImportColumn = par.ExcelConfig.ColumnConfig.ToDictionary(p => p.PropertyName, p => p.Caption);
            configAc = par.AcConfig;
            configBusiness = par.BusinessConfig;
            // Keeps only the digit count per key, so later lookups see the number of digits and
            // nothing else from each entry.
            configDigit = par.DigitConfig.ToDictionary(p => p.Key, p => p.Value.Digits);
        }

        protected List<T> ConvertDto<T>(IEnumerable<ImportExportBase> list)
        {
            // OfType drops rows that are not a T instead of failing, so a mismatched list yields a
            // shorter or empty result.
            return list.OfType<T>().ToList();
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        /// <returns></returns>
        public virtual bool Import()
        {
            return false;
        }

        /// <summary>
        /// 简单验证
        /// </summary>
        /// <returns></returns>
        public virtual bool SimpleVerification()
        {
            return false;
        }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected bool ProcessMsg(ImportExportBase data)
        {
            // Returns true only when msg is set, and then marks the row as failed with Code -1 and
            // that text.
            if (string.IsNullOrEmpty(msg)) return false;

            data.Code = -1;
            data.Message = msg;
            return true;
        }

        /// <summary>
        /// 设置消息
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="errorMessage"></param>
        protected void SetMsg(bool condition, string errorMessage)
        {
            // A false condition leaves any earlier msg in place, so one error carries over until
            // msg is cleared.
            if (condition)
                msg = errorMessage;
        }

        /// <summary>
        /// 设置错误行
        /// </summary>
        /// <param name="data"></param>
        protected void SetErrorLine(ImportExportBase data)
        {
            data.Code = -1;
            data.Message = msg;
        }

        /// <summary>
        /// 是否存在消息
        /// </summary>
        protected bool HasMessage => !string.IsNullOrEmpty(msg);
    }
}
