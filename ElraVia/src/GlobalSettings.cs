/*
 * Holds the app's shared colour palette and factories for styled buttons, settings tables and list
 * views. Each factory builds a new control from the static colours at the time it is called, so
 * callers can change the returned control freely. Reassigning a colour field affects only controls
 * created afterwards.
 */
namespace ElraVia
{
	using AiForms.Renderers;
	using Rg.Plugins.Popup.Pages;
	using Xamarin.Essentials;
	using Xamarin.Forms;

	public static class GlobalSettings
	{
		public static Color TableBackgroundColor = Color.FromHex("#d0e5fb");
		public static Color LineSeparatorColor = Color.FromHex("#489aef");
		public static Color MainTextColor = Color.FromHex("#489aef");
		public static Color NormalTextColor = Color.Black;
		public static Color SecondaryTextColor = Color.FromHex("#666666");
		public static Color SecondaryColor = Color.FromHex("#FFA300");

		/// <summary>
		/// An outlined button with a transparent fill, drawn in the main colour with square
		/// corners.
		/// </summary>
		public static Button DefaultButton()
		{
			Button b = new Button();
			b.BackgroundColor = Color.Transparent;
			b.BorderColor = MainTextColor;
			b.TextColor = MainTextColor;
			b.BorderWidth = 2;
			b.CornerRadius = 0;
			return b;
		}

		/// <summary>
		/// A filled button in the secondary colour with bold white text. Its border matches the
		/// fill, so it looks borderless while keeping the same size as DefaultButton.
		/// </summary>
		public static Button OrangeButton()
		{
			Button b = new Button();
			b.BackgroundColor = SecondaryColor;
			b.BorderColor = SecondaryColor;
			b.TextColor = Color.White;
			b.FontAttributes = FontAttributes.Bold;
			b.BorderWidth = 2;
			b.CornerRadius = 0;
			return b;
		}

		public static SettingsView DefaultTable()
		{
			return new SettingsView()
			{
				SeparatorColor = LineSeparatorColor,
				BackgroundColor = TableBackgroundColor,
				HeaderBackgroundColor = TableBackgroundColor, 
				CellBackgroundColor = Color.White,
				CellTitleColor = NormalTextColor,
				CellValueTextColor = SecondaryTextColor, 
				CellTitleFontSize = 17, 
				CellValueTextFontSize = 12, 
				CellDescriptionColor = SecondaryTextColor, 
				CellDescriptionFontSize = 11, 
				CellAccentColor = LineSeparatorColor, 
				SelectedColor = TableBackgroundColor,
				HeaderTextColor = NormalTextColor,
				FooterFontSize = 11,
				FooterTextColor = NormalTextColor
			};
		}

		/// <summary>
		/// Unlike DefaultTable, cells are filled with the main colour and their value and
		/// description text is white. Separators and the background are transparent, and rows may
		/// differ in height.
		/// </summary>
		public static SettingsView TableWithBlueCells()
		{
			return new SettingsView()
			{
				HasUnevenRows = true,
				SeparatorColor = Color.Transparent,
				BackgroundColor = Color.Transparent,
				HeaderBackgroundColor = Color.Transparent, 
				CellBackgroundColor = MainTextColor,
				CellTitleColor = NormalTextColor,
				CellValueTextColor = Color.White, 
				CellTitleFontSize = 17, 
				CellValueTextFontSize = 12, 
				CellDescriptionColor = Color.White, 
				CellDescriptionFontSize = 11, 
				CellAccentColor = SecondaryColor, 
				SelectedColor = TableBackgroundColor,
				HeaderTextColor = NormalTextColor,
				FooterFontSize = 11,
				FooterTextColor = NormalTextColor,
				CellHintTextColor = NormalTextColor,
				CellHintFontSize = 11
			};
		}

		public static ListView DefaultListView()
		{
			return new ListView()
			{
				BackgroundColor = Color.White,
				SeparatorColor = LineSeparatorColor
			};
		}
	}
}
