/// <summary>
/// Declares fixed value sets for pastor rank, time period and financial category; each member takes
/// an integer from zero in declared order.
/// </summary>
public enum Level
{
    /// <summary>
    /// Numeric comparisons between ranks follow this declaration order.
    /// </summary>
    ASSISTANT_PARISH_PASTOR, PARISH_PASTOR, AREA_PASTOR,
    ZONAL_PASTOR, ZONAL_CORDINATOR, ASSISTANT_PROVICIAL_PASTOR,
    PROVINCIAL_PASTOR, REGIONAL_PASTOR, SENIOR_PASTOR, GENERAL_OVERSEER
}

public enum Period { Daily, Weekly, Bi_Weekly, Monthly, Bi_Monthly, Quarterly, Half_Year, Yearly}

namespace ApplicationEngine
{
    public enum FinancialType
    {
        Project, Meeting, Tithe, Offering, Others, General
    }
}
