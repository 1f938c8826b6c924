/*
 * Maps Sys_DigitConfiguration table rows via SqlSugar, giving each column name a display name, a
 * decimal digit count and a number format code.
 */
using System;
using SqlSugar;

namespace Ac.Model
{
    [Serializable]
    [SugarTable("Sys_DigitConfiguration")]
    public class S3_Sys_DigitConfiguration_Db
    {
        public int ID { get; set; }
        public string ColumnName { get; set; }
        public string DisplayName { get; set; }
        public int DecimalDigit { get; set; }
        public int NumberFormat { get; set; }
    }
}
