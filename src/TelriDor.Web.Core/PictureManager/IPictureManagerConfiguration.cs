/*
 * Supplies the picture storage mode, the BravaDor account and a service path, all through methods.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.PictureManager
{
    public interface IPictureManagerConfiguration
    {
        StorageType StorageType();

        BravaDorAccount BravaDor();

        string ServicePath();
    }
}
