/*
 * Shows a list of two AiForms entry cells titled Server and Port.
 */
using AiForms.Renderers;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EntryCell = AiForms.Renderers.EntryCell;

namespace ElraVia.Pages
{
	public partial class ConfigurationPage : ContentPage
	{
		public ConfigurationPage()
		{
			InitializeComponent();

			var itemSource = new List<EntryCell>()
			{
				new EntryCell()
				{
					Title = "Server"
				},
				new EntryCell()
				{
					Title = "Port"
				},

			};
			// This runs after InitializeComponent, which creates listView from the XAML, so the
			// list exists here.
			listView.ItemsSource = itemSource;
		}
	}
}
