/*
 * Selector edit control for user-defined STypeSelector fields. With FromField empty, it shows the
 * billdiyfullname_ field and sends selection to doDiySTypeSelectorSelected rather than the column
 * handler. With FromField set, base attributes stand alone.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using System.Web;
using Galbenia.Web.Caches;
using TelriDor.DbConnection;
using System.Data.SqlClient;
using Galbenia.Dependency;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    public class UserDefinedSTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedSTypeSelectorEdit()
        {
        }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (StringExtensions.IsNullOrEmpty(_userParam.FromField))
            {
                // The display field is lowercased after the prefix, so "Name1" becomes
                // "billdiyfullname_name1".
                SetXAttribute("DisplayField", $"billdiyfullname_{_userParam.DisplayField.ToLower()}");
                SetXAttribute("OnGetSelectorPage", "doGetDiySTypeSelectorPage");
                SetXAttribute("OnSelectorSelected", "doDiySTypeSelectorSelected");
            }
        }
    }
}
