using System;

namespace JalviTec.ORM
{
    /// <summary>
    /// Applies to classes only, once per class, naming the table the class maps to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TableMapperAttribute : Attribute
    {
        /// <summary>
        /// 数据表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 数据表描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The table named by the TableName property ([TableMapper(TableName = "...")]).
        /// </summary>
        public TableMapperAttribute() : this(null)
        {
        }

        /// <summary>
        /// The description is optional and becomes an empty string when left out, never null.
        /// </summary>
        public TableMapperAttribute(string tbName,string des="") 
        {
            this.TableName = tbName;
            this.Description = des;
        
        }
    }
}
