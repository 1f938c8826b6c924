/*
 * Maps one row of Bas_Btype_UserDefine, with an identity key, a BID column and fifty user-defined
 * slots typed in three bands: integers, strings and nullable doubles.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Btype
{
    /// <summary>
    /// TableMapper ties this class to the Bas_Btype_UserDefine table name.
    /// </summary>
    [JalviTec.ORM.TableMapper("Bas_Btype_UserDefine")]
    public class TB_Bas_BType_UserDefine_Entity : TelriDor.IEntity, TelriDor.IModel
    {
        public TB_Bas_BType_UserDefine_Entity()
        {
            
        }
        
        /// <summary>
        /// ColumnMapper with IsIdentity set to true flags ID as the identity column.
        /// </summary>
        [JalviTec.ORM.ColumnMapper(IsIdentity = true)]
        public Int32 ID { get; set; }
        /// <summary>
        /// Has the same name as the bid column that GetBaseID reads from bas_btype.
        /// </summary>
        public Int32 BID { get; set; }
        /// <summary>
        /// UD1 to UD10 are non-nullable ints, so an unset slot reads as 0, not null.
        /// </summary>
        public Int32 UD1 { get; set; }
        public Int32 UD2 { get; set; }
        public Int32 UD3 { get; set; }
        public Int32 UD4 { get; set; }
        public Int32 UD5 { get; set; }
        public Int32 UD6 { get; set; }
        public Int32 UD7 { get; set; }
        public Int32 UD8 { get; set; }
        public Int32 UD9 { get; set; }
        public Int32 UD10 { get; set; }
        /// <summary>
        /// UD11 to UD30 are strings and default to null.
        /// </summary>
        public String UD11 { get; set; }
        public String UD12 { get; set; }
        public String UD13 { get; set; }
        public String UD14 { get; set; }
        public String UD15 { get; set; }
        public String UD16 { get; set; }
        public String UD17 { get; set; }
        public String UD18 { get; set; }
        public String UD19 { get; set; }
        public String UD20 { get; set; }
        public String UD21 { get; set; }
        public String UD22 { get; set; }
        public String UD23 { get; set; }
        public String UD24 { get; set; }
        public String UD25 { get; set; }
        public String UD26 { get; set; }
        public String UD27 { get; set; }
        public String UD28 { get; set; }
        public String UD29 { get; set; }
        public String UD30 { get; set; }
        /// <summary>
        /// UD31 to UD50 are nullable doubles; GetCustomValueDto passes these same slot names
        /// through dbo.ClearEndZero when it reads UD columns from a named table.
        /// </summary>
        public Double? UD31 { get; set; }
        public Double? UD32 { get; set; }
        public Double? UD33 { get; set; }
        public Double? UD34 { get; set; }
        public Double? UD35 { get; set; }
        public Double? UD36 { get; set; }
        public Double? UD37 { get; set; }
        public Double? UD38 { get; set; }
        public Double? UD39 { get; set; }
        public Double? UD40 { get; set; }
        public Double? UD41 { get; set; }
        public Double? UD42 { get; set; }
        public Double? UD43 { get; set; }
        public Double? UD44 { get; set; }
        public Double? UD45 { get; set; }
        public Double? UD46 { get; set; }
        public Double? UD47 { get; set; }
        public Double? UD48 { get; set; }
        public Double? UD49 { get; set; }
        public Double? UD50 { get; set; }
    }


}
