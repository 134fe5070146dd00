using Xamarin.Forms;

namespace ElraVia.Pages
{
	/// <summary>
	/// Shows a downloaded report: a WebView on the PDF file.
	/// </summary>
	public class PdfPage : ContentPage
	{
		public PdfPage(string path)
		{
			Title = "PDF";
			Content = new WebView { Source = path };
		}
	}
}
