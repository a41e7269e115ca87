/*
 * Builds one child view per item of a bound collection from a data template and stacks them,
 * tinting every second row with an optional hex color. Assigning ItemsSource rebuilds all
 * children. When the new collection raises change notifications, the view subscribes so that later
 * additions, removals and resets edit the children in place. Each created view is announced
 * through ItemCreated. ItemTemplate has to be set before ItemsSource holds items, since every view
 * is created from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace PrivoLia.Views
{
    public class RepeaterView : StackLayout
    {
        /// <summary>
        /// Holds the views created by the last full build; a collection change replaces it with
        /// only the views that change inserted.
        /// </summary>
        internal List<View> itemViews = new List<View>();

        public event RepeaterViewItemAddedEventHandler ItemCreated;

        ///<Summary>
        /// The items to repeat
        /// </Summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<RepeaterView, IEnumerable>(p => p.ItemsSource, default(IEnumerable), BindingMode.OneWay, null,
            (bindableObject, oldValue, newValue) => { ItemsChanged(bindableObject, oldValue, newValue); });

        ///<Summary>
        /// Repeater View Template item selector for Repeater View
        /// </Summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create<RepeaterView, DataTemplate>(p => p.ItemTemplate, default(DataTemplate), BindingMode.OneWay);

        /// <Summary>
        /// The items to repeat
        /// </Summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <Summary>
        /// Template used to create a view for each item
        /// </Summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <Summary>
        /// Background color for every second item, as a hex string
        /// </Summary>
        public static readonly BindableProperty AlternatingColorProperty = BindableProperty.Create<RepeaterView, string>(p => p.AlternatingColor, default(string), BindingMode.OneWay);
        public string AlternatingColor
        {
            get { return (string)GetValue(AlternatingColorProperty); }
            set { SetValue(AlternatingColorProperty, value); }
        }

        /// <summary>
        /// On the rebuild path, the change subscription moves from the old collection to the new
        /// one, so the old collection stops editing this view. The children are then cleared and a
        /// view is created per item in enumeration order. A null ItemsSource leaves the view empty.
        /// </summary>
        static void ItemsChanged(BindableObject bindable, IEnumerable oldValue, IEnumerable newValue)
        {
            var ItemsSourceView = (RepeaterView)bindable;

            var oldObservableCollection = oldValue as INotifyCollectionChanged;
            if (oldObservableCollection != null)
                oldObservableCollection.CollectionChanged -= ItemsSourceView.OnItemsSourceCollectionChanged;

            var newObservableCollection = newValue as INotifyCollectionChanged;
            if (newObservableCollection != null)
                newObservableCollection.CollectionChanged += ItemsSourceView.OnItemsSourceCollectionChanged;

            ItemsSourceView.Children.Clear();

            if (newValue != null)
            {
                var i = 0;
                foreach (var item in newValue)
                {
                    var view = ItemsSourceView.CreateChildViewFor(item);

                    ItemsSourceView.itemViews.Add(view);

                    ItemsSourceView.Children.Add(view);

                    ItemsSourceView.OnItemCreated(view);

                    // add alternating color
                    if (i % 2 == 1 && !string.IsNullOrEmpty(ItemsSourceView.AlternatingColor))
                    {
                        // Zero-based odd positions get the color: with four items, rows 1 and 3
                        // are tinted and rows 0 and 2 keep their own background.
                        view.BackgroundColor = Color.FromHex(ItemsSourceView.AlternatingColor);
                    }

                    i++;
                }
            }

            ItemsSourceView.UpdateChildrenLayout();
            ItemsSourceView.InvalidateLayout();
        }

        /// <summary>
        /// Passes the created view and the view's binding context to ItemCreated subscribers.
        /// </summary>
        protected virtual void OnItemCreated(View view)
        {
            ItemCreated?.Invoke(this, new RepeaterViewItemAddedEventArgs(view, view.BindingContext));
        }

        /// <summary>
        /// Removal runs before insertion, so a replace event drops the old row at OldStartingIndex
        /// and then inserts at NewStartingIndex. A cleared collection (Reset) drops every row.
        /// </summary>
        void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool requiresLayout = false;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.Children.Clear();
                requiresLayout = true;
            }
            if (e.OldItems != null)
            {
                // Only the single row at OldStartingIndex is removed, whatever the count of
                // OldItems.
                this.Children.RemoveAt(e.OldStartingIndex);
                requiresLayout = true;
            }
            if (e.NewItems != null)
            {
                itemViews = new List<View>();
                for (var i = 0; i < e.NewItems.Count; ++i)
                {
                    var view = CreateChildViewFor(e.NewItems[i]);

                    itemViews.Add(view);

                    // Offsetting by NewStartingIndex keeps several new items in their collection
                    // order: adding two items at index 3 inserts them as children 3 and 4.
                    Children.Insert(i + e.NewStartingIndex, view);

                    OnItemCreated(view);
                }
                requiresLayout = true;
            }
            if (requiresLayout)
            {
                // Rows shift on insert and removal, so the alternating color is laid anew by position.
                if (!string.IsNullOrEmpty(AlternatingColor))
                    for (var i = 0; i < Children.Count; i++)
                        Children[i].BackgroundColor = i % 2 == 1 ? Color.FromHex(AlternatingColor) : Color.Default;

                this.UpdateChildrenLayout();

                this.InvalidateLayout();
            }

        }

        /// <summary>
        /// Sets the item as the template's binding context and then creates the content, so the
        /// template's bindings resolve against that item. The result is cast to View, so the
        /// template must produce a View.
        /// </summary>
        View CreateChildViewFor(object item)
        {
            ItemTemplate.SetValue(BindableObject.BindingContextProperty, item);
            return (View)ItemTemplate.CreateContent();
        }
    }
}
