using System;

namespace Ac.Model.Attr
{
    /// <summary>
	/// 字段类型特性 Output（Api）
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
    public class ApiColumnAttribute : Attribute
    {
        /// <summary>
        /// 字段类型 Output（Api）
        /// </summary>
        /// <param name="required">是否必填项</param>
        public ApiColumnAttribute(bool required)
        {
            Required = required;
        }

        /// <summary>
        /// 是否必填项
        /// </summary>
        public bool Required { get; set; }
    }
}
