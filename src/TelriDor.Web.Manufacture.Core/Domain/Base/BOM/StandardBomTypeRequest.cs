/*
 * Request to act on a BOM type, carrying an active type, type id and full name.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomTypeRequest
    {
        public int ActiveType { get; set; }
        public string TypeID { get; set; }
        public string FullName { get; set; }
    }
}
