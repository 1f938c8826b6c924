/*
 * Holds a DbHelper given at construction and exposes no other members.
 */
using Galbenia.Web.Script;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Util;
using GartaDor.SDK.DogModules;

namespace GartaDor.SDK.Domain
{
    public class RensatraSysAdmin_WithDB
    {
        private DbHelper db;
        public RensatraSysAdmin_WithDB(DbHelper db)
        {
            this.db = db;
        }
      
    }
}
