/*
 * Turns ledger detail rows into one column per auxiliary item, taking both the column id and its
 * name from the item kind chosen by par.AuxiliaryType.
 */
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Report;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 多栏账（按辅助核算）：所选辅助核算类型（2-客户 3-供应商 4-职员 5-部门 6-商品）的每个项目一栏
    /// </summary>
    public class MultiColumnLedgerSonService : MultiColumnLedgerBase, IMultiColumnLedgerSonService
    {
        protected override List<KeyValuePair<int, string>> GetColumns(List<MultiColumnLedgerListDto> rows)
        {
            // Groups rows by id in ascending order and names each column from its group's first
            // row, with a null name becoming empty; under type 2, rows with Bid 7, 3, 7 give
            // columns 3 then 7.
            return rows.GroupBy(GetColumnId).OrderBy(p => p.Key)
                .Select(p => new KeyValuePair<int, string>(p.Key, ColumnName(p.First()) ?? string.Empty)).ToList();
        }

        protected override int GetColumnId(MultiColumnLedgerListDto row)
        {
            switch (par.AuxiliaryType)
            {
                case 2:
                case 3: return row.Bid;
                case 4: return row.Eid;
                case 5: return row.Did;
                // Any type other than 2 to 5, including 6, falls back to Brid.
                default: return row.Brid;
            }
        }

        private string ColumnName(MultiColumnLedgerListDto row)
        {
            switch (par.AuxiliaryType)
            {
                case 2:
                case 3: return row.bfullname;
                case 4: return row.efullname;
                case 5: return row.dfullname;
                default: return row.brfullname;
            }
        }
    }
}
