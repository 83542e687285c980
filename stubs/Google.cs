// A small working stand-in for Google's sign-in, calendar client and server. Every sign-in succeeds;
// the account is the folder that GOOGLE_CALENDAR_DATA names: calendarList.json and <calendar id>.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Http;
using Google.Apis.Services;

namespace Google.Apis.Auth.OAuth2
{
    public class ClientSecrets
    {
    }

    public class GoogleClientSecrets
    {
        [JsonPropertyName("installed")]
        public ClientSecrets Secrets { get; set; }

        public static GoogleClientSecrets FromFile(string clientSecretsFilePath)
        {
            return JsonSerializer.Deserialize<GoogleClientSecrets>(File.ReadAllText(clientSecretsFilePath));
        }
    }

    public class UserCredential : IConfigurableHttpClientInitializer
    {
        public void Initialize(ConfigurableHttpClient httpClient)
        {
        }
    }

    public static class GoogleWebAuthorizationBroker
    {
        /// <summary>
        /// Succeeds at once and ignores every argument, unlike the Google library, which asks the
        /// user to sign in and consent in a browser when no token is stored for the user key.
        /// </summary>
        public static Task<UserCredential> AuthorizeAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes, string user, CancellationToken taskCancellationToken)
        {
            return Task.FromResult(new UserCredential());
        }
    }
}

namespace Google.Apis.Calendar.v3
{
    public class CalendarService
    {
        public CalendarService(BaseClientService.Initializer initializer)
        {
        }

        public CalendarListResource CalendarList { get; } = new CalendarListResource();
        public EventsResource Events { get; } = new EventsResource();

        public class Scope
        {
            public const string CalendarReadonly = "https://www.googleapis.com/auth/calendar.readonly";
        }

        internal static T Read<T>(string fileName)
        {
            var path = Path.Combine(Environment.GetEnvironmentVariable("GOOGLE_CALENDAR_DATA"), fileName);
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }

    public class CalendarListResource
    {
        public ListRequest List()
        {
            return new ListRequest();
        }

        public class ListRequest
        {
            public Task<Data.CalendarList> ExecuteAsync()
            {
                return Task.FromResult(CalendarService.Read<Data.CalendarList>("calendarList.json"));
            }
        }
    }

    public class EventsResource
    {
        public ListRequest List(string calendarId)
        {
            return new ListRequest(calendarId);
        }

        public class ListRequest
        {
            private readonly string _calendarId;
            public ListRequest(string calendarId)
            {
                _calendarId = calendarId;
            }

            public DateTime? TimeMin { get; set; }
            public DateTime? TimeMax { get; set; }
            public bool? SingleEvents { get; set; }

            /// <summary>
            /// Reads the calendar's events from a local JSON file rather than calling the Calendar
            /// API, and ignores SingleEvents, so recurring events are not expanded into instances
            /// as the real service does.
            /// </summary>
            public Task<Data.Events> ExecuteAsync()
            {
                var events = CalendarService.Read<Data.Events>(_calendarId + ".json");
                events.Items = events.Items.Where(e => (TimeMax == null || Time(e.Start) < TimeMax) && (TimeMin == null || Time(e.End) > TimeMin)).ToList();
                return Task.FromResult(events);
            }

            private static DateTime Time(EventDateTime eventDateTime)
            {
                return eventDateTime.DateTime ?? DateTime.Parse(eventDateTime.Date, CultureInfo.InvariantCulture);
            }
        }
    }
}

namespace Google.Apis.Calendar.v3.Data
{
    public class CalendarList
    {
        public IList<CalendarListEntry> Items { get; set; }
    }

    public class CalendarListEntry
    {
        public string Id { get; set; }
        public string Summary { get; set; }
        public string BackgroundColor { get; set; }
    }

    public class Events
    {
        public IList<Event> Items { get; set; }
    }

    public class Event
    {
        public string Id { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public EventDateTime Start { get; set; }
        public EventDateTime End { get; set; }
    }

    public class EventDateTime
    {
        public DateTime? DateTime { get; set; }
        public string Date { get; set; }
    }
}
