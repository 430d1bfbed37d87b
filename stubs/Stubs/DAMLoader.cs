// Stand-in for the catalogue's image loader and renderer: it decodes an image with WPF's own
// decoders and applies its history, whose steps are rotations; the failure events tell which
// stage failed.

#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Luminar.Core.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Settings;

#endregion

namespace Luminar.DAM.Core.Models
{
    public interface IDAMImageModel
    {
        string Guid { get; }
        string FilePath { get; }
        List<string> HistorySteps { get; }
    }

    public class DAMImageModel : IDAMImageModel
    {
        public string Guid { get; set; }
        public string FilePath { get; set; }
        public List<string> HistorySteps { get; set; } = new List<string>();
    }

    public class DAMLoader
    {
        #region Fields

        private readonly DAMContainer _container;

        #endregion

        #region Events

        public event Action ImageLoadStateChanged;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageLoadFailed;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> HistoryLoadFailed;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageProcessingOperationFailed;

        #endregion

        #region Constructor

        public DAMLoader(DAMContainer container, ICropSelector cropSelector)
        {
            _container = container;
        }

        #endregion

        #region Properties

        public bool IsPreviewLoadState { get; private set; }

        #endregion

        #region Methods

        public void LoadImageFromSetting()
        {
            var model = _container.GetImageModel(SettingsProvider.DAMSettings.SelectedDocumentGuid);
            if (model != null)
            {
                Load(model);
            }
        }

        /// <summary>
        /// Makes the image the current document; a failure raises the event of its stage.
        /// </summary>
        public bool Load(IDAMImageModel model)
        {
            return Load(model, true);
        }

        /// <summary>
        /// Loads again while recovering from a failure, which is then only returned.
        /// </summary>
        public bool Reload(IDAMImageModel model)
        {
            return Load(model, false);
        }

        private bool Load(IDAMImageModel model, bool raiseFailure)
        {
            SetPreviewLoadState(true);
            try
            {
                BitmapSource image;
                try
                {
                    image = BitmapFrame.Create(new Uri(Path.GetFullPath(model.FilePath)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                catch (Exception)
                {
                    _container.BlackListManager.Add(model.FilePath);
                    return Fail(ImageLoadFailed, model, raiseFailure);
                }

                foreach (var step in model.HistorySteps)
                {
                    if (!Enum.TryParse(step, out Rotation rotation))
                    {
                        return Fail(HistoryLoadFailed, model, raiseFailure);
                    }
                    try
                    {
                        image = new TransformedBitmap(image, new RotateTransform(90 * (int)rotation));
                    }
                    catch (Exception)
                    {
                        return Fail(ImageProcessingOperationFailed, model, raiseFailure);
                    }
                }

                _container.CurrentImageDocument = new DAMDocument(model, image);
                return true;
            }
            finally
            {
                SetPreviewLoadState(false);
            }
        }

        private static bool Fail(Action<IPropagateExceptionEventArgs<IDAMImageModel>> failed, IDAMImageModel model, bool raiseFailure)
        {
            if (raiseFailure)
            {
                failed?.Invoke(new PropagateExceptionEventArgs<IDAMImageModel>(model.FilePath, model));
            }
            return false;
        }

        private void SetPreviewLoadState(bool isPreview)
        {
            IsPreviewLoadState = isPreview;
            ImageLoadStateChanged?.Invoke();
        }

        #endregion
    }
}
