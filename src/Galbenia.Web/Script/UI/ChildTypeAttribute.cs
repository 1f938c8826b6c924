using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The child tags a control takes (page renderer stand-in): the classes, under TypeName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class ChildTypeAttribute : Attribute
    {
        public ChildTypeAttribute(Type type)
            : this(new[] { type })
        {
        }

        public ChildTypeAttribute(Type[] types)
        {
            this.Types = types;
        }

        public Type[] Types { get; private set; }

        public string TypeName { get; set; }
    }
}
