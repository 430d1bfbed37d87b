// Stand-in for the shared core library: image reading and loading services, navigation-aware
// view models, property change notification and the translator, whose keys are the English texts.

#region Usings

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

#endregion

namespace Common.Core.Interfaces
{
    public interface IImageReaderWrapper
    {
        void CancellAllLoads();
    }

    public interface IImageLoader
    {
    }

    public interface IPropagateExceptionEventArgs<out T>
    {
        string FileName { get; }
        T Model { get; }
    }

    public interface INavigateAware
    {
        void OnNavigateTo(object document);
        void OnNavigateFrom();
    }

    public interface INavigateAwareAsync
    {
        Task OnNavigateToAsync(object document);
        Task OnNavigateFromAsync();
    }

    /// <summary>
    /// The image reading engine is not here: images are decoded at once by DAMLoader, so no load
    /// is left pending to cancel.
    /// </summary>
    public class ImageReaderWrapper : IImageReaderWrapper
    {
        public void CancellAllLoads()
        {
        }
    }

    public class ImageLoader : IImageLoader
    {
    }

    public class PropagateExceptionEventArgs<T> : IPropagateExceptionEventArgs<T>
    {
        public PropagateExceptionEventArgs(string fileName, T model)
        {
            FileName = fileName;
            Model = model;
        }

        public string FileName { get; }
        public T Model { get; }
    }
}

namespace Common.MVVM
{
    public class ObservableItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Common.Localizer.Helpers
{
    public static class TranslatorExtension
    {
        /// <summary>
        /// Only the English texts are here, and they are the keys.
        /// </summary>
        public static string Translate(string key)
        {
            return key;
        }
    }
}
