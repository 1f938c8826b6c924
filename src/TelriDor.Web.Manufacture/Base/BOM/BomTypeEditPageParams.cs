/*
 * Dialog parameters for BomTypeEdit, where Type 0 means add and any other value means edit.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BomTypeEditPageParams : PageBaseParams
    {
        public int Type { get; set; }
        public int BomTypeId { get; set; }
        public string FullName { get; set; } = string.Empty;
    }
}
