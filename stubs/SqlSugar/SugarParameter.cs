// Stand-in replacement for the SqlSugar library: a named SQL parameter handed to ADO.NET.
using System.Data;

namespace SqlSugar
{
    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public System.Data.DbType? DbType { get; set; }
        public int Size { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public object CustomDbType { get; set; }
        public string TypeName { get; set; }
    }
}
