/*
 * Presents the main content area as bindable state: visibility flags for the side panels, presets
 * list, filters panel, image attributes panel and toolbar, plus the current main and right-panel
 * views, the stripe view model and the background brush. Init builds a MainContentModel, a
 * NavigationModel, a RightPanelNavigationModel and the toolbar and filters view models. It then
 * subscribes to their events, so each reported change is copied into a property and announced to
 * bindings. Load and processing failures open a modal ReloadImageDialog whose buttons call back
 * into the recovery methods here. ActivationChecked is raised again to outside listeners, carrying
 * the shared container.
 */
using System;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Plugin;
using Luminar.Core.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.MainContent.Models;
using Luminar.DAM.MainContent.Views;
using Luminar.DAM.TopToolBar.ViewModels;
using Luminar.FiltersPanel.ViewModels;
using Luminar.MainContent.Enums;
using Unity;
using DAMContainer = Luminar.DAM.Core.Containers.DAMContainer;
using RightPanelNavigationModel = Luminar.DAM.MainContent.Models.RightPanelNavigationModel;

namespace Luminar.DAM.MainContent.ViewModels
{
	public class MainContentViewModel : ObservableItem
	{
		private DAMContainer _container;
		private MainContentModel _model;
		private NavigationModel _navigationModel;
		private RightPanelNavigationModel _rightPanelNavigationModel;
		private TopToolbarViewModel _topToolbarViewModel;
		private FiltersPanelViewModel _filtersPanelViewModel;
		private object _stripeViewModel;
		private object _currentView;
		private object _rightPanelCurrentView;
		private bool _isToolBarShow;
		/// <summary>
		/// Starts true, so manipulation is allowed until the first load-state or right-panel change
		/// runs UpdateIsManipulationEnabled.
		/// </summary>
		private bool _isManipulationEnabled = true;
		private bool _leftPanelIsVisible;
		private bool _rightPanelIsVisible;
		private bool _presetsListIsVisible;
		private bool _filtersPanelIsVisible;
		private bool _imageAttributesPanelVisible;
		/// <summary>
		/// Set once, at the end of Init, and read by the ImageAttributesPanelVisible getter; no
		/// change notification is raised for it.
		/// </summary>
		private bool _isPluginMode;
		private SolidColorBrush _backgroundColor;
		/// <summary>
		/// Raised from OnActivationChecked after the right panel has been reset to its first view,
		/// passing the container this view model was built with.
		/// </summary>
		public event Action<DAMContainer> ActivationChecked;

		public object CurrentView
		{
			get => _currentView;
			set
			{
				if (_currentView != value)
				{
					_currentView = value;
					RaisePropertyChanged(nameof(CurrentView));
				}
			}
		}

		public object RightPanelCurrentView
		{
			get => _rightPanelCurrentView;
			set
			{
				if (_rightPanelCurrentView != value)
				{
					_rightPanelCurrentView = value;
					RaisePropertyChanged(nameof(RightPanelCurrentView));
				}
			}
		}

		public object StripeViewModel
		{
			get => _stripeViewModel;
			set
			{
				if (_stripeViewModel != value)
				{
					_stripeViewModel = value;
					RaisePropertyChanged(nameof(StripeViewModel));
				}
			}
		}

		public bool LeftPanelIsVisible
		{
			get => _leftPanelIsVisible;
			set
			{
				if (_leftPanelIsVisible != value)
				{
					_leftPanelIsVisible = value;
					RaisePropertyChanged(nameof(LeftPanelIsVisible));
				}
			}
		}

		public bool RightPanelIsVisible
		{
			get => _rightPanelIsVisible;
			set
			{
				if (_rightPanelIsVisible != value)
				{
					_rightPanelIsVisible = value;
					RaisePropertyChanged(nameof(RightPanelIsVisible));
				}
			}
		}

		public bool PresetsListIsVisible
		{
			get => _presetsListIsVisible;
			set
			{
				if (_presetsListIsVisible != value)
				{
					_presetsListIsVisible = value;
					RaisePropertyChanged(nameof(PresetsListIsVisible));
				}
			}
		}

