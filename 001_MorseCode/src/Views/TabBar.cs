/*
 * Lays out the views added to Items as a row of equal-width tabs and tracks the selected one. Each
 * added view gets a new star-width column and a tap that sets SelectedIndex to its position. Index
 * changes, and additions to the items, restamp every tab's ClassId so only the selected tab
 * carries "selected".
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace MorseCode.Views
{
    /// <summary>
    /// A row of tabs, one per view in Items; the selected one gets the ClassId "selected".
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class TabBar : ContentView
    {
        /// <summary>
        /// Binds two-way by default, so an index set by a tap reaches the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabBar), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TabBar)bindable).MarkSelectedTab());

        private readonly Grid tabsGrid = new Grid { ColumnSpacing = 0 };

        public ObservableCollection<View> Items { get; } = new ObservableCollection<View>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabBar()
        {
            Content = tabsGrid;
            Items.CollectionChanged += ItemsChanged;
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (View tab in e.NewItems)
            {
                tabsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The column is the child count before this tab is added, so the first tab gets
                // column 0 and the second gets column 1.
                Grid.SetColumn(tab, tabsGrid.Children.Count);
                tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedIndex = Items.IndexOf(tab)) });
                tabsGrid.Children.Add(tab);
            }

            MarkSelectedTab();
        }

        private void MarkSelectedTab()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].ClassId = i == SelectedIndex ? "selected" : null;
            }
        }
    }
}
