/*
 * A repeater that builds every row in code: a grid with a checkbox column (an outline image under
 * a tappable check image), a background box spanning the row, a text and detail stack, and an
 * optional chevron. A tap on the check image or on the background goes through OnCheckTapped.
 * OnCheckTapped reads the current state from the image file name, flips the image and toggles the
 * item's IsChecked. It then raises CheckChanged and ItemTapped and calls the item's OnTapped. When
 * the tapped item has IsAll set, every row grid in the parent repeater gets OnCheckFlipped with
 * the new value, and each row's CheckFlipped handler updates its own image and item. ShowCheckBox
 * and ShowRightChevron are read while a row is built, so rows that already exist keep the values
 * they were built with.
 */
using System;

using Xamarin.Forms;

using PrivoLia.Helpers;

namespace PrivoLia.Views
{
    public class LessShittyListView : RepeaterView
    {
        public delegate void GenericBindingContextEventHandler(object sender, object BindingContext);
        /// <summary>
        /// CheckChanged fires only while ShowCheckBox is true, and ItemTapped fires on every check
        /// or row tap; both pass the row's binding context.
        /// </summary>
        public event GenericBindingContextEventHandler CheckChanged, ItemTapped;

        /// <summary>
        /// Defaults to true; when a row is built it decides whether the checkbox column is Auto
        /// width or zero, and whether both checkbox images are visible.
        /// </summary>
        public static readonly BindableProperty ShowCheckBoxProperty = BindableProperty.Create<LessShittyListView, bool>(p => p.ShowCheckBox, true);
        public bool ShowCheckBox
        {
            get { return (bool)GetValue(ShowCheckBoxProperty); }
            set { SetValue(ShowCheckBoxProperty, value); }
        }

        /// <summary>
        /// Defaults to false; when it is true while a row is built, a bold "&gt;" label is placed
        /// at the right end of the text column.
        /// </summary>
        public static readonly BindableProperty ShowRightChevronProperty = BindableProperty.Create<LessShittyListView, bool>(p => p.ShowRightChevron, false);
        public bool ShowRightChevron
        {
            get { return (bool)GetValue(ShowRightChevronProperty); }
            set { SetValue(ShowRightChevronProperty, value); }
        }

        public LessShittyListView()
            : base()
        {
            // Autoset the ItemTemplate
            this.ItemTemplate = MakeTemplate();
        }

        /// <summary>
        /// Each time the template is used, its factory builds a fresh set of grid, images, box and
        /// labels for one row, and the closures below tie them together within that row.
        /// </summary>
        public DataTemplate MakeTemplate()
        {
            return new DataTemplate(() => {
                ExtendedGrid grid = new ExtendedGrid();
                grid.Margin = new Thickness(2, 2);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (ShowCheckBox) ? GridLength.Auto : (GridLength)0 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // outlineImage only draws the empty outline underneath; checkImage on top of it is the
                // one that gets tapped and flipped, and it starts as its item's IsChecked.
                var outlineImage = new Image { Source = "checkbox_outline.png", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsVisible = ShowCheckBox };
                var checkImage = new Image { Source = "checkbox_outline.png", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsVisible = ShowCheckBox };
                // Whenever the row is bound to an item, the check image is reset from that item's
                // IsChecked, so a reused row does not keep the previous item's state; a context
                // that is not a list item shows unchecked.
                grid.BindingContextChanged += (s, e) => FlipChecked(checkImage, (grid.BindingContext as LessShittyListViewItem)?.IsChecked == true);
                
                var checkTapRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                checkTapRecognizer.Tapped += OnCheckTapped;
                checkImage.GestureRecognizers.Add(checkTapRecognizer);

                // The background box carries checkImage as its binding context so that a tap
                // anywhere on the row can be handed on to the checkbox handler.
                var backBox = new BoxView { BackgroundColor = this.BackgroundColor, BindingContext = checkImage };

                // Taps on the background go to OnBoxTapped, which gets checkImage back from the
                // box's binding context.
                var boxTapRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                boxTapRecognizer.Tapped += OnBoxTapped;
                backBox.GestureRecognizers.Add(boxTapRecognizer);

                // A single recognizer is added to both the box and the check image, so a tap on
                // either starts the fade unless the item sets DisableFadeAnimation.
                var flashTapRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                flashTapRecognizer.Tapped += async (sender, e) =>
                {
                    if (((LessShittyListViewItem)grid.BindingContext).DisableFadeAnimation)
                        return;

                    backBox.Animate("colorchange", x =>
                    {
                        // x runs from 0 to 1 over 300 ms in 16 ms steps, and factor rises and then
                        // falls: x = 0.25 and x = 0.75 both give 0.25, and the peak at x = 0.5 is
                        // half of PrettyBlueColor's brightness.
                        double factor = (x <= 0.5) ? x : 1d - x;
                        backBox.BackgroundColor = Color.FromRgb(AppSettings.PrettyBlueColor.R * factor, AppSettings.PrettyBlueColor.G * factor, AppSettings.PrettyBlueColor.B * factor);
                    }, 16, 300, null, (d, b) => backBox.BackgroundColor = this.BackgroundColor);
                };
                backBox.GestureRecognizers.Add(flashTapRecognizer);
                checkImage.GestureRecognizers.Add(flashTapRecognizer);

                var stack = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

                var textLabel = new Label { TextColor = AppSettings.PrettyBlueColor, FontSize = UISettings.LabelMedium, HorizontalOptions = LayoutOptions.Fill };
                textLabel.SetBinding(Label.TextProperty, "Text");

                var detailLabel = new Label { TextColor = Color.White, FontSize = UISettings.LabelSmall, HorizontalOptions = LayoutOptions.Fill };
                detailLabel.SetBinding(Label.TextProperty, "Detail");
                detailLabel.SetBinding(Label.IsVisibleProperty, "Detail", converter: new TextToVisibilityConverter());

                stack.Children.Add(textLabel);
                stack.Children.Add(detailLabel);

                // Adding order sets stacking: the box goes first so it lies beneath everything
                // across both columns, and checkImage follows outlineImage so it is on top and
                // receives the taps.
                grid.Children.Add(backBox, 0, 0);
                Grid.SetColumnSpan(backBox, 2);
                grid.Children.Add(outlineImage, 0, 0);
                grid.Children.Add(checkImage, 0, 0);
                grid.Children.Add(stack, 1, 0);

                if (ShowRightChevron)
                {
                    var chevron = new Label { TextColor = AppSettings.PrettyBlueColor, FontSize = UISettings.LabelMedium, FontAttributes = FontAttributes.Bold, Text = ">", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End };
                    grid.Children.Add(chevron, 1, 0);
                }

                // Runs when an IsAll row pushes a value to every row; the IsAll row returns early
                // because its own tap has already flipped its image and item.
                grid.CheckFlipped += value =>
                {
                    var bindingContext = (LessShittyListViewItem)grid.BindingContext;

                    if (bindingContext.IsAll)
                        return;

                    FlipChecked(checkImage, value);
                    bindingContext.IsChecked = value;
                };

                return grid;
            });
        }

