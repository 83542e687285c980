/*
 * Turns Google Calendar data into timeline activities. It fetches a timeline's calendars over a
 * time range, makes one group per calendar and one activity per kept event, and clips timed events
 * to the range. Callers pass factories so that the objects they get belong to their own timeline.
 * The service call is waited on synchronously.
 */
using System;
using System.Linq;
using Embedded;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.Core.Activities;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Groups;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarImporter
    {
        private readonly GoogleCalendarService _googleCalendarService;
        public GoogleCalendarImporter(GoogleCalendarService googleCalendarService)
        {
            _googleCalendarService = googleCalendarService;
        }

        public Activity[] GetEvents(string timelineKey, Func<Group> createGroup, Func<Activity> createActivity, DateTime from, DateTime to)
        {
            // .Result blocks the calling thread until the service task ends; a failed task
            // surfaces as an AggregateException.
            var events = _googleCalendarService.GetEvents(timelineKey, from, to).Result;
            return events.SelectMany(cg =>
            {
                var group = createGroup();
                group.DisplayName = cg.Title;
                group.Color = cg.Color;
                group.SourceId = cg.Id;

                // Timed events are always kept. An all-day event is kept only when its start date
                // is on or before the start date of from and its end date is not before the start
                // date of to, so it must span the requested days.
                return cg.CalendarEvents.Where(e => !e.IsAllDay || (DateTimeHelper.FromUnshiftedDateTime(e.StartTime) <= DateTimeHelper.AsStartDate(from) && !(DateTimeHelper.FromUnshiftedDateTime(e.EndTime) < DateTimeHelper.AsStartDate(to)))).Select(e =>
                {
                    var activity = createActivity();
                    activity.SourceId = e.Id;
                    // A location, when present, is appended in parentheses: summary Standup with
                    // location Room 4 gives "Standup (Room 4)".
                    activity.DisplayName = e.Summary + (!string.IsNullOrEmpty(e.Location) ? " (" + e.Location + ")" : "");

                    activity.Group = group;
                    activity.AdditionalData = e.Description;

                    if (e.IsAllDay)
                    {
                        // An all-day event fills the whole requested range. It is marked inactive
                        // when the activity type allows this, so it can be told apart from timed
                        // entries.
                        activity.StartTime = from;
                        activity.EndTime = to;

                        if (activity is ICanSetIsActive)
                            ((ICanSetIsActive)activity).SetIsActive(false);
                    }
                    else
                    {
                        // Clips the event to the range: an event from 08:00 to 10:00 with from at
                        // 09:00 and to at 18:00 becomes 09:00 to 10:00.
                        activity.StartTime = from > e.StartTime ? from : e.StartTime;
                        activity.EndTime = to < e.EndTime ? to : e.EndTime;

                        if (activity is ICanSetIsActive)
                            ((ICanSetIsActive)activity).SetIsActive(true);
                    }

                    return activity;
                });
            }).ToArray();
        }
    }
}
