/*
 * Maps rows of the Main_CruPtypeSerial table to plain objects through attributes, with only _ID
 * carrying a column attribute.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    [TableMapper("Main_CruPtypeSerial", "")]
    public class Main_CruPtypeSerialEntity
    {
        /// <summary>
        /// Marked as both primary key and identity, so the database assigns this value.
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public int _ID { get; set; }
        public string Serial { get; set; }
        public int KID { get; set; }
        public int PID { get; set; }
        public DateTime InKtypeTime { get; set; }
        public DateTime OutKtypeTime { get; set; }
        public int State { get; set; }
    }
}
