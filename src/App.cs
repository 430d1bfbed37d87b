using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Mediators;
using Common.Web.Interfaces;
using Luminar.Core.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.MainContent.ViewModels;
using Luminar.DAM.MainContent.Views;
using Unity;

namespace Luminar.DAM.MainContent
{
	/// <summary>
	/// The start: registers the services, builds the workspace and shows it in the main window.
	/// Image files given as arguments are opened once the licence check passes.
	/// </summary>
	public class App : Application
	{
		[STAThread]
		public static void Main()
		{
			new App().Run();
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			IOContainer.Instance.RegisterSingleton<ICropSelector, CropSelector>();
			IOContainer.Instance.RegisterSingleton<IDAMPathsProvider, DAMPathsProvider>();
			IOContainer.Instance.RegisterSingleton<IDAMPanelsVisibilityManager, DAMPanelsVisibilityManager>();
			IOContainer.Instance.RegisterSingleton<IHardwareHelper, HardwareHelper>();
			IOContainer.Instance.RegisterSingleton<ICommonCommandMediatorContainer, CommonCommandMediatorContainer>();
			IOContainer.Instance.RegisterSingleton<IDAMCommandMediatorContainer, DAMCommandMediatorContainer>();

			var isFirstLaunch = SettingsProvider.IsFirstLaunch;
			var viewModel = new MainContentViewModel(new ImageReaderWrapper(), new ImageLoader(), new DAMContainer(), isFirstLaunch);
			viewModel.ActivationChecked += container => viewModel.LoadImageFromSettings();
			Exit += (sender, args) => SettingsProvider.Save();

			// Closing the window runs the Files > Close command, so the catalogue shuts down in order.
			MainWindow = new Window { Title = "DAM", Content = new MainContentView { DataContext = viewModel } };
			MainWindow.Closing += (sender, args) => CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close.Execute();
			MainWindow.Show();

			// No onboarding here: a first launch goes straight to the licence check.
			if (isFirstLaunch)
			{
				viewModel.SetFirstView();
			}
		}
	}
}
