/*
 * Hosts the main content layout; when the control's Loaded event fires, it asks WPF to move
 * keyboard focus forward to the next focusable element in tab order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Luminar.FiltersPanel.Views;

namespace Luminar.DAM.MainContent.Views
{
	/// <summary>
	/// Interaction logic for MainContentView.xaml
	/// </summary>
	public partial class MainContentView : UserControl
	{
		public MainContentView()
		{
			InitializeComponent();
			Loaded += MainContentLoaded;
		}

		private void MainContentLoaded(object sender, RoutedEventArgs e)
		{
			ChangeFocus();
		}

		private void ChangeFocus()
		{
			var request = new TraversalRequest(FocusNavigationDirection.Next);
			MoveFocus(request);
		}
	}
}
