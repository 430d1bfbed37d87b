/*
 * Keeps the right panel in step with navigation requests. Every change is published as
 * NavigationToModuleRightPanelEvent, and the subscribed handler applies it on the UI thread by
 * fetching the panel view from NavigationFactory. Choosing Develop while the catalog gallery is
 * the current module first runs the files Open command. A main-area move to CatalogGallery while
 * Develop is shown publishes Inspector. CurrentViewChanged fires only when the factory returns a
 * different view instance.
 */
#region Usings

using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Models;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.MainContent.Models.Factories;
using Prism.Events;
using System.Windows;
using Luminar.DAM.Core.Settings;
using Common.Infrastructure.Logics;
using System.Linq;
using Common.Infrastructure.Mediators;

#endregion

namespace Luminar.DAM.MainContent.Models
{
    public class RightPanelNavigationModel : IRightPanelNavigationModel
    {
        #region Fields

        private readonly INodeManager _nodeManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommonCommandMediatorContainer _mediatorContainer;

        /// <summary>
        /// The last view applied; compared by reference so that repeating a request does not raise
        /// CurrentViewChanged.
        /// </summary>
        private FrameworkElement _currentView;
        /// <summary>
        /// Holds the enum's default value until a view is first applied. It is updated only
        /// together with _currentView.
        /// </summary>
        private NavigationToViewRightPanelEnum _currentPanel;

        #endregion

        #region Events

        public event Action<object> CurrentViewChanged;

       #endregion

        #region Constructor

        public RightPanelNavigationModel(INodeManager nodeManager)
        {
            _nodeManager = nodeManager;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            Init();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Compares against the panel last applied, not the last one requested.
        /// </summary>
        public bool IsCurrentMode(NavigationToViewRightPanelEnum mode)
        {
            return _currentPanel == mode;
        }
        
        public bool IsDevelopMode => _currentPanel == NavigationToViewRightPanelEnum.Develop;

        /// <summary>
        /// Any argument after the executable path opens Develop; otherwise the saved panel is
        /// restored.
        /// </summary>
        public void SetFirstView()
        {
            if (IsAnyArguments())
            {
                _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(NavigationToViewRightPanelEnum.Develop);
            }
            else
            {
                SetSettingsView();
            }
        }

        #endregion

        #region Private Methods

        private void Init()
        {
            _nodeManager.SelectedFolderDeleted += OnSelectedFolderDeleted;
            // Both handlers run on the UI thread, so panel changes and the Open command run there.
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(OnNavigationToModuleRightPanelChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleEventChanged, ThreadOption.UIThread);
        }

        private void OnNavigationToModuleEventChanged(NavigationToViewEnum navigationToViewEnum)
        {
            // Develop does not stay shown once the main area moves to the catalog gallery;
            // Inspector is requested instead.
            if (navigationToViewEnum == NavigationToViewEnum.CatalogGallery && _currentPanel == NavigationToViewRightPanelEnum.Develop)
            {
                _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(NavigationToViewRightPanelEnum.Inspector);
            }
        }

        private void OnSelectedFolderDeleted()
        {
            SetDefaultView();
        }

        /// <summary>
        /// The Open command runs before the panel switches, and only when Develop is entered from
        /// the catalog gallery.
        /// </summary>
        private void OnNavigationToModuleRightPanelChanged(NavigationToViewRightPanelEnum rightPanelMode)
        {
            if (IsInCatalogGallery() && rightPanelMode == NavigationToViewRightPanelEnum.Develop)
            {
                _mediatorContainer.FilesCommands.Open.Execute();
            }
            SetCurrentView(rightPanelMode);
        }

        public void SetSettingsView()
        {
            // For example, a saved Develop while in CatalogGallery is published as Inspector;
            // outside CatalogGallery it is published unchanged.
            var navigationRightPanelEnum = SettingsProvider.DAMSettings.SelectedRightPanelView;
            // A stored Develop panel becomes Inspector in the catalog gallery, so restoring it does not
            // run the Open command.
            if (IsInCatalogGallery() && navigationRightPanelEnum == NavigationToViewRightPanelEnum.Develop)
            {
                navigationRightPanelEnum = NavigationToViewRightPanelEnum.Inspector;
            }

            SetView(navigationRightPanelEnum);
        }

        private void SetDefaultView()
        {
            // A deleted selected folder resets the panel to Inspector.
            SetView(NavigationToViewRightPanelEnum.Inspector);
        }

        private void SetView(NavigationToViewRightPanelEnum navigationRightPanelEnum)
        {
            // Publishes instead of switching directly, so a change made here goes through the same
            // handler as one from any other publisher.
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(navigationRightPanelEnum);
        }

        private void SetCurrentView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            var view = GetView(rightPanelMode);
            // If the factory returns the same instance for another mode, nothing changes,
            // _currentPanel included.
            if (!ReferenceEquals(_currentView, view))
            {
                _currentView = view;
                _currentPanel = rightPanelMode;
                CurrentViewChanged?.Invoke(view);
            }
        }

        private static FrameworkElement GetView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            return NavigationFactory.Instance.GetRightPanelView(rightPanelMode);
        }

        private static bool IsInCatalogGallery()
        {
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.CatalogGallery);
        }

        private static bool IsAnyArguments()
        {
            // Skip(1) ignores the executable path that GetCommandLineArgs always lists first.
            return Environment.GetCommandLineArgs().Skip(1).Any();
        }

        #endregion
    }
}
