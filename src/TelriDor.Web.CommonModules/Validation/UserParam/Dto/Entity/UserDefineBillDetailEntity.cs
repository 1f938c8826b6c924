/*
 * Holds one detail row of a bill's user-defined values in a flat shape whose keys reach the front
 * end with a lowercase first letter. It carries the bill's number ID and type, the row's own ID
 * and an in-or-out flag, then 32 numbered slots typed by range, six FullName strings paired with
 * the integer slots, and a row index. The class has no logic; UserDefineBillDetailDto names it as
 * its map target.
 */
namespace TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity
{
    using Galbenia.Web.Ajax;
    using TelriDor.Web.Models;

    [EntityClass(LowerCaseKey = true)]//配置前端key首字母小写
    public class UserDefineBillDetailEntity
    {
        /// <summary>
        /// A non-nullable long, so a row built without a bill number reads 0, not null; the DTO's
        /// counterpart is the nullable BillNumberId.
        /// </summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public int ID { get; set; }
        public int InOrOut { get; set; }

        /// <summary>
        /// Slots 1 to 15 are strings and may be null; slot 32 at the end is a string as well.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// Slots 16 to 25 are nullable decimals, so an unset amount stays null instead of becoming
        /// 0.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// Slots 26 to 31 are plain ints and read 0 when unset, while the DTO types the same slots
        /// as int?.
        /// </summary>
        public int BillDIY_Ud26 { get; set; }
        public int BillDIY_Ud27 { get; set; }
        public int BillDIY_Ud28 { get; set; }
        public int BillDIY_Ud29 { get; set; }
        public int BillDIY_Ud30 { get; set; }
        public int BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// One string for each integer slot 26 to 31, matched by the numeric suffix;
        /// UserDefineBillDetailDto has no such fields.
        /// </summary>
        public string BillDIYFullName_Ud26 { get; set; }
        public string BillDIYFullName_Ud27 { get; set; }
        public string BillDIYFullName_Ud28 { get; set; }
        public string BillDIYFullName_Ud29 { get; set; }
        public string BillDIYFullName_Ud30 { get; set; }
        public string BillDIYFullName_Ud31 { get; set; }

        /// <summary>
        /// A plain int, so it reads 0 until set.
        /// </summary>
        public int __RowIndex { get; set; }
    }


}
