using Xamarin.Forms;

namespace ElraVia
{
	/// <summary>
	/// Holds the given button with an activity indicator over it that runs while IsBusy is set.
	/// </summary>
	public class ButtonWithBusyIndicator : Grid
	{
		readonly Button button;
		readonly ActivityIndicator indicator = new ActivityIndicator { Color = Color.White, IsVisible = false };

		public ButtonWithBusyIndicator(Button button)
		{
			this.button = button;
			Children.Add(button);
			Children.Add(indicator);
		}

		public string Text
		{
			get { return button.Text; }
			set { button.Text = value; }
		}

		public bool IsBusy
		{
			get { return indicator.IsRunning; }
			set
			{
				indicator.IsRunning = value;
				indicator.IsVisible = value;
			}
		}
	}
}
