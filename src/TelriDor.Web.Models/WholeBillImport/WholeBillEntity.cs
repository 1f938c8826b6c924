/*
 * Abstract serializable base for whole-bill import entities, holding a bill number ID and an
 * integer bill type.
 */
using System;

namespace TelriDor.Web.Models.WholeBillImport
{
    /// <summary>
    /// 主表
    /// </summary>
    [Serializable]
    public abstract class WholeBillEntity : IWholeBillEntity
    {
        #region IWholeBillEntity 成员
        public long BillNumberID { get; set; }
        public int BillType { get; set; }

        #endregion
    }
}
