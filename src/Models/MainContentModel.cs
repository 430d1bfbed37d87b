/*
 * Builds a DAMLoader and an OpenImagesModel over one catalogue container and re-raises their load
 * events, the panel visibility changes and the background colour changes as events of its own. All
 * subscriptions are made once in the constructor and none is removed, so the visibility manager
 * and the container's UI controller keep this object reachable. The reload helpers edit a model's
 * history list in place and then call Loader.Reload, which reports a failure only through its
 * return value.
 */
#region Usings

using System;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.Core.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Unity;

#endregion

namespace Luminar.DAM.MainContent.Models
{
    /// <summary>
    /// Owns the loader and the open-images model, and relays the loader's, the panels visibility
    /// manager's and the UI controller's events to the workspace view model.
    /// </summary>
    public class MainContentModel
    {
        #region Fields

        private readonly DAMContainer _container;

        #endregion

        #region Events

        public event Action<SolidColorBrush> BackgroundColorChanged;
        public event Action<bool> LeftPanelVisibilityChanged;
        public event Action<bool> RightPanelVisibilityChanged;
        public event Action<bool> PresetsPanelVisibilityChanged;
        public event Action<bool> FiltersPanelVisibilityChanged;
        public event Action<bool> ImageAttributesPanelVisibilityChanged;
        public event Action<bool> ToolBarShowChanged;
        public event Action ImageLoadStateChanged;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageLoadFailed;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> HistoryLoadFailed;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageProcessingOperationFailed;

        #endregion

        #region Constructor

        /// <summary>
        /// Precondition: IDAMPanelsVisibilityManager must already be registered in IOContainer, as
        /// App.OnStartup does before it builds the view model.
        /// </summary>
        public MainContentModel(DAMContainer container, ICropSelector cropSelector)
        {
            _container = container;
            // The crop selector goes only to the loader; this same loader instance is handed to
            // OpenImagesModel, so both act on one current document.
            Loader = new DAMLoader(container, cropSelector);
            OpenImagesModel = new OpenImagesModel(container, Loader);

            // Each relay checks for subscribers when the source fires, so an event with no handler
            // is simply dropped.
            Loader.ImageLoadStateChanged += () => ImageLoadStateChanged?.Invoke();
            Loader.ImageLoadFailed += args => ImageLoadFailed?.Invoke(args);
            Loader.HistoryLoadFailed += args => HistoryLoadFailed?.Invoke(args);
            Loader.ImageProcessingOperationFailed += args => ImageProcessingOperationFailed?.Invoke(args);

            // Registered as a singleton in App.OnStartup, so every resolve returns the same
            // manager.
            var panelsVisibilityManager = IOContainer.Instance.Resolve<IDAMPanelsVisibilityManager>();
            panelsVisibilityManager.LeftPanelVisibilityChanged += isVisible => LeftPanelVisibilityChanged?.Invoke(isVisible);
            panelsVisibilityManager.RightPanelVisibilityChanged += isVisible => RightPanelVisibilityChanged?.Invoke(isVisible);
            panelsVisibilityManager.PresetsPanelVisibilityChanged += isVisible => PresetsPanelVisibilityChanged?.Invoke(isVisible);
            panelsVisibilityManager.FiltersPanelVisibilityChanged += isVisible => FiltersPanelVisibilityChanged?.Invoke(isVisible);
            panelsVisibilityManager.ImageAttributesPanelVisibilityChanged += isVisible => ImageAttributesPanelVisibilityChanged?.Invoke(isVisible);
            panelsVisibilityManager.ToolBarShowChanged += isShow => ToolBarShowChanged?.Invoke(isShow);

            // A new brush is made for every colour change, just as GetSelectedColor makes a fresh
            // one on each call.
            container.UIController.BackgroundColorChanged += color => BackgroundColorChanged?.Invoke(new SolidColorBrush(color));
        }

        #endregion

        #region Properties

        public DAMLoader Loader { get; }

        public OpenImagesModel OpenImagesModel { get; }

        /// <summary>
        /// True only while a load or reload is running; the loader sets it and raises
        /// ImageLoadStateChanged at both the start and the end.
        /// </summary>
        public bool IsPreviewLoadState => Loader.IsPreviewLoadState;

        #endregion

        #region Methods

        public SolidColorBrush GetSelectedColor()
        {
            return new SolidColorBrush(_container.UIController.BackgroundColor);
        }

        /// <summary>
        /// Drops the last history step and reloads; false when the image still does not load.
        /// </summary>
        public bool RemoveLastStepAndReload(IDAMImageModel model)
        {
            // Precondition: at least one step. With an empty list, Count - 1 is -1 and RemoveAt
            // throws ArgumentOutOfRangeException before any reload. Example: with steps "Rotate90"
            // and "Rotate180", only "Rotate180" is removed.
            model.HistorySteps.RemoveAt(model.HistorySteps.Count - 1);
            // Reload raises no failure event, so a second failure reaches the caller only as
            // false.
            return Loader.Reload(model);
        }

        public bool RemoveAllImageHistoryAndReload(IDAMImageModel model)
        {
            // With no steps left, the loader only decodes the file. If that fails, the result is
            // false, and the loader has already added the path to the blacklist.
            model.HistorySteps.Clear();
            return Loader.Reload(model);
        }

        #endregion
    }
}
