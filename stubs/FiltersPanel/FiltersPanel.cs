// Stand-in for the filters panel module, in the assembly that MainContentView.xaml names.

#region Usings

using System.Windows.Controls;
using Luminar.DAM.Core.Containers;

#endregion

namespace Luminar.FiltersPanel.Views
{
    public class FiltersPanelView : UserControl
    {
    }
}

namespace Luminar.FiltersPanel.ViewModels
{
    public class FiltersPanelViewModel
    {
        public FiltersPanelViewModel(DAMContainer container)
        {
        }
    }
}
