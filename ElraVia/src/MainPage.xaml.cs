using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraVia
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        int count = 0;

        public MainPage()
        {
            InitializeComponent();

            // Opens the login screen on top of this page as soon as it is built; the returned task
            // is not awaited.
            Navigation.PushAsync(new Pages.LoginPage());
        }

        /// <summary>
        /// The count belongs to this page instance, so the first click reads "You clicked 1 times."
        /// </summary>
        void Handle_Clicked(object sender, System.EventArgs e)
        {
            count++;

            (sender as Button).Text = string.Format("You clicked {0} times.", count);
        }
    }
}
