/*
 * Class-level attribute that names an entity's table. MyCustomClassMapper reads TbName and uses
 * the type name when the attribute is absent.
 */
using System;

namespace TelriDor.Web.FrameWorks.DapperExtensions
{
    [AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class TableMapperAttribute : Attribute
    {
         public TableMapperAttribute(string tbName)
        {
            TbName = tbName;
        }
        public string TbName { get; set; }
    }
}
