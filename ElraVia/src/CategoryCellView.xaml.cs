/*
 * Code-behind for a ContentView whose layout comes from build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraVia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoryCellView : ContentView
	{
		public CategoryCellView ()
		{
			// Builds the XAML-declared layout; named elements exist only after this.
			InitializeComponent ();
		}
	}
}
