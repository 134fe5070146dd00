/*
 * Shows the active subcategories and then the reports under one parent category id in a list, and
 * drills down when a row is tapped. Tapping a category pushes a new instance of this same page for
 * that category, and tapping a report opens a parameters page for it. A template selector picks
 * each row's layout by its view model type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraVia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoriesPage : ContentPage
	{
		Dictionary<Guid, object> displayedCells = new Dictionary<Guid, object>();
		ObservableCollection<CellViewModel> Cells { get { return cells; } }
		ObservableCollection<CellViewModel> cells = new ObservableCollection<CellViewModel>();
		public CategoriesPage(int parent)
		{
			InitializeComponent();
			Title = "Categories";
			// Only a positive parent id is looked up for a title. Otherwise, or when no category
			// has that id, the title stays "Categories".
			if (parent > 0)
			{
				var category = ReportCategory.ReportCategories.FirstOrDefault(x => x.ReportCategoryId == parent);
				if (category != null)
					Title = category.Name;
			}
			CategoriesListView.HasUnevenRows = true;
			CategoriesListView.SeparatorVisibility = SeparatorVisibility.None;
			
			// Categories are added before reports, so they are listed first. Inactive categories
			// are skipped.
			foreach (var c in ReportCategory.ReportCategories.Where(x => x.ParentId == parent && x.IsActive))
			{
				var category = new CategoryViewModel();
				category.Tag = c;
				category.Title = c.Name;
				category.ImagePath = "";
				cells.Add(category);
			}
			foreach (var r in Report.GetReports(parent))
			{
				var report = new ReportViewModel();
				report.Tag = r;
				report.Title = r.Name;
				report.Description = r.Description;
				report.ImagePath = "report.png";
				cells.Add(report);
			}
			CategoriesListView.ItemsSource = cells;
			CategoriesListView.ItemTapped += CategoriesListView_ItemTapped;
		}
		async void CategoriesListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item is CategoryViewModel)
			{
				var category = (e.Item as CategoryViewModel).Tag;
				// Each level pushes a new page filtered by the tapped category's id, so going back
				// returns one level up the tree.
				await Navigation.PushAsync(new CategoriesPage(category.ReportCategoryId));
			}
			else if (e.Item is ReportViewModel)
			{
				var report = (e.Item as ReportViewModel).Tag;
				// The result of the parameters command for this report id is obtained before the
				// page is pushed and is handed to its constructor.
				var parameters = Commands.ExecuteReportParametersCommand(report.Id);
				await Navigation.PushAsync(new ParametersPage(report, parameters));
			}
		}
	}

	public class CategoryReportTemplateSelector : DataTemplateSelector
	{
		public DataTemplate CategoryTemplate { get; set; }
		public DataTemplate ReportTemplate { get; set; }
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Any item that is not a category view model, null included, gets the report template.
			if (item is ViewModels.CategoryViewModel)
				return CategoryTemplate;
			return ReportTemplate;
		}
	}
}
