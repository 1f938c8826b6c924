using System;
using System.ComponentModel;

namespace Ac.Model.Enum
{
    /// <summary>
    /// Here Modify is 3 and Delete is 4, which differs from BillOperationType, so the two must not
    /// be cast into each other.
    /// </summary>
    [Serializable]
    public enum OperationType
    {
        None = 0,
        NewAdd = 1,
        CopyAdd = 2,
        Modify = 3,
        Delete = 4,
        Classification = 5,
        Stop = 6,
        ReadOnly = 7,
        // numbers not shown by the project
        Audit = 8,

        /// <summary>
        /// The voucher bill page's names: a blank new voucher (空白新增) and a copy (复制新增), as
        /// the edit pages' titles number them
        /// </summary>
        Add = NewAdd,
        Copy = CopyAdd,
        // numbers not shown by the project (the voucher bill page opens it as a new voucher)
        AdvanceAdd = 9
    }
}