		public bool FiltersPanelIsVisible
		{
			get => _filtersPanelIsVisible;
			set
			{
				if (_filtersPanelIsVisible != value)
				{
					_filtersPanelIsVisible = value;
					RaisePropertyChanged(nameof(FiltersPanelIsVisible));
				}
			}
		}

		public bool ImageAttributesPanelVisible
		{
			// Plugin mode hides the panel whatever the stored flag says: with the field true and
			// plugin mode true, bindings read false. The setter compares against the raw field, so
			// setting true in plugin mode still raises a change while the bound value stays false.
			get => _imageAttributesPanelVisible && !_isPluginMode;
			set
			{
				if (_imageAttributesPanelVisible != value)
				{
					_imageAttributesPanelVisible = value;
					RaisePropertyChanged(nameof(ImageAttributesPanelVisible));
				}
			}
		}

		public bool IsToolBarShow
		{
			get => _isToolBarShow;
			set
			{
				if (_isToolBarShow != value)
				{
					_isToolBarShow = value;

					RaisePropertyChanged(nameof(IsToolBarShow));
				}
			}
		}

		public bool IsManipulationEnabled
		{
			get => _isManipulationEnabled;
			set
			{
				if (_isManipulationEnabled != value)
				{
					_isManipulationEnabled = value;
					RaisePropertyChanged(nameof(IsManipulationEnabled));
				}
			}
		}

		public TopToolbarViewModel TopToolbarViewModel
		{
			get => _topToolbarViewModel;
			set
			{
				// Compares references, so assigning a different instance always notifies, even if
				// it is equivalent to the current one; the same holds for the filters view model
				// and the brush.
				if (!ReferenceEquals(_topToolbarViewModel, value))
				{
					_topToolbarViewModel = value;
					RaisePropertyChanged(nameof(TopToolbarViewModel));
				}
			}
		}

		public FiltersPanelViewModel FiltersPanelViewModel
		{
			get => _filtersPanelViewModel;
			set
			{
				if (!ReferenceEquals(_filtersPanelViewModel, value))
				{
					_filtersPanelViewModel = value;
					RaisePropertyChanged(nameof(FiltersPanelViewModel));
				}
			}
		}

		public SolidColorBrush BackgroundColor
		{
			get => _backgroundColor;
			set
			{
				if (!ReferenceEquals(_backgroundColor, value))
				{
					_backgroundColor = value;
					RaisePropertyChanged(nameof(BackgroundColor));
				}
			}
		}

		/// <summary>
		/// isFirstLaunch decides whether Init shows the first view right away or leaves that to a
		/// later SetFirstView call.
		/// </summary>
		public MainContentViewModel(IImageReaderWrapper imageReader, IImageLoader imageLoader, DAMContainer container, bool isFirstLaunch)
		{
			Init(imageReader, imageLoader, container, isFirstLaunch);
		}

		/// <summary>
		/// Lets the caller show the first view later, which covers the first-launch case where
		/// SetLoadAfterOnboardingState skips it.
		/// </summary>
		public void SetFirstView()
		{
			_navigationModel?.SetFirstView();
		}

