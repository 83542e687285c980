/*
 * Backs the add-timeline wizard. The caller sets Title, then AddTimeline asks the timeline factory
 * for a timeline of the plug-in's type, names it after Title and gives it a new key. With a null
 * or empty Title it returns null and creates nothing.
 */
using System;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.GoogleCalendar.Wizard
{
    public class AddGoogleCalendarTimelineViewModel
    {
        private readonly ITimelineFactory _timelineFactory;
        public AddGoogleCalendarTimelineViewModel(ITimelineFactory timelineFactory)
        {
            _timelineFactory = timelineFactory;
        }

        public string Title { get; set; }

        public Timeline AddTimeline()
        {
            if (string.IsNullOrEmpty(Title))
                return null;

            // The cast holds only if the factory registered under TimelineTypeName builds
            // GoogleCalendarTimeline objects.
            var timeline = (GoogleCalendarTimeline)_timelineFactory.Create(GoogleCalendarLoaderPlugin.TimelineTypeName);
            timeline.DisplayName = Title;
            timeline.TimelineKey = Guid.NewGuid().ToString();
            return timeline;
        }
    }
}
