/*
 * Member-level marker, read only from source properties by AttributeMapExtensions.CreateMap. That
 * method ignores it when the destination lacks a public instance member of that name.
 */
using System;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 标在源类的属性上：映射时本属性的值写入目标对象的 DestinationMember 成员
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MapToAttribute : Attribute
    {
        public MapToAttribute(string destinationMember)
        {
            DestinationMember = destinationMember;
        }

        public string DestinationMember { get; private set; }
    }
}
