using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using Galbenia.Web.Script.UI.Pages;
using System.Web;
using Galbenia.Web.Caches;
using TelriDor.DataBase;
using TelriDor.DbConnection;
using System.Data.SqlClient;
using TelriDor.Rule.Service.Metadata;
using TelriDor.Rule.Service.FileMergeServer;
using TelriDor.Rule.Service.FileMergeServer.Process;
using TelriDor.Rule.Service.FileMergeServer.Process.ExpressByMerge;
using Galbenia.Dependency;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Logger;
using TelriDor.DbConnection.DapperEx;
using TelriDor.Exceptions;
namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    /// <summary>
    /// Grid column for a custom warehouse-picker field, KTypeSelector, with the same FromField rule
    /// as the other selector columns.
    /// </summary>
    public class UserDefinedKTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedKTypeSelectorColumn()
        {
        }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // An empty FromField marks a field the user defined directly; only those get the diy
            // picker page and handler.
            if (StringExtensions.IsNullOrEmpty(_userParam.FromField))
            {
                // DisplayField must stay lowercase to match the billdiyfullname_ names, e.g.
                // "Stock" gives billdiyfullname_stock.
                SetXAttribute("DisplayField", $"billdiyfullname_{_userParam.DisplayField.ToLower()}");
                SetXAttribute("OnGetSelectorPage", "doGetDiyKTypeSelectorPage");
                SetXAttribute("OnSelectorSelected", "doDiyColumnKTypeSelectorSelected");
            }
        }
    }
}
