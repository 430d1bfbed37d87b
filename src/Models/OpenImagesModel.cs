#region Usings

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;

#endregion

namespace Luminar.DAM.MainContent.Models
{
    public class OpenImagesModel
    {
        #region Fields

        private readonly DAMContainer _container;
        private readonly DAMLoader _loader;

        #endregion

        #region Constructor

        public OpenImagesModel(DAMContainer container, DAMLoader loader)
        {
            _container = container;
            _loader = loader;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the images, then the documents, to the catalogue and makes the first one current.
        /// Its guid is stored only when it loads, so a failed image is not restored at the next
        /// start.
        /// </summary>
        public Task OpenImagesAsync(List<string> imageFiles, List<FileInfo> documents)
        {
            var models = imageFiles.Concat(documents.Select(x => x.FullName)).Select(_container.AddToCatalog).ToList();
            if (models.Any() && _loader.Load(models[0]))
            {
                SettingsProvider.DAMSettings.SelectedDocumentGuid = models[0].Guid;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// May run on a pool thread: the events reach their handlers on the UI thread.
        /// </summary>
        public void NavigateToDevelop()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(NavigationToViewRightPanelEnum.Develop);
        }

        #endregion
    }
}
