/*
 * Builds a form from a report's parameter list and turns what the user enters into name/value
 * pairs for a PDF request. The constructor styles a SettingsView and calls FillTable. FillTable
 * adds one section per parameter and picks a switch, entry, date or picker cell from the
 * parameter's CLR type, its name and the flags in its description. When Generate PDF is tapped,
 * Handle_Clicked walks the sections in the same order, reads each cell by its type and Title,
 * checks numbers and picker selections, and passes the pairs with the report Id to Commands. A
 * non-empty returned path opens a PdfPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElraVia.Classes;
using ElraVia.Classes.Helpers;
using ElraVia.Enumerators;
using ElraVia.ViewModels;
using static AiForms.Renderers.CellBase;
using Section = AiForms.Renderers.Section;
using SwitchCell = AiForms.Renderers.SwitchCell;
using EntryCell = AiForms.Renderers.EntryCell;
using LabelCell = AiForms.Renderers.LabelCell;
using DatePickerCell = AiForms.Renderers.DatePickerCell;
using Xamarin.Forms;

namespace ElraVia.Pages
{
    public partial class ParametersPage : ContentPage
    {
        
        /// <summary>
        /// Null when the parameterless constructor is used.
        /// </summary>
        AiForms.Renderers.SettingsView table;
        /// <summary>
        /// Wraps the orange button built in the constructor. Handle_Clicked sets IsBusy to true on
        /// entry. It sets it back to false before each alert-and-return and before pushing the
        /// PdfPage, so the flag covers one generation at a time.
        /// </summary>
        ButtonWithBusyIndicator generatePdfBtn;
        /// <summary>
        /// Only two members are read, both in Handle_Clicked. Id selects the report passed to
        /// Commands.ExecuteGetPdfReportCommand, and Name appears in the failure alert. The field
        /// stays null when the parameterless constructor is used.
        /// </summary>
        Report report;
        /// <summary>
        /// Item1 is the parameter name, Item2 its CLR type and Item3 the description with its
        /// flags. FillTable reads the list in order. Handle_Clicked uses it in two ways: it finds
        /// an entry cell's type by matching Item1 to the cell Title, and it reads parameters[i] by
        /// index to recognise the single salesman role picker. The second use relies on section i
        /// having been built from parameters[i].
        /// </summary>
        List<Tuple<string, System.Type, string>> parameters;
        /// <summary>
        /// Holds the vendor's "salesmen" extra field once a salesman picker has been built.
        /// </summary>
        string salesmanIds = string.Empty;

        /// <summary>
        /// This constructor builds no table or button, so it shows an empty page.
        /// </summary>
        public ParametersPage()
        {
            // Loads the XAML part of the page. Here nothing is added to ParametersLayout and no
            // click handler is attached, so no report can be generated from a page built this way.
            InitializeComponent();
            Title = "Parameters";
        }

        /// <summary>
        /// The parameter tuples are name, CLR type and description. The description also carries
        /// flags such as "all", "totals" and '#'-separated options, read in FillTable.
        /// </summary>
        public ParametersPage(Report report, List<Tuple<string, Type, string>> parameters)
        {
            // InitializeComponent runs first so that ParametersLayout exists when the table and
            // the button are appended to it at the end of the constructor.
            InitializeComponent();
            this.report = report;
            this.parameters = parameters;
            Title = "Parameters";
            // GlobalSettings supplies the base SettingsView. The lines below set its background,
            // header and separator colours to Transparent, give it a 20-unit horizontal margin and
            // a 10-unit header height, and use the app's secondary colour as the view-wide accent.
            table = GlobalSettings.TableWithBlueCells();

            table.BackgroundColor = Color.Transparent;
            table.HeaderBackgroundColor = Color.Transparent;
            table.SeparatorColor = Color.Transparent;

            table.Margin = new Thickness(20, 0);
            table.HeaderHeight = 10;
            table.CellAccentColor = GlobalSettings.SecondaryColor;

            // The table is filled before it is added to the layout. The cell order follows the
            // parameter list and is the order in which Handle_Clicked reads values.
            FillTable(table);

            // Handle_Clicked is attached to this inner orange button before the button is wrapped.
            // Taps therefore reach the handler through the inner button, and the wrapper only adds
            // the busy indicator around it.
            var button = GlobalSettings.OrangeButton();

            button.VerticalOptions = LayoutOptions.CenterAndExpand;
            button.Margin = new Thickness(20, 5);
            // The subscription is made once, in the constructor, so each tap runs one full pass of
            // Handle_Clicked over every section of the table.
            button.Clicked += Handle_Clicked;
            var dummyStackLayout = new StackLayout
            {
                BackgroundColor = Color.Default,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            dummyStackLayout.Children.Add(button);

            

            // The busy indicator wraps the orange button, and only the wrapper is added to the
            // layout. The StackLayout built above holds the button but is never placed on the
            // page.
            generatePdfBtn = new ButtonWithBusyIndicator(button);
            // IsBusy starts as false so the button is ready when the page opens. The fixed height
            // of 50 and the EndAndExpand option keep the button below the parameter cells.
            generatePdfBtn.Text = "Generate PDF";
            generatePdfBtn.IsBusy = false;
            generatePdfBtn.HorizontalOptions = LayoutOptions.CenterAndExpand;
            generatePdfBtn.HeightRequest = 50;
            generatePdfBtn.VerticalOptions = LayoutOptions.EndAndExpand;

            // The table is added before the button, so the button sits under the last parameter
            // cell in ParametersLayout.
            ParametersLayout.BackgroundColor = Color.Default;
            ParametersLayout.Children.Add(table);
            ParametersLayout.Children.Add(generatePdfBtn);
        }

        /// <summary>
        /// Appends one Section per entry of parameters to the given SettingsView, in list order. A
        /// parameter named "salesmanid" in any case is tested first and becomes a picker whatever
        /// its CLR type. The other parameters are sorted by type, and inside the int and string
        /// types certain names select a picker. Any other name falls back to a numeric or text
        /// entry. Picker items are PickerCell objects with Name and Id: Id 0 stands for an "All"
        /// entry and Id -1 for "Totals". A type other than bool, int, float, double, string or
        /// DateTime gets a section with no cell.
        /// </summary>
        private void FillTable(AiForms.Renderers.SettingsView settingsView)
        {
            foreach (var param in parameters)
            {
                // Each parameter gets its own section with a single cell. Handle_Clicked depends
                // on that one-to-one layout when it reads table.Root[i][0].
                var section = new Section();
                var parameterCell = new ParameterCellViewModel();
                
                // IsEquivalentTo compares Type objects. Only one of the six flags can be true for
                // a given parameter, and the if/else chain below tests the salesman name before
                // any of them.
                var boolCell = param.Item2.IsEquivalentTo(typeof(bool));
                var intCell = param.Item2.IsEquivalentTo(typeof(int));
                var floatCell = param.Item2.IsEquivalentTo(typeof(float));
                var doubleCell = param.Item2.IsEquivalentTo(typeof(double));
                var stringCell = param.Item2.IsEquivalentTo(typeof(string));
                var dateTimeCell = param.Item2.IsEquivalentTo(typeof(DateTime));


                // ToLowerInvariant makes this match ignore case, so "SalesmanId" and "SALESMANID"
                // both build the single-select salesman picker.
                if (param.Item1.ToLowerInvariant() == "salesmanid")
                {
                    // The Title comes from GetName, which returns "Salesman" here. That is the
                    // text Handle_Clicked compares against after lower-casing, and it routes this
                    // cell to the SalesmanId key. The Description shows the raw parameter
                    // description, flags included.
                    var salesmanCell = new AiForms.Renderers.PickerCell
                    {
                        Title = GetName(param.Item1, param.Item3),
                        BackgroundColor = GlobalSettings.MainTextColor,
                        AccentColor = Color.White,
                        HintTextColor = Color.White,
                        
                        IconSource = "profileblack.png",
                        IconSize = new Size(32, 32),
                        Description = param.Item3,
                    };
                    var salesmanReportCell = new ObservableCollection<PickerCell>();
                    // The current vendor's extra fields may hold a "salesmen" entry with a
                    // comma-separated id list. When present, only those employees are offered.
                    // When absent, every employee is offered.
                    var salesmenProperty = DataAccess.ExplodeExtraProperties(Employee.Employees.FirstOrDefault(x => x.Id == Config.VendorId).ExtraFields)
                        .FirstOrDefault(x => x.Key.ToLower() == "salesmen");

                    // When the description mentions "totals", a "Totals" entry with Id -1 goes
                    // first. It then becomes the default selection, because First() picks it.
                    if (param.Item3.ToLower().Contains("totals"))
                    {
                        // Totals uses Id -1. When it is the only item selected, Handle_Clicked
                        // sends -1 unchanged as the value of SalesmanId.
                        salesmanReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                    }

                    if (salesmenProperty == null)
                    {
                        // The flag test is a plain substring match on the lower-cased description.
                        // The letters "all" anywhere, even inside a longer word, add the "All
                        // Salesmen" entry.
                        if (param.Item3.ToLower().Contains("all"))
                        {
                            salesmanReportCell.Add(new PickerCell { Name = "All Salesmen", Id = 0 });
                        }
                        // Without a salesmen list, every employee is offered in the order of
                        // Employee.Employees, after Totals and All when those were added.
                        foreach (var employee in Employee.Employees)
                        {
                            salesmanReportCell.Add(new PickerCell { Name = employee.Name, Id = employee.Id });
                        }
                    }
                    else
                    {
                        // The raw list is kept in the field. Every comma-separated part must be an
                        // integer, otherwise Convert.ToInt32 throws, including on an empty string.
                        salesmanIds = salesmenProperty.Value;
                        // Example: the value "4,9" gives the ids 4 and 9. Convert.ToInt32 accepts
                        // leading and trailing spaces, so "4, 9" gives the same result.
                        var allSalesmenIds = salesmenProperty.Value.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();

                        if (param.Item3.ToLower().Contains("all"))
                        {
                            salesmanReportCell.Add(new PickerCell { Name = "All Salesmen", Id = 0 });
                        }

                        // The offered employees keep the order of Employee.Employees, not the
                        // order of the id list. An id in the list with no matching employee is
                        // simply not offered.
                        foreach (var employee in Employee.Employees.Where(x => allSalesmenIds.Contains(x.Id)))
                        {
                            salesmanReportCell.Add(new PickerCell { Name = employee.Name, Id = employee.Id });
                        }
                    }

                    // MaxSelectedNumber 1 makes this picker single-select. Handle_Clicked
                    // therefore sees a selection count of 0 or 1 here, and SelectAllItems leaves
                    // the picker alone because it only acts when the maximum is above 1.
                    salesmanCell.UsePickToClose = true;
                    salesmanCell.KeepSelectedUntilBack = true;
                    salesmanCell.MaxSelectedNumber = 1;
                    // DisplayMember "Name" tells the picker which property of each item to show.
                    // The Id is never displayed, and it is the value Handle_Clicked sends for this
                    // picker.
                    salesmanCell.DisplayMember = "Name";
                    // Set the cell's ItemsSource to the original array.
                    salesmanCell.ItemsSource = salesmanReportCell;
                    // First() requires at least one entry. With no "totals" or "all" in the
                    // description and no matching employees, this throws.
                    salesmanCell.SelectedItems = new ObservableCollection<PickerCell>() { salesmanReportCell.First() };
                    // Only the salesman picker subscribes to Tapped. No other cell built in this
                    // method attaches an event handler.
                    salesmanCell.Tapped += Cell_Tapped;
                    // The section gets exactly this one cell. Every branch below ends the same
                    // way, so Handle_Clicked can read each section's first cell.
                    section.Add(salesmanCell);

                    parameterCell.ParamView = salesmanCell;
                }
                else if (boolCell)
                {
                    // The switch's Title is the raw parameter name, and Handle_Clicked sends its
                    // On value under that key. The switch starts off, so an untouched switch sends
                    // false.
                    var switchCell = new SwitchCell
                    {
                        BackgroundColor = GlobalSettings.MainTextColor,
                        Title = param.Item1,
                        AccentColor = GlobalSettings.SecondaryColor,
                        Description = param.Item3
                    };
                    section.Add(switchCell);
                    parameterCell.ParamView = switchCell;
                }
                else if (floatCell || doubleCell)
                {
                    // Float and double share one numeric entry with the same icon. Handle_Clicked
                    // looks up the parameter's CLR type from the cell Title and then parses the
                    // text as float or as double.
                    var numberEntryCell = new EntryCell
                    {
                        BackgroundColor = GlobalSettings.MainTextColor,
                        Title = param.Item1,
                        Placeholder = "Enter Value",
                        AccentColor = Color.White,
                        HintTextColor = Color.White,
                        Keyboard = Keyboard.Numeric,
                        IconSource = "floatingnumbers.png",
                        IconSize = new Size(32, 32),
                        Description = param.Item3,
                    };
                    section.Add(numberEntryCell);

                    parameterCell.ParamView = numberEntryCell;
                }
                else if (intCell)
                {
                    // The int parameter names below are compared lower-cased and so ignore case.
                    // The string parameter names further down are compared exactly.
                    if (param.Item1.ToLowerInvariant() == "categoryid")
                    {
                        // The category picker always preselects "All Categories", even when
                        // "Totals" is listed first. The salesman picker differs: it preselects
                        // whichever entry comes first.
                        var categoryCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var categoryReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            categoryReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }

                        // "All" is always added with Id 0 here. The default selection below relies
                        // on finding it with First(x => x.Id == 0), which would throw without it.
                        categoryReportCell.Add(new PickerCell { Name = "All Categories", Id = 0 });
                        // Categories are listed in the order of Classes.Category.Categories, and
                        // CategoryId is the value sent for the one that is picked.
                        foreach (var category in Classes.Category.Categories)
                        {
                            categoryReportCell.Add(new PickerCell { Name = category.Name, Id = category.CategoryId });
                        }

                        categoryCell.UsePickToClose = true;
                        categoryCell.KeepSelectedUntilBack = true;
                        categoryCell.MaxSelectedNumber = 1;
                        categoryCell.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        categoryCell.ItemsSource = categoryReportCell;
                        categoryCell.SelectedItems = new ObservableCollection<PickerCell>() { categoryReportCell.First(x => x.Id == 0) };
                        section.Add(categoryCell);

                        parameterCell.ParamView = categoryCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "reasonid")
                    {
                        // Built like the category picker: an optional Totals entry, then an "All
                        // Reasons" entry with Id 0 that is always added and becomes the default,
                        // then each reason shown by its Description text and sent by its Id.
                        var reasonCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var reasonReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            reasonReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }

                        reasonReportCell.Add(new PickerCell { Name = "All Reasons", Id = 0 });
                        foreach (var reason in Reason.Reasons)
                        {
                            reasonReportCell.Add(new PickerCell { Name = reason.Description, Id = reason.Id });
                        }

                        reasonCell.UsePickToClose = true;
                        reasonCell.KeepSelectedUntilBack = true;
                        reasonCell.MaxSelectedNumber = 1;
                        reasonCell.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        reasonCell.ItemsSource = reasonReportCell;
                        reasonCell.SelectedItems = new ObservableCollection<PickerCell>() { reasonReportCell.First(x => x.Id == 0) };
                        section.Add(reasonCell);

                        parameterCell.ParamView = reasonCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "customerid")
                    {
                        // A single-select customer picker whose GetName title is "Customer". That
                        // title is shared with the CustomerIds multi-select, and Handle_Clicked
                        // decides between the CustomerId and CustomerIds keys by how many items
                        // are selected.
                        var customerCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var customerReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            customerReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }

                        // "All Customers" is added only when the description mentions "all". The
                        // first entry is preselected, or null when the list is empty.
                        if (param.Item3.ToLowerInvariant().Contains("all"))
                        {
                            customerReportCell.Add(new PickerCell { Name = "All Customers", Id = 0 });
                        }

                        foreach (var client in Client.Clients)
                        {
                            customerReportCell.Add(new PickerCell { Name = client.ClientName, Id = client.ClientId });
                        }

                        customerCell.UsePickToClose = true;
                        customerCell.KeepSelectedUntilBack = true;
                        customerCell.MaxSelectedNumber = 1;
                        customerCell.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        customerCell.ItemsSource = customerReportCell;
                        customerCell.SelectedItems = new ObservableCollection<PickerCell>() { customerReportCell.FirstOrDefault()};
                        section.Add(customerCell);

                        parameterCell.ParamView = customerCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "productid")
                    {
                        // Unlike customers, "All Products" is added unconditionally. Without the
                        // totals flag it is the first entry and the default selection. With the
                        // flag, Totals (Id -1) comes first and is the default.
                        var productCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var productReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            productReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }

                        productReportCell.Add(new PickerCell { Name = "All Products", Id = 0 });
                        foreach (var product in Product.Products)
                        {
                            productReportCell.Add(new PickerCell { Name = product.Name, Id = product.ProductId });
                        }

                        productCell.UsePickToClose = true;
                        productCell.KeepSelectedUntilBack = true;
                        productCell.MaxSelectedNumber = 1;
                        productCell.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        productCell.ItemsSource = productReportCell;
                        productCell.SelectedItems = new ObservableCollection<PickerCell>() { productReportCell.FirstOrDefault() };
                        section.Add(productCell);

                        parameterCell.ParamView = productCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "inventorysiteid")
                    {
                        // The Title comes from GetName, which uses the second '#' segment of the
                        // description when there is one. The same segment names the "All" entry
                        // below. Example: "Stock all#Main Site" gives the title "Main Site" and
                        // the entry "All Main Site", and that title becomes the request key in
                        // Handle_Clicked.
                        var inventorySiteCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var itemsSources = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            itemsSources.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }
                        if (param.Item3.ToLowerInvariant().Contains("all"))
                        {
                            // Only segment 1 is read here. Any further '#' segments are ignored
                            // when the "All" entry is named.
                            var info = param.Item3.Split('#');
                            var parameterName = "Inventory Site";

                            if (info.Length > 1)
                                parameterName = info[1];

                            itemsSources.Add(new PickerCell { Name = $"All {parameterName}", Id = 0 });
                        }

                        // Sites appear in the order of InventorySite.InventorySiteList, and each
                        // site's Id is the value sent.
                        foreach (var site in InventorySite.InventorySiteList)
                        {
                            itemsSources.Add(new PickerCell { Name = site.Name, Id = site.Id });
                        }

                        inventorySiteCell.UsePickToClose = true;
                        inventorySiteCell.KeepSelectedUntilBack = true;
                        inventorySiteCell.MaxSelectedNumber = 1;
                        inventorySiteCell.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        inventorySiteCell.ItemsSource = itemsSources;
                        inventorySiteCell.SelectedItems = new ObservableCollection<PickerCell>() { itemsSources.FirstOrDefault() };
                        section.Add(inventorySiteCell);

                        parameterCell.ParamView = inventorySiteCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "salesmanroleid")
                    {
                        // The description is '#'-separated. Segment 0 is the title and
                        // description, and the remaining segments list the role ids to offer,
                        // checked by ValidateFilter.
                        var info = param.Item3.Split('#');
                        // Example: the description "Sales role#2#5" shows "Sales role" as both
                        // title and description. The picker then offers All Roles plus the roles
                        // with Id 2 and Id 5, when the SalesmanRole list contains them.
                        var roleCell = new AiForms.Renderers.PickerCell
                        {
                            Title = info[0],
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = info[0],
                        };
                        var roleReportCell = new ObservableCollection<PickerCell>();
                        // All Roles is always the first entry, so it is always the default
                        // selection. No Totals entry is offered for roles.
                        roleReportCell.Add(new PickerCell { Name = "All Roles", Id = 0 });
                        // The role list is loaded from the SalesmanRole enumeration immediately
                        // before the loop below reads EnumeratorList.
                        EnumeratorHelper.FillEnumeratorList<SalesmanRole>();

                        foreach (var item in EnumeratorHelper.EnumeratorList)
                        {
                            // When the description has no '#', its single segment parses as 0.
                            // Every role whose Id is not 0 is then dropped, and only All Roles
                            // remains in the picker.
                            if (ValidateFilter(info, item.Id))
                            {
                                roleReportCell.Add(new PickerCell { Name = item.Name, Id = item.Id });
                            }
                        }

                        roleCell.UsePickToClose = true;
                        roleCell.KeepSelectedUntilBack = true;
                        roleCell.MaxSelectedNumber = 1;
                        roleCell.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        roleCell.ItemsSource = roleReportCell;
                        // FirstOrDefault always finds All Roles here, because it was added
                        // unconditionally before the loop.
                        roleCell.SelectedItems = new ObservableCollection<PickerCell>() { roleReportCell.FirstOrDefault() };
                        section.Add(roleCell);

                        parameterCell.ParamView = roleCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "vendorid")
                    {
                        // A single-select vendor picker. Its title "Vendor" routes it in
                        // Handle_Clicked to the VendorId key, which carries the selected Id.
                        var vendorCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var vendorReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            vendorReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }
                        // Only the phrase "all vendors" adds the Id 0 entry, not just "all".
                        if (param.Item3.ToLowerInvariant().Contains("all vendors"))
                        {
                            vendorReportCell.Add(new PickerCell { Name = "All Vendors", Id = 0 });
                        }

                        // Vendors appear in the order of Vendor.VendorList, after Totals and "All
                        // Vendors" when those were added.
                        foreach (var vendor in Vendor.VendorList)
                        {
                            vendorReportCell.Add(new PickerCell { Name = vendor.Name, Id = vendor.Id });
                        }

                        vendorCell.UsePickToClose = true;
                        vendorCell.KeepSelectedUntilBack = true;
                        vendorCell.MaxSelectedNumber = 1;
                        vendorCell.DisplayMember = "Name";
                        vendorCell.ItemsSource = vendorReportCell;
                        vendorCell.SelectedItems = new ObservableCollection<PickerCell>() { vendorReportCell.FirstOrDefault() };
                        section.Add(vendorCell);

                        parameterCell.ParamView = vendorCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "methodofpaymentid")
                    {

                        // GetName gives the title "Methods Of Payment", which Handle_Clicked
                        // matches after lower-casing. For this picker Handle_Clicked sends the
                        // selected item's Name, not its Id, so the Ids only identify the Totals
                        // and All entries.
                        var methodOfPaymentCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var methodOfPaymentReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            methodOfPaymentReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }
                        // The phrase must be "all method of payment" exactly, in any case, to add
                        // the Id 0 entry.
                        if (param.Item3.ToLowerInvariant().Contains("all method of payment"))
                        {
                            methodOfPaymentReportCell.Add(new PickerCell { Name = "All Method of Payment", Id = 0 });
                        }

                        // FillEnumeratorList refills the shared EnumeratorList. It has to be read
                        // right after each fill, because the next enum-backed picker replaces its
                        // contents.
                        EnumeratorHelper.FillEnumeratorList<MethodofPayment>();

                        // Enumeration entries are added in the order EnumeratorList holds them,
                        // after Totals and "All Method of Payment" when those are present.
                        foreach (var method in EnumeratorHelper.EnumeratorList)
                        {
                            methodOfPaymentReportCell.Add(new PickerCell { Name = method.Name, Id = method.Id });
                        }

                        methodOfPaymentCell.UsePickToClose = true;
                        methodOfPaymentCell.KeepSelectedUntilBack = true;
                        methodOfPaymentCell.MaxSelectedNumber = 1;
                        methodOfPaymentCell.DisplayMember = "Name";
                        methodOfPaymentCell.ItemsSource = methodOfPaymentReportCell;
                        methodOfPaymentCell.SelectedItems = new ObservableCollection<PickerCell>() { methodOfPaymentReportCell.FirstOrDefault() };
                        section.Add(methodOfPaymentCell);

                        parameterCell.ParamView = methodOfPaymentCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "paymentstatusid")
                    {

                        // Built the same way as the method of payment picker, over PaymentStatus
                        // values. The "All" entry needs the phrase "all payment status", in any
                        // case, in the description.
                        var paymentStatusCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var paymentStatusReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            paymentStatusReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }
                        if (param.Item3.ToLowerInvariant().Contains("all payment status"))
                        {
                            paymentStatusReportCell.Add(new PickerCell { Name = "All Paymento Status", Id = 0 });
                        }

                        EnumeratorHelper.FillEnumeratorList<PaymentStatus>();

                        foreach (var status in EnumeratorHelper.EnumeratorList)
                        {
                            paymentStatusReportCell.Add(new PickerCell { Name = status.Name, Id = status.Id });
                        }

                        paymentStatusCell.UsePickToClose = true;
                        paymentStatusCell.KeepSelectedUntilBack = true;
                        paymentStatusCell.MaxSelectedNumber = 1;
                        paymentStatusCell.DisplayMember = "Name";
                        paymentStatusCell.ItemsSource = paymentStatusReportCell;
                        paymentStatusCell.SelectedItems = new ObservableCollection<PickerCell>() { paymentStatusReportCell.FirstOrDefault() };
                        section.Add(paymentStatusCell);

                        parameterCell.ParamView = paymentStatusCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "usertypeid")
                    {
                        // User types have no "All" entry. Without the totals flag, the first
                        // enumeration entry is the default selection, and its Name is what
                        // Handle_Clicked sends as UserTypeId.
                        var userTypeCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var userTypeReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            userTypeReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }

                        EnumeratorHelper.FillEnumeratorList<UserType>();

                        foreach (var userType in EnumeratorHelper.EnumeratorList)
                        {
                            userTypeReportCell.Add(new PickerCell { Name = userType.Name, Id = userType.Id });
                        }

                        userTypeCell.UsePickToClose = true;
                        userTypeCell.KeepSelectedUntilBack = true;
                        userTypeCell.MaxSelectedNumber = 1;
                        userTypeCell.DisplayMember = "Name";
                        userTypeCell.ItemsSource = userTypeReportCell;
                        userTypeCell.SelectedItems = new ObservableCollection<PickerCell>() { userTypeReportCell.FirstOrDefault() };
                        section.Add(userTypeCell);

                        parameterCell.ParamView = userTypeCell;
                    }
                    else if (param.Item1.ToLowerInvariant() == "typetransactionid")
                    {
                        // The title "Run Report With" comes from GetName. Handle_Clicked uses it
                        // as the key text and sends the selection as TypeTransactionId.
                        var typeTransactionCell = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var typeTransactionReportCell = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("totals"))
                        {
                            typeTransactionReportCell.Add(new PickerCell { Name = "Totals", Id = -1 });
                        }

                        EnumeratorHelper.FillEnumeratorList<TypeTransaction>();

                        // These items are sorted by Id, so the lowest Id is the default selection.
                        foreach (var typeTransaction in EnumeratorHelper.EnumeratorList.OrderBy(o => o.Id))
                        {
                            typeTransactionReportCell.Add(new PickerCell { Name = typeTransaction.Name, Id = typeTransaction.Id });
                        }

                        typeTransactionCell.UsePickToClose = true;
                        typeTransactionCell.KeepSelectedUntilBack = true;
                        typeTransactionCell.MaxSelectedNumber = 1;
                        typeTransactionCell.DisplayMember = "Name";
                        typeTransactionCell.ItemsSource = typeTransactionReportCell;
                        typeTransactionCell.SelectedItems = new ObservableCollection<PickerCell>() { typeTransactionReportCell.FirstOrDefault() };
                        section.Add(typeTransactionCell);

                        parameterCell.ParamView = typeTransactionCell;
                    }
                    else if (param.Item1 == "RadioCell" && param.Item3.Contains("#"))
                    {
                        // An int parameter named exactly "RadioCell" (case-sensitive) with a '#'
                        // in its description becomes a single-select list built from the segments.
                        // Example: "Basis#Choose one#Cash#Accrual" gives the title "Basis", the
                        // description "Choose one", and the options Cash with Id 0 and Accrual
                        // with Id 1.
                        var options = param.Item3.Split('#');
                        var description = string.Empty;
                        var title = string.Empty;
                        var radioReportCell = new ObservableCollection<PickerCell>();

                        for (int i = 0; i < options.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    title = options[i];
                                    break;
                                case 1:
                                    description = options[i];
                                    break;
                                default:
                                    // The first two segments are the title and description, so
                                    // option i gets Id i - 2.
                                    radioReportCell.Add(new PickerCell { Name = options[i], Id = i - 2 });
                                    break;
                            }                            
                        }

                        // The Title is segment 0 as written. Handle_Clicked sends this picker when
                        // the lower-cased, trimmed title is a substring of "report basis" and no
                        // earlier title branch matched first. The trimmed title is then the key.
                        var radioCell = new AiForms.Renderers.PickerCell
                        {
                            Title = title,
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = description,
                        };

                        radioCell.UsePickToClose = false;
                        radioCell.KeepSelectedUntilBack = true;
                        radioCell.MaxSelectedNumber = 1;
                        radioCell.DisplayMember = "Name";
                        radioCell.ItemsSource = radioReportCell;                       
                        // The first option, with Id 0, is preselected. With only two segments
                        // there are no options, the selection holds null, and Handle_Clicked skips
                        // the cell because its first selected item is null.
                        radioCell.SelectedItems = new ObservableCollection<PickerCell>() { radioReportCell.FirstOrDefault() };

                        section.Add(radioCell);

                        parameterCell.ParamView = radioCell;
                    }
                    else
                    {
                        // Any other int parameter becomes a numeric entry keyed by its raw name.
                        // Handle_Clicked turns an empty entry into 0 and rejects text that
                        // int.TryParse cannot read.
                        var numberEntryCell = new EntryCell
                        {
                            BackgroundColor = GlobalSettings.MainTextColor,
                            Title = param.Item1,
                            Placeholder = "Enter Value",
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            Keyboard = Keyboard.Numeric,
                            IconSource = "numbers.png",
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        section.Add(numberEntryCell);

                        parameterCell.ParamView = numberEntryCell;
                    }
                }
                else if (stringCell)
                {
                    // String parameters named with "Ids" become multi-select pickers. Their value
                    // is gathered into a comma-separated list in Handle_Clicked.
                    if (param.Item1 == "CustomerIds")
                    {
                        // The title "Customer" is shared with the single-select customer picker,
                        // so both go through one branch in Handle_Clicked. That branch picks
                        // CustomerId when exactly one item is selected and CustomerIds otherwise.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();
                        // "All Customers" is always present at Id 0 and preselected. The maximum
                        // is the client count plus one, so every entry, "All" included, can be
                        // selected.
                        pickerItems.Add(new PickerCell { Name = "All Customers", Id = 0 });
                        foreach (var client in Client.Clients)
                        {
                            pickerItems.Add(new PickerCell { Name = client.ClientName, Id = client.ClientId });
                        }

                        // Multi-select pickers leave UsePickToClose off so several items can be
                        // ticked before closing.
                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = Client.Clients.Count() + 1;
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        // At generation time SelectAllItems expands the preselected "All
                        // Customers" into every client. An untouched picker with clients 5 and 8
                        // therefore sends CustomerIds "5,8". With exactly one client it sends
                        // CustomerId with that client's Id.
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "CategoryIds")
                    {
                        // Here "All Categories" depends on the "all" flag. The maximum is the
                        // category count plus one whether or not that entry exists.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();
                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Categories", Id = 0 });
                        }

                        foreach (var category in Classes.Category.Categories)
                        {
                            pickerItems.Add(new PickerCell { Name = category.Name, Id = category.CategoryId });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = Classes.Category.Categories.Count() + 1;
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        // Without the "all" flag, the first category is preselected. With no
                        // categories at all, the maximum is 1 and the selection holds null, so
                        // SelectAllItems does nothing and Handle_Clicked skips the cell.
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "SalesmanIds")
                    {
                        // Shares the title "Salesman" with the single-select salesman picker, so
                        // one salesman branch in Handle_Clicked serves both. A single selected
                        // employee goes out as SalesmanId, and two or more are joined under the
                        // key "salesmanIds".
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Salesmans", Id = 0 });
                        }

                        // Employees are sorted by Name here, while the single-select salesman
                        // picker keeps the order of the list.
                        foreach (var employee in Employee.Employees.OrderBy(o => o.Name))
                        {
                            pickerItems.Add(new PickerCell { Name = employee.Name, Id = employee.Id });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = Employee.Employees.Count() + 1;
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "ProductIds")
                    {
                        // The title "Product" routes this multi-select to the same branch as
                        // ProductId. Example: with "All Products" left selected and products 1, 2
                        // and 3, SelectAllItems expands the selection and ProductIds is sent as
                        // "1,2,3".
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();

                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Products", Id = 0 });
                        }

                        foreach (var product in Product.Products)
                        {
                            pickerItems.Add(new PickerCell { Name = product.Name, Id = product.ProductId });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = Product.Products.Count() + 1;
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault()};
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "OrderStatusIds")
                    {
                        // The description carries a status filter after the first '#'. Only the
                        // part before it is shown, and ValidateStatus applies the rest.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = RemoveHashDescription(param.Item3),
                        };
                        // Example: the description "Order Status all#1-3" keeps statuses with Id
                        // 1, 2 and 3, plus any whose name contains "all". It also adds "All Order
                        // Status", because the description contains "all".
                        var pickerItems = new ObservableCollection<PickerCell>();


                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Order Status", Id = 0 });
                        }

                        // EnumeratorList still holds the OrderStatus values when MaxSelectedNumber
                        // reads its count below, because no other fill happens in between.
                        EnumeratorHelper.FillEnumeratorList<Enumerators.OrderStatus>();

                        foreach (var orderStatus in EnumeratorHelper.EnumeratorList)
                        {
                            if (ValidateStatus(orderStatus, param.Item3))
                            {
                                pickerItems.Add(new PickerCell { Name = orderStatus.Name, Id = orderStatus.Id });
                            }                            
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        // The maximum counts every enum value, including ones the filter removed
                        // from the list.
                        picker.MaxSelectedNumber = EnumeratorHelper.EnumeratorList.Count();
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "InventorySiteIds")
                    {
                        // The Title comes from GetName, so a second '#' segment can rename it.
                        // Handle_Clicked then sends the chosen ids under that title as the key, as
                        // long as the lower-cased title is part of its fixed list of site names.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();


                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Inventory Sites", Id = 0 });
                        }

                        foreach (var inventorySite in Classes.InventorySite.InventorySiteList)
                        {
                            pickerItems.Add(new PickerCell { Name = inventorySite.Name, Id = inventorySite.Id });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        // Example: 4 sites give a maximum of 4. After SelectAllItems expands
                        // "All", all 4 site entries fit within that maximum.
                        picker.MaxSelectedNumber = Classes.InventorySite.InventorySiteList.Count();
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "SalesmanRoleIds")
                    {
                        // The title from GetName is the second '#' segment, or "User" when there
                        // is none. Handle_Clicked reaches this picker only through the title
                        // "user", because its name check covers the single-id form
                        // "salesmanroleid" and not this plural one.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();

                        // "All Roles" is always added. MaxSelectedNumber equals the item count
                        // here, so UnSelectAllItems restores "All" after each generation.
                        pickerItems.Add(new PickerCell { Name = "All Roles", Id = 0 });

                        EnumeratorHelper.FillEnumeratorList<SalesmanRole>();

                        foreach (var role in EnumeratorHelper.EnumeratorList)
                        {
                            // ValidateStatus applies the same dash ranges used for order statuses,
                            // here to role ids. The single-select role picker filters with
                            // ValidateFilter's exact ids instead.
                            if (ValidateStatus(role, param.Item3))
                            {
                                pickerItems.Add(new PickerCell { Name = role.Name, Id = role.Id });
                            }                            
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = pickerItems.Count;
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "VendorIds")
                    {
                        // The title "Vendor" is shared with the single-select vendor picker. One
                        // selected vendor goes out as VendorId, and two or more as a comma list
                        // under VendorIds.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();


                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Vendos", Id = 0 });
                        }

                        foreach (var vendor in Classes.Vendor.VendorList)
                        {
                            pickerItems.Add(new PickerCell { Name = vendor.Name, Id = vendor.Id });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = Classes.Vendor.VendorList.Count();
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "MethodofPaymentIds")
                    {
                        // A multi-select over the MethodofPayment enumeration. Handle_Clicked
                        // joins the trimmed Names of the selected items, not their Ids, under
                        // MethodofPaymentIds.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();


                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Methods Of Payments", Id = 0 });
                        }

                        EnumeratorHelper.FillEnumeratorList<MethodofPayment>();

                        foreach (var method in EnumeratorHelper.EnumeratorList)
                        {
                            pickerItems.Add(new PickerCell { Name = method.Name, Id = method.Id });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = EnumeratorHelper.EnumeratorList.Count();
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "PaymentStatusIds")
                    {
                        // A multi-select over PaymentStatus values. As with methods of payment,
                        // the selected Names, not the Ids, are joined and sent under
                        // PaymentStatusIds.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };
                        var pickerItems = new ObservableCollection<PickerCell>();


                        if (param.Item3.ToLower().Contains("all"))
                        {
                            pickerItems.Add(new PickerCell { Name = "All Payments Status", Id = 0 });
                        }

                        EnumeratorHelper.FillEnumeratorList<PaymentStatus>();

                        foreach (var status in EnumeratorHelper.EnumeratorList)
                        {
                            pickerItems.Add(new PickerCell { Name = status.Name, Id = status.Id });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = EnumeratorHelper.EnumeratorList.Count();
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "UserTypeIds")
                    {
                        // There is no "All" entry here. SelectAllItems therefore expands the
                        // selection only if an enumeration value itself has Id 0, and otherwise
                        // the user's choice is sent as picked.
                        var picker = new AiForms.Renderers.PickerCell
                        {
                            Title = GetName(param.Item1, param.Item3),
                            BackgroundColor = GlobalSettings.MainTextColor,
                            AccentColor = Color.White,
                            HintTextColor = Color.White,
                            IconSize = new Size(32, 32),
                            Description = param.Item3,
                        };


                        var pickerItems = new ObservableCollection<PickerCell>();
                        EnumeratorHelper.FillEnumeratorList<UserType>();

                        foreach (var userType in EnumeratorHelper.EnumeratorList)
                        {
                            pickerItems.Add(new PickerCell { Name = userType.Name, Id = userType.Id });
                        }

                        picker.UsePickToClose = false;
                        picker.KeepSelectedUntilBack = true;
                        picker.MaxSelectedNumber = EnumeratorHelper.EnumeratorList.Count();
                        picker.DisplayMember = "Name";
                        // Set the cell's ItemsSource to the original array.
                        picker.ItemsSource = pickerItems;
                        picker.SelectedItems = new ObservableCollection<PickerCell>() { pickerItems.FirstOrDefault() };
                        section.Add(picker);

                        parameterCell.ParamView = picker;
                    }
                    else if (param.Item1 == "Label")
                    {
                        // A string parameter named "Label" shows its description as a caption and
                        // takes no input. Handle_Clicked sends it only when it is the sole
                        // section, as "Label" with the value 0.
                        var label = new LabelCell
                        {
                            BackgroundColor = Color.Default,
                            Title = param.Item3,
                        };

                        section.Add(label);
                        parameterCell.ParamView = label;
                    }
                    else
                    {
                        // Any other string parameter becomes a free-text entry with the text
                        // keyboard, keyed by its raw parameter name.
                        var textEntryCell = new EntryCell
                        {
                            BackgroundColor = GlobalSettings.MainTextColor,
                            Title = param.Item1,
                            Placeholder = "Enter Value",
                            Keyboard = Keyboard.Text,
                            IconSource = "textbox.png",
                            IconSize = new Size(32, 32),
                            Description = param.Item3
                        };
                        section.Add(textEntryCell);
                        parameterCell.ParamView = textEntryCell;
                    }
                }
                else if (dateTimeCell)
                {
                    // Dates start at DateTime.Today, which is midnight. Handle_Clicked sends the
                    // DateTime under the raw parameter name.
                    var dateEntryCell = new DatePickerCell
                    {
                        BackgroundColor = GlobalSettings.MainTextColor,
                        Title = param.Item1,
                        Date = DateTime.Today,
                        IconSource = "calendar.png",
                        IconSize = new Size(32, 32),
                        Description = param.Item3
                    };
                    section.Add(dateEntryCell);
                    parameterCell.ParamView = dateEntryCell;
                }

                // The section is added even when no branch put a cell into it. This keeps the
                // count of sections equal to the count of parameters.
                settingsView.Root.Add(section);
            }

            
        }

        /// <summary>
        /// Returns true when any '#' segment parses to the given id. A segment that is not a number
        /// parses as 0. So an option with Id 0 matches whenever some segment is text, such as the
        /// title in segment 0. For example, with "Role#3#5" only ids 0, 3 and 5 pass.
        /// </summary>
        private bool ValidateFilter(string[] filterOptionsArray, int option)
        {
            var found = false;
            var convertedOption = 0;

            // Segments are checked from left to right, and the first match ends the loop. An empty
            // array returns false.
            for (int i = 0; i < filterOptionsArray.Length; i++)
            {                
                int.TryParse(filterOptionsArray[i], out convertedOption);

                if (convertedOption == option)
                {
                    found = true;
                    break;
                }

                // Reset so a failed parse in the next segment cannot reuse this segment's number.
                convertedOption = 0;
            }

            return found;
        }

        /// <summary>
        /// Returns the text before the first '#', or the whole string when there is none. For
        /// example, "Order Status#All#1-3" gives "Order Status". This keeps the filter encoding out
        /// of the visible description.
        /// </summary>
        private string RemoveHashDescription(string description)
        {
            // A leading '#' gives an empty string, for example "#All" becomes "".
            if (!description.Contains('#'))
                return description;

            var indexOfHash = description.IndexOf('#');

            return description.Substring(0, indexOfHash);
        }

        /// <summary>
        /// Return the status as valid if the status filter does not contain ranges
        /// or if the status is in any valid range
        /// </summary>
        /// <param name="status"></param>
        /// <param name="statusFilter"></param>
        /// <returns></returns>
        private bool ValidateStatus(EnumeratorHelper status, string statusFilter)
        {
            // With no '#' in the filter, or no segment containing '-', every status is accepted.
            var valid = true;

            // Example: with the filter "Status#1-3#7-9", status 2 passes the first range. The
            // second range resets valid and 2 fails it, so status 2 is rejected, while 7, 8 and 9
            // pass.
            if (statusFilter.Contains('#'))
            {
                var statusRanges = statusFilter.Split('#');

                if (statusRanges.Length > 0)
                {
                    for(int i = 0; i < statusRanges.Length; i++)
                    {
                        if (statusRanges[i].Contains('-'))
                        {
                            // Each part is compared with its neighbours, so "1-3-5" accepts 1 to
                            // 5: 1, 3 and 5 match directly, and 2 and 4 match because they lie
                            // strictly between neighbouring parts.
                            var range = statusRanges[i].Split('-');
                            // Each dash segment resets the result, so when several dash segments
                            // exist the last one decides.
                            valid = false;
                            for (int j = 0; j < range.Length; j++)
                            {
                                // A status whose name contains "all" always passes, as does every
                                // id from one part up to the next, so "1-3" takes 1, 2 and 3. Every
                                // part of a dash segment must be an integer, otherwise
                                // Convert.ToInt32 throws.
                                if (
                                    status.Name.ToLower().Contains("all") ||
                                    status.Id == Convert.ToInt32(range[j]) ||
                                    (j > 0 && status.Id > Convert.ToInt32(range[j - 1]) && status.Id < Convert.ToInt32(range[j])))
                                {
                                    valid = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return valid;
        }

        private void Cell_Disappearing(object sender, EventArgs e)
        {
        }

        private void Cell_BindingContextChanged(object sender, EventArgs e)
        {
        }

        private void Cell_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Tapping a salesman cell does nothing extra. The picker's own behaviour handles
        /// selection.
        /// </summary>
        private void Cell_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The titles returned here are the keys Handle_Clicked uses to recognise picker cells, for
        /// example "salesman", "order status", "run report with". Changing a returned string means
        /// changing the matching Title comparison there as well. Otherwise that picker's value is
        /// silently left out of the request.
        /// </summary>
        string GetName(string name, string description)
        {
            // Every comparison lower-cases the name, so the match ignores case. The single and
            // plural forms map to the same title, which is why Handle_Clicked chooses between the
            // Id key and the Ids key by the selection count, not by the title.
            if (name.ToLowerInvariant() == "salesmanid" || name.ToLowerInvariant() == "salesmanids")
            {
                return "Salesman";
            }
            else if (name.ToLowerInvariant() == "categoryid" || name.ToLowerInvariant() == "categoryids")
            {
                return "Category";
            }
            else if (name.ToLowerInvariant() == "customerid" || name.ToLowerInvariant() == "customerids")
            {
                return "Customer";
            }
            else if (name.ToLowerInvariant() == "reasonid")
            {
                return "Reason";
            }
            else if (name.ToLowerInvariant() == "productid" || name.ToLowerInvariant() == "productids")
            {
                return "Product";
            }
            else if (name.ToLowerInvariant() == "orderstatusid" || name.ToLowerInvariant() == "orderstatusids")
            {
                return "Order Status";
            }
            else if (name.ToLowerInvariant() == "inventorysiteid" || name.ToLowerInvariant() == "inventorysiteids")
            {
                // The inventory site title can be renamed through the parameter description.
                // Handle_Clicked accepts any title contained in "inventory site, main site,
                // damaged site" and sends the title itself as the parameter name.
                return RemoveHashDescription(description, "Inventory Site");
            }
            else if (name.ToLowerInvariant() == "salesmanroleid" || name.ToLowerInvariant() == "salesmanroleids")
            {
                // Role pickers default to the title "User", the text the role branch in
                // Handle_Clicked matches. A second '#' segment replaces it.
                return RemoveHashDescription(description, "User");
            }
            else if (name.ToLowerInvariant() == "vendorid" || name.ToLowerInvariant() == "vendorids")
            {
                return "Vendor";
            }
            else if (name.ToLowerInvariant() == "methodofpaymentid" || name.ToLowerInvariant() == "methodofpaymentids")
            {
                return "Methods Of Payment";
            }
            else if (name.ToLowerInvariant() == "paymentstatusid" || name.ToLowerInvariant() == "paymentstatusids")
            {
                return "Payment Status";
            }
            else if (name.ToLowerInvariant() == "usertypeid" || name.ToLowerInvariant() == "usertypeids")
            {
                return "User Type";
            }
            else if (name.ToLowerInvariant() == "typetransactionid" || name.ToLowerInvariant() == "typetransactionids")
            {
                return "Run Report With";
            }
            else
            {
                // This is the fallback for names with no mapping. It puts a space between a
                // capital and the capital-plus-lowercase that follows it, before each capital, and
                // between a letter and a non-letter. For example "StartDate" becomes "Start Date",
                // "HTMLFile" becomes "HTML File" and "Top10" becomes "Top 10".
                var r = new System.Text.RegularExpressions.Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);

                return r.Replace(name, " ");
            }
        }

        /// <summary>
        /// Returns the second '#' segment when one exists, otherwise the supplied default. For
        /// example, "Stock#Main Site" gives "Main Site", while "Stock" keeps "Inventory Site".
        /// </summary>
        private string RemoveHashDescription(string description, string currentDescription)
        {
            // Split keeps empty segments, so "Stock#" returns an empty string instead of the
            // default.
            var splittedDescription = description.Split('#');

            if (splittedDescription.Length > 1)
                currentDescription = splittedDescription[1];
            return currentDescription;
        }

        /// <summary>
        /// Gathers one name/value pair per cell. Picker problems are collected and shown together,
        /// while a bad number stops at once. Only when everything passes is the PDF requested.
        /// </summary>
        void Handle_Clicked(object sender, EventArgs e)
        {
            // Missing selections are collected instead of stopping, so the user sees every problem
            // in one alert.
            var errorMsgs = new ErrorMessage(" - ");
            // The busy flag is raised before any cell is read. Each early return below lowers it
            // again before showing its alert.
            generatePdfBtn.IsBusy = true;
            // Pairs are added in section order, which is the order of the parameter list, leaving
            // out any cell that is skipped or that records an error.
            var elements = new List<Tuple<string, object>>();

            // The index i is used on both table.Root and parameters. The role branch further down
            // relies on the two staying aligned.
            for (int i = 0; i < table.Root.Count; i++)
            {
                // Only the first cell of each section is read. This matches FillTable, which
                // creates exactly one section holding one cell per parameter. Adding a second cell
                // to a section would make it invisible here.
                var cell = table.Root[i][0];
                                
                // Switch values are sent as bool under the cell title, which is the raw parameter
                // name.
                if (cell is SwitchCell)
                {
                    var switchCell = cell as SwitchCell;
                    var tuple = new Tuple<string, object>(switchCell.Title, switchCell.On );
                    elements.Add(tuple);
                }
                else if (cell is DatePickerCell)
                {
                    var dateCell = cell as DatePickerCell;
                    var tuple = new Tuple<string, object>(dateCell.Title, dateCell.Date);
                    elements.Add(tuple);
                }
                else if (cell is EntryCell)
                {
                    var entryCell = cell as EntryCell;

                    // ValueText is the entry's current text. It may be null or empty when the user
                    // never typed into the field.
                    var parameterValue = entryCell.ValueText;

                   
                    // The entry cell is matched back to its parameter by Title. Number, text,
                    // switch and date cells use the raw parameter name as Title so this lookup
                    // finds them. Their titles must not be passed through GetName.
                    var paramVal = parameters.Find(x => x.Item1 == entryCell.Title).Item2;

                    // Example: an int field holding "12" sends 12, an empty field sends 0, and
                    // "1.5" fails int.TryParse and shows an alert naming the parameter.
                    if (paramVal.IsEquivalentTo(typeof(int)))
                    {
                        // An empty numeric field is sent as 0 instead of failing validation.
                        if (string.IsNullOrEmpty(parameterValue))
                            parameterValue = "0";

                        var intRes = 0;

                        // Parsing uses the device's current culture, so the decimal separator of
                        // the device's locale applies to float and double.
                        if (int.TryParse(parameterValue, out intRes))
                        {
                            var tuple = new Tuple<string, object>(entryCell.Title, intRes);
                            elements.Add(tuple);
                        }

                        else
                        {
                            // The busy state is cleared before returning so the button can be used
                            // again after the alert.
                            generatePdfBtn.IsBusy = false;
                            DisplayAlert("Alert", $"Parameter {entryCell.Title} must be of type Integer", "OK");
                            return;
                        }
                    }
                    else if (paramVal.IsEquivalentTo(typeof(float)))
                    {
                        if (string.IsNullOrEmpty(parameterValue))
                            parameterValue = "0";

                        var floatRes = 0f;

                        if (float.TryParse(parameterValue, out floatRes))
                        {
                            var tuple = new Tuple<string, object>(entryCell.Title, floatRes);
                            elements.Add(tuple);
                        }

                        else
                        {
                            generatePdfBtn.IsBusy = false;
                            DisplayAlert("Alert", $"Parameter {entryCell.Title} must be of type Float", "OK");
                            return;
                        }
                    }
                    else if (paramVal.IsEquivalentTo(typeof(double)))
                    {
                        if (string.IsNullOrEmpty(parameterValue))
                            parameterValue = "0";

                        var doubleRes = 0.0;

                        if (double.TryParse(parameterValue, out doubleRes))
                        {
                            var tuple = new Tuple<string, object>(entryCell.Title, doubleRes);
                            elements.Add(tuple);
                        }

                        else
                        {
                            generatePdfBtn.IsBusy = false;
                            DisplayAlert("Alert", $"Parameter {entryCell.Title} must be of type Double", "OK");
                            return;
                        }
                    }
                    else if (paramVal.IsEquivalentTo(typeof(string)))
                    {
                        // A null string entry is sent as an empty string, so the parameter is
                        // always present.
                        if (parameterValue == null)
                            parameterValue = "";

                        var tuple = new Tuple<string, object>(entryCell.Title, parameterValue);
                        elements.Add(tuple);
                    }
                }
                else if (cell is AiForms.Renderers.PickerCell)
                {
                    // The picker's Title decides the branch. Titles are tested in a fixed order
                    // and the first match wins.
                    var pickerCell = cell as AiForms.Renderers.PickerCell;
                    // When a multi-select picker has the Id 0 "All" entry selected, this replaces
                    // the selection with every other item, then reading continues. So a
                    // multi-select "All" is sent as the full list of ids, not as 0.
                    SelectAllItems(ref pickerCell);
                    var selectedPickerCellItem = new PickerCell();

                    // With no selection, the default PickerCell is used. Branches that check Count
                    // first report an error instead.
                    if (pickerCell.SelectedItems.Count > 0)
                    {
                        selectedPickerCellItem = pickerCell.SelectedItems[0] as PickerCell;
                        // A null first item, as when the item list was empty at build time, skips
                        // the cell entirely: nothing is sent and no error is recorded.
                        if (selectedPickerCellItem == null)
                            continue;
                    }

                    // Titles are compared lower-cased, and each text must match what GetName, or
                    // the description, produced when the cell was built.
                    if (pickerCell.Title.ToLower() == "salesman")
                    {
                        // The selection count decides the key. No selection records an error, one
                        // selection sends SalesmanId, and two or more build a list.
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No Salesman has been selected");
                            continue;
                        }


                        else if(pickerCell.SelectedItems.Count == 1)
                        {
                            // A single salesman is sent as SalesmanId with its Id, where 0 stands
                            // for all and -1 for totals.
                            var tuple = new Tuple<string, object>("SalesmanId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            // This local variable shadows the salesmanIds field, and the field is
                            // not changed here.
                            var salesmanIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;
                                
                                else if (item.Id == 0)
                                {
                                    // When "All" is still in a multi-selection, an empty
                                    // SalesmanIds is sent. The "-1" marker stops the id list being
                                    // added too.
                                    var tuple1 = new Tuple<string, object>("SalesmanIds", string.Empty);
                                    elements.Add(tuple1);
                                    salesmanIds = "-1";
                                    break;
                                }
                                else
                                {
                                    // Ids are joined with commas without spaces. For example, 3, 7
                                    // and 12 give "3,7,12".
                                    if (salesmanIds.Length > 0)
                                        salesmanIds += ",";
                                    salesmanIds += item.Id.ToString();
                                }
                            }

                            if (salesmanIds != "-1")
                            {
                                // This key starts with a lower-case "s", unlike the empty
                                // "SalesmanIds" added above.
                                var tuple1 = new Tuple<string, object>("salesmanIds", salesmanIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "category")
                    {
                        // Unlike the salesman branch, an empty selection is not reported here.
                        // With zero items this path goes to the list branch and sends CategoryIds
                        // as an empty string.
                        if (pickerCell.SelectedItems.Count == 1)
                        {
                            var tuple = new Tuple<string, object>("CategoryId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var categoryIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else if (item.Id == 0)
                                {
                                    var tuple1 = new Tuple<string, object>("CategoryIds", string.Empty);
                                    elements.Add(tuple1);
                                    categoryIds = "-1";
                                    break;
                                }
                                else
                                {
                                    if (categoryIds.Length > 0)
                                        categoryIds += ",";
                                    categoryIds += item.Id.ToString();
                                }
                            }

                            if (categoryIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("CategoryIds", categoryIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "reason")
                    {
                        // A reason always sends one id, 0 meaning all reasons, whatever the
                        // selection count.
                        var tuple = new Tuple<string, object>("ReasonId", selectedPickerCellItem.Id);
                        elements.Add(tuple);
                    }
                    else if (pickerCell.Title.ToLower() == "customer")
                    {
                        // Customer and CustomerIds pickers share this branch. A single-select "All
                        // Customers" sends CustomerId 0, while a multi-select "All" has already
                        // been expanded by SelectAllItems before this point.
                        if (pickerCell.SelectedItems.Count == 1)
                        {
                            var tuple = new Tuple<string, object>("CustomerId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var customerIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else if (item.Id == 0)
                                {
                                    var tuple1 = new Tuple<string, object>("CustomerIds", string.Empty);
                                    elements.Add(tuple1);
                                    customerIds = "-1";
                                    break;
                                }
                                else
                                {
                                    if (customerIds.Length > 0)
                                        customerIds += ",";
                                    customerIds += item.Id.ToString();
                                }
                            }

                            if (customerIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("CustomerIds", customerIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "product")
                    {
                        // Same rule as for customers: one selected item gives ProductId, and two
                        // or more give a comma list under ProductIds.
                        if (pickerCell.SelectedItems.Count == 1)
                        {
                            var tuple = new Tuple<string, object>("ProductId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var productsIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else if (item.Id == 0)
                                {
                                    var tuple1 = new Tuple<string, object>("ProductIds", string.Empty);
                                    elements.Add(tuple1);
                                    productsIds = "-1";
                                    break;
                                }
                                else
                                {
                                    if (productsIds.Length > 0)
                                        productsIds += ",";
                                    productsIds += item.Id.ToString();
                                }
                            }

                            if (productsIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("ProductIds", productsIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "order status")
                    {
                        // GetName returns "Order Status" for both OrderStatusId and
                        // OrderStatusIds. A multi-select with "All Order Status" preselected has
                        // already been expanded to every filtered status before this point.
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No Order Status has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            var tuple = new Tuple<string, object>("OrderStatusId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var orderStatusIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (orderStatusIds.Length > 0)
                                        orderStatusIds += ",";
                                    // Example: statuses 2 and 5 selected give "2,5".
                                    orderStatusIds += item.Id.ToString();
                                }
                            }

                            // Order status items are never Id 0 here, so the "-1" marker never
                            // occurs and the list is always sent.
                            if (orderStatusIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("OrderStatusIds", orderStatusIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if ("inventory site, main site, damaged site".Contains(pickerCell.Title.ToLower()))
                    {
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            // The error uses the visible title, for example "No Main Site has been
                            // selected".
                            errorMsgs.AddErrorMessage("No " + pickerCell.Title.Trim() + " has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            // For inventory sites the request key is the visible title, such as
                            // "Main Site", not a fixed parameter name. The title and the report's
                            // parameter name therefore have to agree.
                            var tuple = new Tuple<string, object>(pickerCell.Title.Trim(), selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var inventorySiteIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (inventorySiteIds.Length > 0)
                                        inventorySiteIds += ",";
                                    inventorySiteIds += item.Id.ToString();
                                }
                            }

                            if (inventorySiteIds != "-1")
                            {
                                // Multiple sites are also sent under the title, for example the
                                // key "Main Site" with the value "2,6".
                                var tuple1 = new Tuple<string, object>(pickerCell.Title.Trim(), inventorySiteIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "vendor")
                    {
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No Vendor has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            // VendorId carries the Id, which is 0 when "All Vendors" was chosen in
                            // the single-select picker.
                            var tuple = new Tuple<string, object>("VendorId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var vendorIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (vendorIds.Length > 0)
                                        vendorIds += ",";
                                    vendorIds += item.Id.ToString();
                                }
                            }

                            if (vendorIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("VendorIds", vendorIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "methods of payment")
                    {
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No Method of Payment has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            // Methods of payment are sent by their trimmed display name, not their
                            // Id. The same applies to payment status and user type below.
                            var tuple = new Tuple<string, object>("MethodofPaymentId", selectedPickerCellItem.Name.Trim());
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var methodofPaymentIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (methodofPaymentIds.Length > 0)
                                        methodofPaymentIds += ",";
                                    // Names are joined with commas. A name that itself contains a
                                    // comma cannot be told apart from the separator.
                                    methodofPaymentIds +=item.Name.Trim();
                                }
                            }

                            if (methodofPaymentIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("MethodofPaymentIds", methodofPaymentIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "payment status")
                    {
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No Payment Status has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            var tuple = new Tuple<string, object>("PaymentStatusId", selectedPickerCellItem.Name.Trim());
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var paymentStatusIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (paymentStatusIds.Length > 0)
                                        paymentStatusIds += ",";
                                    paymentStatusIds += item.Name.Trim();
                                }
                            }

                            if (paymentStatusIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("PaymentStatusIds", paymentStatusIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "user type")
                    {
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No User Type has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            var tuple = new Tuple<string, object>("UserTypeId", selectedPickerCellItem.Name.Trim());
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var userTypeIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (userTypeIds.Length > 0)
                                        userTypeIds += ",";
                                    userTypeIds += item.Name.Trim();
                                }
                            }

                            if (userTypeIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("UserTypeIds", userTypeIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "user" || parameters[i].Item1.ToLowerInvariant() == "salesmanroleid")
                    {
                        // The parameters[i] test covers the single role picker, whose title is
                        // segment 0 of its description instead of "User". It works only while
                        // section i was built from parameters[i].
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No User has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            // One role sends SalesmanRoleId with its Id, which is 0 for All Roles.
                            var tuple = new Tuple<string, object>("SalesmanRoleId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var salesmanRoleIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (salesmanRoleIds.Length > 0)
                                        salesmanRoleIds += ",";
                                    salesmanRoleIds += item.Id.ToString().Trim();
                                }
                            }

                            if (salesmanRoleIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("SalesmanRoleIds", salesmanRoleIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if (pickerCell.Title.ToLower() == "run report with")
                    {
                        if (pickerCell.SelectedItems.Count == 0)
                        {
                            errorMsgs.AddErrorMessage("No Run Report with has been selected");
                            continue;
                        }
                        else if (pickerCell.SelectedItems.Count == 1)
                        {
                            // When the user keeps the default, this is the lowest-Id transaction
                            // type, or -1 when Totals was listed.
                            var tuple = new Tuple<string, object>("TypeTransactionId", selectedPickerCellItem.Id);
                            elements.Add(tuple);
                            continue;
                        }
                        else
                        {
                            var typeTransactionIds = string.Empty;

                            foreach (PickerCell item in pickerCell.SelectedItems)
                            {
                                if (item == null)
                                    break;

                                else
                                {
                                    if (typeTransactionIds.Length > 0)
                                        typeTransactionIds += ",";
                                    typeTransactionIds += item.Id.ToString().Trim();
                                }
                            }

                            if (typeTransactionIds != "-1")
                            {
                                var tuple1 = new Tuple<string, object>("TypeTransactionIds", typeTransactionIds);
                                elements.Add(tuple1);
                            }
                        }
                    }
                    else if ("report basis".Contains(pickerCell.Title.ToLower().Trim()))
                    {
                        // Any title that is a substring of "report basis", such as "Basis" or
                        // "Report", lands here. It is sent with the chosen option's Id, which
                        // counts from 0 in segment order.
                        var tuple = new Tuple<string, object>(pickerCell.Title.Trim(), selectedPickerCellItem.Id);
                        elements.Add(tuple);
                        continue;
                    }

                    // Pickers whose maximum selection equals their item count get their selection
                    // reset to the Id 0 entry. This undoes the expansion made by SelectAllItems
                    // for the next generation. Branches that `continue` earlier skip this reset.
                    UnSelectAllItems(ref pickerCell);
                }
                else if (cell is LabelCell && table.Root.Count == 1)
                {
                    // With a lone Label section, the pair "Label" = 0 is added to elements. A
                    // Label among other parameters sends nothing.
                    var label = new Tuple<string, object>("Label", 0);
                    elements.Add(label);
                }
            }

            if (errorMsgs.HasError())
            {
                generatePdfBtn.IsBusy = false;
                // The title becomes "Errors" when more than one message was collected.
                DisplayAlert("Error"+ (errorMsgs.ErrorMessages.Count() > 1? "s" : string.Empty), errorMsgs.ShowErrorMessage(), "OK");
                return;
            }
            
            // Reports are requested by report Id together with the ordered name/value pairs. An
            // empty path signals failure.
            var pdfPath = Commands.ExecuteGetPdfReportCommand(report.Id, elements);

            // The length is read without a null check, so the command must return a string, empty
            // on failure.
            if (pdfPath.Length == 0)
            {
                generatePdfBtn.IsBusy = false;
                DisplayAlert("Error", string.Format("Report {0} could not be load. Please check your parameters", report.Name), "OK");
                return;
            }

            generatePdfBtn.IsBusy = false;
            // The busy state is cleared before navigating, so returning to this page finds the
            // button ready.
            Navigation.PushAsync(new PdfPage(pdfPath));
        }

        /// <summary>
        /// The reset applies only when MaxSelectedNumber equals ItemsSource.Count. An example is
        /// the role picker: 4 roles plus "All" gives 5 items and a maximum of 5. The new selection
        /// is a fresh PickerCell copying the "All" entry's Name and Id. If no item has Id 0, the
        /// selection is left unchanged.
        /// </summary>
        private void UnSelectAllItems(ref AiForms.Renderers.PickerCell pickerCell)
        {
            // The loop casts each item in ItemsSource to PickerCell, so every item in the picker
            // must be of that type.
            if (pickerCell.MaxSelectedNumber == pickerCell.ItemsSource.Count)
            {
                foreach (PickerCell item2 in pickerCell.ItemsSource)
                {
                    if (item2.Id == 0)
                    {
                        pickerCell.SelectedItems = new ObservableCollection<PickerCell>() { new PickerCell { Name = item2.Name, Id = item2.Id } };
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for pickers that allow more than one selection. As soon as an Id 0 entry is
        /// found in the selection, the selection becomes copies of every item except Id 0, in
        /// ItemsSource order. A null entry stops the scan.
        /// </summary>
        private void SelectAllItems(ref AiForms.Renderers.PickerCell pickerCell)
        {
            // Example: a CustomerIds picker with the items All(0), A(5) and B(8), with All
            // selected, becomes A(5) and B(8). A selection of just B(8) is left as it is.
            if (pickerCell.MaxSelectedNumber > 1)
            {
                // The break right after SelectedItems is replaced means the old collection is not
                // enumerated any further once it has been swapped out.
                foreach (PickerCell item in pickerCell.SelectedItems)
                {
                    if (item == null)
                        break;
                    else if (item.Id == 0)
                    {
                        var selectedItems = new ObservableCollection<PickerCell>();
                        foreach (PickerCell item2 in pickerCell.ItemsSource)
                        {
                            if (item2.Id != 0)
                            {
                                selectedItems.Add(new PickerCell { Name = item2.Name, Id = item2.Id });
                            }

                        }

                        pickerCell.SelectedItems = selectedItems;
                        break;
                    }
                }
            }


        }

    }
}
