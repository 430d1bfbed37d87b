// Stand-ins for the shared modules: the export module, the save dialog of plug-in mode and the
// plug-in host, which is not here, so the program runs standalone.

#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Prism.Commands;

#endregion

namespace Common.ExportDialog.Views
{
    public class ExportView : UserControl
    {
        public ExportView()
        {
            Content = new TextBlock { Text = TranslatorExtension.Translate("Export") };
        }
    }
}

namespace Common.ExportDialog.ViewModels
{
    public class ExportViewModel : INavigateAware
    {
        public void OnNavigateTo(object document)
        {
        }

        public void OnNavigateFrom()
        {
        }
    }
}

namespace Common.FileSaveDialog.Views
{
    public class FileSaveDialogView : Window
    {
        public FileSaveDialogView()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            var panel = new StackPanel();
            var question = new TextBlock();
            question.SetBinding(TextBlock.TextProperty, "Message");
            panel.Children.Add(question);
            foreach (var answer in new[] { "Save", "Don't save" })
            {
                var button = new Button { Content = TranslatorExtension.Translate(answer), CommandParameter = this };
                button.SetBinding(ButtonBase.CommandProperty, "AnswerCommand");
                panel.Children.Add(button);
            }
            Content = panel;
        }
    }
}

namespace Common.FileSaveDialog.ViewModels
{
    /// <summary>
    /// The editor that writes the changes is not here, so either answer closes the dialog and
    /// ends with the callback.
    /// </summary>
    public class FileSaveDialogViewModel
    {
        #region Fields

        private readonly Action _onAnswered;

        #endregion

        #region Constructor

        public FileSaveDialogViewModel(Action onAnswered, bool isClosing)
        {
            _onAnswered = onAnswered;
            Message = TranslatorExtension.Translate(isClosing ? "Save the changes before closing?" : "Save the changes?");
            AnswerCommand = new DelegateCommand<Window>(Answer);
        }

        #endregion

        #region Properties

        public string Message { get; }
        public DelegateCommand<Window> AnswerCommand { get; }

        #endregion

        #region Methods

        private void Answer(Window window)
        {
            window.DialogResult = true;
            _onAnswered();
        }

        #endregion
    }
}

namespace Common.Plugin
{
    public interface IPluginManager
    {
        void Initialize(string[] arguments);
    }

    public class PluginManager : IPluginManager
    {
        public static IPluginManager Instance { get; } = new PluginManager();

        /// <summary>
        /// No host program runs this as a plug-in, so there is no plug-in session to set up.
        /// </summary>
        public void Initialize(string[] arguments)
        {
        }
    }

    public class PluginHelper
    {
        public static PluginHelper Instance { get; } = new PluginHelper();

        public bool IsPluginMode => false;
    }
}
