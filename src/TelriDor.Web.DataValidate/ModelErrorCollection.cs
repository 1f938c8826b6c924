/*
 * Gathers validation errors in a list whose emptiness alone decides validity, and hands the whole
 * list to a BillResult.
 */
using TelriDor.Web.DataValidate.Common;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.DataValidate
{
    public class ModelErrorCollection : List<ModelError>
    {
        /// <summary>
        /// 是否已验证
        /// </summary>
        public bool IsValid => this.Count == 0;

        /// <summary>
        /// 添加一个错误
        /// </summary>
        public void AddModelError(string message, string field = "", int rowIndex = -1, string inorOut = "", object value = null)
        {
            // With only a message passed, Field and InorOut stay empty and RowIndex is -1, marking
            // an error tied to no row.
            this.Add(new ModelError() { Field = field, ErrorMessage = message, RowIndex = rowIndex, InorOut = inorOut, Value = value });
        }

        /// <summary>
        /// 转换为 BillResult
        /// </summary>
        public BillResult ToBillResult()
        {
            // The collection itself is passed; no copy is made here.
            return new BillResult(this);
        }
    }
}
