/*
 * Number edit control for user-defined fields; after the base attributes it sets a fixed precision
 * of 21 and scale of 8.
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

namespace TelriDor.Web.Core.UserParam.Controls.Number
{
    public class UserDefinedNumberEdit : NumberEdit
    {
        public UserDefinedNumberEdit()
        {
        }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // These values leave 13 integer digits and 8 decimal places.
            SetXAttribute("DecimalPrecision", 21);
            SetXAttribute("DecimalScale", 8);
        }
    }
}
