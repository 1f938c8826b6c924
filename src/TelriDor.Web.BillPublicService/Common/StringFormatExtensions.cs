/*
 * Masks field text for display according to column-visibility switches in LimitSetting. Each
 * extension method takes a string and returns it unchanged when its switch is on, or the fixed
 * text "****" when it is off, so callers can chain it onto any value before showing it. The
 * switches are read on every call, so the result follows whatever LimitSetting holds at that
 * moment. A null input is passed back as null before any switch is read.
 */
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.Common;


public static class StringFormatExtensions
{
    #region 配置项：字段内容格式化
    /// <summary>
    /// Returns null for null; an empty string is not null, so it becomes "****" when
    /// LIMITCOLUMN_PTYPE_NAME_VIEV is false. Example: "Apple" gives "Apple" with the switch on and
    /// "****" with it off; the mask has a fixed length, so it does not reveal how long the hidden
    /// text is.
    /// </summary>
    public static string FormatPFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? v : "****";
    }
    public static string FormatPUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV ? v : "****";
    }

    public static string FormatPtypeBrandFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_PTYPEBRAND_NAME_VIEV ? v : "****";
    }
    public static string FormatPtypeBrandUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_PTYPEBRAND_CODE_VIEV ? v : "****";
    }


    /// <summary>
    /// Unlike its code counterpart, this needs two switches: the text shows only when both
    /// LIMIT_BTYPE_NAME_VIEV and LIMITCOLUMN_BTYPE_NAME_VIEV are true, and if either is false the
    /// result is "****".
    /// </summary>
    public static string FormatBFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMIT_BTYPE_NAME_VIEV && LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV ? v : "****";
    }
    /// <summary>
    /// Checks only the column switch, so a code can stay visible while the matching name from
    /// FormatBFullName is masked.
    /// </summary>
    public static string FormatBUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_BTYPE_CODE_VIEV ? v : "****";
    }



    public static string FormatEFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? v : "****";
    }
    public static string FormatEUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV ? v : "****";
    }



    public static string FormatDFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? v : "****";
    }
    public static string FormatDUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_DTYPE_CODE_VIEV ? v : "****";
    }
    

    public static string FormatKFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? v : "****";
    }
    public static string FormatKUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_KTYPE_CODE_VIEV ? v : "****";
    }


    public static string FormatCargoFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_CARGO_NAME_VIEV ? v : "****";
    }
    public static string FormatCargoUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_CARGO_CODE_VIEV ? v : "****";
    }


    public static string FormatWFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? v : "****";
    }
    public static string FormatWUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_WTYPE_CODE_VIEV ? v : "****";
    }
    

    public static string FormatWorkGroupFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_WORKGROUP_NAME_VIEV ? v : "****";
    }
    public static string FormatWorkGroupUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_WORKGROUP_CODE_VIEV ? v : "****";
    }


    public static string FormatProcedureFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_PROCEDURE_NAME_VIEV ? v : "****";
    }
    public static string FormatProcedureUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_PROCEDURE_CODE_VIEV ? v : "****";
    }


    /// <summary>
    /// The name and the code of each pair are controlled separately, so turning off
    /// LIMITCOLUMN_EQUIPMEN_NAME_VIEV leaves codes from FormatEquipmenNUserCode visible.
    /// </summary>
    public static string FormatEquipmenFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_EQUIPMEN_NAME_VIEV ? v : "****";
    }
    public static string FormatEquipmenNUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_EQUIPMEN_CODE_VIEV ? v : "****";
    }
   

    /// <summary>
    /// As with the other pairs, a null value never reaches LIMITCOLUMN_AREA_NAME_VIEV, so a missing
    /// area name stays null rather than becoming "****".
    /// </summary>
    public static string FormatAreaFullName(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_AREA_NAME_VIEV ? v : "****";
    }
    public static string FormatAreaNUserCode(this string v)
    {
        if (v == null) return v;

        return LimitSetting.LIMITCOLUMN_AREA_CODE_VIEV ? v : "****";
    }
    #endregion


}
