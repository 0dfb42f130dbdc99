/*
 * Per-day heat-map cells and the colour and hour thresholds that go with them.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Calendar
    {
        public DateTime Date { get; set; }

        public string Color { get; set; }

        public decimal HoursWorked { get; set; }

        public int TotalEntries { get; set; }
    }

    /// <summary>
    /// Three colour strings are paired with three hour levels: low, target and high. Nothing in
    /// this class ties a day's HoursWorked to one of the colours.
    /// </summary>
    public class CalendarSettings
    {
        public String HeatMapColorLow { get; set; }

        public String HeatMapColorTarget { get; set; }

        public String HeatMapColorHigh { get; set; }

        public Decimal HoursWorkedLow { get; set; }

        public Decimal HoursWorkedTarget { get; set; }

        public Decimal HoursWorkedHigh { get; set; }
    }

}
