/*
 * Works out when a scheduled task should run next, given its frequency text and the time it last
 * ran. The text is parsed into a FrequencyParams object. GetNextRunTime then picks a time of day
 * in minutes: either a single start time, or a start time stepped forward by a fixed interval
 * inside a start–end window that may cross midnight. CalculateNextRunTime combines that time with
 * a day rule (every N days, chosen weekdays, or chosen days of the month). It finally snaps
 * results on a later date back to the window start, and returns DateTime.MaxValue when no run can
 * be scheduled.
 */
using System;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    /// <summary>
    /// Calculate next runtime based on frequecncy
    /// </summary>
    public class NextRunTimeCalc
    {
        /// <summary>
        /// Calculate next runtime
        /// </summary>
        /// <param name="taskFrequency">Task frequecy </param>
        /// <param name="lastRuntime">Last run time</param>
        /// <returns>next run time</returns>
        public static DateTime CalculateNextRunTime(string taskFrequency, DateTime lastRuntime)
        {
            // The day rule (DayFrequency) and time rule (TimeFrequency) used by every branch below
            // come from this parsed object.
            FrequencyParams objFrequencyParams = new FrequencyParams(taskFrequency);

            // Building starts from midnight of the last run's day, and a time-of-day span is added
            // later. If DayFrequency is nonzero and not 1, 2 or 3, no branch changes this value
            // and the method returns lastRuntime.Date.
            DateTime nextRuntime = lastRuntime.Date;
            TimeSpan nextRunTimeSpan = TimeSpan.Zero;

            // A zero in either rule gives DateTime.MaxValue, which the rest of the method and its
            // callers treat as "no next run".
            if (objFrequencyParams.DayFrequency == 0 || objFrequencyParams.TimeFrequency == 0)
            {
                nextRuntime = DateTime.MaxValue;
            }
            else
            {
                // Returns a time of day. In the interval case it can be at or before
                // lastRuntime.TimeOfDay, which means today's window is used up. The daily branch
                // reads that as "move to a later day".
                nextRunTimeSpan = GetNextRunTime(objFrequencyParams, lastRuntime);

                //Calculate the next running day for the task
                //According to the frequency of a task, including:
                //Daily Task | Weekly Task | Monthly Task
                if (objFrequencyParams.DayFrequency == 1)
                {
                    //Daily
                    if (objFrequencyParams.TimeFrequency == 1)
                    {
                        //Occurs once
                        if (lastRuntime.TimeOfDay >= nextRunTimeSpan)
                        {
                            //If this runtime is after the Occurs once time, 
                            //then the next runtime must be next day
                            nextRuntime = nextRuntime.Add(new TimeSpan(objFrequencyParams.Daily.Frequency, 0, 0, 0));
                        }
                    }
                    else
                    {
                        // The window crosses midnight (start minutes greater than end minutes),
                        // and GetNextRunTime left the time at the window start. With
                        // Daily.Frequency 1 this adds zero days, so the candidate is today at the
                        // start time.
                        if (objFrequencyParams.OccursEvery.StartTime > objFrequencyParams.OccursEvery.EndTime && nextRunTimeSpan == new TimeSpan(0, 0, objFrequencyParams.OccursEvery.StartTime, 0))
                        {
                            nextRuntime = nextRuntime.Add(new TimeSpan(objFrequencyParams.Daily.Frequency - 1, 0, 0, 0));
                        }
                        else if (objFrequencyParams.OccursEvery.StartTime == objFrequencyParams.OccursEvery.EndTime)
                        {
                            // When start equals end, GetNextRunTime keeps stepping without an end
                            // limit, so the span can reach 24 hours or more. Taking off one day
                            // brings it back into a time of day before the comparison below.
                            if (nextRunTimeSpan >= new TimeSpan(1, 0, 0, 0))
                            {
                                nextRunTimeSpan = nextRunTimeSpan.Add(new TimeSpan(-1, 0, 0, 0));
                            }

                            if (lastRuntime.TimeOfDay >= nextRunTimeSpan)
                            {
                                nextRuntime = nextRuntime.Add(new TimeSpan(objFrequencyParams.Daily.Frequency, 0, 0, 0));
                            }
                            else
                            {
                                // don't need to add any DayFrequency.
                            }
                        }
                        else if (lastRuntime.TimeOfDay >= nextRunTimeSpan)
                        {
                            // The window is used up for today, so the run moves Daily.Frequency
                            // days ahead. Example: window 08:00–17:00 every hour with last run
                            // 17:10. The span comes back as 17:00, 17:10 >= 17:00, so this adds N
                            // days, and the adjustment near the end then moves the time to 08:00.
                            nextRuntime = nextRuntime.Add(new TimeSpan(objFrequencyParams.Daily.Frequency, 0, 0, 0));
                        }
                        else
                        {
                            // don't need to add any DayFrequency.
                        }
                    }

                    // Puts the chosen time of day on the chosen date. Example: once at 540
                    // minutes, every 2 days, last run Monday 10:00 gives Wednesday 09:00.
                    nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                }
                else if (objFrequencyParams.DayFrequency == 2)
                {
                    int dayOfWeek;
                    //Weekly
                    int dailyNumber = Convert.ToInt32(objFrequencyParams.Weekly.ToString());
                    // An empty weekday mask means no day can ever match, so no run is scheduled.
                    if (dailyNumber == 0)
                    {
                        nextRuntime = DateTime.MaxValue;
                    }
                    else if (objFrequencyParams.TimeFrequency == 1)
                    {
                        //Occurs once
                        nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                        // Tries at most seven consecutive days. It stops at the first day whose
                        // bit is set and whose candidate time is strictly later than lastRuntime.
                        for (var i = 0; i < 7; i++)
                        {
                            // Each weekday maps to a bit: Sunday 1, Monday 2, through Saturday 64.
                            // For example, a mask of 34 selects Monday and Friday.
                            dayOfWeek = (int)Math.Pow(2, (int)nextRuntime.DayOfWeek);
                            if ((dailyNumber & dayOfWeek) == dayOfWeek)
                            {
                                //Day of the week hitted
                                if (nextRuntime <= lastRuntime)
                                {
                                    //Not hit
                                    nextRuntime = nextRuntime.AddDays(1);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                nextRuntime = nextRuntime.AddDays(1);
                            }
                        }
                    }
                    else
                    {
                        // This is the same crossing-midnight, still-at-start case as in the daily
                        // branch, but the date is decided by the weekday search below rather than
                        // by a day count.
                        if (objFrequencyParams.OccursEvery.StartTime > objFrequencyParams.OccursEvery.EndTime && nextRunTimeSpan == new TimeSpan(0, 0, objFrequencyParams.OccursEvery.StartTime, 0))
                        {
                            if (lastRuntime.TimeOfDay >= nextRunTimeSpan)
                            {
                                // When the last run was at or after the start time, the candidate
                                // goes on the previous day at the start time. The weekday search
                                // then steps forward from there.
                                nextRuntime = nextRuntime.Add(nextRunTimeSpan).Add(new TimeSpan(-1, 0, 0, 0));
                            }
                            else
                            {
                                nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                            }
                        }
                        else
                        {
                            nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                        }

                        //Get day of week that plus nextRunTime
                        if (objFrequencyParams.OccursEvery.StartTime <= objFrequencyParams.OccursEvery.EndTime || ((objFrequencyParams.OccursEvery.StartTime > objFrequencyParams.OccursEvery.EndTime) && (!(nextRuntime.TimeOfDay < new TimeSpan(0, 0, objFrequencyParams.OccursEvery.EndTime, 0)) || !(nextRuntime.TimeOfDay < new TimeSpan(0, 0, objFrequencyParams.OccursEvery.EndTime, 0)))))
                        {
                            // This search runs unless the window crosses midnight and the
                            // candidate falls before the end time, that is, in the after-midnight
                            // part of the window. In that case the candidate is kept as it is.
                            for (var i = 0; i < 7; i++)
                            {
                                dayOfWeek = (int)Math.Pow(2, (int)nextRuntime.DayOfWeek);
                                if ((dailyNumber & dayOfWeek) == dayOfWeek)
                                {
                                    //Day of the week hitted
                                    if (nextRuntime <= lastRuntime)
                                    {
                                        //Not hit
                                        nextRuntime = nextRuntime.AddDays(1);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    nextRuntime = nextRuntime.AddDays(1);
                                }
                            }
                        }
                    }
                }
                else if (objFrequencyParams.DayFrequency == 3)
                {
                    int dayOfMonth;
                    //Monthly
                    int monthNumber = Convert.ToInt32(objFrequencyParams.Monthly.ToString());
                    // An empty day-of-month mask, like an empty weekday mask, leads to no
                    // scheduled run.
                    if (monthNumber == 0)
                    {
                        nextRuntime = DateTime.MaxValue;
                    }
                    else if (objFrequencyParams.TimeFrequency == 1)
                    {
                        //Occurs once
                        nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                        // The month is tracked so the loop counter can be reset at each month
                        // boundary (see below). That lets the search carry on into later months
                        // until a day matches.
                        var currentMonth = nextRuntime.Month;
                        for (var i = 0; i < 31; i++)
                        {
                            // Day d maps to bit d-1: day 1 is 1, day 3 is 4, day 31 is 2^30. This
                            // always fits in an int.
                            dayOfMonth = (int)Math.Pow(2, nextRuntime.Day - 1);
                            if ((monthNumber & dayOfMonth) == dayOfMonth)
                            {
                                //Day of the month hitted
                                if (nextRuntime <= lastRuntime)
                                {
                                    //Not hit
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // With the DayLast flag, the last calendar day of the month
                                // matches even when its own bit is not set. This covers months
                                // shorter than the highest selected day.
                                if (IsLastDayOfMonth(nextRuntime) && objFrequencyParams.Monthly.DayLast)
                                {
                                    if (nextRuntime > lastRuntime)
                                    {
                                        break;
                                    }
                                }
                            }

                            nextRuntime = nextRuntime.AddDays(1);
                            if (currentMonth != nextRuntime.Month)
                            {
                                // Setting the counter back to zero when the date crosses into a
                                // new month means the 31-step limit does not end the search.
                                i = 0;
                                currentMonth = nextRuntime.Month;
                            }
                        }
                    }
                    else
                    {
                        // Same crossing-midnight handling as in the weekly branch, before the
                        // day-of-month search.
                        if (objFrequencyParams.OccursEvery.StartTime > objFrequencyParams.OccursEvery.EndTime && nextRunTimeSpan == new TimeSpan(0, 0, objFrequencyParams.OccursEvery.StartTime, 0))
                        {
                            if (lastRuntime.TimeOfDay >= nextRunTimeSpan)
                            {
                                nextRuntime = nextRuntime.Add(nextRunTimeSpan).Add(new TimeSpan(-1, 0, 0, 0));
                            }
                            else
                            {
                                nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                            }
                        }
                        else
                        {
                            nextRuntime = nextRuntime.Add(nextRunTimeSpan);
                        }

                        //Get day of week that plus nextRunTime
                        if (objFrequencyParams.OccursEvery.StartTime <= objFrequencyParams.OccursEvery.EndTime || ((objFrequencyParams.OccursEvery.StartTime > objFrequencyParams.OccursEvery.EndTime) && (!(nextRuntime.TimeOfDay < new TimeSpan(0, 0, objFrequencyParams.OccursEvery.EndTime, 0)) || !(nextRuntime.TimeOfDay < new TimeSpan(0, 0, objFrequencyParams.OccursEvery.EndTime, 0)))))
                        {
                            // Same month tracking as in the single-time monthly search above. The
                            // counter resets each time the month changes.
                            var currentMonth = nextRuntime.Month;
                            for (var i = 0; i < 31; i++)
                            {
                                dayOfMonth = (int)Math.Pow(2, nextRuntime.Day - 1);
                                if ((monthNumber & dayOfMonth) == dayOfMonth)
                                {
                                    //Day of the month hitted
                                    if (nextRuntime <= lastRuntime)
                                    {
                                        //Not hit
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    if (IsLastDayOfMonth(nextRuntime) && objFrequencyParams.Monthly.DayLast)
                                    {
                                        if (nextRuntime > lastRuntime)
                                        {
                                            break;
                                        }
                                    }
                                }

                                nextRuntime = nextRuntime.AddDays(1);
                                if (currentMonth != nextRuntime.Month)
                                {
                                    i = 0;
                                    currentMonth = nextRuntime.Month;
                                }
                            }
                        }
                    }
                }

                // Applies only to interval schedules whose result lands on a later date than the
                // last run. In that case the interval stepping from the last run no longer
                // applies, and the run should begin the new day's window.
                if (objFrequencyParams.TimeFrequency == 2 && nextRuntime != DateTime.MaxValue && lastRuntime.Date < nextRuntime.Date)
                {
                    //If frequecy is occour relative and next runtime is on next day,
                    //next runtime should be occur relative start time
                    if (objFrequencyParams.OccursEvery.EndTime >= objFrequencyParams.OccursEvery.StartTime)
                    {
                        // For a window that does not cross midnight, a later day always starts at
                        // the window start time.
                        nextRuntime = nextRuntime.Date.Add(new TimeSpan(0, 0, objFrequencyParams.OccursEvery.StartTime, 0));
                    }
                    else if (nextRuntime.TimeOfDay > new TimeSpan(0, 0, objFrequencyParams.OccursEvery.EndTime, 0))
                    {
                        // For a window that crosses midnight, a time past the end minutes lies in
                        // the evening part, so it is moved to the start. Times before the end stay
                        // where they are, in the after-midnight tail.
                        nextRuntime = nextRuntime.Date.Add(new TimeSpan(0, 0, objFrequencyParams.OccursEvery.StartTime, 0));
                    }
                    else
                    {
                        //don t need to next day aa time start at 12 
                    }
                }
            }

            // The result is either DateTime.MaxValue, when nothing can be scheduled, or a concrete
            // date and time.
            return nextRuntime;
        }

        /// <summary>
        /// Returns a time of day built from minute values in FrequencyParams. For single-time
        /// schedules this is the start time. For interval schedules it is the first step later than
        /// the last run's time of day, or the last in-window step when none is later.
        /// </summary>
        private static TimeSpan GetNextRunTime(FrequencyParams frequency, DateTime lastRuntime)
        {
            TimeSpan nextRunTime = TimeSpan.Zero;
            if (frequency.TimeFrequency == 1)
            {
                //Occurs once
                nextRunTime = new TimeSpan(0, 0, frequency.OccursOnce.StartTime, 0);
            }
            else if (frequency.TimeFrequency == 2)
            {
                //Occurs every so much,
                //The solution here is to add the same timeframe to starttime.
                //until reach the end time or > lastruntime
                nextRunTime = new TimeSpan(0, 0, frequency.OccursEvery.StartTime, 0);
                // This three-argument constructor takes hours, minutes and seconds, so EndTime is
                // read as minutes, the same as StartTime.
                TimeSpan endTimeSpan = new TimeSpan(0, frequency.OccursEvery.EndTime, 0);
                // When start equals end, stepping below ignores the end time entirely.
                var isSameStarEndTime = frequency.OccursEvery.StartTime == frequency.OccursEvery.EndTime;
                TimeSpan everyTimeSpan = new TimeSpan();
                // Units 0 means the interval is in hours and 1 means minutes. Any other value
                // leaves the interval at zero.
                switch (frequency.OccursEvery.Units)
                {
                    case 0:
                        everyTimeSpan = new TimeSpan(frequency.OccursEvery.Frequency, 0, 0);
                        break;
                    case 1:
                        everyTimeSpan = new TimeSpan(0, frequency.OccursEvery.Frequency, 0);
                        break;
                }

                // This block handles a window that crosses midnight. For example, start 1320
                // (22:00) and end 120 (02:00).
                if (frequency.OccursEvery.StartTime > frequency.OccursEvery.EndTime)
                {
                    // A last run before noon is treated as being in the after-midnight part of the
                    // window.
                    if (lastRuntime.TimeOfDay < new TimeSpan(12, 0, 0))
                    {
                        // Requires the next step after the last run to still fall before the end
                        // time. Example: every 30 minutes, last run 00:45. 01:15 < 02:00, so
                        // stepping from midnight gives 00:30, then 01:00, then stops at 01:00.
                        if (nextRunTime < (lastRuntime.TimeOfDay.Add(new TimeSpan(1, 0, 0, 0))) && (lastRuntime.TimeOfDay.Add(everyTimeSpan) < endTimeSpan))
                        {
                            var leftTimeSpan = TimeSpan.Zero;
                            while (leftTimeSpan <= lastRuntime.TimeOfDay)
                            {
                                leftTimeSpan = leftTimeSpan.Add(everyTimeSpan);
                            }

                            nextRunTime = leftTimeSpan;
                        }
                    }
                    else if (nextRunTime < lastRuntime.TimeOfDay)
                    {
                        // For an evening last run, the end is compared one day later. Example:
                        // start 22:00, every 30 minutes, last run 23:10. 23:40 < 26:00, so the
                        // steps go 22:30, 23:00, 23:30.
                        if (lastRuntime.TimeOfDay.Add(everyTimeSpan) < endTimeSpan.Add(new TimeSpan(1, 0, 0, 0)))
                        {
                            while (nextRunTime <= lastRuntime.TimeOfDay)
                            {
                                nextRunTime = nextRunTime.Add(everyTimeSpan);
                            }
                        }
                    }
                    else
                    {
                        // don't need to change next run time.
                    }
                }

                // General stepping loop. It exits once the time passes the last run, or breaks
                // early when the next step would leave the window.
                while (nextRunTime <= lastRuntime.TimeOfDay)
                {
                    if (isSameStarEndTime)
                    {
                        nextRunTime = nextRunTime.Add(everyTimeSpan);
                    }
                    else if (nextRunTime.Add(everyTimeSpan) > endTimeSpan)
                    {
                        // For a normal window, or one past the end plus a day, the loop stops at
                        // the last in-window step. That value is still at or before lastRuntime,
                        // which signals the caller to move to another day.
                        if (frequency.OccursEvery.StartTime < frequency.OccursEvery.EndTime || nextRunTime.Add(everyTimeSpan) > endTimeSpan.Add(new TimeSpan(1, 0, 0, 0)))
                        {
                            break; // Next runtime to be plus one day
                        }
                        else
                        {
                            nextRunTime = nextRunTime.Add(everyTimeSpan);
                        }
                    }
                    else
                    {
                        nextRunTime = nextRunTime.Add(everyTimeSpan);
                    }
                }
            }

            return nextRunTime;
        }

        /// <summary>
        /// Compares the day with the month's length, so 29 February counts as the last day in a
        /// leap year and 28 February does in other years.
        /// </summary>
        private static bool IsLastDayOfMonth(DateTime date)
        {
            return date.Day == DateTime.DaysInMonth(date.Year, date.Month);
        }
    }
}
