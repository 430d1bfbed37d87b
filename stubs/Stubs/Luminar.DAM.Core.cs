// Stand-in for the catalogue core (DAM): the container with its catalogue of image models, the
// black list of files that failed before, the panels visibility table, the settings, the paths
// and the DAM command mediator. The catalogue, the black list and the settings are kept as files
// in the application data folder.

#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Mediators.Commands;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;
using Unity;

#endregion

namespace Luminar.Core.Interfaces
{
    public interface ICropSelector
    {
    }

    public class CropSelector : ICropSelector
    {
    }
}

namespace Luminar.DAM.Infrastructure.Interfaces
{
    public interface IDAMPathsProvider
    {
        string GetApplicationDataFolderName();
    }

    public class DAMPathsProvider : IDAMPathsProvider
    {
        public string GetApplicationDataFolderName()
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DAM")).FullName;
        }
    }
}

namespace Luminar.DAM.Core.Interfaces
{
    public interface INodeManager
    {
        event Action SelectedFolderDeleted;
    }

    /// <summary>
    /// The folder tree is not here, so no folder is ever deleted.
    /// </summary>
    public class NodeManager : INodeManager
    {
        public event Action SelectedFolderDeleted
        {
            add { }
            remove { }
        }
    }
}

namespace Luminar.DAM.Core.Interfaces.Managers
{
    public interface IDAMPanelsVisibilityManager
    {
        event Action<bool> LeftPanelVisibilityChanged;
        event Action<bool> RightPanelVisibilityChanged;
        event Action<bool> PresetsPanelVisibilityChanged;
        event Action<bool> FiltersPanelVisibilityChanged;
        event Action<bool> ImageAttributesPanelVisibilityChanged;
        event Action<bool> ToolBarShowChanged;

        void OnNavigateToModule(NavigationToViewEnum module);
    }

    public class DAMPanelsVisibilityManager : IDAMPanelsVisibilityManager
    {
        #region Fields

        // Left, right, presets, filters, image attributes, toolbar.
        private static readonly Dictionary<NavigationToViewEnum, bool[]> VisibilityTable = new Dictionary<NavigationToViewEnum, bool[]>
        {
            { NavigationToViewEnum.Login, new[] { false, false, false, false, false, false } },
            { NavigationToViewEnum.CatalogGallery, new[] { true, true, false, true, true, true } },
            { NavigationToViewEnum.Gallery, new[] { true, true, true, false, false, true } },
            { NavigationToViewEnum.Export, new[] { false, false, false, false, false, true } }
        };

        #endregion

        #region Events

        public event Action<bool> LeftPanelVisibilityChanged;
        public event Action<bool> RightPanelVisibilityChanged;
        public event Action<bool> PresetsPanelVisibilityChanged;
        public event Action<bool> FiltersPanelVisibilityChanged;
        public event Action<bool> ImageAttributesPanelVisibilityChanged;
        public event Action<bool> ToolBarShowChanged;

        #endregion

        #region Methods

        public void OnNavigateToModule(NavigationToViewEnum module)
        {
            var visibility = VisibilityTable[module];
            LeftPanelVisibilityChanged?.Invoke(visibility[0]);
            RightPanelVisibilityChanged?.Invoke(visibility[1]);
            PresetsPanelVisibilityChanged?.Invoke(visibility[2]);
            FiltersPanelVisibilityChanged?.Invoke(visibility[3]);
            ImageAttributesPanelVisibilityChanged?.Invoke(visibility[4]);
            ToolBarShowChanged?.Invoke(visibility[5]);
        }

        #endregion
    }
}

namespace Luminar.DAM.Core.Mediators
{
    public interface IDAMCommandMediatorContainer
    {
        AttributesCommands AttributesCommands { get; }
    }

    public class DAMCommandMediatorContainer : IDAMCommandMediatorContainer
    {
        public AttributesCommands AttributesCommands { get; } = new AttributesCommands();
    }
}

namespace Luminar.DAM.Core.Documents
{
    /// <summary>
    /// An image made current by the loader, with its history applied.
    /// </summary>
    public class DAMDocument
    {
        #region Fields

        private readonly IDAMImageModel _model;
        private readonly int _loadedStepCount;

        #endregion

        #region Constructor

        public DAMDocument(IDAMImageModel model, BitmapSource image)
        {
            _model = model;
            _loadedStepCount = model.HistorySteps.Count;
            Image = image;
        }

        #endregion

        #region Properties

        public BitmapSource Image { get; }

        public bool IsDocumentCleaned { get; set; }

        #endregion

        #region Methods

        public bool GetUnsavedChangesPresent()
        {
            return _model.HistorySteps.Count != _loadedStepCount;
        }

        #endregion
    }
}

namespace Luminar.DAM.Core.Settings
{
    public class DAMSettings
    {
        public string SelectedDocumentGuid { get; set; }
        public ViewModesEnum SelectedViewMode { get; set; }
        public NavigationToViewRightPanelEnum SelectedRightPanelView { get; set; }
    }

    /// <summary>
    /// The settings file is read on first use; the start saves it when the application closes.
    /// </summary>
    public static class SettingsProvider
    {
        #region Fields

        private static readonly string FilePath;

