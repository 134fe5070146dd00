/*
 * Shows a side menu listing two text cells; tapping the "Configuration" cell opens a configuration
 * page modally.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSideMenu : ContentPage
    {
        public LoginSideMenu()
        {
            InitializeComponent();
            var configcell = new TextCell() { Text = "Configuration", TextColor = GlobalSettings.MainTextColor };
            var sendLog = new TextCell() { Text = "Send Log", TextColor = GlobalSettings.MainTextColor };
            var source = new List<TextCell> { configcell, sendLog};

            // The cells are themselves the items, so taps deliver a TextCell matched by its Text.
            listView.ItemsSource = source;
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as TextCell;
            if (item == null)
                return;

            // Exact text match: renaming the cell in the constructor requires changing this string
            // too.
            if (item.Text == "Configuration")
            {
                Navigation.PushModalAsync(new ConfigurationPage());
            }
        }
    }
}
