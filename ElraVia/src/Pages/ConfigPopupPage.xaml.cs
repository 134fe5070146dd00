/*
 * Shows a popup where the user edits the sync server and port, prefilled from Config. Confirming,
 * or tapping outside the popup, runs Config_Clicked, which writes the non-empty fields back to
 * Config, saves the settings and closes the popup.
 */
using AiForms.Renderers;
using ElraVia;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EntryCell = AiForms.Renderers.EntryCell;

namespace ElraVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPopupPage : PopupPage
    {
        public ConfigPopupPage()
        {
            InitializeComponent();

            // Sets the animation used when the popup appears and disappears.
            Animation = new MoveAnimation();

            // A null gateway becomes an empty string, so the placeholder shows instead.
            var serverEntry = new EntryCell
            {
                Title = "Server",
                Placeholder = "Enter Server to Sync",
                ValueText = Config.IPAddressGateway ?? string.Empty,
            };

            // A port of 0 counts as unset and is shown empty rather than as "0".
            var portEntry = new EntryCell
            {
                Title = "Port",
                Placeholder = "Enter Server Port",
                ValueText = Config.Port != 0 ? Config.Port.ToString() : string.Empty
            };

            list.CellTitleColor = GlobalSettings.MainTextColor;
            list.CellValueTextColor = GlobalSettings.SecondaryTextColor;
            list.SeparatorColor = Color.Transparent;

            // Config_Clicked reads Root[0][0] as the server and Root[0][1] as the port, so this
            // order of cells must stay the same.
            list.Root.Add(new Section()
            {
                { new List<EntryCell>() { serverEntry, portEntry }}
            });

        }

        async void Config_Clicked(object sender, EventArgs e)
        {
            // If either cell is missing or is not an EntryCell, the handler returns without saving
            // or closing.
            if (!(list.Root[0][0] is EntryCell serverEntry))
                return;

            if (!(list.Root[0][1] is EntryCell portEntry))
                return;

            // An empty field leaves the current gateway unchanged. The single digits "1", "2" and
            // "3" act as shortcuts for fixed host names, so typing "2" stores the second host. Any
            // other text is stored exactly as typed.
            if (!string.IsNullOrEmpty(serverEntry.ValueText))
            {
                if(serverEntry.ValueText == "1")
                {
                    Config.IPAddressGateway = "app.syncserver.example";
                }
                else if (serverEntry.ValueText == "2")
                {
                    Config.IPAddressGateway = "demo.syncserver.example";
                }
                else if (serverEntry.ValueText == "3")
                {
                    Config.IPAddressGateway = "server18.syncserver.example";
                }
                else
                {
                    Config.IPAddressGateway = serverEntry.ValueText;
                }
            }

            if (!string.IsNullOrEmpty(portEntry.ValueText))
            {
                // Text such as "80a" fails to parse, and the handler returns before SaveSettings
                // and PopAsync. This leaves the popup open behind the alert.
                if (!int.TryParse(portEntry.ValueText, out var port))
                {
                    await DisplayAlert("Error", "Port is not a valid number", "OK");
                    return;
                }

                Config.Port = port;
            }

            // Settings are saved before the popup is removed.
            Config.SaveSettings();
            await PopupNavigation.Instance.PopAsync();
        }

        #region Methods

        /// <summary>
        /// Every override in this region only forwards to its base implementation, except the
        /// back-button and background handlers below.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        protected override bool OnBackgroundClicked()
        {
            // Config_Clicked is async void and is not awaited, so this method returns as soon as
            // the handler reaches its first await. The save or alert then finishes afterwards.
            Config_Clicked(null, null);
            // Returning false keeps the library from closing the popup, so it only closes through
            // PopAsync after saving. If the port fails to parse, the popup stays open with the
            // alert.
            return false;
        }

        #endregion
    }
}
