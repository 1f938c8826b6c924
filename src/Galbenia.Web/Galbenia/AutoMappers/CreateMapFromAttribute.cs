/*
 * Class-level marker read by AttributeMapExtensions.Scan, which maps each source type into the
 * marked class. Several of these attributes can be stacked on one class.
 */
using System;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 标在类上：建立从 SourceTypes 各类到本类的映射；ReverseMap 为真时同时建立反向映射，
    /// ScanProperty 为真时同时建立本类属性类型（含集合元素类型）上标注的映射
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class CreateMapFromAttribute : Attribute
    {
        public CreateMapFromAttribute(params Type[] sourceTypes) : this(false, sourceTypes)
        {
        }

        public CreateMapFromAttribute(bool reverseMap, params Type[] sourceTypes)
        {
            ReverseMap = reverseMap;
            // An explicit null leaves an empty list, so Scan creates no maps instead of failing.
            SourceTypes = sourceTypes ?? Type.EmptyTypes;
        }

        public Type[] SourceTypes { get; private set; }

        public bool ReverseMap { get; private set; }

        public bool ScanProperty { get; set; }
    }
}
