// Stand-ins for the catalogue's other modules: the top toolbar, the catalog gallery, the image
// gallery (it shows the current image), the inspector and develop right panels, the stripe and
// the recovery dialog's results.

#region Usings

using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.ViewModels;

#endregion

namespace Luminar.MainContent.Enums
{
    public enum ReloadDialogResultEnum
    {
        RemoveCurrentState,
        RemoveAllStates,
        MoveImageToTrash,
        CloseApp
    }
}

namespace Luminar.DAM.TopToolBar.ViewModels
{
    public class TopToolbarViewModel
    {
        public TopToolbarViewModel(IImageLoader imageLoader, DAMContainer container, DAMLoader loader)
        {
        }
    }
}

namespace Luminar.DAM.Stripe.ViewModels
{
    public class StripeViewModel
    {
    }
}

namespace Luminar.DAM.CatalogGallery.Views
{
    public class CatalogGalleryView : UserControl
    {
        public CatalogGalleryView()
        {
            Content = new TextBlock { Text = TranslatorExtension.Translate("Catalog") };
        }
    }
}

namespace Luminar.DAM.CatalogGallery.ViewModels
{
    public class CatalogGalleryViewModel : INavigateAware
    {
        public void OnNavigateTo(object document)
        {
        }

        public void OnNavigateFrom()
        {
        }
    }
}

namespace Luminar.DAM.Gallery.Views
{
    public class GalleryView : UserControl
    {
        public GalleryView()
        {
            var image = new Image();
            image.SetBinding(Image.SourceProperty, nameof(GalleryViewModel.Image));
            Content = image;
        }
    }
}

namespace Luminar.DAM.Gallery.ViewModels
{
    public class GalleryViewModel : ObservableItem, INavigateAwareAsync
    {
        #region Fields

        private ImageSource _image;

        #endregion

        #region Properties

        public ImageSource Image
        {
            get => _image;
            private set
            {
                _image = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        public Task OnNavigateToAsync(object document)
        {
            Image = (document as DAMDocument)?.Image;
            return Task.CompletedTask;
        }

        public Task OnNavigateFromAsync()
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}

namespace Luminar.DAM.RightPanel.Views
{
    public class InspectorView : UserControl
    {
        public InspectorView()
        {
            Content = new TextBlock { Text = TranslatorExtension.Translate("Inspector") };
        }
    }

    public class DevelopView : UserControl
    {
        public DevelopView()
        {
            Content = new TextBlock { Text = TranslatorExtension.Translate("Develop") };
        }
    }
}
