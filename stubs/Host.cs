// A plain stand-in for the host application that loads this plug-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Finkit.ManicTime.Client.ActivityTimelines;
using Finkit.ManicTime.Client.Plugins;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Client.Views.DayView;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.Core.Activities;
using Finkit.ManicTime.Common.ObjectBuilding;
using Finkit.ManicTime.Common.ServiceProviders.Manager;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Folders;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Plugins.Timelines;
using Finkit.ManicTime.Shared.Ioc;

namespace Oblatix.ManicTime.Shared
{
}

namespace Finkit.ManicTime.Plugins
{
    public class PluginAttribute : Attribute
    {
    }

    public class PluginContext
    {
        public string ContentDir { get; set; }
    }

    public interface IPluginContextReader
    {
        PluginContext Get(string pluginName);
    }

    public interface ITimelineEntityFactory
    {
        T Create<T>(Timeline timeline) where T : new();
    }
}

namespace Finkit.ManicTime.Plugins.Timelines
{
    public class TimelineType
    {
        private readonly Func<string> _getDefaultDisplayName;
        public TimelineType(string name, Func<string> getDefaultDisplayName)
        {
            Name = name;
            _getDefaultDisplayName = getDefaultDisplayName;
        }

        public string Name { get; private set; }
        public bool AllowMultipleInstances { get; private set; }

        public TimelineType WithAllowMultipleInstances(bool allowMultipleInstances)
        {
            AllowMultipleInstances = allowMultipleInstances;
            return this;
        }

        public string GetDefaultDisplayName()
        {
            return _getDefaultDisplayName();
        }
    }

    public class Timeline
    {
        private readonly Func<Timeline, string> _getDefaultDisplayName;
        private string _displayName;
        public Timeline(TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName)
        {
            TimelineType = timelineType;
            TypeName = typeName;
            _getDefaultDisplayName = getDefaultDisplayName;
        }

        public TimelineType TimelineType { get; private set; }
        public string TypeName { get; private set; }

        public string DisplayName
        {
            get { return _displayName ?? _getDefaultDisplayName(this); }
            set { _displayName = value; }
        }
    }

    public interface ITimelineFactory
    {
        Timeline Create(string timelineTypeName);
    }
}

namespace Finkit.ManicTime.Plugins.Activities
{
    public class Activity
    {
        public string SourceId { get; set; }
        public string DisplayName { get; set; }
        public Group Group { get; set; }
        public string AdditionalData { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}

namespace Finkit.ManicTime.Plugins.Groups
{
    public class Group
    {
        public string SourceId { get; set; }
        public string DisplayName { get; set; }
        public int Color { get; set; }
    }
}

namespace Finkit.ManicTime.Plugins.Folders
{
    public class Folder
    {
    }
}

namespace Finkit.ManicTime.Common.Core.Activities
{
    public interface ICanSetIsActive
    {
        void SetIsActive(bool isActive);
    }
}

namespace Finkit.ManicTime.Common.Plugins.Timelines.Generic.GenericSingleGroup
{
    public class GenericSingleGroupActivity : Activity, ICanSetIsActive
    {
        public bool IsActive { get; private set; }

        public void SetIsActive(bool isActive)
        {
            IsActive = isActive;
        }
    }
}

namespace Finkit.ManicTime.Common
{
    public interface ITranslator
    {
        string GetTranslation(string key);
    }

    public static class WebTopics
    {
        public const string HelpAddGoogleTimeline = "HelpAddGoogleTimeline";
    }

    // A date is a day number, the days since 0001-01-01.
    public static class DateTimeHelper
    {
        public static DateTime AsStartDateTime(int date)
        {
            return DateTime.MinValue.AddDays(date);
        }

        public static int AsStartDate(DateTime time)
        {
            return (int)(time.Ticks / TimeSpan.TicksPerDay);
        }

        public static int FromUnshiftedDateTime(DateTime time)
        {
            return AsStartDate(time);
        }
    }
}

namespace Finkit.ManicTime.Common.ObjectBuilding
{
    public interface IObjectBuilder
    {
        T Build<T>();
    }
}

namespace Finkit.ManicTime.Common.ServiceProviders.Manager
{
    public interface IServiceLocator
    {
        T GetInstance<T>();
    }
}

namespace Finkit.ManicTime.Shared.Ioc
{
    public interface IServiceRegistry
    {
        void RegisterInstance<T>(T instance);
        void RegisterInstance<T>();
    }
}

namespace Finkit.ManicTime.Shared.Helpers
{
    public static class ThreadHelper
    {
        public static void QueueUserWorkItem(Action action)
        {
            ThreadPool.QueueUserWorkItem(state => action());
        }
    }
}

namespace Finkit.ManicTime.Client.Plugins
{
    public interface IActivityFetcher
    {
        IEnumerable<Activity> Enumerate(Timeline[] timelines, int startDate, int endDate, string query, bool matchAdditionalData);
    }
}

namespace Finkit.ManicTime.Client.Views.DayView
{
    public class DayViewLoadResult
    {
        public DayViewLoadResult(Activity[] activities, Folder[] folders, object timestamp)
        {
            Activities = activities;
        }

