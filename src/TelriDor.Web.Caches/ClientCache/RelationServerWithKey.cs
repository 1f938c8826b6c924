/*
 * Declares a class whose only method, String, has an empty body.
 */
using System;

namespace TelriDor.Web.Caches.ClientCache
{
    public class RelationServerWithKey
    {
        public void String()
        {

        }
    }
}
