/*
 * Class-level marker read by AttributeMapExtensions.Scan, which maps the marked class into each
 * target type. Several of these attributes can be stacked on one class.
 */
using System;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 标在类上：建立从本类到 TargetTypes 各类的映射；ReverseMap 为真时同时建立反向映射，
    /// ScanProperty 为真时同时建立本类属性类型（含集合元素类型）上标注的映射
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class CreateMapToAttribute : Attribute
    {
        public CreateMapToAttribute(params Type[] targetTypes) : this(false, targetTypes)
        {
        }

        public CreateMapToAttribute(bool reverseMap, params Type[] targetTypes)
        {
            ReverseMap = reverseMap;
            // An explicit null leaves an empty list, so Scan creates no maps instead of failing.
            TargetTypes = targetTypes ?? Type.EmptyTypes;
        }

        public Type[] TargetTypes { get; private set; }

        public bool ReverseMap { get; private set; }

        public bool ScanProperty { get; set; }
    }
}
