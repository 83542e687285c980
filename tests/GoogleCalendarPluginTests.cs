/*
 * Tests the plug-in through the host's registries, as the application would use it. xUnit builds
 * the class anew for each test, so the constructor writes a small account into a fresh temporary
 * folder. It then points GOOGLE_CALENDAR_DATA at that folder and loads the plug-in into a new
 * Host, and Dispose deletes the folder afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ClientPlugins.Timelines.GoogleCalendar.Wizard;
using Finkit.ManicTime.Client;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.Plugins.Timelines.Generic.GenericSingleGroup;
using Finkit.ManicTime.Plugins.Timelines;
using Xunit;

namespace ClientPlugins.Timelines.GoogleCalendar.Tests
{
    // GOOGLE_CALENDAR_DATA is process-wide: keep this the only test class.
    public class GoogleCalendarPluginTests : IDisposable
    {
        private const string Name = GoogleCalendarLoaderPlugin.SourceTypeName;
        /// <summary>
        /// Midnight starting the test day; the fixture events sit around its edges.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 14);
        private readonly string _dataDir = Directory.CreateTempSubdirectory().FullName;
        private readonly Host _host = new Host(AppContext.BaseDirectory);

        public GoogleCalendarPluginTests()
        {
            File.WriteAllText(Path.Combine(_dataDir, "calendarList.json"), """
                {"items":[{"id":"work","summary":"Work","backgroundColor":"#4285f4"},{"id":"home","summary":"Home","backgroundColor":"#0b8043"}]}
                """);
            // In the work calendar, release runs across midnight into Day, training is an all-day
            // event on Day, and planning falls on the following day.
            File.WriteAllText(Path.Combine(_dataDir, "work.json"), """
                {"items":[{"id":"release","summary":"Release","location":"Room 3","description":"Overnight","start":{"dateTime":"2026-12-13T22:00:00"},"end":{"dateTime":"2026-12-14T02:00:00"}},
                {"id":"training","start":{"date":"2026-12-14"},"end":{"date":"2026-12-15"}},
                {"id":"planning","start":{"dateTime":"2026-12-15T10:00:00"},"end":{"dateTime":"2026-12-15T11:00:00"}}]}
                """);
            // The home calendar's only event runs across midnight out of Day.
            File.WriteAllText(Path.Combine(_dataDir, "home.json"), """
                {"items":[{"id":"party","start":{"dateTime":"2026-12-14T22:00:00"},"end":{"dateTime":"2026-12-15T01:00:00"}}]}
                """);
            // The Google stub reads this variable on every request, so all later reads go to this
            // test's folder.
            Environment.SetEnvironmentVariable("GOOGLE_CALENDAR_DATA", _dataDir);
            _host.LoadPlugins(typeof(GoogleCalendarLoaderPlugin).Assembly);
        }

        public void Dispose()
        {
            Directory.Delete(_dataDir, true);
        }

        private Timeline AddTimeline(string title)
        {
            var wizard = (AddGoogleCalendarTimelineViewModel)_host.AddTimelineViewModelFactories[Name]();
            wizard.Title = title;
            return wizard.AddTimeline();
        }

        [Fact]
        public void StartRegistersTheSourceAndTimelineTypes()
        {
            Assert.True(_host.SourceTypes.ContainsKey(Name));
            Assert.True(_host.TimelineTypes[GoogleCalendarLoaderPlugin.TimelineTypeName].AllowMultipleInstances);
        }

        [Fact]
        public void WizardMakesATimelineOnlyWithATitle()
        {
            var timeline = Assert.IsType<GoogleCalendarTimeline>(AddTimeline("Work and home"));
            Assert.Equal("Work and home", timeline.DisplayName);
            Assert.False(string.IsNullOrEmpty(timeline.TimelineKey));
            Assert.Null(AddTimeline(""));
        }

        [Fact]
        public void DayViewGivesAGroupPerCalendarClippedToTheDayAndReportsAFailingTimelineOnItsOwn()
        {
            var google = AddTimeline("Calendars");
            // Carries the Google source type name but is a plain Timeline, not a
            // GoogleCalendarTimeline; the test expects its InvalidCastException to arrive in its
            // own callback while the other timeline still loads.
            var other = new Timeline(google.TimelineType, Name, "ManicTime/Generic/Group", t => "Other");
            var loaded = new ConcurrentDictionary<Timeline, Tuple<DayViewLoadResult, Exception>>();
            // Each callback is expected to carry exactly one timeline. The concurrent dictionary
            // allows the callbacks to arrive on different threads.
            _host.DayViewLoaders[Name].BeginLoad(new Dictionary<Timeline, object> { { other, null }, { google, null } }, Day, Day.AddDays(1),
                (results, error) => loaded[results.Keys.Single()] = Tuple.Create(results.Values.Single(), error));
            // Waits up to 30 seconds for both callbacks before asserting.
            Assert.True(SpinWait.SpinUntil(() => loaded.Count == 2, 30000));

            Assert.Null(loaded[other].Item1);
            Assert.IsType<InvalidCastException>(loaded[other].Item2);
            Assert.Null(loaded[google].Item2);
            var activities = loaded[google].Item1.Activities.ToDictionary(a => a.SourceId);
            // planning lies wholly on the next day and is left out; release and party only overlap
            // the day's edges.
            Assert.Equal(new[] { "party", "release", "training" }, activities.Keys.Order());

            var release = (GenericSingleGroupActivity)activities["release"];
            // release runs from 22:00 the day before to 02:00, so it is expected clipped to Day
            // 00:00 through 02:00. Its group colour is 0x4285f4, read from "#4285f4", and as a
            // timed event it is active.
            Assert.Equal(("Work", 0x4285f4, Day, Day.AddHours(2), true), (release.Group.DisplayName, release.Group.Color, release.StartTime, release.EndTime, release.IsActive));
            // The expected name is the summary followed by the location in parentheses, and the
            // description becomes AdditionalData.
            Assert.Equal(("Release (Room 3)", "Overnight"), (release.DisplayName, release.AdditionalData));
            // Both work events share one group object, so groups are expected per calendar, not
            // per event.
            Assert.Same(release.Group, activities["training"].Group);
            var party = activities["party"];
            // party ends at 01:00 after the day, so its end is expected clipped to the next
            // midnight.
            Assert.Equal(("Home", 0x0b8043, Day.AddDays(1)), (party.Group.DisplayName, party.Group.Color, party.EndTime));
            var training = (GenericSingleGroupActivity)activities["training"];
            // The all-day event fills the whole day but is expected to be inactive.
            Assert.Equal((Day, Day.AddDays(1), false), (training.StartTime, training.EndTime, training.IsActive));
        }

        [Fact]
        public void SearchGivesTheTimedEventsOfEveryDayAndTimeline()
        {
            var timelines = new[] { AddTimeline("First"), AddTimeline("Second") };
            // Two timelines over day numbers Day and Day+1; planning on Day+1 is expected, so the
            // end day counts.
            var activities = _host.ActivityFetchers[Name].Enumerate(timelines, DateTimeHelper.AsStartDate(Day), DateTimeHelper.AsStartDate(Day.AddDays(1)), "", false);

            // Each timed event appears once per timeline, and the all-day training event is
            // expected in neither.
            Assert.Equal(new[] { "party", "party", "planning", "planning", "release", "release" }, activities.Select(a => a.SourceId).Order());
        }

        [Fact]
        public void TimelineQueryPutsBoundsInUtc()
        {
            var url = "http://localhost/feeds/default";
            // 09:00 at +02:00 is 07:00Z, and 20:30 at -05:00 is 01:30Z on the next day.
            var query = GoogleCalendarUrlFactory.GetTimelineQuery(url, new DateTimeOffset(2026, 12, 14, 9, 0, 0, TimeSpan.FromHours(2)), new DateTimeOffset(2026, 12, 14, 20, 30, 0, TimeSpan.FromHours(-5)));

            Assert.Equal(url + "?start-min=2026-12-14T07:00:00Z&start-max=2026-12-15T01:30:00Z", query);
            // With neither bound the URL is expected unchanged.
            Assert.Equal(url, GoogleCalendarUrlFactory.GetTimelineQuery(url, null, null));
        }
    }
}
