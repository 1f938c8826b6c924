/*
 * Holds the first, last, previous and next rows around a current row, each starting as an empty
 * HashObject so a missing neighbour is empty rather than null.
 */
using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.DataProviderQuery
{
    [Serializable]
    public class DataSourceRange
    {
        public IHashObject FirstRow { get; set; } = new HashObject();

        public IHashObject LastRow { get; set; } = new HashObject();

        public IHashObject PreviousRow { get; set; } = new HashObject();

        public IHashObject NextRow { get; set; } = new HashObject();
    }
}