		private void Init(IImageReaderWrapper imageReader, IImageLoader imageLoader, DAMContainer container, bool isFirstLaunch)
		{
			_container = container;
			// The crop selector comes from the global IOContainer rather than from the constructor
			// arguments.
			ICropSelector selector = IOContainer.Instance.Resolve<ICropSelector>();
			_model = new MainContentModel(_container, selector);
			_model.BackgroundColorChanged += OnBackgroundColorChanged;
			_model.PresetsPanelVisibilityChanged += OnPresetsPanelVisibilityChanged;
			_model.RightPanelVisibilityChanged += OnRightPanelVisibilityChanged;
			_model.LeftPanelVisibilityChanged += OnLeftPanelVisibilityChanged;
			_model.FiltersPanelVisibilityChanged += OnFiltersPanelVisibilityChanged;
			_model.ImageAttributesPanelVisibilityChanged += OnImageAttributesPanelVisibilityChanged;
			_model.ToolBarShowChanged += OnToolBarShowChanged;
			_model.ImageLoadStateChanged += OnImageLoadStateChanged;
			_model.ImageProcessingOperationFailed += OnImageProcessingOperationFailed;
			// History load failures share the processing-failure handler, so they offer the same
			// four recovery choices.
			_model.HistoryLoadFailed += OnImageProcessingOperationFailed;
			_model.ImageLoadFailed += OnImageLoadFailed;

			// Takes the initial brush from the model; later changes arrive through
			// OnBackgroundColorChanged.
			BackgroundColor = _model.GetSelectedColor();

			// NavigationModel shares the model's OpenImagesModel and Loader, and the toolbar view
			// model below gets the same Loader, so all of them act on one loader instance.
			_navigationModel = new NavigationModel(imageReader, imageLoader, _container, _model.OpenImagesModel, _model.Loader);
			_navigationModel.CurrentViewChanged += OnCurrentViewChanged;
			_navigationModel.CurrentLeftPanelViewModelChanged += OnCurrentLeftPanelViewModelChanged;
			_navigationModel.ActivationChecked += OnActivationChecked;
			TopToolbarViewModel = new TopToolbarViewModel(imageLoader, _container, _model.Loader);
			FiltersPanelViewModel = new FiltersPanelViewModel(_container);
			// UpdateIsManipulationEnabled reads IsDevelopMode from this model, so it must exist
			// before load-state or right-panel events arrive.
			_rightPanelNavigationModel = new RightPanelNavigationModel(_container.NodeManager);
			_rightPanelNavigationModel.CurrentViewChanged += OnRightPanelCurrentViewChanged;

			// Runs after every navigation model is built, because it calls into _navigationModel.
			SetLoadAfterOnboardingState(isFirstLaunch);

			_isPluginMode = PluginHelper.Instance.IsPluginMode;
		}

		public void LoadImageFromSettings()
		{
			_model.Loader.LoadImageFromSetting();
		}

		/// <summary>
		/// Offers only two choices, move to trash or close. Since no RemoveCurrentState entry is
		/// passed, the dialog view model makes move-to-trash the default. ShowDialog blocks until
		/// one of the dialog's commands sets DialogResult.
		/// </summary>
		private void OnImageLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
		{
			ReloadImageDialog dialog = new ReloadImageDialog()
			{
				Owner = System.Windows.Application.Current.MainWindow,
				DataContext =
					new ReloadImageDialogViewModel(args, new()
						{
							{ReloadDialogResultEnum.MoveImageToTrash, (TranslatorExtension.Translate("Move to trash"), MoveImageToTrash)},
							{ReloadDialogResultEnum.CloseApp, (TranslatorExtension.Translate("Close <AppName>"), CloseApplication)}
						})
			};
			dialog.ShowDialog();
		}

		/// <summary>
		/// Offers all four recovery choices. Because RemoveCurrentState is present, undoing the
		/// last step remains the dialog's default.
		/// </summary>
		private void OnImageProcessingOperationFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
		{
			ReloadImageDialog dialog = new ReloadImageDialog()
			{
				Owner = System.Windows.Application.Current.MainWindow,
				DataContext =
					new ReloadImageDialogViewModel(args, new()
						{
							{ReloadDialogResultEnum.RemoveCurrentState, (TranslatorExtension.Translate("Undo last step"), RemoveLastStepAndReload)},
							{ReloadDialogResultEnum.RemoveAllStates, (TranslatorExtension.Translate("Clear image history"), RemoveAllStepsAndReload)},
							{ReloadDialogResultEnum.MoveImageToTrash, (TranslatorExtension.Translate("Move to trash"), MoveImageToTrash)},
							{ReloadDialogResultEnum.CloseApp, (TranslatorExtension.Translate("Close <AppName>"), CloseApplication)}
						})
			};
			dialog.ShowDialog();
		}

