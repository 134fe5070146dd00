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

        /// <summary>
        /// The title argument is never used; the cell's content comes only from its binding
        /// context.
        /// </summary>
        public CustomCellView(string title)
        {
            InitializeComponent();
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // The circle button's Text is bound to the report Index and drawn in a transparent
            // colour, so the tap handler reads the index back from it; a non-numeric Text throws.
            var idx = int.Parse((sender as Button).Text);
            var report = Report.ReportsList[idx];
            (Prism.PrismApplicationBase.Current as Application).MainPage.DisplayAlert("Description", report.Description, "OK");
        }
    }
}
