/*
 * Pairs a row number and a returned ID with an error message; the three-argument constructor sets
 * all of them at once.
 */
namespace TelriDor.Web.Core.Import.Model
{
    public class ResultData
    {
        public ResultData() { }

        public ResultData(int _rowid, int _returnid, string _msg)
        {
            this.RowID = _rowid;
            this.ReturnID = _returnid;
            this.ErrMsg = _msg;
        }
        public int RowID { get; set; }
        public int ReturnID { get; set; }

        public string ErrMsg { get; set; }
    }
}
