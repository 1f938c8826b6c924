/*
 * Computes the balance of one account category from its debit and credit rows of opening data. A
 * fixed table supplies each category's name, balance direction and sort order.
 */
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Ac.Web.Ui.Pages.BasicSet
{
    public class FinanceInitCalculation : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public FinanceInitCalculationItem calculate(List<FinanceInitCalculationItem> list, int type)
        {
            // SingleOrDefault throws if more than one debit row, or more than one credit row,
            // shares the type. A missing side becomes an item whose totals are zero.
            var debit = list.SingleOrDefault(p => p.Type == type && !p.Direction) ?? new FinanceInitCalculationItem();
            var credit = list.SingleOrDefault(p => p.Type == type && p.Direction) ?? new FinanceInitCalculationItem();
            // Types outside 1 to 5 throw KeyNotFoundException. The returned item is the
            // dictionary's own instance, so each call overwrites its totals.
            var item = dicName[type];
            // Types 2 and 4, marked Direction true in the table, are credit minus debit; the
            // others are debit minus credit. For example, type 2 with credit 800 and debit 300
            // gives 500, and type 1 with debit 1000 and credit 200 gives 800.
            item.IniTotal = (type == 2 || type == 4) ? credit.IniTotal - debit.IniTotal : debit.IniTotal - credit.IniTotal;
            item.YearTotal = (type == 2 || type == 4) ? credit.YearTotal - debit.YearTotal : debit.YearTotal - credit.YearTotal;
            return item;
        }

        // 1资产类 2负债类 3共同类 4权益类 5成本类
        private Dictionary<int, FinanceInitCalculationItem> dicName = new Dictionary<int, FinanceInitCalculationItem>()
        {
            { 1,new FinanceInitCalculationItem() {Name = "资产类",Sort = 10 } },
             {2,new FinanceInitCalculationItem() {Name = "负债类",  Direction = true,Sort = 40 } },
             {5,new FinanceInitCalculationItem() {Name = "成本类",Sort = 30 } },
             {4,new FinanceInitCalculationItem() {Name = "所有者权益", Direction = true, Sort = 50 } },
             {3,new FinanceInitCalculationItem() {Name = "共同类", Sort = 20 } }
        };
    }

    [Serializable]
    public class FinanceInitCalculationItem
    {
        public string Name { get; set; }

        public int Type { get; set; }

        public bool Direction { get; set; }

        public decimal YearTotal { get; set; }

        public decimal IniTotal { get; set; }

        public decimal GrandTotal { get; set; }
        public int Sort { get; set; }
    }
}
