/*
 * Holds a calendar's name, integer color and address as a serializable record, and builds a query
 * address from a base url. The address gets optional start-min and start-max bounds, each
 * converted to UTC and written in XML date-time form.
 */
using System;
using System.Linq;
using System.Text;
using Oblatix.ManicTime.Shared;
using System.Collections.Specialized;
using System.Xml;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    [Serializable]
    public class GoogleCalendar
    {
        public string Name
        {
            get;
            set;
        }

        public int Color
        {
            get;
            set;
        }

        public string URL
        {
            get;
            set;
        }
    }

    public static class GoogleCalendarUrlFactory
    {
        /// <summary>
        /// Either bound may be null, and with both null the url is returned unchanged.
        /// </summary>
        public static string GetTimelineQuery(string url, DateTimeOffset? fromTime, DateTimeOffset? toTime)
        {
            var builder = new StringBuilder(url);
            var queryParameters = new NameValueCollection();

            if (fromTime.HasValue)
                queryParameters.Add("start-min", XmlConvert.ToString(fromTime.Value.UtcDateTime, XmlDateTimeSerializationMode.Utc));
            if (toTime.HasValue)
                queryParameters.Add("start-max", XmlConvert.ToString(toTime.Value.UtcDateTime, XmlDateTimeSerializationMode.Utc));

            if (queryParameters.Count > 0)
                builder.AppendFormat("?{0}", String.Join("&", queryParameters.AllKeys.Select(k => String.Format("{0}={1}", k, queryParameters[k])).ToArray()));

            return builder.ToString();
        }
    }
}
