/*
 * Shows a login screen whose busy-indicator button checks the typed credentials against the
 * employee list fetched from the server. On a match it downloads data, saves the matched
 * employee's id and opens the categories page. Each failing step logs the exception, clears the
 * busy state and shows an alert before returning. A menu action sheet either opens the
 * configuration popup or emails the serialized settings followed by the log file contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AiForms.Renderers;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using EntryCell = AiForms.Renderers.EntryCell;

namespace ElraVia.Pages
{
	public partial class LoginPage : ContentPage
	{
		/// <summary>
		/// Wraps the orange button so the login handler can show a busy state while network work
		/// runs; after validation, every exit path of that handler resets it.
		/// </summary>
		ButtonWithBusyIndicator loadingBtn;

		public LoginPage()
		{
			InitializeComponent();

			Title = "Login";

			Button b = GlobalSettings.OrangeButton();
			// The inner button's text stays empty because the wrapper's Text carries the label.
			b.Text = string.Empty;
			b.Clicked += SignUpBtn_Clicked;
			loadingBtn = new ButtonWithBusyIndicator(b);
			loadingBtn.IsBusy = false;
			loadingBtn.Text = "Login".ToUpper();
			loadingBtn.HorizontalOptions = LayoutOptions.CenterAndExpand;
			loadingBtn.HeightRequest = 50;
			loadingBtn.VerticalOptions = LayoutOptions.EndAndExpand;
			LoginLayout.Children.Add(loadingBtn);

			var serverCell = new EntryCell
			{
				Title = "Server"
			};

			var portCell = new EntryCell
			{
				Title = "Port"
			};

			var items = new List<EntryCell>
			{
				serverCell, portCell,
			};
		}

		async void SignUpBtn_Clicked(object sender, EventArgs e)
		{
			// Validate
			UserError.Text = string.Empty;
			PasswordError.Text = string.Empty;

			var user = Username.Text;
			string password = Password.Text ?? string.Empty;

			// Only a null username is rejected; an empty one passes, and a null password already
			// became an empty string above.
			if (user == null)
			{
				UserError.Text = "Username Required";
			}

			// Both labels were cleared at the start, so any text here means validation failed.
			if (UserError.Text.Length > 0 || PasswordError.Text.Length > 0)
				return;

			loadingBtn.IsBusy = true;

			try
			{
				// Fills Employee.Employees, which the lookup below reads, so this call must come
				// first.
				Commands.ExecuteGetSalesmenListCommand();
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				loadingBtn.IsBusy = false;
				await DisplayAlert("Error", "Error openning connection.", "OK");
				return;
			}

			user = user.ToLower();
			// Name and username are compared case-insensitively, e.g. "JSmith" matches username
			// "jsmith", while the password must match exactly.
			var item = Employee.Employees.FirstOrDefault(x => (x.Name.ToLower() == user || x.Username.ToLower() == user) && x.Password == password);

			if (item == null)
			{
				loadingBtn.IsBusy = false;
				await DisplayAlert("Error", "Invalid Username or Password", "OK");
				return;
			}

			try
			{
				DataAccess.DownloadData();
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				loadingBtn.IsBusy = false;
				await DisplayAlert("Error", "Error downloading data.", "OK");
				return;
			}

			// The vendor id is stored only after the download succeeded.
			Config.VendorId = item.Id;			
			Config.SaveSettings();

			var success = Commands.ExecuteAvailableReportsCommand(item.Id);

			// Cleared before both branches so the button is idle whether navigation happens or the
			// failure alert shows.
			loadingBtn.IsBusy = false;

			if (success)
			{
				Report.ActivateCategories();
				await Navigation.PushAsync(new CategoriesPage2(0));
			}
			else
			{
				await DisplayAlert("Login Failed", "Could not login, please check username and password or server configuration", "OK");
			}
		}

		async void Menu_Clicked(object sender, EventArgs e)
		{
			// The returned value is the chosen button's text, so these strings must match the
			// checks below.
			var action = await DisplayActionSheet("", "Cancel", null, "Configuration", "Send Log");

			if (action == "Cancel")
				return;

			
			if (action == "Configuration")
			{
				var popup = new ConfigPopupPage();
				await PopupNavigation.Instance.PushAsync(popup);
			}
            else if (action == "Send Log")
            {
				await SendLog();
            }
		}

		void Config_Clicked(object sender, EventArgs e)
		{
		}

		public async Task SendLog()
		{
			Logger.CreateLog("IOS Main Menu Send Log");

			try
			{
				var message = new EmailMessage()
				{
					Subject = "Elmetro iphone log for iphone",
					To = new List<string>() { "iphonelog@reports.example" },
				};

				string allText = string.Empty;

				using (StreamReader r = new StreamReader(Config.LogFile))
				{
					allText = r.ReadToEnd();
				}

				// The serialized configuration comes first, then a newline, then the whole log
				// file.
				message.Body = Config.SerializeConfig() + Environment.NewLine + allText;

				await Email.ComposeAsync(message);
			}
			catch (FeatureNotSupportedException)
			{
				// Xamarin.Essentials raises this exception when the device cannot compose email.
				await DisplayAlert("Error", "This device is not enabled to send mails.", "OK");
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				await DisplayAlert("Error", "The log could not be sent.", "OK");
			}
		}
	}
}
