/*
 * Data holder for an expansion: type and table names, data fields, primary key name and its
 * integer values.
 */
using System.Collections.Generic;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.UI.Grid.BaseInfoExpand.Model;

public class MultiBaseInfoExpandEntity
{
    public string TypeName { get; set; } = "";

    public string TableName { get; set; } = "";

    public List<DataField> DataField { get; set; } = new();

    public string PrimaryKey { get; set; }

    public List<int> PrimaryValue { get; set; } = null;
}
