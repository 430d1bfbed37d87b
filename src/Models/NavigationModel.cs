/*
 * Drives navigation of the main content area and shutdown of the DAM window. At startup,
 * SetFirstView checks the license and then either restores the saved view mode and opens files
 * given on the command line, or goes to the Login module. Each NavigationToModuleEvent, handled on
 * the UI thread, fetches a view from NavigationFactory and tells the outgoing view model it is
 * being left. When the current document allows it, the new view takes over, CurrentViewChanged
 * fires, and panel visibility, editing state and the saved mode are updated. The Close command and
 * the web popup callbacks also end up here, in teardown and license handling.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.ExportDialog.ViewModels;
using Common.ExportDialog.Views;
using Common.FileSaveDialog.ViewModels;
using Common.FileSaveDialog.Views;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.Plugin;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.MainContent.Models.Factories;
using Luminar.WebView.Helpers;
using Prism.Events;
using System.Windows;
using Luminar.DAM.Core.Settings;
using Common.Infrastructure.Mediators.Commands;
using Prism.Commands;
using Unity;

#endregion

namespace Luminar.DAM.MainContent.Models
{
    /// <summary>
    /// Created once with the DAM container and its loaders; the constructor subscribes to the
    /// aggregator events and replaces the Close command action.
    /// </summary>
    public class NavigationModel
    {
        #region Fields

        private readonly IImageReaderWrapper _imageReader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPluginManager _pluginManager;
        private readonly WebHelper _webHelper;

        /// <summary>
        /// View now shown in the main area. Its DataContext decides whether leaving it is awaited.
        /// It is null until the first accepted navigation, and the null-conditional calls then skip
        /// the leave notification.
        /// </summary>
        private FrameworkElement _currentView;
        /// <summary>
        /// Last left panel view model reported, compared by reference so the same instance is not
        /// announced twice.
        /// </summary>
        private object _currentLeftPanelViewModel;

        private readonly OpenImagesModel _openImageModel;
        private DAMContainer _container;
        private IDAMPanelsVisibilityManager _panelsVisibilityManager;
        /// <summary>
        /// Set through SetLoadAfterOnboardingState; when the license check fails, true lets a
        /// remaining trial continue instead of opening Login.
        /// </summary>
        private bool _loadAfterOnboarding;
        /// <summary>
        /// Set by the first CloseApp call and never cleared, so the standalone teardown runs at
        /// most once.
        /// </summary>
        private bool _isAppClosing;
        #endregion

        #region Events

        /// <summary>
        /// Raised with the new FrameworkElement each time OnNavigationToModule accepts a
        /// navigation.
        /// </summary>
        public event Action<object> CurrentViewChanged;
        public event Action<object> CurrentLeftPanelViewModelChanged;
        /// <summary>
        /// Raised at the start of SetFirstActivatedView, before any view is restored or files are
        /// opened.
        /// </summary>
        public event Action ActivationChecked;

        #endregion

        #region Constructor


        public NavigationModel(IImageReaderWrapper imageReader, IImageLoader imageLoader, DAMContainer container, OpenImagesModel openImageModel, DAMLoader loader)
        {
            _imageReader = imageReader;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _pluginManager = PluginManager.Instance;
            _openImageModel = openImageModel;

            // The WebHelper needs the application data folder name and the hardware helper, both
            // resolved from IOContainer.
            var applicationDataFolderName = IOContainer.Instance.Resolve<IDAMPathsProvider>().GetApplicationDataFolderName();
            _panelsVisibilityManager = IOContainer.Instance.Resolve<IDAMPanelsVisibilityManager>();
            var hardwareHelper = IOContainer.Instance.Resolve<Common.Web.Interfaces.IHardwareHelper>();

             // OnActivationResult and OnClosePopup are the callbacks the web popups use to report
             // back.
             _webHelper = new WebHelper(hardwareHelper, applicationDataFolderName, null, OnActivationResult, OnClosePopup);

            // Init subscribes through _eventAggregator, so it must run after that field is
            // assigned.
            Init(container, loader, imageLoader);
        }


        #endregion

        #region Methods

        public void SetLoadAfterOnboardingState(bool state)
        {
            _loadAfterOnboarding = state;
        }

        /// <summary>
        /// Async void, so callers cannot await it or observe its exceptions. A failed online
        /// recheck calls OnOnlineReCheckFailed, which also opens Login. For example, onboarding
        /// with TrialDays 0 still ends at Login.
        /// </summary>
        public async void SetFirstView()
        {
            if (await LicenseChecker.Instance.CheckAsync(OnOnlineReCheckFailed))
            {
                SetFirstActivatedView();
            }
            else
            {
                if (_loadAfterOnboarding)
                {
                    if (LicenseChecker.Instance.TrialDays > 0)
                    {
                        LicenseChecker.Instance.OnContinueTrial();
                        SetFirstActivatedView();
                        return;
                    }
                }

                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Login);
            }
        }

        /// <summary>
        /// Images and document files are filtered separately by the black list manager.
        /// NavigateToDevelop runs only after both sets have been opened.
        /// </summary>
        private async Task TryAddOpenedImages(string[] args)
        {
            var imageFiles = GetImagePathsFromArguments(args);
            var documents = GetDocumentPathsFromArguments(args);
            await _openImageModel.OpenImagesAsync(imageFiles, documents).ConfigureAwait(false);
            _openImageModel.NavigateToDevelop();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// All handlers are subscribed with ThreadOption.UIThread, so they run on the dispatcher.
        /// The factory receives OnCheckActivationSuccess, so an activation completed in one of its
        /// views leads to SetFirstActivatedView.
        /// </summary>
        private void Init(DAMContainer container, DAMLoader loader, IImageLoader imageLoader)
        {
            _container = container;
            container.NodeManager.SelectedFolderDeleted += OnSelectedFolderDeleted;
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShowPurchase>().Subscribe(OnShowPurchase, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ShowEvderiaNews>().Subscribe(OnShowEvderiaNews, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ExportFinished>().Subscribe(OnExportFinished, ThreadOption.UIThread);

            var commandMediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            commandMediatorContainer.FilesCommands.Close.ActionExecute = CloseApplication;
            NavigationFactory.Instance.Initialize(_container, loader, OnCheckActivationSuccess, _imageReader, imageLoader);
        }

        /// <summary>
        /// Replaces the Close command action. In plugin mode, unsaved changes in the current
        /// document open a modal save dialog owned by the main window, and Close is handed to its
        /// view model. Without changes Close runs at once. Outside plugin mode, CloseApp runs.
        /// </summary>
        private void CloseApplication()
        {
            if (PluginHelper.Instance.IsPluginMode)
            {
                if (IsAnyUnsavedChanges())
                {
                    var dialog = new FileSaveDialogView();
                    var viewModel = new FileSaveDialogViewModel(Close, true);

                    dialog.DataContext = viewModel;
                    dialog.Owner = Application.Current.MainWindow;
                    dialog.ShowDialog();
                }
                else
                {
                    Close();
                }
            }
            else
            {
                CloseApp();
            }
        }

        /// <summary>
        /// The blocking progress overlay stays up while pending loads are cancelled, the current
        /// document is prepared, the black list hash is saved and the container is disposed. The
        /// hash is saved before disposal because BlackListManager is reached through the container.
        /// </summary>
        private void CloseApp()
        {
            if (_isAppClosing)
            {
                return;
            }
            _isAppClosing = true;

            var progressInfo = new BlockingProgressInfo(TranslatorExtension.Translate("Finishing Catalog Operations..."));
            EventContainer.EventInstance.EventAggregator.GetEvent<ShowProgress>().Publish(progressInfo);
            _imageReader.CancellAllLoads();
            _container.PrepareCleanDocument(_container.CurrentImageDocument);
            _container.BlackListManager.SaveHash();

            _container.Dispose();
            EventContainer.EventInstance.EventAggregator.GetEvent<HideProgress>().Publish();

            CloseApplicationInstance();
        }

        private void CloseApplicationInstance()
        {
            ApplicationHelper.CloseApplication();
        }

        /// <summary>
        /// Close the plugin
        /// </summary>
        internal void Close()
        {
            // The same teardown as CloseApp, but without a progress overlay and without checking
            // _isAppClosing.
            _imageReader.CancellAllLoads();
            _container.PrepareCleanDocument(_container.CurrentImageDocument);
            _container.BlackListManager.SaveHash();
            _container.Dispose();

            CloseApplicationInstance();
        }

        /// <summary>
        /// A deleted selected folder sends the main area back to the catalog gallery.
        /// </summary>
        private void OnSelectedFolderDeleted()
        {
            SetDefaultView();
        }

        private void OnOnlineReCheckFailed()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Login);
        }

        private void OnCheckActivationSuccess()
        {
            SetFirstActivatedView();
        }

        /// <summary>
        /// Reached from SetFirstView, from the factory's activation callback and, through the
        /// dispatcher, from OnActivationResult. The saved view is restored only outside plugin
        /// mode. Command-line arguments go to the plugin manager before the files are opened.
        /// TrialChanged is published only after that opening finishes.
        /// </summary>
        private async void SetFirstActivatedView()
        {
            ActivationChecked?.Invoke();

            var arguments = GetArguments();

            if (!PluginHelper.Instance.IsPluginMode)
            {
                SetViewFromSettings();
            }

            if (arguments.Any())
            {
                _pluginManager.Initialize(arguments);
                await TryAddOpenedImages(arguments);
            }
            _eventAggregator.GetEvent<TrialChanged>().Publish();
        }
        private void SetDefaultView()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.CatalogGallery);
        }

        private void SetViewFromSettings()
        {
            // With no saved document GUID the saved mode is ignored; for example, an empty GUID
            // with SelectedViewMode Image still opens Catalog.
            var currentViewMode = string.IsNullOrEmpty(SettingsProvider.DAMSettings.SelectedDocumentGuid)
                ? ViewModesEnum.Catalog
                : SettingsProvider.DAMSettings.SelectedViewMode;

            NavigationManager.Instance.NavigateToViewMode(currentViewMode);
        }

        private FrameworkElement GetView(NavigationToViewEnum navigationToViewMode)
        {
            return NavigationFactory.Instance.GetImageModeView(navigationToViewMode);
        }

        /// <summary>
        /// Only an INavigateAwareAsync view model makes the leave notification awaited. An
        /// INavigateAware view model, another object or a null view takes the synchronous path,
        /// where CallOnNavigateFrom does nothing unless the view model is INavigateAware.
        /// </summary>
        private void OnNavigationToModuleChanged(NavigationToViewEnum navigationToViewMode)
        {
            var viewModel = _currentView?.DataContext;
            switch (viewModel)
            {
                case INavigateAwareAsync _:
                    OnNavigationToModule(navigationToViewMode, true);
                    break;
                case INavigateAware _:
                default:
                    OnNavigationToModule(navigationToViewMode, false);
                    break;
            }
        }

        /// <summary>
        /// Acts only when NavigationManager reports Login, CatalogGallery or Export as the previous
        /// module. Editing is then turned off for CatalogGallery or Export and on for Gallery; for
        /// example, Export to Gallery enables editing, while any other target changes nothing.
        /// </summary>
        private void RaiseEditingEnabledChanged(NavigationToViewEnum navigationToViewMode)
        {
            var previousModule = NavigationManager.Instance.GetPreviousModule();
            if (previousModule == NavigationToViewEnum.Login || previousModule == NavigationToViewEnum.CatalogGallery || previousModule == NavigationToViewEnum.Export)
            {
                if (navigationToViewMode == NavigationToViewEnum.CatalogGallery || navigationToViewMode == NavigationToViewEnum.Export)
                {
                    _container.UIController.RaiseEditingEnabledChanged(false);
                }

                if (navigationToViewMode == NavigationToViewEnum.Gallery)
                {
                    _container.UIController.RaiseEditingEnabledChanged(true);
                }
            }
        }

        /// <summary>
        /// The target view is fetched before the current view is told it is being left.
        /// </summary>
        private async void OnNavigationToModule(NavigationToViewEnum navigationToViewMode, bool isAsync)
        {
            var requiredView = GetView(navigationToViewMode);

            if (isAsync)
            {
                await CallOnNavigateFromAsync(_currentView).ConfigureAwait(true);
            }
            else
            {
                CallOnNavigateFrom(_currentView);
            }

            var currentDocument = _container.CurrentImageDocument;
            // The switch happens when a loaded document is not cleaned, or the target is
            // CatalogGallery or Export, or the view is the trial view. For example, going to
            // Gallery with no current document leaves _currentView unchanged, although
            // OnNavigateFrom was already called.
            if (currentDocument != null && !currentDocument.IsDocumentCleaned || !IsDocumentModule(navigationToViewMode) ||
                requiredView is Common.Login.Views.TrialView)
            {
                // The new view model is told first; only then does _currentView change and the
                // rest of the UI update, with the selected mode saved last.
                CallOnNavigateTo(requiredView);
                _currentView = requiredView;
                UpdateMainContentViewModel(requiredView);
                _panelsVisibilityManager.OnNavigateToModule(navigationToViewMode);
                RaiseEditingEnabledChanged(navigationToViewMode);
                SaveSelectedMode(navigationToViewMode);
            }
        }

        /// <summary>
        /// Any value other than CatalogGallery and Export, Login included, counts as a module that
        /// needs a document.
        /// </summary>
        private bool IsDocumentModule(NavigationToViewEnum navigationToViewMode)
        {
            return navigationToViewMode switch
            {
                NavigationToViewEnum.CatalogGallery => false,
                NavigationToViewEnum.Export => false,
                _ => true
            };
        }

        private void UpdateMainContentViewModel(FrameworkElement currentView)
        {
            RaiseCurrentViewIsChanged(currentView);
        }

        /// <summary>
        /// Only Gallery and CatalogGallery are saved, as Image and Catalog, which
        /// SetViewFromSettings reads at the next start.
        /// </summary>
        private void SaveSelectedMode(NavigationToViewEnum navigationToViewMode)
        {
            switch (navigationToViewMode)
            {
                case NavigationToViewEnum.Gallery:
                    SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.Image;
                    break;
                case NavigationToViewEnum.CatalogGallery:
                    SettingsProvider.DAMSettings.SelectedViewMode = ViewModesEnum.Catalog;
                    break;
            }
        }

        private void OnShowPurchase()
        {
            // Opens the purchase page URL built for the client id, passing an empty list as the
            // third argument.
            _webHelper.ShowPurchase(UrlManager.Instance.GetUrlPurchase(ApplicationHelper.ClientId), new List<string>(), 
                ApplicationHelper.IsNorlaRio);
        }

        private void OnShowEvderiaNews(int launchNumber)
        {
            // Fire-and-forget: the returned task is not awaited.
            _webHelper.ShowEvderiaNewsAsync(launchNumber).DontAwait();
        }

        private void OnExportFinished(ExportResultEnum exportResult)
        {
            // After any export that was not canceled, a trial user is sent to Login.
            if (exportResult != ExportResultEnum.Canceled && LicenseChecker.Instance.IsTrial)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Login);
            }
        }

        private void OnClosePopup(string s)
        {
            // The string from the popup is ignored; the web window is just closed.
            _webHelper.CloseWebWindow();
        }

        private void OnActivationResult(string s)
        {
            // The raw result goes to the license checker, and TrialChanged is published whatever
            // it contained.
            LicenseChecker.Instance.OnActivationResult(s);
            _eventAggregator.GetEvent<TrialChanged>().Publish();

            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Login) &&
                !LicenseChecker.Instance.IsTrial)
            {
                // Only a user on Login who is no longer on a trial continues to the activated
                // view. Dispatcher.Invoke runs it on the UI thread, and nothing happens when
                // Application.Current is null.
                Application.Current?.Dispatcher.Invoke(SetFirstActivatedView);
            }
        }

        private void CallOnNavigateTo(FrameworkElement currentView)
        {
            var currentDocument = _container.CurrentImageDocument;
            // The async interface is tested first, so a view model with both interfaces gets only
            // OnNavigateToAsync, which is not awaited. A DataContext with neither interface
            // throws.
            switch (currentView?.DataContext)
            {
                case INavigateAwareAsync navigateAwareAsync:
                    navigateAwareAsync.OnNavigateToAsync(currentDocument);
                    break;
                case INavigateAware navigateAware:
                    navigateAware.OnNavigateTo(currentDocument);
                    break;
                default:
                    throw new ArgumentException("Cannot navigate to the item that does not implement INavigateAware!");
            }
        }

        private void CallOnNavigateFrom(FrameworkElement currentView)
        {
            (currentView?.DataContext as INavigateAware)?.OnNavigateFrom();
        }

        private Task CallOnNavigateFromAsync(FrameworkElement currentView)
        {
            // Returns null when the DataContext is not INavigateAwareAsync.
            // OnNavigationToModuleChanged asks for the async path only after that check, so the
            // awaited task is not null.
            return (currentView?.DataContext as INavigateAwareAsync)?.OnNavigateFromAsync();
        }

        private void RaiseCurrentViewIsChanged(object currentView)
        {
            CurrentViewChanged?.Invoke(currentView);
        }

        private void RaiseLeftPanelViewModelIsChanged(object currentLeftPanelViewModel)
        {
            if (_currentLeftPanelViewModel != currentLeftPanelViewModel)
            {
                _currentLeftPanelViewModel = currentLeftPanelViewModel;
                CurrentLeftPanelViewModelChanged?.Invoke(_currentLeftPanelViewModel);
            }
        }
        
        /// <summary>
        /// Asks the factory for the left panel view model of the module NavigationManager reports
        /// as current.
        /// </summary>
        public void ChangePanelVisibilityOnModuleChanged()
        {
            var currentModule = GetCurrentModule();
            var leftPanelViewModel = NavigationFactory.Instance.GetLeftPanelViewModel(currentModule);
            RaiseLeftPanelViewModelIsChanged(leftPanelViewModel);
        }

        private string[] GetArguments()
        {
            // Skip(1) drops the executable path, so an argument-less start returns an empty array.
            return Environment.GetCommandLineArgs().Skip(1).ToArray();
        }
        private List<string> GetImagePathsFromArguments(string[] args)
        {
            // Plugin mode uses a different black list filter for image paths.
            return PluginHelper.Instance.IsPluginMode ? _container.BlackListManager.GetFilteredImagePathsForPlugin(args) : 
                _container.BlackListManager.GetFilteredImagePaths(args);
        }

        private List<FileInfo> GetDocumentPathsFromArguments(string[] args)
        {
            // LoadManager picks the document files out of the arguments, which are then wrapped in
            // FileInfo and filtered.
            IEnumerable<FileInfo> infos = _container.LoadManager.GetLoadingFilesDocument(args).Select(x => new FileInfo(x));
            return _container.BlackListManager.GetFilteredDocumentPaths(infos);
        }

        private bool IsAnyUnsavedChanges()
        {
            // Without a current document there are no unsaved changes.
            return _container.CurrentImageDocument?.GetUnsavedChangesPresent() ?? false;
        }

        private NavigationToViewEnum GetCurrentModule()
        {
            return NavigationManager.Instance.GetCurrentModule();
        }

        #endregion
    }
}
