/*
 * Loads Google Calendar events for the day view on a background work item and reports them through
 * a callback, one timeline at a time. Each timeline's activities come from the importer, with
 * groups and activities created by that timeline's entity factory. They are wrapped in a load
 * result with an empty folder list. When one timeline fails, only that timeline is reported, with
 * a null result and the exception, and the loop goes on to the rest.
 */
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Folders;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarDayViewLoader : IDayViewLoader
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly GoogleCalendarImporter _googleCalendarImporter;
        public GoogleCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory, GoogleCalendarImporter googleCalendarImporter)
        {
            _timelineEntityFactory = timelineEntityFactory;
            _googleCalendarImporter = googleCalendarImporter;
        }

        /// <summary>
        /// Returns at once. onLoadComplete runs on the worker thread, once per timeline rather than
        /// once for the whole set.
        /// </summary>
        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            ThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    foreach (var timeline in timelinesWithTimestamps.Keys)
                    {
                        try
                        {
                            // A single-entry dictionary keeps the callback's shape while handing
                            // over each timeline as soon as it is ready.
                            onLoadComplete.Invoke(new[] { timeline }.ToDictionary(t => t, t => new DayViewLoadResult(_googleCalendarImporter.GetEvents(
                                ((GoogleCalendarTimeline)t).TimelineKey,
                                createGroup: () => _timelineEntityFactory.Create<Group>(timeline),
                                createActivity: () => _timelineEntityFactory.Create<Activity>(timeline),
                                from: fromLocalTime,
                                to: toLocalTime), new Folder[0], null)), null);
                        }
                        catch (Exception ex)
                        {
                            onLoadComplete(new[] { timeline }.ToDictionary(t => t, t => (DayViewLoadResult)null), ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches what the per-timeline handler lets through, such as an exception
                    // thrown by the callback inside that handler. It then reports null results for
                    // every timeline, including those already delivered.
                    onLoadComplete(timelinesWithTimestamps.Keys.ToDictionary(t => t, t => (DayViewLoadResult)null), ex);
                }
            });
        }
    }
}