        /// <summary>
        /// An image showing the outline means unchecked, so value becomes true; any other file
        /// gives false.
        /// </summary>
        public async void OnCheckTapped(object sender, EventArgs e)
        {
            var image = (Image)sender;

            // Set the opposite of the current image state
            bool value = ((FileImageSource)image.Source).File == "checkbox_outline.png";

            // Flip the check since we're bypassing it
            FlipChecked(image, value);

            // The check image was added directly to the row grid, so its parent is the grid whose
            // binding context is the item.
            var grid = (ExtendedGrid)image.Parent;

            // Actually change the data model
            var bindingContext = grid.BindingContext as LessShittyListViewItem;
            // Toggles the item's flag, which matches the flipped image because rebinding resyncs
            // the image from IsChecked.
            if (bindingContext != null)
                bindingContext.IsChecked = !bindingContext.IsChecked;

            // Flip all the others if IsAll is set
            if (bindingContext.IsAll)
                foreach (var childGrid in (grid.Parent as RepeaterView).itemViews)
                    ((ExtendedGrid)childGrid).OnCheckFlipped(value);

            // Call our event for anyone else's needs
            OnCheckChanged(sender, ((Element)sender).Parent.BindingContext);

            // Call the generic if anyone wants that too
            OnItemTapped(sender, ((Element)sender).Parent.BindingContext);

            // After both events are raised, the item's own OnTapped runs so the item can react to
            // the tap itself.
            var lsvi = ((Element)sender).Parent.BindingContext as LessShittyListViewItem;

            if (lsvi != null)
                lsvi.OnTapped();
        }

        /// <summary>
        /// True shows the checked image and false shows the outline; OnCheckTapped depends on these
        /// exact file names to read the state back.
        /// </summary>
        private void FlipChecked(Image image, bool value)
        {
            // Set the opposite of the current image state
            image.Source = (value) ? "checkbox_check.png" : "checkbox_outline.png";
        }

        /// <summary>
        /// The box's binding context is the row's checkImage, so a row tap acts exactly like a
        /// checkbox tap, toggle included.
        /// </summary>
        public async void OnBoxTapped(object sender, EventArgs e)
        {
            var image = (Image)((BoxView)sender).BindingContext;
            OnCheckTapped(image, e);
        }

        /// <summary>
        /// Listeners get no check notifications from a list whose checkboxes are hidden.
        /// </summary>
        private void OnCheckChanged(object sender, object BindingContext)
        {
            if (CheckChanged != null && ShowCheckBox)
                CheckChanged(sender, BindingContext);
        }

        private void OnItemTapped(object sender, object BindingContext)
        {
            if (ItemTapped != null)
                ItemTapped(sender, BindingContext);
        }
    }


    /// <summary>
    /// Root grid of every row; it exposes CheckFlipped so code outside the row can push a checked
    /// value into it.
    /// </summary>
    public class ExtendedGrid : Grid
    {
        public delegate void GenericBooleanEventHandler(bool value);

        /// <summary>
        /// Notifies a subscriber that the checkbox has been flipped.
        /// Ideal for setting an underlying list of model IsChecked properties, for example.
        /// </summary>
        public event GenericBooleanEventHandler CheckFlipped;

		/// <summary>
		/// Raises CheckFlipped with the given value, and does nothing when there is no subscriber.
		/// </summary>
		public void OnCheckFlipped(bool value)
		{
			if (CheckFlipped != null)
				CheckFlipped(value);
		}
    }
}
