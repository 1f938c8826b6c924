/*
 * Member-level marker naming the source member a destination property or field reads from.
 * AttributeMapExtensions.CreateMap and MapFromNameMapperAttributesMember both ignore a null or
 * empty name.
 */
using System;

namespace Galbenia.AutoMappers
{
    /// <summary>
    /// 标在目标类的属性上：映射到本类时，本属性取源对象的 SourceMember 成员（可为 "A.B" 路径）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MapFromAttribute : Attribute
    {
        public MapFromAttribute(string sourceMember)
        {
            SourceMember = sourceMember;
        }

        public string SourceMember { get; private set; }
    }
}
