/*
 * Adds a description and the underlying Report, kept in Tag, to cell data.
 */
namespace ElraVia.ViewModels
{
    public class ReportViewModel : CellViewModel
    {
        public string Description { get; set; }
        public Report Tag { get; set; }
    }
}
