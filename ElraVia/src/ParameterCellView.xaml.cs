using AiForms.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraVia
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterCellView : ContentView
    {
        /// <summary>
        /// White, square-cornered, shadowed frame with margin 20 on Android and iOS; it holds no
        /// child content.
        /// </summary>
        public ParameterCellView()
        {
            InitializeComponent();
        }
    }
}
