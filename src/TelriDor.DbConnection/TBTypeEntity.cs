/*
 * Serializable model holding a parameter name, its CLR type, an ID and a column order.
 */
using Galbenia.Web.Models;
using System;


namespace TelriDor.DbConnection
{
    [Serializable]
    public class TBTypeEntity: IModel
    {
        public string ParamsName { get; set; }

        public Type Type { get; set; }

        public int ID { get; set; }

        public int ColOrder { get; set; }
    }
}
