using System;

namespace TelriDor
{
    /// <summary>
    /// 列表列排序特性  递增
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ListShowOrderAttribute : Attribute
    {
        /// <summary>
        /// 排序方式  :从小到大
        /// </summary>
        public long StartIndex { get; private set; } = -1;

        /// <summary>
        /// 每次增量
        /// </summary>
        public int Increase { get; private set; }

        /// <summary>
        /// 构造方法  
        /// </summary>
        /// <param name="increase"></param>
        public ListShowOrderAttribute(int increase)
        {
            // StartIndex stays -1 because its setter is private and no constructor assigns it.
            // Only Increase comes from the argument.
            Increase = increase;
        }
    }
}
