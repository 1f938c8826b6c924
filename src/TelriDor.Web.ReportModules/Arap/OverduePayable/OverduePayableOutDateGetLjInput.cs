/*
 * Fills the script context for the overdue-payable input page from its request parameters and the
 * user's column-view permissions. Initialize copies the date ranges, text filters and bill code
 * into context keys. It turns the includeqc flag into a boolean. It then calls BindReplaceText,
 * which sets a "****" mask or an empty string for each code and name column.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.OverduePayable
{
	public class OverduePayableOutDateGetLjInput : Galbenia.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();

			// Context keys differ from the parameter names, e.g. LDDate1 becomes startDate.
			Context["startDate"] = pageParams["LDDate1"].ToString();
			Context["endDate"] = pageParams["LDDate2"].ToString();
			Context["qx1"] = pageParams["XQDate1"].ToString();
			Context["qx2"] = pageParams["XQDate2"].ToString();
			// Keys cross over here: the context's comment comes from Explain and its explain comes
			// from Note.
			Context["comment"] = pageParams["Explain"].ToString();
			Context["explain"] = pageParams["Note"].ToString();
			Context["billcode"] = pageParams["billcode"].ToString();
			// Only the exact string "1" counts as true; any other value, such as "true", gives
			// false.
			if (pageParams["includeqc"].ToString() == "1")
			{
				Context["includeqc"] = true;
			}
			else
			{
				Context["includeqc"] = false;
			}

            // Unit names are masked if either the general unit-name permission or the unit-name
            // column permission is missing.
            Context["ReportSettings_BtypeReplaceText"] = !Config.LimitSetting.LIMIT_BTYPE_NAME_VIEV || !(Config.LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV) ? "****" : "";
			BindReplaceText(Context);

		}
		/// <summary>
		/// Each column pair follows one rule: an empty string when the column permission is
		/// granted, "****" otherwise. BtypeNameReplaceText checks only the column permission,
		/// unlike ReportSettings_BtypeReplaceText set above.
		/// </summary>
		public void BindReplaceText(ScriptContext context)
		{
            context["PtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV ? "" : "****";
            context["PtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****";
            context["KtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_KTYPE_CODE_VIEV ? "" : "****";
            context["KtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? "" : "****";
            context["BtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_BTYPE_CODE_VIEV ? "" : "****";
            context["BtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV ? "" : "****";
            context["EtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV ? "" : "****";
            context["EtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";
            context["DtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_DTYPE_CODE_VIEV ? "" : "****";
            context["DtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? "" : "****";
            context["WtypeCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_WTYPE_CODE_VIEV ? "" : "****";
            context["WtypeNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? "" : "****";
            context["CargoCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_CARGO_CODE_VIEV ? "" : "****";
            context["CargoNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_CARGO_NAME_VIEV ? "" : "****";
            context["AreaCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_AREA_CODE_VIEV ? "" : "****";
            context["AreaNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_AREA_NAME_VIEV ? "" : "****";
            context["CurrencyCodeReplaceText"] = Config.LimitSetting.LIMITCOLUMN_CURRENCY_CODE_VIEV ? "" : "****";
            context["CurrencyNameReplaceText"] = Config.LimitSetting.LIMITCOLUMN_CURRENCY_NAME_VIEV ? "" : "****";
        }
	}
}