        #endregion

        #region Constructor

        static SettingsProvider()
        {
            FilePath = Path.Combine(IOContainer.Instance.Resolve<IDAMPathsProvider>().GetApplicationDataFolderName(), "Settings.json");
            IsFirstLaunch = !File.Exists(FilePath);
            DAMSettings = IsFirstLaunch ? new DAMSettings() : JsonSerializer.Deserialize<DAMSettings>(File.ReadAllText(FilePath));
        }

        #endregion

        #region Properties

        public static bool IsFirstLaunch { get; }

        public static DAMSettings DAMSettings { get; }

        #endregion

        #region Methods

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(DAMSettings));
        }

        #endregion
    }
}

namespace Luminar.DAM.Core.Containers
{
    public class DAMContainer : IDisposable
    {
        #region Fields

        private readonly string _catalogPath;
        private readonly List<DAMImageModel> _images;

        #endregion

        #region Constructor

        public DAMContainer()
        {
            var folder = IOContainer.Instance.Resolve<IDAMPathsProvider>().GetApplicationDataFolderName();
            _catalogPath = Path.Combine(folder, "Catalog.json");
            _images = File.Exists(_catalogPath) ? JsonSerializer.Deserialize<List<DAMImageModel>>(File.ReadAllText(_catalogPath)) : new List<DAMImageModel>();
            BlackListManager = new BlackListManager(folder, LoadManager);
        }

        #endregion

        #region Properties

        public INodeManager NodeManager { get; } = new NodeManager();
        public LoadManager LoadManager { get; } = new LoadManager();
        public BlackListManager BlackListManager { get; }
        public UIController UIController { get; } = new UIController();
        public DAMDocument CurrentImageDocument { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A file already in the catalogue keeps its model.
        /// </summary>
        public IDAMImageModel AddToCatalog(string filePath)
        {
            var model = _images.FirstOrDefault(x => x.FilePath == filePath);
            if (model == null)
            {
                model = new DAMImageModel { Guid = Guid.NewGuid().ToString(), FilePath = filePath };
                _images.Add(model);
            }
            return model;
        }

        public IDAMImageModel GetImageModel(string guid)
        {
            return _images.FirstOrDefault(x => x.Guid == guid);
        }

        public void PrepareCleanDocument(DAMDocument document)
        {
            if (document != null)
            {
                document.IsDocumentCleaned = true;
            }
        }

        public void Dispose()
        {
            File.WriteAllText(_catalogPath, JsonSerializer.Serialize(_images));
        }

        #endregion
    }

    public class LoadManager
    {
        private const string DocumentExtension = ".dam";

        public IEnumerable<string> GetLoadingFilesDocument(string[] paths)
        {
            return paths.Where(x => string.Equals(Path.GetExtension(x), DocumentExtension, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Holds the hashes of the files that failed to load, so they are not opened again.
    /// </summary>
    public class BlackListManager
    {
        #region Fields

        private readonly string _filePath;
        private readonly LoadManager _loadManager;
        private readonly HashSet<string> _hashes;

        #endregion

        #region Constructor

        public BlackListManager(string folder, LoadManager loadManager)
        {
            _filePath = Path.Combine(folder, "BlackList.txt");
            _loadManager = loadManager;
            _hashes = File.Exists(_filePath) ? new HashSet<string>(File.ReadAllLines(_filePath)) : new HashSet<string>();
        }

        #endregion

        #region Methods

        public void Add(string filePath)
        {
            if (File.Exists(filePath))
            {
                _hashes.Add(GetHash(filePath));
            }
        }

        public List<string> GetFilteredImagePaths(string[] paths)
        {
            return paths.Except(_loadManager.GetLoadingFilesDocument(paths)).Where(IsAllowed).ToList();
        }

        /// <summary>
        /// A plug-in opens one image: the first that passes.
        /// </summary>
        public List<string> GetFilteredImagePathsForPlugin(string[] paths)
        {
            return GetFilteredImagePaths(paths).Take(1).ToList();
        }

        public List<FileInfo> GetFilteredDocumentPaths(IEnumerable<FileInfo> documents)
        {
            return documents.Where(x => IsAllowed(x.FullName)).ToList();
        }

        public void SaveHash()
        {
            File.WriteAllLines(_filePath, _hashes);
        }

        private bool IsAllowed(string filePath)
        {
            return File.Exists(filePath) && !_hashes.Contains(GetHash(filePath));
        }

        private static string GetHash(string filePath)
        {
            using var stream = File.OpenRead(filePath);
            return Convert.ToHexString(SHA256.HashData(stream));
        }

        #endregion
    }

    public class UIController
    {
        #region Fields

        private Color _backgroundColor = Color.FromRgb(0x26, 0x26, 0x26);

        #endregion

        #region Events

        public event Action<Color> BackgroundColorChanged;
        public event Action<bool> EditingEnabledChanged;

        #endregion

        #region Properties

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                BackgroundColorChanged?.Invoke(value);
            }
        }

        #endregion

        #region Methods

        public void RaiseEditingEnabledChanged(bool isEnabled)
        {
            EditingEnabledChanged?.Invoke(isEnabled);
        }

        #endregion
    }
}
