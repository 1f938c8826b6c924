/*
 * Number grid column for user-defined fields. After the base attributes, it turns sorting off when
 * IsReportUserDefine is 1. It then carries UdColumn and the formula settings from _userParam.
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
    public class UserDefinedNumberColumn : NumberColumn
    {
        public UserDefinedNumberColumn()
        {
        }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (_userParam.IsReportUserDefine == 1)
            {
                SetXAttribute("AllowSort", false);
            }
            // Precision 21 with scale 8 allows 13 digits before the decimal point and 8 after it.
            SetXAttribute("DecimalPrecision", 21);
            SetXAttribute("DecimalScale", 8);
            SetXAttribute("UdColumn", _userParam.UdColumn);
            SetXAttribute("CanSetUDFormula", _userParam.CanSetUDFormula);
            SetXAttribute("FormulaContentSource", _userParam.FormulaContentSource);
        }
    }
}
