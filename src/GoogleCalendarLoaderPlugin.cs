/*
 * Registers the Google Calendar timeline with the host when the plugin is constructed. It creates
 * one calendar service rooted at the plugin's content directory and registers it and the importer
 * as services. The day-view loader and the activity fetcher built afterwards receive them. It then
 * registers the timeline type and its timeline and entity factories, the day-view loader, the
 * add-timeline view model and the source type with its help topic, icon and description.
 */
using ClientPlugins.Timelines.GoogleCalendar.Wizard;
using Embedded;
using Finkit.ManicTime.Client.ActivityTimelines;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.ObjectBuilding;
using Finkit.ManicTime.Common.ServiceProviders.Manager;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Shared.Ioc;
using Finkit.ManicTime.Common.Plugins.Timelines.Generic.GenericSingleGroup;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    [Plugin]
    public class GoogleCalendarLoaderPlugin
    {
        /// <summary>
        /// The source and timeline types share one identifier, and the registries key the loader,
        /// fetcher and factories on these strings.
        /// </summary>
        public const string SourceTypeName = "ManicTime/GoogleCalendar";
        public const string TimelineTypeName = "ManicTime/GoogleCalendar";
        private const string TranslationKeyGoogleCalendar = "GoogleCalendar";

        public GoogleCalendarLoaderPlugin(
			IServiceLocator serviceLocator,
			ITranslator translator,
            ITimelineTypeRegistry timelineTypeRegistry,
            ISourceTypeRegistry sourceTypeRegistry,
            IObjectBuilder objectBuilder,
            IPluginContextReader pluginContextReader,
            IServiceRegistry serviceRegistry)
		{
            var context = pluginContextReader.Get("ManicTime.Timeline.GoogleCalendar");

            // The service is registered before the Build calls below because the loader and
            // fetcher take the importer, which needs this service.
            var googleCalendarService = new GoogleCalendarService(context.ContentDir);
            serviceRegistry.RegisterInstance(googleCalendarService);
            serviceRegistry.RegisterInstance<GoogleCalendarImporter>();

            var googleCalendarDayViewLoader = objectBuilder.Build<GoogleCalendarDayViewLoader>();

            // Allowing several instances lets a user add more than one Google Calendar timeline,
            // each with its own TimelineKey for the importer.
            var timelineType = new TimelineType(TimelineTypeName, () => translator.GetTranslation(TranslationKeyGoogleCalendar)).WithAllowMultipleInstances(true);
            timelineTypeRegistry.RegisterTimeline(timelineType);
            // Each new timeline uses the generic group type name and takes its default display
            // name from the timeline type's translation.
            timelineTypeRegistry.RegisterTimelineFactory(TimelineTypeName, () => new GoogleCalendarTimeline(timelineType, TimelineTypeName, "ManicTime/Generic/Group", t => t.TimelineType.GetDefaultDisplayName()));

            // Entities created for this timeline type come from GenericSingleGroupActivity.
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new GenericSingleGroupActivity());

			sourceTypeRegistry.RegisterDayViewLoader(SourceTypeName, googleCalendarDayViewLoader);
            // Passed as a method group, so the view model is resolved from the service locator
            // when it is requested, not at registration.
            sourceTypeRegistry.RegisterAddTimelineViewModelFactory(SourceTypeName, serviceLocator.GetInstance<AddGoogleCalendarTimelineViewModel>);

            sourceTypeRegistry.RegisterSourceType(new SourceType(SourceTypeName, () => translator.GetTranslation(TranslationKeyGoogleCalendar), 5)
                .WithHelpTopic(WebTopics.HelpAddGoogleTimeline).WithIcon32Path("pack://application:,,,/ClientPlugins.Timelines.GoogleCalendar;component/Images/GoogleSource.png")
                .WithGetDescription(() => translator.GetTranslation("GoogleCalendarDescription")));

            // The fetcher is built last, after the importer and service it depends on have been
            // registered.
            sourceTypeRegistry.RegisterActivityFetcher(SourceTypeName, objectBuilder.Build<GoogleCalendarActivityFetcher>());
		}
    }
}
