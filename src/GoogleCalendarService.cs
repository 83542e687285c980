/*
 * Fetches every calendar of a Google account together with its events between two times, giving
 * one CalendarGroup per calendar. It first signs in with the client secret file from the content
 * directory, then lists the calendars. Their event lists are then requested concurrently, and the
 * requests are joined in list order.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientPlugins.Timelines.GoogleCalendar;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Services;

namespace Embedded
{
    public class GoogleCalendarService
    {
        private readonly string _contentDir;
        public GoogleCalendarService(string contentDir)
        {
            _contentDir = contentDir;
        }

        public async Task<CalendarGroup[]> GetEvents(string timelineKey, DateTime from, DateTime to)
        {
            // timelineKey is the user key under which the Google library stores the token, so
            // timelines with different keys keep separate sign-ins; only read access is requested.
            var credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                GoogleClientSecrets.FromFile(Path.Combine(_contentDir, "client_secret.json")).Secrets,
                new[] { CalendarService.Scope.CalendarReadonly },
                timelineKey,
                CancellationToken.None);
            var service = new CalendarService(new BaseClientService.Initializer { HttpClientInitializer = credential });

            var calendars = await service.CalendarList.List().ExecuteAsync();
            // Task.WhenAll returns groups in calendar-list order whatever order the requests
            // finish in, and one failed request faults the whole result.
            return await Task.WhenAll(calendars.Items.Select(async calendar =>
            {
                var request = service.Events.List(calendar.Id);
                // Google matches events that end after TimeMin and start before TimeMax, so events
                // crossing either bound come back whole.
                request.TimeMin = from;
                request.TimeMax = to;
                request.SingleEvents = true;
                var events = await request.ExecuteAsync();

                return new CalendarGroup
                {
                    Id = calendar.Id,
                    Title = calendar.Summary,
                    Color = Convert.ToInt32(calendar.BackgroundColor.Substring(1), 16),
                    CalendarEvents = events.Items.Select(CalendarEvent.FromGoogleEvent).ToArray(),
                };
            }));
        }
    }
}
