/*
 * Maps one row of Sys_ControlsConfig: a stored width for one data field of one keyed form, owned
 * by one staff member. ID is an identity primary key, so the database assigns it on insert. KeyID,
 * dataField and EID together are the values ControlsService matches on when it deletes old rows
 * before inserting new ones.
 */
using JalviTec.ORM;
using System;

namespace TelriDor.Web.Core.ControlsService
{
    /// <summary>
    /// 控件宽度存储表
    /// </summary>
    [Serializable]
    [JalviTec.ORM.TableMapper("Sys_ControlsConfig", "控件配置表")]
    public class ControlsData: TelriDor.IEntity, TelriDor.IModel
    {
        /// <summary>
        /// The only constructor, so a new instance starts with ID 0, Width 0, EID 0 and null
        /// strings.
        /// </summary>
        public ControlsData() { }

        /// <summary>
        /// 主键ID
        /// </summary>
        [JalviTec.ORM.ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", ColumnDescription = "ID", IsPrimaryKey = true, IsIdentity = true)]
        public long ID { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        [JalviTec.ORM.ColumnMapper(ColumnName = "DataField", ColumnDataType = "NVARCHAR(100)", ColumnDescription = "字段名称")]
        public string dataField { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        [JalviTec.ORM.ColumnMapper(ColumnName = "Width", ColumnDataType = "INT", ColumnDescription = "宽度")]
        public Int32 Width { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        [ColumnMapper(ColumnName = "KeyID", ColumnDataType = "NVARCHAR(100)", ColumnDescription = "key")]
        public string KeyID { get; set; }

        /// <summary>
        /// 所属职员
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public int EID { get; set; }

    }
}
