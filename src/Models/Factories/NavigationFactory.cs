/*
 * Hands out module views, right-panel views and the Gallery's left-panel view model through one
 * shared instance. Each is built on the first request and the same object is returned on every
 * later one. Initialize stores the callback that the Login module's trial view model receives when
 * it is built. So Initialize has to run before the Login view is first requested, and a later
 * Initialize does not reach a view already built. Nothing in the class removes cached entries.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Windows;
using Common.Core.Interfaces;
using Common.ExportDialog.ViewModels;
using Common.ExportDialog.Views;
using Common.Infrastructure.Enums;
using Common.Login.ViewModels;
using Common.Login.Views;
using Luminar.DAM.CatalogGallery.ViewModels;
using Luminar.DAM.CatalogGallery.Views;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.ViewModels;
using Luminar.DAM.Gallery.Views;
using Luminar.DAM.RightPanel.Views;
using Luminar.DAM.Stripe.ViewModels;

#endregion

namespace Luminar.DAM.MainContent.Models.Factories
{
    /// <summary>
    /// Makes each module's view once and keeps it. Every main view's DataContext implements
    /// INavigateAware, or INavigateAwareAsync for the Gallery.
    /// </summary>
    public class NavigationFactory
    {
        #region Fields

        /// <summary>
        /// Keyed by module. Export, and any value not matched by name, falls to the export arm, and
        /// each such key keeps its own ExportView.
        /// </summary>
        private readonly Dictionary<NavigationToViewEnum, FrameworkElement> _views = new Dictionary<NavigationToViewEnum, FrameworkElement>();
        private readonly Dictionary<NavigationToViewRightPanelEnum, FrameworkElement> _rightPanelViews = new Dictionary<NavigationToViewRightPanelEnum, FrameworkElement>();
        /// <summary>
        /// Created on the first GetLeftPanelViewModel call for Gallery and reused afterwards.
        /// </summary>
        private StripeViewModel _stripeViewModel;
        /// <summary>
        /// Set by Initialize; captured into the TrialViewModel only when the Login view is first
        /// built.
        /// </summary>
        private Action _onCheckActivationSuccess;

        #endregion

        #region Properties

        /// <summary>
        /// One process-wide instance, so every caller shares the same cached views and their state.
        /// </summary>
        public static NavigationFactory Instance { get; } = new NavigationFactory();

        #endregion

        #region Methods

        /// <summary>
        /// Of what is handed in, the stand-in modules here need only the activation callback.
        /// </summary>
        public void Initialize(DAMContainer container, DAMLoader loader, Action onCheckActivationSuccess, IImageReaderWrapper imageReader, IImageLoader imageLoader)
        {
            _onCheckActivationSuccess = onCheckActivationSuccess;
        }

        public FrameworkElement GetImageModeView(NavigationToViewEnum module)
        {
            // Example: the first call with Gallery builds a GalleryView and stores it; a second
            // call returns that same element without touching its DataContext.
            if (!_views.TryGetValue(module, out var view))
            {
                view = module switch
                {
                    NavigationToViewEnum.Login => new TrialView { DataContext = new TrialViewModel(_onCheckActivationSuccess) },
                    NavigationToViewEnum.CatalogGallery => new CatalogGalleryView { DataContext = new CatalogGalleryViewModel() },
                    NavigationToViewEnum.Gallery => new GalleryView { DataContext = new GalleryViewModel() },
                    _ => new ExportView { DataContext = new ExportViewModel() }
                };
                _views[module] = view;
            }
            return view;
        }

        public FrameworkElement GetRightPanelView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            if (!_rightPanelViews.TryGetValue(rightPanelMode, out var view))
            {
                // Only Develop gets a DevelopView; Inspector and any other value get an
                // InspectorView, cached under its own key.
                view = rightPanelMode == NavigationToViewRightPanelEnum.Develop ? new DevelopView() : new InspectorView();
                _rightPanelViews[rightPanelMode] = view;
            }
            return view;
        }

        public object GetLeftPanelViewModel(NavigationToViewEnum module)
        {
            // Modules other than Gallery get null, meaning no left-panel view model; ??= keeps one
            // StripeViewModel for all Gallery calls.
            return module == NavigationToViewEnum.Gallery ? _stripeViewModel ??= new StripeViewModel() : null;
        }

        #endregion
    }
}
