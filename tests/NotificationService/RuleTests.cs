using System;
using System.Collections.Generic;
using Xunit;
using ZalsaRen.PM.DJango.OnPremiseNotificationService;

namespace Tests.NotificationService
{
    /// <summary>The schedule rules of 009: the 40-character LDNFrequency (FrequencyParams) and the next run time (NextRunTimeCalc).</summary>
    public class RuleTests
    {
        /// <summary>A schedule as LDNFrequency holds it: day mode (1 daily, 2 weekly, 3 monthly), time mode (1 once, 2 repeat),
        /// every N days, weekday bits (Sunday 1), month-day bits (1st 1, last day 2^30), period, once at (minutes),
        /// repeat every, units (0 hours, 1 minutes), window start and end (minutes).</summary>
        static string Schedule(int day, int time, int everyNDays = 1, int weekdays = 0, int monthDays = 0, int onceAt = 0, int every = 0, int units = 0, int start = 0, int end = 0)
            => $"{day}{time}{everyNDays:000}{weekdays:000}{monthDays:0000000000}00{onceAt:00000}{every:0000}{units}{start:00000}{end:00000}";

        static object[] Case(string schedule, string lastRun, string nextRun)
            => new object[] { schedule, DateTime.Parse(lastRun), nextRun == null ? DateTime.MaxValue : DateTime.Parse(nextRun) };

        public static IEnumerable<object[]> Schedules => new[]
        {
            Case(Schedule(1, 1, onceAt: 570), "2024-03-04 08:00", "2024-03-04 09:30"),                                       // daily at 9:30, later today
            Case(Schedule(1, 1, everyNDays: 3, onceAt: 570), "2024-03-04 10:00", "2024-03-07 09:30"),                        // every 3 days, done today
            Case(Schedule(1, 2, every: 2, start: 480, end: 1080), "2024-03-04 09:15", "2024-03-04 10:00"),                   // every 2 hours 8:00-18:00
            Case(Schedule(1, 2, every: 15, units: 1, start: 480, end: 1080), "2024-03-04 09:20", "2024-03-04 09:30"),        // every 15 minutes
            Case(Schedule(1, 2, every: 2, start: 480, end: 1080), "2024-03-04 18:30", "2024-03-05 08:00"),                   // window over: next day's start
            Case(Schedule(1, 2, every: 1, start: 1320, end: 120), "2024-03-04 23:10", "2024-03-05 00:00"),                   // 22:00-2:00 window, evening
            Case(Schedule(1, 2, every: 1, start: 1320, end: 120), "2024-03-04 00:30", "2024-03-04 01:00"),                   // same window, after midnight
            Case(Schedule(1, 2, every: 1, start: 1320, end: 120), "2024-03-04 03:00", "2024-03-04 22:00"),                   // same window, over until evening
            Case(Schedule(2, 1, weekdays: 34, onceAt: 570), "2024-03-04 10:00", "2024-03-08 09:30"),                         // Monday and Friday
            Case(Schedule(2, 2, weekdays: 10, every: 1, start: 540, end: 1020), "2024-03-04 17:30", "2024-03-06 09:00"),     // Monday and Wednesday, 9:00-17:00
            Case(Schedule(3, 1, monthDays: 16385, onceAt: 540), "2024-03-10 12:00", "2024-03-15 09:00"),                     // the 1st and the 15th
            Case(Schedule(3, 1, monthDays: 16385, onceAt: 540), "2024-03-20 12:00", "2024-04-01 09:00"),                     // the same, into the next month
            Case(Schedule(3, 1, monthDays: 1 << 30, onceAt: 540), "2024-02-10 12:00", "2024-02-29 09:00"),                   // the last day of the month
            Case(Schedule(3, 2, monthDays: 16385, every: 1, start: 540, end: 1020), "2024-03-15 17:30", "2024-04-01 09:00"), // the 1st and the 15th, 9:00-17:00
            Case(Schedule(0, 1, onceAt: 540), "2024-03-04 10:00", null),                                                     // no day mode: never
            Case(Schedule(2, 1, onceAt: 540), "2024-03-04 10:00", null),                                                     // weekly without days: never
            Case(Schedule(3, 1, onceAt: 540), "2024-03-04 10:00", null),                                                     // monthly without days: never
            Case("", "2024-03-04 10:00", "2024-03-05 00:00"),                                                                // unreadable: daily at midnight
        };

        [Theory]
        [MemberData(nameof(Schedules))]
        public void NextRunTimeFollowsTheSchedule(string schedule, DateTime lastRun, DateTime nextRun)
        {
            Assert.Equal(nextRun, NextRunTimeCalc.CalculateNextRunTime(schedule, lastRun));
        }

        [Theory]
        [InlineData("2200101000000000000100000000100054001020", "2200101000000000000100000000100054001020")]
        [InlineData("", "1100100000000000000000000000000000000000")]
        public void FrequencyReadsBackAsTheTextItWasReadFrom(string frequency, string text)
        {
            Assert.Equal(text, new FrequencyParams(frequency).ToString());
        }
    }
}
