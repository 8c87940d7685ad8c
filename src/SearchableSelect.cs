using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Printing;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace FitmentDesk
{
    /// <summary>
    /// A drop-down that shows the selected item's Title and opens a popup with a search box and a
    /// filtered list. Items are picked by click, Return or the arrow keys, and SelectionChanged
    /// reports picks and clears made by the user.
    /// </summary>
    public class SearchableSelect : Border
    {
        public event EventHandler SelectionChanged;

        private readonly List<ComboBoxItemData> _allItems = new List<ComboBoxItemData>();
        private readonly ObservableCollection<ComboBoxItemData> _filteredItems = new ObservableCollection<ComboBoxItemData>();
        private ComboBoxItemData _selectedItem;
        private string _placeholder = "";
        private string _searchPlaceholder = "Пошук...";
        private string _noResultsText = "Нічого не знайдено";

        private TextBlock _tbDisplay;
        private TextBlock _tbChevron;
        private Border _btnClearSelection;

        private Popup _popup;
        private Border _popupBorder;
        private TextBox _searchBox;
        private TextBlock _tbSearchHint;
        private Border _btnClearSearch;
        private ListBox _listBox;
        private TextBlock _tbNoResults;
        private bool _isLight = true;

        /// <summary>
        /// Setting this only updates the display and never raises SelectionChanged. Only picks and
        /// clears made through the UI raise it.
        /// </summary>
        public ComboBoxItemData SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                UpdateDisplay();
            }
        }

        public string Placeholder
        {
            get => _placeholder;
            set
            {
                _placeholder = value;
                UpdateDisplay();
            }
        }

        public string SearchPlaceholder
        {
            get => _searchPlaceholder;
            set
            {
                _searchPlaceholder = value;
                if (_tbSearchHint != null) _tbSearchHint.Text = value;
            }
        }

        public string NoResultsText
        {
            get => _noResultsText;
            set
            {
                _noResultsText = value;
                if (_tbNoResults != null) _tbNoResults.Text = value;
            }
        }

        public SearchableSelect()
        {
            Height = 40;
            CornerRadius = new CornerRadius(8);
            BorderThickness = new Thickness(1);
            Cursor = Cursors.Hand;
            Padding = new Thickness(12, 0, 8, 0);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            _tbDisplay = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 13,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(_tbDisplay, 0);
            grid.Children.Add(_tbDisplay);

            _btnClearSelection = new Border
            {
                Cursor = Cursors.Hand,
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(4, 0, 4, 0),
                Padding = new Thickness(4, 2, 4, 2),
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock { Text = "✕", FontSize = 11, FontWeight = FontWeights.Bold }
            };
            _btnClearSelection.MouseLeftButtonUp += (s, e) =>
            {
                // Marking the event handled stops it from bubbling to this control's own
                // MouseLeftButtonUp, which would otherwise toggle the popup open.
                e.Handled = true;
                SelectedItem = null;
                // Clearing from the UI raises SelectionChanged. Assigning SelectedItem in code
                // does not.
                if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
            };
            Grid.SetColumn(_btnClearSelection, 1);
            grid.Children.Add(_btnClearSelection);

            _tbChevron = new TextBlock
            {
                Text = "▼",
                FontSize = 9,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0)
            };
            Grid.SetColumn(_tbChevron, 2);
            grid.Children.Add(_tbChevron);

            Child = grid;

            BuildPopup();

            // A press while the popup is open only closes it (the popup holds the mouse), so its
            // release must not open it again: only a press made while closed lets the release toggle.
            bool pressedHere = false;
            PreviewMouseLeftButtonDown += (s, e) => pressedHere = !_popup.IsOpen;
            MouseLeftButtonUp += (s, e) =>
            {
                if (!IsEnabled || !pressedHere) return;
                pressedHere = false;
                TogglePopup();
            };

            MouseEnter += (s, e) =>
            {
                if (!IsEnabled) return;
                // Hover colour is applied directly. MouseLeave restores the border through
                // UpdateBorderColor, which shows the open-popup blue if the popup is still open.
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_isLight ? "#94A3B8" : "#4B5563"));
            };
            MouseLeave += (s, e) => UpdateBorderColor();

            // A disabled control is drawn at half opacity. Clicks and hover are ignored through
            // the IsEnabled checks above.
            IsEnabledChanged += (s, e) => Opacity = IsEnabled ? 1.0 : 0.5;

            UpdateDisplay();
            // This must run after BuildPopup, because UpdateListBoxItemStyle uses _listBox without
            // a null check.
            ApplyTheme(true);
        }

        private void BuildPopup()
        {
            _popup = new Popup
            {
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide
            };

            _popupBorder = new Border
            {
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(6),
                Margin = new Thickness(0, 4, 0, 0)
            };

            var layout = new Grid();
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var searchContainer = new Border
            {
                Height = 34,
                CornerRadius = new CornerRadius(6),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 0, 0, 6)
            };

            var innerSearch = new Grid();
            innerSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            innerSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            innerSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var magnifier = new TextBlock
            {
                Text = "🔍",
                FontSize = 11,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 4, 0)
            };
            Grid.SetColumn(magnifier, 0);
            innerSearch.Children.Add(magnifier);

            _searchBox = new TextBox
            {
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 12,
                Padding = new Thickness(2, 0, 2, 0)
            };
            Grid.SetColumn(_searchBox, 1);
            innerSearch.Children.Add(_searchBox);

            _tbSearchHint = new TextBlock
            {
                Text = _searchPlaceholder,
                FontSize = 12,
                Foreground = Brushes.Gray,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                Margin = new Thickness(4, 0, 0, 0)
            };
            Grid.SetColumn(_tbSearchHint, 1);
            innerSearch.Children.Add(_tbSearchHint);

            _btnClearSearch = new Border
            {
                Cursor = Cursors.Hand,
                Visibility = Visibility.Collapsed,
                Padding = new Thickness(4, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock { Text = "✕", FontSize = 10, Foreground = Brushes.Gray }
            };
            _btnClearSearch.MouseLeftButtonUp += (s, e) =>
            {
                // Emptying the text raises TextChanged, which refilters to the full list and
                // restores the hint.
                _searchBox.Text = "";
                _searchBox.Focus();
            };
            Grid.SetColumn(_btnClearSearch, 2);
            innerSearch.Children.Add(_btnClearSearch);

            searchContainer.Child = innerSearch;
            Grid.SetRow(searchContainer, 0);
            layout.Children.Add(searchContainer);

            _listBox = new ListBox
            {
                ItemsSource = _filteredItems,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                MaxHeight = 240
            };
            // Horizontal scrolling is off, so the item width is bounded by the popup's width and
            // does not scroll sideways.
            ScrollViewer.SetHorizontalScrollBarVisibility(_listBox, ScrollBarVisibility.Disabled);
            ScrollViewer.SetVerticalScrollBarVisibility(_listBox, ScrollBarVisibility.Auto);
            // Recycling reuses item containers while scrolling, so a container may not exist for
            // an item that is off screen.
            VirtualizingPanel.SetIsVirtualizing(_listBox, true);
            VirtualizingPanel.SetVirtualizationMode(_listBox, VirtualizationMode.Recycling);

            var dt = new DataTemplate(typeof(ComboBoxItemData));
            var tbFactory = new FrameworkElementFactory(typeof(TextBlock));
            tbFactory.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Title"));
            tbFactory.SetValue(TextBlock.FontSizeProperty, 12.5);
            tbFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            tbFactory.SetValue(TextBlock.MarginProperty, new Thickness(6, 4, 6, 4));
            dt.VisualTree = tbFactory;
            _listBox.ItemTemplate = dt;

            // Walk up the visual tree to find the clicked ListBoxItem
            _listBox.PreviewMouseLeftButtonUp += (s, e) =>
            {
                // Uses the event's original element, so clicks on the item's text as well as its
                // padding resolve to the same item.
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                while (dep != null && !(dep is ListBoxItem))
                    dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);

                var item = dep as ListBoxItem;
                if (item != null && item.DataContext is ComboBoxItemData itemData)
                {
                    SelectItem(itemData);
                }
            };

            _tbNoResults = new TextBlock
            {
                Text = _noResultsText,
                FontSize = 12,
                Foreground = Brushes.Gray,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 16, 0, 16),
                Visibility = Visibility.Collapsed
            };

            var listGrid = new Grid();
            listGrid.Children.Add(_listBox);
            listGrid.Children.Add(_tbNoResults);
            Grid.SetRow(listGrid, 1);
            layout.Children.Add(listGrid);

            _popupBorder.Child = layout;
            _popup.Child = _popupBorder;

            _searchBox.TextChanged += (s, e) =>
            {
                // The query is trimmed, so a query of only whitespace counts as empty and shows
                // every item.
                string q = _searchBox.Text.Trim();
                // The hint and the clear-search button are never visible at the same time.
                _tbSearchHint.Visibility = string.IsNullOrEmpty(q) ? Visibility.Visible : Visibility.Collapsed;
                _btnClearSearch.Visibility = string.IsNullOrEmpty(q) ? Visibility.Collapsed : Visibility.Visible;
                FilterItems(q);
            };

            _searchBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Down)
                {
                    if (_filteredItems.Count > 0)
                    {
                        _listBox.SelectedIndex = 0;
                        // With virtualization on, the container for index 0 may not be generated
                        // yet, so focus falls back to the list box itself.
                        var firstItem = _listBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                        if (firstItem != null) firstItem.Focus();
                        else _listBox.Focus();
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    // Return prefers the highlighted item and falls back to the first match. If
                    // nothing matches, it does nothing but is still handled.
                    if (_listBox.SelectedItem is ComboBoxItemData selected)
                    {
                        SelectItem(selected);
                    }
                    else if (_filteredItems.Count > 0)
                    {
                        SelectItem(_filteredItems[0]);
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    _popup.IsOpen = false;
                    e.Handled = true;
                }
            };

            _listBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Return)
                {
                    if (_listBox.SelectedItem is ComboBoxItemData selected)
                        SelectItem(selected);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    _popup.IsOpen = false;
                    e.Handled = true;
                }
            };

            // With StaysOpen false, a click outside also closes the popup, so the border colour is
            // reset here and not only where IsOpen is set.
            _popup.Closed += (s, e) => UpdateBorderColor();
        }

        private void TogglePopup()
        {
            if (_popup.IsOpen)
            {
                _popup.IsOpen = false;
            }
            else
            {
                // The popup is at least as wide as the control and never narrower than 230. For
                // example, an ActualWidth of 300 gives a range of 300 to 380, and an ActualWidth
                // of 500 gives exactly 500.
                _popupBorder.MinWidth = Math.Max(ActualWidth, 230);
                _popupBorder.MaxWidth = Math.Max(ActualWidth, 380);
                _searchBox.Text = "";
                // Clearing the text raises TextChanged only when the text was not already empty,
                // so the list is refiltered explicitly to always start the popup with the full
                // list.
                FilterItems("");
                _popup.IsOpen = true;
                UpdateBorderColor();

                // Focus is queued at Input priority instead of being set directly, so it runs
                // after the popup has opened and its content is in the visual tree.
                _searchBox.Dispatcher.BeginInvoke(new Action(() => _searchBox.Focus()), DispatcherPriority.Input);
            }
        }

        private void SelectItem(ComboBoxItemData item)
        {
            SelectedItem = item;
            _popup.IsOpen = false;
            if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the visible list from the full list, keeping the original order. It also swaps
        /// the list for the "no results" text when nothing matches.
        /// </summary>
        private void FilterItems(string query)
        {
            _filteredItems.Clear();
            if (string.IsNullOrEmpty(query))
            {
                for (int i = 0; i < _allItems.Count; i++)
                    _filteredItems.Add(_allItems[i]);
            }
            else
            {
                for (int i = 0; i < _allItems.Count; i++)
                {
                    var item = _allItems[i];
                    // Matching is a case-insensitive substring search under the current culture.
                    // An item with a null Title never matches a non-empty query, but it still
                    // appears when the query is empty.
                    if (item.Title != null && item.Title.IndexOf(query, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        _filteredItems.Add(item);
                }
            }

            _tbNoResults.Visibility = _filteredItems.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            _listBox.Visibility = _filteredItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

            // After every filter, the current selection stays highlighted if it still matches.
            // Otherwise the first match is highlighted, so Return in the search box has a target.
            if (_selectedItem != null && _filteredItems.Contains(_selectedItem))
                _listBox.SelectedItem = _selectedItem;
            else if (_filteredItems.Count > 0)
                _listBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Drops all items and the selection without raising SelectionChanged.
        /// </summary>
        public void Clear()
        {
            _allItems.Clear();
            _filteredItems.Clear();
            _selectedItem = null;
            UpdateDisplay();
        }

        /// <summary>
        /// Replaces all items and resets the selection without raising SelectionChanged. A null
        /// sequence leaves the control empty.
        /// </summary>
        public void SetItems(IEnumerable<ComboBoxItemData> items)
        {
            _allItems.Clear();
            _filteredItems.Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    _allItems.Add(item);
                    _filteredItems.Add(item);
                }
            }
            _selectedItem = null;
            UpdateDisplay();
        }

        /// <summary>
        /// Appends the item to the end and keeps the current selection.
        /// </summary>
        public void AddItem(object id, string title, object extra = null)
        {
            var item = new ComboBoxItemData { Id = id, Title = title, Extra = extra };
            _allItems.Add(item);
            _filteredItems.Add(item);
            UpdateDisplay();
        }

        /// <summary>
        /// Counts all items, not only those that match the current search.
        /// </summary>
        public int Count => _allItems.Count;

        private void UpdateDisplay()
        {
            if (_selectedItem != null)
            {
                _tbDisplay.Text = _selectedItem.Title;
                _tbDisplay.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_isLight ? "#0F172A" : "#F9FAFB"));
                _tbDisplay.FontWeight = FontWeights.Medium;
                _btnClearSelection.Visibility = Visibility.Visible;
            }
            else
            {
                // An empty or null placeholder is shown as a dash, so the control never looks
                // blank.
                _tbDisplay.Text = string.IsNullOrEmpty(_placeholder) ? "—" : _placeholder;
                _tbDisplay.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_isLight ? "#94A3B8" : "#6B7280"));
                _tbDisplay.FontWeight = FontWeights.Normal;
                _btnClearSelection.Visibility = Visibility.Collapsed;
            }
        }

        public void ApplyTheme(bool isLight)
        {
            _isLight = isLight;

            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#FFFFFF" : "#111827"));
            UpdateBorderColor();
            _tbChevron.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#64748B" : "#9CA3AF"));
            if (_btnClearSelection != null && _btnClearSelection.Child is TextBlock cBlock)
                cBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#94A3B8" : "#6B7280"));

            if (_popupBorder != null)
            {
                _popupBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#FFFFFF" : "#111827"));
                _popupBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#CBD5E1" : "#374151"));
            }

            if (_searchBox != null)
            {
                _searchBox.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#0F172A" : "#F9FAFB"));
                _searchBox.CaretBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#0F172A" : "#F9FAFB"));

                // The search container is found by walking up from the search box, which relies on
                // the Border > Grid > TextBox nesting built in BuildPopup. If that nesting
                // changes, this step silently skips the container colours.
                var containerGrid = _searchBox.Parent as Grid;
                var container = containerGrid != null ? containerGrid.Parent as Border : null;
                if (container != null)
                {
                    container.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#F8FAFC" : "#1F2937"));
                    container.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#374151"));
                }
            }

            // Theme colours are reapplied to the list items and the display text, because both
            // bake their brushes in when they are set.
            UpdateListBoxItemStyle(isLight);
            UpdateDisplay();
        }

        private void UpdateBorderColor()
        {
            if (_popup != null && _popup.IsOpen)
            {
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3B82F6"));
            }
            else
            {
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_isLight ? "#CBD5E1" : "#374151"));
            }
        }

        private void UpdateListBoxItemStyle(bool isLight)
        {
            // The style is rebuilt on every theme change because its brushes are fixed values, not
            // resources.
            var style = new Style(typeof(ListBoxItem));
            style.Setters.Add(new Setter(ListBoxItem.PaddingProperty, new Thickness(8, 6, 8, 6)));
            style.Setters.Add(new Setter(ListBoxItem.CursorProperty, Cursors.Hand));
            style.Setters.Add(new Setter(ListBoxItem.ForegroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#1E293B" : "#E5E7EB"))));

            var template = new ControlTemplate(typeof(ListBoxItem));
            var border = new FrameworkElementFactory(typeof(Border));
            border.Name = "ItemBorder";
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(6));
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.PaddingProperty, new Thickness(8, 6, 8, 6));
            border.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 1, 2, 1));

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content);
            template.VisualTree = border;

            var hoverTrigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            // The setter targets the border by the name "ItemBorder", which must match the name
            // given to the factory above.
            hoverTrigger.Setters.Add(new Setter(Border.BackgroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#F1F5F9" : "#1F2937")), "ItemBorder"));
            template.Triggers.Add(hoverTrigger);

            var selTrigger = new Trigger { Property = ListBoxItem.IsSelectedProperty, Value = true };
            selTrigger.Setters.Add(new Setter(Border.BackgroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2563EB")), "ItemBorder"));
            // Selected items switch to white text for contrast against the blue selection
            // background.
            selTrigger.Setters.Add(new Setter(ListBoxItem.ForegroundProperty, Brushes.White));
            template.Triggers.Add(selTrigger);

            style.Setters.Add(new Setter(ListBoxItem.TemplateProperty, template));
            _listBox.ItemContainerStyle = style;
        }
    }

    /// <summary>
    /// A single option. Title is used for display and filtering, while Id and Extra are carried
    /// along untouched.
    /// </summary>
    public class ComboBoxItemData
    {
        public object Id { get; set; }
        public string Title { get; set; }
        public object Extra { get; set; }
        /// <summary>
        /// Returns Title wherever the item is shown without the list's template.
        /// </summary>
        public override string ToString() { return Title; }
    }
}
