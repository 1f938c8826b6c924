/*
 * Data holders. MyCustomClassMapper uses ColumnMapper to record a property name and whether it
 * maps, and TableMapper pairs a table name with column entries.
 */
using System.Collections.Generic;
namespace TelriDor.Web.FrameWorks.DapperExtensions
{


    public class ColumnMapper
    {
        // Properties
        public string ColumnName { get; set; }

        public bool CanMap { get; set; }

    }

    public class TableMapper
    {
        // Properties
        public string NewTableName
        {
            get; set;
        }

        public List<ColumnMapper> ColumnMapper { get; set; }
    }
}
