using System.Windows;
using System.Windows.Controls;

namespace Luminar.DAM.MainContent.Views
{
	/// <summary>
	/// Interaction logic for ImageAttributesView.xaml
	/// </summary>
	public partial class ImageAttributesView : UserControl
	{
		/// <summary>
		/// The code-behind holds no logic beyond loading the XAML.
		/// </summary>
		public ImageAttributesView()
		{
			InitializeComponent();
		}
	}
}
