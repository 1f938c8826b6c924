using System;

namespace Ac.Model.Enum.IntelligentTransfer
{
    /// <summary>
    /// 结转公式的取数规则: a balance or one side of it up to the period start (History) or the
    /// period end (CurrentAccumulated), the amounts of the period (CredentialOccurrence) or of the
    /// year up to the period end (PeriodOccurrence).
    /// </summary>
    [Serializable]
    public enum ValueRuleEnum
    {
        HistoryBalance = 1,
        HistoryDebit = 2,
        HistoryCredit = 3,
        CurrentAccumulatedBalance = 4,
        CurrentAccumulatedDebit = 5,
        CurrentAccumulatedCredit = 6,
        CredentialOccurrenceDebit = 7,
        CredentialOccurrenceCredit = 8,
        PeriodOccurrenceDebit = 9,
        PeriodOccurrenceCredit = 10
    }
}
