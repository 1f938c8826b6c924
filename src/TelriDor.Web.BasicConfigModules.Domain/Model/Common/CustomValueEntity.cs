/*
 * Holds fifty string slots, UD1 through UD50, for a record's user-defined field values, so an
 * entity can carry them all as one object.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Common
{
    /// <summary>
    /// 自定义字段值: UD1-UD50 of a basic-data record's user-define table (UD31-UD50 are read back through dbo.ClearEndZero)
    /// </summary>
    public class CustomValueEntity
    {
        /// <summary>
        /// Every slot is a string whatever the field holds, so numeric or date values arrive as
        /// text and callers must parse them.
        /// </summary>
        public string UD1 { get; set; }
        public string UD2 { get; set; }
        public string UD3 { get; set; }
        public string UD4 { get; set; }
        public string UD5 { get; set; }
        public string UD6 { get; set; }
        public string UD7 { get; set; }
        public string UD8 { get; set; }
        public string UD9 { get; set; }
        public string UD10 { get; set; }
        public string UD11 { get; set; }
        public string UD12 { get; set; }
        public string UD13 { get; set; }
        public string UD14 { get; set; }
        public string UD15 { get; set; }
        public string UD16 { get; set; }
        public string UD17 { get; set; }
        public string UD18 { get; set; }
        public string UD19 { get; set; }
        public string UD20 { get; set; }
        public string UD21 { get; set; }
        public string UD22 { get; set; }
        public string UD23 { get; set; }
        public string UD24 { get; set; }
        public string UD25 { get; set; }
        public string UD26 { get; set; }
        public string UD27 { get; set; }
        public string UD28 { get; set; }
        public string UD29 { get; set; }
        public string UD30 { get; set; }
        public string UD31 { get; set; }
        public string UD32 { get; set; }
        public string UD33 { get; set; }
        public string UD34 { get; set; }
        public string UD35 { get; set; }
        public string UD36 { get; set; }
        public string UD37 { get; set; }
        public string UD38 { get; set; }
        public string UD39 { get; set; }
        public string UD40 { get; set; }
        public string UD41 { get; set; }
        public string UD42 { get; set; }
        public string UD43 { get; set; }
        public string UD44 { get; set; }
        public string UD45 { get; set; }
        public string UD46 { get; set; }
        public string UD47 { get; set; }
        public string UD48 { get; set; }
        public string UD49 { get; set; }
        /// <summary>
        /// UD50 is the last slot; this object has no place for a fifty-first user-defined value.
        /// </summary>
        public string UD50 { get; set; }
    }
}
