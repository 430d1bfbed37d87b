using System.Windows;

namespace Luminar.DAM.MainContent.Views
{
	/// <summary>
	/// Interaction logic for ReloadImageDialog.xaml
	/// </summary>
	public partial class ReloadImageDialog : Window
	{
		/// <summary>
		/// Holds no logic; the opener supplies a ReloadImageDialogViewModel as DataContext.
		/// </summary>
		public ReloadImageDialog()
		{
			InitializeComponent();
		}
	}
}