		/// <summary>
		/// On a first launch it only records the state in the navigation model; otherwise it also
		/// shows the first view immediately.
		/// </summary>
		private void SetLoadAfterOnboardingState(bool isFirstLaunch)
		{
			_navigationModel?.SetLoadAfterOnboardingState(isFirstLaunch);
			if (!isFirstLaunch)
			{
				_navigationModel?.SetFirstView();
			}
		}

		private void RemoveLastStepAndReload(IDAMImageModel model)
		{
			// A false result means the reload did not succeed, and the navigation model is then
			// closed, the same outcome as choosing Close in the dialog.
			if (!_model.RemoveLastStepAndReload(model))
			{
				_navigationModel.Close();
			}
		}

		private void RemoveAllStepsAndReload(IDAMImageModel model)
		{
			if (!_model.RemoveAllImageHistoryAndReload(model))
			{
				_navigationModel.Close();
			}
		}

		/// <summary>
		/// Ignores the failed image passed in. It executes the shared MoveToTrash command from the
		/// DAM mediator, so it acts on whatever that command targets.
		/// </summary>
		private void MoveImageToTrash(IDAMImageModel model)
		{
			IDAMCommandMediatorContainer mediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
			mediator.AttributesCommands.MoveToTrash.Execute();
		}

		/// <summary>
		/// The image argument is unused; closing goes through the navigation model.
		/// </summary>
		private void CloseApplication(IDAMImageModel model)
		{
			_navigationModel.Close();
		}

		private void OnBackgroundColorChanged(SolidColorBrush color)
		{
			BackgroundColor = color;
		}

		private void OnActivationChecked()
		{
			// Resets the right panel before notifying listeners, so they observe it already on its
			// first view.
			_rightPanelNavigationModel?.SetFirstView();
			ActivationChecked?.Invoke(_container);
		}

		/// <summary>
		/// A load-state change can flip preview mode, so both manipulation and panel layout are
		/// recomputed.
		/// </summary>
		private void OnImageLoadStateChanged()
		{
			UpdateIsManipulationEnabled();

			ChangeStripeVisibility();
		}

		private void ChangeStripeVisibility()
		{
			// Panel visibility is only adjusted while the model is in preview load state; other
			// states leave the panels as they are.
			if (_model.IsPreviewLoadState)
			{
				_navigationModel.ChangePanelVisibilityOnModuleChanged();
			}
		}

		private void OnRightPanelCurrentViewChanged(object currentView)
		{
			RightPanelCurrentView = currentView;
			// A right-panel switch may enter or leave develop mode, which feeds the manipulation
			// rule.
			UpdateIsManipulationEnabled();
		}

		private void OnCurrentLeftPanelViewModelChanged(object leftPanelDataContext)
		{
			StripeViewModel = leftPanelDataContext;
		}

		private void OnCurrentViewChanged(object currentView)
		{
			CurrentView = currentView;
		}

		private void OnFiltersPanelVisibilityChanged(bool isVisible)
		{
			FiltersPanelIsVisible = isVisible;
		}

		private void OnPresetsPanelVisibilityChanged(bool isVisible)
		{
			PresetsListIsVisible = isVisible;
		}

		private void OnRightPanelVisibilityChanged(bool isVisible)
		{
			RightPanelIsVisible = isVisible;
		}

		private void OnLeftPanelVisibilityChanged(bool isVisible)
		{
			LeftPanelIsVisible = isVisible;
		}

		private void OnImageAttributesPanelVisibilityChanged(bool isVisible)
		{
			ImageAttributesPanelVisible = isVisible;
		}

		private void OnToolBarShowChanged(bool isToolBarShow)
		{
			IsToolBarShow = isToolBarShow;
		}

		private void UpdateIsManipulationEnabled()
		{
			// Manipulation is disabled only when develop mode and preview load state hold
			// together. Develop true with preview true gives false; develop true with preview
			// false gives true; develop false always gives true.
			IsManipulationEnabled = !_rightPanelNavigationModel.IsDevelopMode || !_model.IsPreviewLoadState;
		}
	}
}
