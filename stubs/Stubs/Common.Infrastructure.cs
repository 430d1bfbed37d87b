// Stand-in for the shared infrastructure library: the service container, application helpers,
// enums, events, navigation between modules and the command mediators.

#region Usings

using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Mediators.Commands;
using Prism.Events;
using Unity;

#endregion

namespace Common.Infrastructure.ApplicationEnvironment
{
    public static class IOContainer
    {
        public static IUnityContainer Instance { get; } = new UnityContainer();
    }

    public static class ApplicationHelper
    {
        public static string ClientId => Environment.MachineName;

        /// <summary>
        /// This build is the standard edition.
        /// </summary>
        public static bool IsNorlaRio => false;

        public static void CloseApplication()
        {
            Application.Current.Shutdown();
        }
    }
}

namespace Common.Infrastructure.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without waiting for it; a fault is observed, so it is not rethrown.
        /// </summary>
        public static void DontAwait(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

namespace Common.Infrastructure.DataModels
{
    public class BlockingProgressInfo
    {
        public BlockingProgressInfo(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Login is first: it is the module before the first navigation.
    /// </summary>
    public enum NavigationToViewEnum
    {
        Login,
        CatalogGallery,
        Gallery,
        Export
    }

    public enum NavigationToViewRightPanelEnum
    {
        Inspector,
        Develop
    }

    public enum ViewModesEnum
    {
        Catalog,
        Image
    }

    public enum ExportResultEnum
    {
        Canceled,
        Exported
    }
}

namespace Common.Infrastructure.Events.ExportEvents
{
    public class ExportFinished : PubSubEvent<ExportResultEnum> { }
}

namespace Common.Infrastructure.Events.LicenseEvents
{
    public class TrialChanged : PubSubEvent { }

    public class ShowPurchase : PubSubEvent { }
}

namespace Common.Infrastructure.Events.Navigation
{
    public class NavigationToModuleEvent : PubSubEvent<NavigationToViewEnum> { }

    public class NavigationToModuleRightPanelEvent : PubSubEvent<NavigationToViewRightPanelEnum> { }
}

namespace Common.Infrastructure.Events.UIEvents
{
    public class ShowProgress : PubSubEvent<BlockingProgressInfo> { }

    public class HideProgress : PubSubEvent { }
}

namespace Common.Infrastructure.Events.WebEvents
{
    public class ShowEvderiaNews : PubSubEvent<int> { }
}

namespace Common.Infrastructure.Interfaces.Models
{
    public interface IRightPanelNavigationModel
    {
        bool IsCurrentMode(NavigationToViewRightPanelEnum mode);
        bool IsDevelopMode { get; }
    }
}

namespace Common.Infrastructure.Logics
{
    public class EventContainer
    {
        public static EventContainer EventInstance { get; } = new EventContainer();

        public IEventAggregator EventAggregator { get; } = new EventAggregator();
    }

    public class NavigationManager
    {
        #region Fields

        private NavigationToViewEnum _previousModule;
        private NavigationToViewEnum _currentModule;

        #endregion

        #region Properties

        public static NavigationManager Instance { get; } = new NavigationManager();

        #endregion

        #region Methods

        public void NavigateToModule(NavigationToViewEnum module)
        {
            _previousModule = _currentModule;
            _currentModule = module;
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().Publish(module);
        }

        public void NavigateToViewMode(ViewModesEnum viewMode)
        {
            NavigateToModule(viewMode == ViewModesEnum.Image ? NavigationToViewEnum.Gallery : NavigationToViewEnum.CatalogGallery);
        }

        public NavigationToViewEnum GetPreviousModule()
        {
            return _previousModule;
        }

        public NavigationToViewEnum GetCurrentModule()
        {
            return _currentModule;
        }

        public bool IsCurrentModule(NavigationToViewEnum module)
        {
            return _currentModule == module;
        }

        #endregion
    }
}

namespace Common.Infrastructure.Mediators
{
    public class CommandMediatorContainer
    {
        public static CommandMediatorContainer Instance { get; } = new CommandMediatorContainer();

        /// <summary>
        /// The mediators are registered in IOContainer by the start.
        /// </summary>
        public T GetMediator<T>()
        {
            return IOContainer.Instance.Resolve<T>();
        }
    }

    public interface ICommonCommandMediatorContainer
    {
        FilesCommands FilesCommands { get; }
    }

    public class CommonCommandMediatorContainer : ICommonCommandMediatorContainer
    {
        public FilesCommands FilesCommands { get; } = new FilesCommands();
    }
}

namespace Common.Infrastructure.Mediators.Commands
{
    /// <summary>
    /// A command that runs the action its module hands in; with none handed in it does nothing.
    /// </summary>
    public class MediatorCommand
    {
        public Action ActionExecute { get; set; }

        public void Execute()
        {
            ActionExecute?.Invoke();
        }
    }

    public class FilesCommands
    {
        public MediatorCommand Close { get; } = new MediatorCommand();
        public MediatorCommand Open { get; } = new MediatorCommand();
    }

    public class AttributesCommands
    {
        public MediatorCommand MoveToTrash { get; } = new MediatorCommand();
    }
}
