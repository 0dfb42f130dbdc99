/*
 * Encodes a task schedule as a 40-character string of decimal digits and decodes it back into
 * structured parts. FrequencyParams cuts the string into fixed-width fields and hands each to the
 * matching params struct, which parses it as an integer, often a bit mask of selected days.
 * ToString on each part pads its value back to the same width, so the pieces concatenate into the
 * original layout. GetDescription picks one day pattern and one time pattern by the two leading
 * selector digits and joins their English phrases into a sentence.
 */
using System;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    /// <summary>
    /// Holds every schedule part at once; only the two selector values decide which parts
    /// GetDescription reads, while the others are still kept and serialized.
    /// </summary>
    public struct FrequencyParams
    {
        private int _dayFrequency;
        private int _timeFrequency;
        private DailyParams _daily;
        private WeeklyParams _weekly;
        private MonthlyParams _monthly;
        private PeriodParams _period;
        private OccursOnceParams _occursOnce;
        private OccursEveryParams _occursEvery;

        /// <summary>
        /// Expected layout by character index: 0 day selector, 1 time selector, 2–4 daily interval,
        /// 5–7 weekday mask, 8–17 month-day mask, 18–19 period mask, 20–24 single start time, 25–39
        /// repeating time window.
        /// </summary>
        public FrequencyParams(string frequency)
        {
            // Each field is parsed in its own try block, so a string that is short, null or
            // non-numeric in one place still yields every other field; a failed field falls back
            // to a default, such as selector 1 or an empty day mask.
            try { _dayFrequency = Convert.ToInt32(frequency.Substring(0, 1)); } catch { _dayFrequency = 1; }
            try { _timeFrequency = Convert.ToInt32(frequency.Substring(1, 1)); } catch { _timeFrequency = 1; }
            // A missing or bad daily field defaults to an interval of one day rather than zero.
            try { _daily = new DailyParams(frequency.Substring(2, 3)); } catch { _daily = new DailyParams("001"); }
            try { _weekly = new WeeklyParams(frequency.Substring(5, 3)); } catch { _weekly = new WeeklyParams("000"); }
            try { _monthly = new MonthlyParams(frequency.Substring(8, 10)); } catch { _monthly = new MonthlyParams("0000000000"); }
            // The fallback string is longer than the two-digit field but still parses to zero,
            // leaving both period flags cleared.
            try { _period = new PeriodParams(frequency.Substring(18, 2)); } catch { _period = new PeriodParams("0000000000"); }
            try { _occursOnce = new OccursOnceParams(frequency.Substring(20, 5)); } catch { _occursOnce = new OccursOnceParams("00000"); }
            try { _occursEvery = new OccursEveryParams(frequency.Substring(25, 15)); } catch { _occursEvery = new OccursEveryParams("000000000000000"); }
        }


        /// <summary>
        /// ToString writes DayFrequency and TimeFrequency as unpadded digits, so values above 9
        /// widen the string and shift every later field on the next parse.
        /// </summary>
        public int DayFrequency { get { return _dayFrequency; } set { _dayFrequency = value; } }
        public int TimeFrequency { get { return _timeFrequency; } set { _timeFrequency = value; } }
        public DailyParams Daily { get { return _daily; } set { _daily = value; } }
        public WeeklyParams Weekly { get { return _weekly; } set { _weekly = value; } }
        public MonthlyParams Monthly { get { return _monthly; } set { _monthly = value; } }
        public PeriodParams Period { get { return _period; } set { _period = value; } }
        public OccursOnceParams OccursOnce { get { return _occursOnce; } set { _occursOnce = value; } }
        public OccursEveryParams OccursEvery { get { return _occursEvery; } set { _occursEvery = value; } }


        /// <summary>
        /// Reassembles the same layout the constructor reads; for example, default(FrequencyParams)
        /// gives 40 zeros. A round trip holds only while each value fits its field width.
        /// </summary>
        public override string ToString()
        {
            return _dayFrequency.ToString() +
                _timeFrequency.ToString() +
                _daily.ToString() +
                _weekly.ToString() +
                _monthly.ToString() +
                _period.ToString() +
                _occursOnce.ToString() +
                _occursEvery.ToString();
        }

        /// <summary>
        /// Day selector 1, 2 or 3 chooses the daily, weekly or monthly phrase, and time selector 1
        /// or 2 chooses the single-time or repeating-window phrase. Any other selector leaves that
        /// phrase empty, giving a doubled or trailing space. Period flags take no part.
        /// </summary>
        public string GetDescription()
        {
            var occurrences = string.Empty;
            var times = string.Empty;

            switch (_dayFrequency)
            {
                case 1:
                    occurrences = _daily.GetDescription();
                    break;
                case 2:
                    occurrences = _weekly.GetDescription();
                    break;
                case 3:
                    occurrences = _monthly.GetDescription();
                    break;
                default:
                    break;
            }

            switch (_timeFrequency)
            {
                case 1:
                    times = _occursOnce.GetDescription();
                    break;
                case 2:
                    times = _occursEvery.GetDescription();
                    break;
                default:
                    break;
            }

            // For example, day selector 1 with interval 2 and time selector 1 with start 510
            // yields "This task executes every 2 days at " followed by 08:30 in the current
            // culture's short time format.
            return string.Format("This task executes {0} {1}", occurrences, times);
        }

    }

    /// <summary>
    /// Interval in days between runs for the daily pattern.
    /// </summary>
    public struct DailyParams
    {
        public int Frequency;

        public DailyParams(int value)
        {
            this.Frequency = value;
        }
        /// <summary>
        /// The cast truncates toward zero, so 2.9 becomes 2.
        /// </summary>
        public DailyParams(decimal value)
        {
            this.Frequency = (int)value;
        }
        /// <summary>
        /// Throws FormatException on non-digit text; FrequencyParams catches this, but direct
        /// callers get no fallback.
        /// </summary>
        public DailyParams(string value)
        {
            this.Frequency = Convert.ToInt32(value);
        }


        public string GetDescription()
        {
            return string.Format("every {0} days", this.Frequency);
        }

        /// <summary>
        /// Pads to three digits, for example 7 becomes "007"; values above 999 produce more digits
        /// than the field holds.
        /// </summary>
        public override string ToString()
        {
            return this.Frequency.ToString().PadLeft(3, '0');
        }
    }

    /// <summary>
    /// Selected weekdays, stored as flags that serialize to a bit mask with Sunday as bit 0 through
    /// Saturday as bit 6.
    /// </summary>
    public struct WeeklyParams
    {
        public bool Sunday;
        public bool Monday;
        public bool Tuesday;
        public bool Wednesday;
        public bool Thursday;
        public bool Friday;
        public bool Saturday;

        public WeeklyParams(bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
        {
            this.Sunday = sunday;
            this.Monday = monday;
            this.Tuesday = tuesday;
            this.Wednesday = wednesday;
            this.Thursday = thursday;
            this.Friday = friday;
            this.Saturday = saturday;
        }
        /// <summary>
        /// The digits are read as a decimal number and tested bit by bit; for example, "034" is 34
        /// = 2 + 32, which selects Monday and Friday.
        /// </summary>
        public WeeklyParams(string value)
        {
            var val = Convert.ToInt32(value);
            this.Sunday = (val & 1) == 1;
            this.Monday = (val & 2) == 2;
            this.Tuesday = (val & 4) == 4;
            this.Wednesday = (val & 8) == 8;
            this.Thursday = (val & 16) == 16;
            this.Friday = (val & 32) == 32;
            this.Saturday = (val & 64) == 64;
        }

        /// <summary>
        /// Builds a list in Sunday-to-Saturday order, each entry prefixed with a space and followed
        /// by a comma.
        /// </summary>
        public string GetDescription()
        {
            var listDays = string.Empty;
            if (this.Sunday)
            {
                listDays += " Sunday,";
            }
            if (this.Monday)
            {
                listDays += " Monday,";
            }
            if (this.Tuesday)
            {
                listDays += " Tuesday,";
            }
            if (this.Wednesday)
            {
                listDays += " Wednesday,";
            }
            if (this.Thursday)
            {
                listDays += " Thursday,";
            }
            if (this.Friday)
            {
                listDays += " Friday,";
            }
            if (this.Saturday)
            {
                listDays += " Saturday,";
            }

            // With no weekday set, the phrase says the task will not run instead of listing
            // nothing.
            if (listDays.Length == 0)
            {
                return "will not run because no days are selected.";
            }

            // Dropping the final character removes the trailing comma, so Monday and Friday give
            // "every Monday, Friday".
            return string.Format("every{0}", listDays.Substring(0, listDays.Length - 1));
        }

        /// <summary>
        /// Inverse of the string constructor; all seven days sum to 127, which still fits the
        /// three-digit field.
        /// </summary>
        public override string ToString()
        {
            var flags = 0;

            flags += this.Sunday ? 1 : 0;
            flags += this.Monday ? 2 : 0;
            flags += this.Tuesday ? 4 : 0;
            flags += this.Wednesday ? 8 : 0;
            flags += this.Thursday ? 16 : 0;
            flags += this.Friday ? 32 : 0;
            flags += this.Saturday ? 64 : 0;

            return flags.ToString().PadLeft(3, '0');
        }
    }

    /// <summary>
    /// Selected days of the month: days 1–30 plus a separate flag for the month's last day,
    /// serialized as a 31-bit mask.
    /// </summary>
    public struct MonthlyParams
    {
        public bool Day01;
        public bool Day02;
        public bool Day03;
        public bool Day04;
        public bool Day05;
        public bool Day06;
        public bool Day07;
        public bool Day08;
        public bool Day09;
        public bool Day10;
        public bool Day11;
        public bool Day12;
        public bool Day13;
        public bool Day14;
        public bool Day15;
        public bool Day16;
        public bool Day17;
        public bool Day18;
        public bool Day19;
        public bool Day20;
        public bool Day21;
        public bool Day22;
        public bool Day23;
        public bool Day24;
        public bool Day25;
        public bool Day26;
        public bool Day27;
        public bool Day28;
        public bool Day29;
        public bool Day30;
        public bool DayLast;

        public MonthlyParams(
            bool day01,
            bool day02,
            bool day03,
            bool day04,
            bool day05,
            bool day06,
            bool day07,
            bool day08,
            bool day09,
            bool day10,
            bool day11,
            bool day12,
            bool day13,
            bool day14,
            bool day15,
            bool day16,
            bool day17,
            bool day18,
            bool day19,
            bool day20,
            bool day21,
            bool day22,
            bool day23,
            bool day24,
            bool day25,
            bool day26,
            bool day27,
            bool day28,
            bool day29,
            bool day30,
            bool dayLast)
        {
            this.Day01 = day01; this.Day02 = day02; this.Day03 = day03; this.Day04 = day04; this.Day05 = day05; this.Day06 = day06;
            this.Day07 = day07; this.Day08 = day08; this.Day09 = day09; this.Day10 = day10; this.Day11 = day11; this.Day12 = day12;
            this.Day13 = day13; this.Day14 = day14; this.Day15 = day15; this.Day16 = day16; this.Day17 = day17; this.Day18 = day18;
            this.Day19 = day19; this.Day20 = day20; this.Day21 = day21; this.Day22 = day22; this.Day23 = day23; this.Day24 = day24;
            this.Day25 = day25; this.Day26 = day26; this.Day27 = day27; this.Day28 = day28; this.Day29 = day29; this.Day30 = day30;
            this.DayLast = dayLast;
        }
        /// <summary>
        /// Bit n marks day n + 1 and bit 30 marks the last day; for example, "0000000005" is 5 = 1
        /// + 4, selecting the 1st and 3rd.
        /// </summary>
        public MonthlyParams(string value)
        {
            var val = Convert.ToInt32(value);
            this.Day01 = (val & (int)Math.Pow(2, 0)) == (int)Math.Pow(2, 0); this.Day02 = (val & (int)Math.Pow(2, 1)) == (int)Math.Pow(2, 1); this.Day03 = (val & (int)Math.Pow(2, 2)) == (int)Math.Pow(2, 2);
            this.Day04 = (val & (int)Math.Pow(2, 3)) == (int)Math.Pow(2, 3); this.Day05 = (val & (int)Math.Pow(2, 4)) == (int)Math.Pow(2, 4); this.Day06 = (val & (int)Math.Pow(2, 5)) == (int)Math.Pow(2, 5);
            this.Day07 = (val & (int)Math.Pow(2, 6)) == (int)Math.Pow(2, 6); this.Day08 = (val & (int)Math.Pow(2, 7)) == (int)Math.Pow(2, 7); this.Day09 = (val & (int)Math.Pow(2, 8)) == (int)Math.Pow(2, 8);
            this.Day10 = (val & (int)Math.Pow(2, 9)) == (int)Math.Pow(2, 9); this.Day11 = (val & (int)Math.Pow(2, 10)) == (int)Math.Pow(2, 10); this.Day12 = (val & (int)Math.Pow(2, 11)) == (int)Math.Pow(2, 11);
            this.Day13 = (val & (int)Math.Pow(2, 12)) == (int)Math.Pow(2, 12); this.Day14 = (val & (int)Math.Pow(2, 13)) == (int)Math.Pow(2, 13); this.Day15 = (val & (int)Math.Pow(2, 14)) == (int)Math.Pow(2, 14);
            this.Day16 = (val & (int)Math.Pow(2, 15)) == (int)Math.Pow(2, 15); this.Day17 = (val & (int)Math.Pow(2, 16)) == (int)Math.Pow(2, 16); this.Day18 = (val & (int)Math.Pow(2, 17)) == (int)Math.Pow(2, 17);
            this.Day19 = (val & (int)Math.Pow(2, 18)) == (int)Math.Pow(2, 18); this.Day20 = (val & (int)Math.Pow(2, 19)) == (int)Math.Pow(2, 19); this.Day21 = (val & (int)Math.Pow(2, 20)) == (int)Math.Pow(2, 20);
            this.Day22 = (val & (int)Math.Pow(2, 21)) == (int)Math.Pow(2, 21); this.Day23 = (val & (int)Math.Pow(2, 22)) == (int)Math.Pow(2, 22); this.Day24 = (val & (int)Math.Pow(2, 23)) == (int)Math.Pow(2, 23);
            this.Day25 = (val & (int)Math.Pow(2, 24)) == (int)Math.Pow(2, 24); this.Day26 = (val & (int)Math.Pow(2, 25)) == (int)Math.Pow(2, 25); this.Day27 = (val & (int)Math.Pow(2, 26)) == (int)Math.Pow(2, 26);
            this.Day28 = (val & (int)Math.Pow(2, 27)) == (int)Math.Pow(2, 27); this.Day29 = (val & (int)Math.Pow(2, 28)) == (int)Math.Pow(2, 28); this.Day30 = (val & (int)Math.Pow(2, 29)) == (int)Math.Pow(2, 29);
            this.DayLast = (val & (int)Math.Pow(2, 30)) == (int)Math.Pow(2, 30);
        }

        public string GetDescription()
        {
            var listDays = string.Empty;
            if (this.Day01)
            {
                listDays += " 1st,";
            }
            if (this.Day02)
            {
                listDays += " 2nd,";
            }
            if (this.Day03)
            {
                listDays += " 3rd,";
            }
            if (this.Day04)
            {
                listDays += " 4th,";
            }
            if (this.Day05)
            {
                listDays += " 5th,";
            }
            if (this.Day06)
            {
                listDays += " 6th,";
            }
            if (this.Day07)
            {
                listDays += " 7th,";
            }
            if (this.Day08)
            {
                listDays += " 8th,";
            }
            if (this.Day09)
            {
                listDays += " 9th,";
            }
            if (this.Day10)
            {
                listDays += " 10th,";
            }
            if (this.Day11)
            {
                listDays += " 11th,";
            }
            if (this.Day12)
            {
                listDays += " 12th,";
            }
            if (this.Day13)
            {
                listDays += " 13th,";
            }
            if (this.Day14)
            {
                listDays += " 14th,";
            }
            if (this.Day15)
            {
                listDays += " 15th,";
            }
            if (this.Day16)
            {
                listDays += " 16th,";
            }
            if (this.Day17)
            {
                listDays += " 17th,";
            }
            if (this.Day18)
            {
                listDays += " 18th,";
            }
            if (this.Day19)
            {
                listDays += " 19th,";
            }
            if (this.Day20)
            {
                listDays += " 20th,";
            }
            if (this.Day21)
            {
                listDays += " 21st,";
            }
            if (this.Day22)
            {
                listDays += " 22nd,";
            }
            if (this.Day23)
            {
                listDays += " 23rd,";
            }
            if (this.Day24)
            {
                listDays += " 24th,";
            }
            if (this.Day25)
            {
                listDays += " 25th,";
            }
            if (this.Day26)
            {
                listDays += " 26th,";
            }
            if (this.Day27)
            {
                listDays += " 27th,";
            }
            if (this.Day28)
            {
                listDays += " 28th,";
            }
            if (this.Day29)
            {
                listDays += " 29th,";
            }
            if (this.Day30)
            {
                listDays += " 30th,";
            }
            // Checked last, so it always reads as the final item after any numbered days.
            if (this.DayLast)
            {
                listDays += " and the last day of the month,";
            }

            if (listDays.Length == 0)
            {
                return "will not run because no days are selected.";
            }

            // With the 1st, 3rd and last day selected, the result is "every 1st, 3rd, and the last
            // day of the month".
            return string.Format("every{0}", listDays.Substring(0, listDays.Length - 1));
        }


        /// <summary>
        /// All 31 flags sum to 2147483647, exactly ten digits and int.MaxValue, so the mask never
        /// overflows or outgrows its field.
        /// </summary>
        public override string ToString()
        {
            var flags = 0;

            flags += this.Day01 ? (int)Math.Pow(2, 0) : 0;
            flags += this.Day02 ? (int)Math.Pow(2, 1) : 0;
            flags += this.Day03 ? (int)Math.Pow(2, 2) : 0;
            flags += this.Day04 ? (int)Math.Pow(2, 3) : 0;
            flags += this.Day05 ? (int)Math.Pow(2, 4) : 0;
            flags += this.Day06 ? (int)Math.Pow(2, 5) : 0;
            flags += this.Day07 ? (int)Math.Pow(2, 6) : 0;
            flags += this.Day08 ? (int)Math.Pow(2, 7) : 0;
            flags += this.Day09 ? (int)Math.Pow(2, 8) : 0;
            flags += this.Day10 ? (int)Math.Pow(2, 9) : 0;
            flags += this.Day11 ? (int)Math.Pow(2, 10) : 0;
            flags += this.Day12 ? (int)Math.Pow(2, 11) : 0;
            flags += this.Day13 ? (int)Math.Pow(2, 12) : 0;
            flags += this.Day14 ? (int)Math.Pow(2, 13) : 0;
            flags += this.Day15 ? (int)Math.Pow(2, 14) : 0;
            flags += this.Day16 ? (int)Math.Pow(2, 15) : 0;
            flags += this.Day17 ? (int)Math.Pow(2, 16) : 0;
            flags += this.Day18 ? (int)Math.Pow(2, 17) : 0;
            flags += this.Day19 ? (int)Math.Pow(2, 18) : 0;
            flags += this.Day20 ? (int)Math.Pow(2, 19) : 0;
            flags += this.Day21 ? (int)Math.Pow(2, 20) : 0;
            flags += this.Day22 ? (int)Math.Pow(2, 21) : 0;
            flags += this.Day23 ? (int)Math.Pow(2, 22) : 0;
            flags += this.Day24 ? (int)Math.Pow(2, 23) : 0;
            flags += this.Day25 ? (int)Math.Pow(2, 24) : 0;
            flags += this.Day26 ? (int)Math.Pow(2, 25) : 0;
            flags += this.Day27 ? (int)Math.Pow(2, 26) : 0;
            flags += this.Day28 ? (int)Math.Pow(2, 27) : 0;
            flags += this.Day29 ? (int)Math.Pow(2, 28) : 0;
            flags += this.Day30 ? (int)Math.Pow(2, 29) : 0;
            flags += this.DayLast ? (int)Math.Pow(2, 30) : 0;

            return flags.ToString().PadLeft(10, '0');
        }
    }

    /// <summary>
    /// First-day and last-day flags stored as a two-bit mask in the two-digit period field; the
    /// description logic here does not use them.
    /// </summary>
    public struct PeriodParams
    {
        public bool DayFirst;
        public bool DayLast;

        public PeriodParams(bool dayFirst, bool dayLast)
        {
            this.DayFirst = dayFirst;
            this.DayLast = dayLast;
        }
        /// <summary>
        /// "03" sets both flags, "01" only DayFirst, "02" only DayLast.
        /// </summary>
        public PeriodParams(string value)
        {
            var val = Convert.ToInt32(value);
            this.DayFirst = (val & (int)Math.Pow(2, 0)) == (int)Math.Pow(2, 0);
            this.DayLast = (val & (int)Math.Pow(2, 1)) == (int)Math.Pow(2, 1);
        }


        public override string ToString()
        {
            var flags = 0;
            flags += this.DayFirst ? (int)Math.Pow(2, 0) : 0;
            flags += this.DayLast ? (int)Math.Pow(2, 1) : 0;

            return flags.ToString().PadLeft(2, '0');
        }
    }

    /// <summary>
    /// One daily run time, held as minutes after midnight.
    /// </summary>
    public struct OccursOnceParams
    {
        public int StartTime;

        public OccursOnceParams(int value)
        {
            this.StartTime = value;
        }
        public OccursOnceParams(string value)
        {
            this.StartTime = Convert.ToInt32(value);
        }

        /// <summary>
        /// The minutes are added to a fixed date and only the time part is printed, so 510 prints
        /// 08:30 in the current culture's short format and 1500 wraps to 01:00.
        /// </summary>
        public string GetDescription()
        {
            var time = "at {0}";
            var epoch = new DateTime(1900, 1, 1);
            epoch = epoch.AddMinutes(this.StartTime);

            return string.Format(time, epoch.ToShortTimeString());
        }


        /// <summary>
        /// Five digits hold up to 99999, well above the 1439 minutes in a day.
        /// </summary>
        public override string ToString()
        {
            return this.StartTime.ToString().PadLeft(5, '0');
        }
    }

    /// <summary>
    /// Repeating runs every Frequency units between StartTime and EndTime, both in minutes after
    /// midnight.
    /// </summary>
    public struct OccursEveryParams
    {
        public int Frequency;
        public int Units;
        public int StartTime;
        public int EndTime;

        public OccursEveryParams(int frequency, int units, int startTime, int endTime)
        {
            this.Frequency = frequency;
            this.Units = units;
            this.StartTime = startTime;
            this.EndTime = endTime;
        }
        /// <summary>
        /// Field widths are 4, 1, 5 and 5; for example, "001510048001080" gives every 15 minutes
        /// from minute 480 (08:00) to minute 1080 (18:00). Shorter input throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public OccursEveryParams(string value)
        {
            this.Frequency = Convert.ToInt32(value.Substring(0, 4));
            this.Units = Convert.ToInt32(value.Substring(4, 1));
            this.StartTime = Convert.ToInt32(value.Substring(5, 5));
            this.EndTime = Convert.ToInt32(value.Substring(10, 5));
        }


        public string GetDescription()
        {
            var epochStart = new DateTime(1900, 1, 1);
            epochStart = epochStart.AddMinutes(this.StartTime);

            var epochEnd = new DateTime(1900, 1, 1);
            epochEnd = epochEnd.AddMinutes(this.EndTime);

            // Units 0 means hours and any other value means minutes; start and end are rendered as
            // short times in the same way OccursOnceParams does.
            return string.Format("and every {0} {1} between the hours of {2} and {3}",
                this.Frequency,
                this.Units == 0 ? "hours" : "minutes",
                epochStart.ToShortTimeString(),
                epochEnd.ToShortTimeString());
        }


        /// <summary>
        /// Units is written without padding, so it must stay a single digit 0–9 to keep the
        /// 15-character width.
        /// </summary>
        public override string ToString()
        {
            return this.Frequency.ToString().PadLeft(4, '0') +
                this.Units.ToString() +
                this.StartTime.ToString().PadLeft(5, '0') +
                this.EndTime.ToString().PadLeft(5, '0');
        }
    }
}
