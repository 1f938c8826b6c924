/*
 * Maps rows of the Bas_SType table. None of its properties rename a column, so SqlSugar uses each
 * lowercase property name as its column name. The row holds strings for codes, names and contact
 * details, counters held as ints, bool flags and four afid ints. Only pricetype and isupload can
 * be null.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 往来单位档案
    /// </summary>
    [Serializable]
    [SugarTable("Bas_SType")]
    public class S3_Bas_SType_Db
    {
        /// <summary>
        /// The database assigns sid on insert, so new rows leave it at zero.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int sid { get; set; }
        public string typeid { get; set; }
        public string parid { get; set; }
        public short level { get; set; }
        public int sonnum { get; set; }
        public int soncount { get; set; }
        public string fullname { get; set; }


        public string name { get; set; }

        public string usercode { get; set; }
        public string comment { get; set; }
        public string linkman { get; set; }
        public string address { get; set; }
        public string tel { get; set; }
        public string postcode { get; set; }
        public string taxno { get; set; }
        public string bank { get; set; }
        public string account { get; set; }
        /// <summary>
        /// A flag on the row. Nothing here removes the row itself.
        /// </summary>
        public bool deleted { get; set; }
        public string pycode { get; set; }
        public int clientbid { get; set; }
        public int providerbid { get; set; }
        /// <summary>
        /// Nullable, so a row may have no price type, which differs from a value of 0.
        /// </summary>
        public byte? pricetype { get; set; }

        public int afid1 { get; set; }
        public int afid2 { get; set; }
        public int afid3 { get; set; }
        public int afid4 { get; set; }

        public bool ifassetsini { get; set; }



        public bool isselfverify { get; set; }
        public int verifyid { get; set; }


        public string calcfullname { get; set; }


        /// <summary>
        /// Nullable like pricetype. It is an int rather than a bool.
        /// </summary>
        public int? isupload { get; set; }


    }
}
