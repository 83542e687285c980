/*
 * Runs the plug-in from the command line. A Host over the app directory loads the plug-in
 * assembly, and the registered add-timeline wizard makes a timeline titled by the first argument.
 * The day-view loader then shows the day named by the second argument, and the activity fetcher
 * searches from that day to an optional third. The day-view load reports through a callback, so
 * Main blocks on an event before searching, which keeps the two outputs in order. Returns 1 when
 * no title is given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using ClientPlugins.Timelines.GoogleCalendar.Wizard;
using Finkit.ManicTime.Client;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.GoogleCalendar.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host(AppContext.BaseDirectory);
            host.LoadPlugins(typeof(GoogleCalendarLoaderPlugin).Assembly);

            // The factory table is keyed by source type name and yields object, so this cast
            // relies on the plug-in having registered this wizard type.
            var wizard = (AddGoogleCalendarTimelineViewModel)host.AddTimelineViewModelFactories[GoogleCalendarLoaderPlugin.SourceTypeName]();
            // With no arguments Title stays null, AddTimeline returns null and Main exits with 1
            // before any date is read.
            wizard.Title = args.Length > 0 ? args[0] : null;
            var timeline = wizard.AddTimeline();
            if (timeline == null)
            {
                Console.WriteLine("No timeline was made: it needs a title.");
                return 1;
            }

            // Invariant culture makes a date such as 2026-12-14 parse the same under any machine
            // locale.
            var day = DateTime.Parse(args[1], CultureInfo.InvariantCulture);
            // Without a third argument the search covers just the one day.
            var lastDay = args.Length > 2 ? DateTime.Parse(args[2], CultureInfo.InvariantCulture) : day;

            Console.WriteLine("{0}, {1:yyyy-MM-dd}:", timeline.DisplayName, day);
            using (var loaded = new ManualResetEventSlim())
            {
                host.DayViewLoaders[timeline.TypeName].BeginLoad(new Dictionary<Timeline, object> { { timeline, null } }, day, day.AddDays(1), (results, error) =>
                {
                    if (error != null)
                        Console.WriteLine("Error: {0}", error.GetBaseException().Message);
                    else
                        Print(results[timeline].Activities);
                    loaded.Set();
                });
                // Blocks until the callback has run, so the day's activities print before the
                // Search heading.
                loaded.Wait();
            }

            Console.WriteLine("Search:");
            // The fetcher takes day numbers: AsStartDate counts whole days since 0001-01-01, so
            // every time on one day gives the same number.
            Print(host.ActivityFetchers[timeline.TypeName].Enumerate(new[] { timeline }, DateTimeHelper.AsStartDate(day), DateTimeHelper.AsStartDate(lastDay), null, false));
            return 0;
        }

        private static void Print(IEnumerable<Activity> activities)
        {
            foreach (var activity in activities)
            {
                // Color prints as six hex digits, so 0x4285f4 shows as 4285f4.
                Console.WriteLine("  {0:yyyy-MM-dd HH:mm} - {1:yyyy-MM-dd HH:mm}  {2}  [{3} #{4:x6}]  {5}", activity.StartTime, activity.EndTime, activity.DisplayName, activity.Group.DisplayName, activity.Group.Color, activity.AdditionalData);
            }
        }
    }
}
