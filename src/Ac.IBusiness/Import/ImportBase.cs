/*
 * Base class for import handlers: subclasses override Initialization, SimpleVerification and
 * Import, and record problems in the shared msg field through SetMsg. ProcessMsg then tells
 * whether a message is pending, and its row overload also flags that row as an error. The base
 * implementations do nothing and return an empty string.
 */
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using System.Collections.Generic;

namespace Ac.IBusiness.Import
{
    public abstract class ImportBase
    {
        /// <summary>
        /// Holds the last message set by SetMsg; null or empty means no problem has been recorded.
        /// </summary>
        protected string msg;

        /// <summary>
        /// 初始化(单条数据)
        /// </summary>
        /// <param name="currentData"></param>
        /// <param name="importType"></param>
        public virtual void Initialization(ImportExportBase currentData, ExcelImportType importType)
        { }

        /// <summary>
        /// 数据准备
        /// </summary>
        /// <param name="list"></param>
        /// <param name="importType"></param>
        public virtual void Initialization(IEnumerable<ImportExportBase> list, ExcelImportType importType)
        { }

        /// <summary>
        /// 执行导入
        /// </summary>
        /// <returns></returns>
        public virtual string Import()
        {
            // A subclass that does not override this reports nothing back.
            return string.Empty;
        }

        public virtual string Import<T>(T config)
        {
            return string.Empty;
        }

        /// <summary>
        /// 解析校验
        /// </summary>
        /// <returns></returns>
        public virtual string SimpleVerification()
        {
            return string.Empty;
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <returns></returns>
        protected bool ProcessMsg()
        {
            if (!string.IsNullOrEmpty(msg))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected bool ProcessMsg(ImportExportBase data)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return false;
            }
            // Flags the row so the error stays tied to that record, while the text stays in msg.
            data.IsErrorRow = true;
            return true;
        }

        /// <summary>
        /// 设置警告消息
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="errorMessage"></param>
        public void SetMsg(bool condition, string errorMessage)
        {
            // SetMsg never clears msg: a false condition leaves an earlier message in place, so a
            // message lasts until another true condition overwrites it.
            if (condition)
            {
                msg = errorMessage;
            }
        }
    }
}
