/*
 * Selector grid column for user-defined PTypeSelector fields. When StringExtensions.IsNullOrEmpty
 * reports FromField empty, it shows the billdiyfullname_ field and routes page lookup and column
 * selection to the Diy PTypeSelector script handlers. Otherwise only the base attributes apply.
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
    public class UserDefinedPTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedPTypeSelectorColumn()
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
                SetXAttribute("OnGetSelectorPage", "doGetDiyPTypeSelectorPage");
                SetXAttribute("OnSelectorSelected", "doDiyColumnPTypeSelectorSelected");
            }
        }
    }
}
