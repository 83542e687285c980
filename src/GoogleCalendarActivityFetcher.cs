/*
 * Answers activity searches over Google Calendar timelines by asking the importer for each
 * timeline's events across a day range and joining the results into one sequence. Groups and
 * activities are created through the entity factory for the timeline they belong to.
 */
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarActivityFetcher : IActivityFetcher
    {
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly GoogleCalendarImporter _googleCalendarImporter;
        public GoogleCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory, GoogleCalendarImporter googleCalendarImporter)
        {
            _timelineEntityFactory = timelineEntityFactory;
            _googleCalendarImporter = googleCalendarImporter;
        }

        /// <summary>
        /// Every timeline must be a GoogleCalendarTimeline, or the cast throws. SelectMany is
        /// deferred, so the importer runs only when the result is enumerated. The upper bound is
        /// the start of endDate + 1, which makes endDate inclusive.
        /// </summary>
        public IEnumerable<Activity> Enumerate(Timeline[] timelines, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            return timelines.SelectMany(timeline => _googleCalendarImporter.GetEvents(
                    ((GoogleCalendarTimeline)timeline).TimelineKey,
                    createGroup: () => _timelineEntityFactory.Create<Group>(timeline),
                    createActivity: () => _timelineEntityFactory.Create<Activity>(timeline),
                    from: DateTimeHelper.AsStartDateTime(startDate),
                    to: DateTimeHelper.AsStartDateTime(endDate + 1)));
        }
    }
}
