// Stand-in for the AiForms SettingsView package (not served here). The view and its cells only
// hold the values the pages set and the phone changes; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class SettingsView : View
    {
        public List<Section> Root { get; } = new List<Section>();

        public bool HasUnevenRows { get; set; }
        public double HeaderHeight { get; set; }
        public Color SeparatorColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public Color HeaderTextColor { get; set; }
        public Color FooterTextColor { get; set; }
        public double FooterFontSize { get; set; }
        public Color CellBackgroundColor { get; set; }
        public Color CellTitleColor { get; set; }
        public double CellTitleFontSize { get; set; }
        public Color CellValueTextColor { get; set; }
        public double CellValueTextFontSize { get; set; }
        public Color CellDescriptionColor { get; set; }
        public double CellDescriptionFontSize { get; set; }
        public Color CellHintTextColor { get; set; }
        public double CellHintFontSize { get; set; }
        public Color CellAccentColor { get; set; }
    }

    /// <summary>
    /// The cells of one section, in order; a list of cells can be added at once.
    /// </summary>
    public class Section : List<CellBase>
    {
        public void Add(IEnumerable<CellBase> cells) => AddRange(cells);
    }

    public class CellBase : Cell
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public Color BackgroundColor { get; set; }
        public Color AccentColor { get; set; }
        public Color HintTextColor { get; set; }
        public string IconSource { get; set; }
        public Size IconSize { get; set; }
    }

    public class EntryCell : CellBase
    {
        public string ValueText { get; set; }
        public string Placeholder { get; set; }
        public Keyboard Keyboard { get; set; }
    }

    public class SwitchCell : CellBase
    {
        public bool On { get; set; }
    }

    public class LabelCell : CellBase
    {
    }

    public class DatePickerCell : CellBase
    {
        public System.DateTime Date { get; set; }
    }

    public class PickerCell : CellBase
    {
        public IList ItemsSource { get; set; }
        public IList SelectedItems { get; set; }
        /// <summary>
        /// The name of the item property that is shown for each item.
        /// </summary>
        public string DisplayMember { get; set; }
        public int MaxSelectedNumber { get; set; }
        public bool UsePickToClose { get; set; }
        public bool KeepSelectedUntilBack { get; set; }
    }
}
