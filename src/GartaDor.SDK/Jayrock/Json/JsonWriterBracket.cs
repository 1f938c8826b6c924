/*
 * Names the bracket contexts for writing JSON, from pending to closed.
 */
#region Imports

using System;

#endregion

namespace Jayrock.Json
{
    [ Serializable ]
    public enum JsonWriterBracket
    {
        Pending,
        Array,
        Object,
        Member,
        Closed
    }
}
