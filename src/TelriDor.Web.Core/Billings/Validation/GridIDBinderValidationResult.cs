/*
 * Two validation-result types that each add one read-only tag to OrderedValidationResult: which
 * in/out side of a bill the error belongs to, or which front-end grid it is bound to. The base's
 * order value carries the row index, which ValidationExtension.AsResult copies into
 * ValidationError.RowIndex. Each type has three constructors that differ only in how member names
 * are passed.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings.Validation
{
    public class GridClassifyOrderedValidationResult : OrderedValidationResult
    {
        #region Constructor

        /// <summary>
        /// InOrOut is fixed at construction, so ValidationExtension builds a new instance whenever
        /// an error needs a different side.
        /// </summary>
        public GridClassifyOrderedValidationResult(int inOrOut, int order, string errorMessage) : base(order, errorMessage)
        {
            this.InOrOut = inOrOut;
        }

        /// <summary>
        /// Creates a new GridClassifyOrderedValidationResult object.
        /// </summary>
        public GridClassifyOrderedValidationResult(int inOrOut, int order, string errorMessage, string memberName) : base(order, errorMessage, new string[] { memberName })
        {
            this.InOrOut = inOrOut;
        }

        /// <summary>
        /// Creates a new GridClassifyOrderedValidationResult object.
        /// </summary>
        public GridClassifyOrderedValidationResult(int inOrOut, int order, string errorMessage, IEnumerable<string> memberNames) : base(order, errorMessage,memberNames)
        {
            this.InOrOut = inOrOut;
        }
        #endregion

        /// <summary>
        /// 0入1出
        /// </summary>
        public int InOrOut { get; }
    }


    public class GridIDBinderValidationResult : TelriDor.Web.FrameWorks.Runtime.Validation.Result.OrderedValidationResult
    {
        #region Constructor

        /// <summary>
        /// rowIndex is stored as the base order value; the helpers use -1 for errors that are not
        /// tied to any row.
        /// </summary>
        public GridIDBinderValidationResult(string gridID, int rowIndex, string errorMessage) : base(rowIndex, errorMessage)
        {
            this.GridID = gridID;
        }

        /// <summary>
        /// Creates a new GridIDBinderValidationResult object.
        /// </summary>
        public GridIDBinderValidationResult(string gridID, int rowIndex, string errorMessage, string memberName) : base(rowIndex, errorMessage, new string[] { memberName })
        {
            this.GridID = gridID;
        }

        /// <summary>
        /// Creates a new GridIDBinderValidationResult object.
        /// </summary>
        public GridIDBinderValidationResult(string gridID, int rowIndex, string errorMessage, IEnumerable<string> memberNames) : base(rowIndex, errorMessage, memberNames)
        {
            this.GridID = gridID;
        }
        #endregion

        /// <summary>
        /// 绑定的GridID名
        /// </summary>
        public string GridID { get; }
    }
}
