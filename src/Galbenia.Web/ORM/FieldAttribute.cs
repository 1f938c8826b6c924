using System;

namespace Galbenia.Web.ORM
{
    /// <summary>
    /// The field name a property has in JSON and in the database, where it differs from the
    /// property's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class FieldAttribute : Attribute
    {
        public FieldAttribute(string fieldName)
        {
            this.FieldName = fieldName;
        }

        public string FieldName { get; private set; }
    }
}
