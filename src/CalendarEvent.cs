/*
 * Holds one calendar entry in a flat shape and builds it from a Google Calendar API event. An
 * event whose start has no time of day is treated as all-day, and its date-only start and end
 * strings are parsed into midnight values.
 */
using System;
using Google.Apis.Calendar.v3.Data;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class CalendarEvent
    {
        public string Id { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public bool IsAllDay { get; set; }

        public static CalendarEvent FromGoogleEvent(Event googleEvent)
        {
            // IsAllDay depends only on Start.DateTime being null, but End is parsed on its own. A
            // date-only value such as yyyy-MM-dd becomes midnight of that day with an unspecified
            // Kind. The parse throws if the Date string is null or badly formed.
            return new CalendarEvent
            {
                Id = googleEvent.Id,
                Summary = googleEvent.Summary,
                Description = googleEvent.Description,
                Location = googleEvent.Location,
                IsAllDay = googleEvent.Start.DateTime == null,
                StartTime = googleEvent.Start.DateTime ?? DateTime.ParseExact(googleEvent.Start.Date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                EndTime = googleEvent.End.DateTime ?? DateTime.ParseExact(googleEvent.End.Date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
            };
        }
    }
}
