/*
 * An ordered, index-addressable collection of ITreeNode, adding nothing to Collection<T>.
 */
using System.Collections.ObjectModel;

namespace Galbenia.Web.Script
{
    public class TreeNodeCollection : Collection<ITreeNode>
    {
    }
}
