/*
 * Extends the shared cell data with the ReportCategory this cell represents.
 */
namespace ElraVia.ViewModels
{
    public class CategoryViewModel : CellViewModel
    {
        public ReportCategory Tag { get; set; }
    }
}
