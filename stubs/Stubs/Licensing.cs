// Stand-ins for the licence server, the purchase and sign-in pages and the hardware id: the
// licence check always refuses and a purchase always answers unpaid. The trial view is the
// sign-in screen that the refused check leads to.

#region Usings

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.Login.ViewModels;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Commands;

#endregion

namespace Common.Web.Interfaces
{
    public interface IHardwareHelper
    {
    }

    public class HardwareHelper : IHardwareHelper
    {
    }
}

namespace Common.Web.Licensing
{
    /// <summary>
    /// The licence server is not here: every check is refused and no trial day is left.
    /// </summary>
    public class LicenseChecker
    {
        public static LicenseChecker Instance { get; } = new LicenseChecker();

        public bool IsTrial => true;

        public int TrialDays => 0;

        public Task<bool> CheckAsync(Action onOnlineReCheckFailed)
        {
            return Task.FromResult(false);
        }

        public void OnContinueTrial()
        {
        }

        public void OnActivationResult(string result)
        {
        }
    }
}

namespace Common.Settings
{
    public class UrlManager
    {
        public static UrlManager Instance { get; } = new UrlManager();

        /// <summary>
        /// The purchase page is the PURCHASE_URL setting, on this machine when it is not set.
        /// </summary>
        public string GetUrlPurchase(string clientId)
        {
            return (Environment.GetEnvironmentVariable("PURCHASE_URL") ?? "http://localhost/purchase") + "?clientId=" + Uri.EscapeDataString(clientId);
        }
    }
}

namespace Luminar.WebView.Helpers
{
    /// <summary>
    /// No store or web page is here: a purchase opens no window and answers unpaid.
    /// </summary>
    public class WebHelper
    {
        #region Fields

        private const string UnpaidResult = "unpaid";

        private readonly Action<string> _onActivationResult;

        #endregion

        #region Constructor

        public WebHelper(IHardwareHelper hardwareHelper, string folder, object browserHost, Action<string> onActivationResult, Action<string> onClosePopup)
        {
            _onActivationResult = onActivationResult;
        }

        #endregion

        #region Methods

        public void ShowPurchase(string url, List<string> parameters, bool isNorlaRio)
        {
            _onActivationResult(UnpaidResult);
        }

        public Task ShowEvderiaNewsAsync(int launchNumber)
        {
            return Task.CompletedTask;
        }

        public void CloseWebWindow()
        {
        }

        #endregion
    }
}

namespace Common.Login.Views
{
    public class TrialView : UserControl
    {
        public TrialView()
        {
            var panel = new StackPanel();
            panel.Children.Add(CreateButton("Activate", nameof(TrialViewModel.ActivateCommand)));
            panel.Children.Add(CreateButton("Buy", nameof(TrialViewModel.PurchaseCommand)));
            Content = panel;
        }

        private static Button CreateButton(string text, string commandPath)
        {
            var button = new Button { Content = TranslatorExtension.Translate(text) };
            button.SetBinding(ButtonBase.CommandProperty, commandPath);
            return button;
        }
    }
}

namespace Common.Login.ViewModels
{
    public class TrialViewModel : INavigateAware
    {
        #region Fields

        private readonly Action _onActivationSuccess;

        #endregion

        #region Constructor

        public TrialViewModel(Action onActivationSuccess)
        {
            _onActivationSuccess = onActivationSuccess;
            ActivateCommand = new DelegateCommand<object>(_ => Activate());
            PurchaseCommand = new DelegateCommand<object>(_ => EventContainer.EventInstance.EventAggregator.GetEvent<ShowPurchase>().Publish());
        }

        #endregion

        #region Properties

        public DelegateCommand<object> ActivateCommand { get; }
        public DelegateCommand<object> PurchaseCommand { get; }

        #endregion

        #region Methods

        public void OnNavigateTo(object document)
        {
        }

        public void OnNavigateFrom()
        {
        }

        /// <summary>
        /// The success callback runs only when the licence check passes.
        /// </summary>
        private async void Activate()
        {
            if (await LicenseChecker.Instance.CheckAsync(() => NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Login)))
            {
                _onActivationSuccess();
            }
        }

        #endregion
    }
}
