/*
 * Loads each stored setting into its picker or switch and writes later changes straight back to
 * AppSettings, updating the view model too. Each handler is attached only after its control's
 * initial value is set, so loading does not write back.
 */
using PrivoLia.Helpers;
using PrivoLia.Pages.Menu;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PrivoLia.Pages
{
	public partial class OptionsPage : OptionsXaml
	{
		bool _isLoading;
		/// <summary>
		/// Picker rows match this list by index, so a stored RoundToNearest outside it gives
		/// IndexOf -1 and no selected row.
		/// </summary>
		List<double> _roundingOptions = new List<double> { 2.5, 5, 10 };

		public OptionsPage()
		{
			_isLoading = true;
			InitializeComponent();

			WeightTypePicker.Items.Add("Pounds");
			WeightTypePicker.Items.Add("Kilograms");
			WeightTypePicker.SelectedIndex = AppSettings.UsePounds ? 0 : 1;
			WeightTypePicker.SelectedIndexChanged += OnWeightTypeChanged;

			foreach (var number in _roundingOptions)
			{
				RoundingNumberPicker.Items.Add(number.ToString());
			}
			RoundingNumberPicker.SelectedIndex = _roundingOptions.IndexOf(AppSettings.RoundToNearest);
			RoundingNumberPicker.SelectedIndexChanged += OnRoundingNumberChanged;

			// The switch shows the inverse flag: on means incomplete cycles are allowed.
			AllowIncompleteCyclesToggle.IsToggled = !AppSettings.LimitEvalToCompletedCycles;
			AllowIncompleteCyclesToggle.Toggled += OnAllowIncompleteCyclesToggled;

			CustomPlatesToggle.IsToggled = AppSettings.UseCustomPlates;
			CustomPlatesToggle.Toggled += OnCustomPlatesToggled;
            ViewModel.UseCustomPlates = AppSettings.UseCustomPlates;
            _isLoading = false;
		}

		public async void OnAllowIncompleteCyclesToggled(object sender, ToggledEventArgs e)
		{
			AppSettings.LimitEvalToCompletedCycles = !(sender as Switch).IsToggled;
		}

		public async void OnWeightTypeChanged(object sender, EventArgs e)
		{
			// Matches on the item text, so row 0 sets UsePounds true and row 1 sets it false.
			AppSettings.UsePounds = WeightTypePicker.Items[WeightTypePicker.SelectedIndex] == "Pounds";
			ViewModel.OnUnitChanged();
		}

		public async void OnRoundingNumberChanged(object sender, EventArgs e)
		{
			AppSettings.RoundToNearest = _roundingOptions[RoundingNumberPicker.SelectedIndex];
		}

		public async void OnCustomPlatesToggled(object sender, EventArgs e)
		{
			var toggle = sender as Switch;
			AppSettings.UseCustomPlates = toggle.IsToggled;
			ViewModel.UseCustomPlates = toggle.IsToggled;
		}

		protected override bool OnBackButtonPressed()
		{
			((MasterPage)Application.Current.MainPage).GoToMyWorkout();
			// Returning true stops the default back navigation after switching to the workout
			// page.
			return true;
		}
	}
}
