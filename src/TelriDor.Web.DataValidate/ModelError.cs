/*
 * Holds one validation failure: the field, its message and offending value, plus a row index and
 * InorOut marker.
 */
using Newtonsoft.Json.Linq;
using System.Web;

namespace TelriDor.Web.DataValidate
{
    public class ModelError
    {
        public string Field { get; set; }

        public string ErrorMessage { get; set; }

        public object Value { get; set; }
        public int RowIndex { get; set; }
        public string InorOut { get; set; }
    }
}
