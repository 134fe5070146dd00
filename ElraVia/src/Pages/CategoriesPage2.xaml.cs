/*
 * Shows one level of a report category tree as a tappable list. The constructor fills the list
 * with active child categories first, then the reports under the given parent. Tapping a category
 * opens another instance of this page for that category. Tapping a report loads its parameters and
 * opens a parameters page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ElraVia.Pages;
using ElraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraVia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoriesPage2 : ContentPage
	{
		private ObservableCollection<CellViewModel> Cells { get { return cells; } }
		private ObservableCollection<CellViewModel> cells = new ObservableCollection<CellViewModel>();

		public CategoriesPage2(int parent = 0)
		{
			InitializeComponent();

			listView.HasUnevenRows = true;
			listView.SeparatorVisibility = SeparatorVisibility.None;
			listView.ItemsSource = cells;
			listView.ItemTapped += ListView_ItemTapped;

			Title = "Categories";

			// With parent 0, or an id that matches no category, the title stays "Categories".
			if (parent > 0)
			{
				var category = ReportCategory.ReportCategories.FirstOrDefault(x => x.ReportCategoryId == parent);
				if (category != null)
					Title = category.Name;
			}

			foreach (var category in ReportCategory.ReportCategories.Where(x => x.ParentId == parent && x.IsActive))
			{
				cells.Add(new CategoryViewModel { Tag = category, Title = category.Name, ImagePath = "" });
			}

			// Reports are added after the category loop, so they list below the subcategories.
			foreach (var report in Report.GetReports(parent))
			{
				cells.Add(new ReportViewModel { Tag = report, Title = report.Name, Description = report.Description, ImagePath = "report.png" });
			}
		}

		private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item is CategoryViewModel)
			{
				var category = ((CategoryViewModel) e.Item).Tag;
				await Navigation.PushAsync(new CategoriesPage2(category.ReportCategoryId));
			}
			else if (e.Item is ReportViewModel)
			{
				var report = ((ReportViewModel) e.Item).Tag;
				// The parameters are loaded before navigation, so the page push waits for them.
				var parameters = Commands.ExecuteReportParametersCommand(report.Id);
				await Navigation.PushAsync(new ParametersPage(report, parameters));
			}
		}
	}
}