        public Activity[] Activities { get; private set; }
    }

    public interface IDayViewLoader
    {
        void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete);
    }
}

namespace Finkit.ManicTime.Client.Views
{
    public class SourceType
    {
        public SourceType(string name, Func<string> getDisplayName, int order)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public SourceType WithHelpTopic(string helpTopic)
        {
            return this;
        }

        public SourceType WithIcon32Path(string icon32Path)
        {
            return this;
        }

        public SourceType WithGetDescription(Func<string> getDescription)
        {
            return this;
        }
    }

    public interface ISourceTypeRegistry
    {
        void RegisterSourceType(SourceType sourceType);
        void RegisterDayViewLoader(string sourceTypeName, IDayViewLoader dayViewLoader);
        void RegisterActivityFetcher(string sourceTypeName, IActivityFetcher activityFetcher);
        void RegisterAddTimelineViewModelFactory(string sourceTypeName, Func<object> createViewModel);
    }
}

namespace Finkit.ManicTime.Client.ActivityTimelines
{
    public interface ITimelineTypeRegistry
    {
        void RegisterTimeline(TimelineType timelineType);
        void RegisterTimelineFactory(string timelineTypeName, Func<Timeline> createTimeline);
        void RegisterTimelineEntityFactory(string timelineTypeName, Func<object> createEntity);
    }
}

namespace Finkit.ManicTime.Client
{
    public class Host : ITimelineTypeRegistry, ISourceTypeRegistry, IServiceLocator, IServiceRegistry, IObjectBuilder, ITranslator, IPluginContextReader, ITimelineFactory, ITimelineEntityFactory
    {
        private readonly string _contentDir;
        private readonly Dictionary<Type, object> _instances = new();
        private readonly Dictionary<string, Func<Timeline>> _timelineFactories = new();
        private readonly Dictionary<string, Func<object>> _timelineEntityFactories = new();

        public Host(string contentDir)
        {
            _contentDir = contentDir;
        }

        public Dictionary<string, SourceType> SourceTypes { get; } = new();
        public Dictionary<string, TimelineType> TimelineTypes { get; } = new();
        public Dictionary<string, IDayViewLoader> DayViewLoaders { get; } = new();
        public Dictionary<string, IActivityFetcher> ActivityFetchers { get; } = new();
        public Dictionary<string, Func<object>> AddTimelineViewModelFactories { get; } = new();

        public void LoadPlugins(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsDefined(typeof(PluginAttribute))))
            {
                Build(type);
            }
        }

        private object Build(Type type)
        {
            var constructor = type.GetConstructors().Single();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private object Resolve(Type type)
        {
            object instance;
            if (_instances.TryGetValue(type, out instance))
                return instance;
            return type.IsInstanceOfType(this) ? this : Build(type);
        }

        public T Build<T>()
        {
            return (T)Build(typeof(T));
        }

        public T GetInstance<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public void RegisterInstance<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        public void RegisterInstance<T>()
        {
            RegisterInstance(Build<T>());
        }

        public string GetTranslation(string key)
        {
            return key;
        }

        public PluginContext Get(string pluginName)
        {
            return new PluginContext { ContentDir = _contentDir };
        }

        public void RegisterTimeline(TimelineType timelineType)
        {
            TimelineTypes[timelineType.Name] = timelineType;
        }

        public void RegisterTimelineFactory(string timelineTypeName, Func<Timeline> createTimeline)
        {
            _timelineFactories[timelineTypeName] = createTimeline;
        }

        public void RegisterTimelineEntityFactory(string timelineTypeName, Func<object> createEntity)
        {
            _timelineEntityFactories[timelineTypeName] = createEntity;
        }

        public void RegisterSourceType(SourceType sourceType)
        {
            SourceTypes[sourceType.Name] = sourceType;
        }

        public void RegisterDayViewLoader(string sourceTypeName, IDayViewLoader dayViewLoader)
        {
            DayViewLoaders[sourceTypeName] = dayViewLoader;
        }

        public void RegisterActivityFetcher(string sourceTypeName, IActivityFetcher activityFetcher)
        {
            ActivityFetchers[sourceTypeName] = activityFetcher;
        }

        public void RegisterAddTimelineViewModelFactory(string sourceTypeName, Func<object> createViewModel)
        {
            AddTimelineViewModelFactories[sourceTypeName] = createViewModel;
        }

        public Timeline Create(string timelineTypeName)
        {
            return _timelineFactories[timelineTypeName]();
        }

        public T Create<T>(Timeline timeline) where T : new()
        {
            var entity = _timelineEntityFactories[timeline.TypeName]();
            return entity is T ? (T)entity : new T();
        }
    }
}
