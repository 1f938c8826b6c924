using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A list of rows, such as the result of a select.
    /// </summary>
    public interface IHashObjectList : IList<IHashObject>
    {
        /// <summary>
        /// Orders the rows by the value of one key, ascending, or descending when desc is set.
        /// </summary>
        void Sort(string key, bool desc = false);
    }
}
