/*
 * Carries one calendar's id, title, numeric color and events; the importer turns each into a
 * group.
 */
namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class CalendarGroup
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int Color { get; set; }
        public CalendarEvent[] CalendarEvents { get; set; }
    }
}
