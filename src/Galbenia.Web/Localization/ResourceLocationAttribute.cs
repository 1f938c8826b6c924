using System;

namespace Galbenia.Web.Localization
{
    /// <summary>
    /// Overrides the location of resources for an assembly with the given value.
    /// Resources for types within this attribute's target are searched for in a subdirectory named name.
    /// As an example, suppose type MyApplication.MyType in assembly MyApplication has an attribute
    /// of [ResourceLocationAttribute("SomeDirName")]. Then IStringLocalizerFactory.Create(typeof(MyType))
    /// searches in the SomeDirName subdirectory for its resources; likewise, your MyType's indexer searches
    /// in that subdirectory as well.
    /// The newly created location is prependend to the namespace of the given target resource type. Thus,
    /// in the preceding example, if type OtherType lives in the MyApplication.Core namespace,
    /// the resources for it would live in SomeDirName/MyApplication.Core.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public class ResourceLocationAttribute : Attribute
    {
        public ResourceLocationAttribute(string resourceLocation)
        {
            // Both null and empty locations are rejected, each with ArgumentNullException.
            if (string.IsNullOrEmpty(resourceLocation))
            {
                throw new ArgumentNullException(nameof(resourceLocation));
            }

            ResourceLocation = resourceLocation;
        }

        public string ResourceLocation { get; }
    }
}
