/*
 * Builds a monthly calendar summary of the logged-in user's time entries for a heat-map view.
 * GetCalendarSummary loads that month's entries from the firm's database and groups them by date.
 * It takes thresholds and colors from GetCalendarSettings, which starts from defaults and
 * overrides them with organization settings. It then colors every day of the month from GetDates
 * and adds counts per entry status. DeserializeImage and its nested binder rebuild a
 * binary-serialized object and accept only types derived from Image.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public partial class CalendarRepository
    {
        /// <summary>
        /// Logger named ServiceErrorLog; the catch block in GetCalendarSummary writes to it.
        /// </summary>
        log4net.ILog errorLog = log4net.LogManager.GetLogger("ServiceErrorLog");

        /// <summary>
        /// Fraction of the distance from the target toward the low or high setting that still
        /// counts as on target; see the band calculation below.
        /// </summary>
        private readonly decimal SummaryConstant = (decimal).1;

        public async Task<CalendarSummary> GetCalendarSummary(DJangoRequest request, User loginUser)
        {
            CalendarSummary calendarSummary = new CalendarSummary();

            try
            {
                // Any failure from here on, such as bad JSON or a non-numeric year, goes to the
                // catch block. The caller then gets whatever was filled in so far.
                var calendarRequest = JsonConvert.DeserializeObject<CalendarSummaryRequest>(request.Body.MessageContent);

                // Without a dash-separated YearMonth nothing is loaded, and an unpopulated summary
                // is returned.
                if (!string.IsNullOrWhiteSpace(calendarRequest.YearMonth) && calendarRequest.YearMonth.Contains("-"))
                {

                    var yearMonth = calendarRequest.YearMonth.Split('-');
                    var year = Convert.ToInt32(yearMonth[0]);
                    var month = Convert.ToInt32(yearMonth[1]);
                    var startDate = new DateTime(year, month, 1);
                    // Last day of the requested month at midnight, so the date filter spans the
                    // whole month, whether it has 28 or 31 days.
                    var endDate = startDate.AddMonths(1).AddDays(-1);

                    // The synchronous Entity Framework work runs on the thread pool and is
                    // awaited, so the summary is filled before it is returned.
                    await Task.Run(() =>
                    {
                        // Each firm has its own connection string, looked up by FirmID.
                        using (var context = new AlrodorEntities(ConnectionHelper.GetConStrSQL(request.Header.FirmID)))
                        {
                            // Only entries where the user is both timekeeper and creator are
                            // counted. ToList loads the rows now, so the grouping and status
                            // counts below run in memory and never touch the database again.
                            var query = context.TimeEntries
                                .Where(b =>
                                        b.EntryDate >= startDate && b.EntryDate <= endDate &&
                                        b.TimekeeperSysNbr == loginUser.UserSysID &&
                                        b.CreatorSysNbr == loginUser.UserSysID)
                                .Select(b => new { b.ActualHoursWork, b.EntryDate, b.EntryStatus }).ToList();

                            var dates = GetDates(year, month);

                            var data = (from t in query
                                        group t by t.EntryDate into g
                                        select new Calendar
                                        {
                                            Date = g.Key ?? DateTime.Now,
                                            HoursWorked = g.Sum(a => a.ActualHoursWork) ?? 0,
                                            TotalEntries = g.Count()
                                        }).ToList();

                            calendarSummary.Settings = GetCalendarSettings(request, loginUser);

                            // With the defaults (target 4, low 0, high 8) and SummaryConstant 0.1,
                            // the lower bound is 4 - (4 - 0) * 0.1 = 3.6.
                            var hoursWorkedTargetMin =
                                calendarSummary.Settings.HoursWorkedTarget -
                                (calendarSummary.Settings.HoursWorkedTarget - calendarSummary.Settings.HoursWorkedLow) * SummaryConstant;

                            // With the same defaults the upper bound is 4 + (8 - 4) * 0.1 = 4.4,
                            // giving an on-target band of 3.6 to 4.4 hours.
                            var hoursWorkedTargetMax =
                                calendarSummary.Settings.HoursWorkedTarget +
                                (calendarSummary.Settings.HoursWorkedHigh - calendarSummary.Settings.HoursWorkedTarget) * SummaryConstant;

                            // Left join of every day in the month with the grouped entries, so
                            // days with no entries still appear, with 0 hours and 0 entries. With
                            // the default band, a day with 5 hours gets the high color, 4 hours
                            // gets the target color, and 2 hours or no entries get the low color.
                            calendarSummary.Calendar = (from c in dates
                                                        join dayWise in data
                                                            on c.Date.Date equals dayWise.Date.Date into gj
                                                        from dayWise in gj.DefaultIfEmpty()
                                                        select new Calendar
                                                        {
                                                            Date = c.Date,
                                                            Color = dayWise != null && dayWise.HoursWorked > hoursWorkedTargetMax
                                                                ? calendarSummary.Settings.HeatMapColorHigh
                                                                : dayWise != null && dayWise.HoursWorked >= hoursWorkedTargetMin &&
                                                                    dayWise.HoursWorked <= hoursWorkedTargetMax
                                                                    ? calendarSummary.Settings.HeatMapColorTarget
                                                                    : calendarSummary.Settings.HeatMapColorLow,
                                                            HoursWorked = dayWise?.HoursWorked ?? 0,
                                                            TotalEntries = dayWise?.TotalEntries ?? 0
                                                        }).ToList();

                            // Runs after the heat-map colors are set, so when weekend coloring is
                            // off, Saturdays and Sundays become gray whatever their hours.
                            if (!calendarRequest.EnableWeekendColor)
                            {
                                foreach (var calendar in calendarSummary.Calendar.Where(c => c.Date.DayOfWeek == DayOfWeek.Saturday || c.Date.DayOfWeek == DayOfWeek.Sunday))
                                { 
                                    calendar.Color = GetARGB(Color.Gray);
                                }
                            }

                            // Each status count filters the in-memory list, and TotalHoursLogged
                            // sums every loaded entry, treating null hours as 0.
                            calendarSummary.Summary = new Summary
                            {
                                StatuswiseEntries = new StatuswiseEntries
                                {
                                    Memorandum = query.Where(a => a.EntryStatus == -1).Count(),
                                    Draft = query.Where(a => a.EntryStatus == 0).Count(),
                                    ReadyToSubmit = query.Where(a => a.EntryStatus == 1).Count(),
                                    PendingApproval = query.Where(a => a.EntryStatus == 2).Count(),
                                    DelegatedPendingApproval = query.Where(a => a.EntryStatus == 3).Count(),
                                    Rejected = query.Where(a => a.EntryStatus == 4).Count(),
                                    Recorded = query.Where(a => a.EntryStatus == 6).Count(),
                                    Posted = query.Where(a => a.EntryStatus == 7).Count(),
                                    OnPrebill = query.Where(a => a.EntryStatus == 8).Count(),
                                    Billed = query.Where(a => a.EntryStatus == 9).Count()
                                },
                                TotalHoursLogged = query.Sum(t => t.ActualHoursWork) ?? 0
                            };
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // The log line carries the exception message, the inner exception, and the
                // caller's email and firm for tracing.
                errorLog.Error("Calendar Summary Exception: " + ex.Message + ex.InnerException + ", Email:" + request.Header.Email + ", FirmID: " + request.Header.FirmID);
            }

            return calendarSummary;
        }

        private CalendarSettings GetCalendarSettings(DJangoRequest request, User loginUser)
        {
            // Defaults used when the organization has no matching setting: green above the band,
            // white inside it, red below it, and hours 0 / 4 / 8.
            CalendarSettings settings = new CalendarSettings
            {
                HeatMapColorHigh = GetARGB(Color.Green),
                HeatMapColorLow = GetARGB(Color.Red),
                HeatMapColorTarget = GetARGB(Color.White),
                HoursWorkedHigh = (decimal)8.00,
                HoursWorkedLow = (decimal)0.00,
                HoursWorkedTarget = (decimal)4.00
            };

            var orgSettings = GetSettingObject(request.Header.FirmID, loginUser);

            // Keys not listed below are ignored. When a key occurs more than once, the last one
            // read wins.
            foreach(var org in orgSettings)
            {
                switch(org.SettingResourceKey)
                {
                    case "AlrodorCalendar.HeatMapColorHigh":
                        settings.HeatMapColorHigh = GetARGB((Color)(object)org.Value);
                        break;
                    case "AlrodorCalendar.HeatMapColorTarget":
                        settings.HeatMapColorTarget = GetARGB((Color)(object)org.Value);
                        break;
                    case "AlrodorCalendar.HeatMapColorLow":
                        settings.HeatMapColorLow = GetARGB((Color)(object)org.Value);
                        break;
                    case "AlrodorCalendar.HoursWorkedLow":
                        // Convert.ToDecimal throws on a value it cannot convert, and
                        // GetCalendarSummary's catch block then logs it.
                        settings.HoursWorkedLow = Convert.ToDecimal(org.Value);
                        break;
                    case "AlrodorCalendar.HoursWorkedTarget":
                        settings.HoursWorkedTarget = Convert.ToDecimal(org.Value);
                        break;
                    case "AlrodorCalendar.HoursWorkedHigh":
                        settings.HoursWorkedHigh = Convert.ToDecimal(org.Value);
                        break;
                }
            }

            return settings;
        }

        private object DeserializeImage(byte[] value)
        {
            object image = null;

            // The binder decides which types the formatter may create; any type it rejects ends
            // deserialization with an exception.
            var binaryFormatter = new BinaryFormatter { Binder = new ImageSerializationBinder() };
            using (var memorystream = new MemoryStream())
            {
                memorystream.Write(value, 0, value.Length);
                // Write leaves the position at the end of the stream, so it is rewound before
                // Deserialize reads from the start.
                memorystream.Seek(0, SeekOrigin.Begin);
                image = binaryFormatter.Deserialize(memorystream);
            }
            return image;
        }

        /// <summary>
        /// Makes one Calendar per day of the month with only Date set. DaysInMonth handles leap
        /// years, so month 2 of a leap year yields 29 entries.
        /// </summary>
        private static List<Calendar> GetDates(int year, int month)
            => Enumerable.Range(1, DateTime.DaysInMonth(year, month))  // Days: 1, 2 ... 31 etc.
                         .Select(day => new Calendar
                         {
                             Date = new DateTime(year, month, day)
                         }).ToList();

        /// <summary>
        /// Builds the color string in alpha, red, green, blue order; Color.White gives
        /// "ARGB=(255,255,255,255)".
        /// </summary>
        private string GetARGB(Color color)
        {
            return "ARGB=(" + color.A + "," + color.R + "," + color.G + "," + color.B + ")";
        }

        /// <summary>
        /// Restricts BinaryFormatter in DeserializeImage to types from the assembly that defines
        /// Image.
        /// </summary>
        private sealed class ImageSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var imageAssembly = typeof(Image).Assembly;
                // The assembly name must match that assembly's full name exactly, version and key
                // included.
                if (assemblyName == imageAssembly.FullName)
                {
                    var type = imageAssembly.GetType(typeName);
                    // A type is accepted only if it is Image or derives from it; other types from
                    // that assembly fall through to the exception.
                    if (type != null && typeof(Image).IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }
    }
}
