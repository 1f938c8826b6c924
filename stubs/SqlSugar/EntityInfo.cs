// Stand-in replacement for the SqlSugar library: an entity type's table and its columns.
using System;
using System.Collections.Generic;

namespace SqlSugar
{
    public class EntityInfo
    {
        public string EntityName { get; set; }
        public string DbTableName { get; set; }
        public string TableDescription { get; set; }
        public Type Type { get; set; }
        public List<EntityColumnInfo> Columns { get; set; } = new List<EntityColumnInfo>();
    }
}
