/*
 * Products after None are distinct powers of two, so OR-combined sets stay separable, e.g.
 * MyAlrodor|Collections = 33.
 */
using System;

namespace Alrodor.Common
{
    /// <summary>Enum of all possible Products</summary>
    public enum Products
    {
        None = 0,
        MyAlrodor = 1,
        MyAlrodorMobility = 2,
        ActiveInformationReports = 4,
        ActiveInformationBI = 8,
        ActiveInformationBudgeting = 16,
        Collections = 32
    }
}
