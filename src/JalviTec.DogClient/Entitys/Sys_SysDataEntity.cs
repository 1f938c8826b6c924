/*
 * Maps a Sys_SysData row keyed by SubNo, which holds a name, a value of up to 4000 characters and
 * a comment.
 */
using System;
using SqlSugar;

namespace JalviTec.DogClient.Entitys
{
    [Serializable]
    [SugarTable("Sys_SysData")]
    public class Sys_SysDataEntity
    {

        public Sys_SysDataEntity()
        {
        }

        /// <summary>
        /// Primary key without identity, so the caller must supply SubNo before an insert.
        /// </summary>
        [SugarColumn(ColumnName = "SubNo", IsPrimaryKey = true)]
        public int SubNo { get; set; }

        [SugarColumn(ColumnName = "SubName", ColumnDataType = "NVARCHAR(100)", IsNullable = true)]
        public string SubName { get; set; }

        [SugarColumn(ColumnName = "SubValue", ColumnDataType = "NVARCHAR(4000)", IsNullable = true)]
        public string SubValue { get; set; }

        [SugarColumn(ColumnName = "SubComment", ColumnDataType = "NVARCHAR(MAX)", IsNullable = true)]
        public string SubComment { get; set; }

        /// <summary>
        /// Sets all four columns in one call; the parameterless constructor above remains for code
        /// that creates an empty instance and sets properties afterwards.
        /// </summary>
        public Sys_SysDataEntity(int subNo, string subName, string subValue, string subComment)
        {
            this.SubNo = subNo;
            this.SubName = subName;
            this.SubValue = subValue;
            this.SubComment = subComment;
        }
    }
}
