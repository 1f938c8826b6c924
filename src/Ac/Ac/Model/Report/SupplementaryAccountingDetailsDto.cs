/*
 * Empty serializable type with no members, so instances carry no data.
 */
using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Report
{
    [Serializable]
    public class SupplementaryAccountingDetailsDto
    {
    }
}
