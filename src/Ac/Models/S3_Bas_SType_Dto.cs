/*
 * Carries every field of S3_Bas_SType_Db under the same lowercase names, but names no table. Only
 * sid keeps a SqlSugar attribute, a copy of the table class's identity key marking. The two
 * classes must stay field-for-field aligned for one to map onto the other by name.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 往来单位档案
    /// </summary>
    [Serializable]
    public class S3_Bas_SType_Dto
    {
        /// <summary>
        /// The key and identity marking is copied from the table class. It is the only SqlSugar
        /// attribute in this class.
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
        public bool deleted { get; set; }
        public string pycode { get; set; }
        public int clientbid { get; set; }
        public int providerbid { get; set; }
        /// <summary>
        /// Nullable, as on the table class, so a missing price type remains null.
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
        /// Nullable, so a copied row can show that no upload value was set.
        /// </summary>
        public int? isupload { get; set; }
    }
}
