/*
 * Compiled-XAML row view whose button click looks up the row's report and shows its description in
 * an alert on the app's main page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Prism;

namespace ElraVia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCellView : ContentView
    {
        public CustomCellView ()
        {
            InitializeComponent ();
        }

        public CustomCellView(string title)
        {
            InitializeComponent();
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // The circle button's binding context is the row's ReportViewModel; its Tag is the report.
            var report = ((sender as Button).BindingContext as ViewModels.ReportViewModel).Tag;
            // The alert is raised on the application's current main page, titled "Description",
            // with the report's Description as its message and a single OK button.
            PrismApplicationBase.Current.MainPage.DisplayAlert("Description", report.Description, "OK");
        }
    }
}
