using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A list of rows, such as the result of a select.
    /// </summary>
    public interface IHashObjectList : IList<IHashObject>
    {
    }
}
