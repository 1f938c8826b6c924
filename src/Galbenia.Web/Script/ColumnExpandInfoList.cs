/*
 * Serializable list type of ColumnExpandInfo that adds no members.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    [Serializable]
    public class ColumnExpandInfoList : List<ColumnExpandInfo>
    {
    }
}
