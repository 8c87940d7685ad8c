/*
 * Builds the entire main window in code and sets it as the window's Content. It uses a seven-row
 * Grid holding, from top to bottom, a header, a collapsible settings panel, category tabs,
 * cascading filter dropdowns, a scrolling results area, a demo banner and a footer, with overlay
 * layers on top. BuildUI only creates controls, keeps the ones other methods update in fields, and
 * wires event handlers; the work those handlers start (loading brands, checking the API, filling
 * results, applying theme and language) is done by other MainWindow methods. Initial text and
 * visibility come from _settings, and handlers write user changes back and call _settings.Save().
 * BuildUI has to run before any method that uses these fields, since they are assigned here.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Handlers attached here read fields such as _pnlSettings and _tbSettingsResult when they
        /// fire, not when they are attached. That is why a handler can refer to a control created
        /// further down: the control only has to exist by the time a user can click.
        /// </summary>
        private void BuildUI()
        {
            Grid root = new Grid();
            // Seven rows: 0 header, 1 settings, 2 tabs, 3 filters, 4 results, 5 demo banner, 6
            // footer. Only index 4 is Star and takes the height left after the Auto rows, so every
            // other row sizes to its content and a collapsed row shrinks to zero.
            for (int i = 0; i < 7; i++)
                root.RowDefinitions.Add(new RowDefinition { Height = (i == 4) ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });

            // Header
            _headerBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(24, 14, 24, 14) };
            // Three header columns: Auto for the logo and title, Star for the centered status
            // pills, Auto for the controls on the right. Only the middle column absorbs changes in
            // window width.
            Grid hdrGrid = new Grid();
            hdrGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            hdrGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            hdrGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel leftStack = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            
            // App logo, title and version pill
            Image appLogoImg = new Image { Width = 36, Height = 36, Stretch = System.Windows.Media.Stretch.UniformToFill, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            // HighQuality scaling keeps the logo smooth when a larger bitmap is scaled down to 36
            // by 36.
            RenderOptions.SetBitmapScalingMode(appLogoImg, BitmapScalingMode.HighQuality);
            // When LoadAppLogoSource returns null the Image is left without a Source. Its 38 by 38
            // border still reserves the space, so the title does not shift.
            var logoSource = LoadAppLogoSource();
            if (logoSource != null) appLogoImg.Source = logoSource;

            // The border is 38 by 38 around a 36 by 36 image and clips to its bounds.
            // UniformToFill keeps the logo's aspect ratio while covering the whole image box, so a
            // non-square logo is scaled until both sides are filled.
            Border appLogoLens = new Border
            {
                Width = 38, Height = 38, CornerRadius = new CornerRadius(8), ClipToBounds = true,
                Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center,
                Child = appLogoImg
            };
            leftStack.Children.Add(appLogoLens);

            // Title and version pill share their own horizontal stack, so they stay together to
            // the right of the logo.
            StackPanel titleStack = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            _tbMainTitle = new TextBlock { Text = "Fitment Desk", FontWeight = FontWeights.Bold, FontSize = 19, VerticalAlignment = VerticalAlignment.Center };
            titleStack.Children.Add(_tbMainTitle);
            
            // BrushConverter parses the hex string into a brush. The cast to SolidColorBrush holds
            // because a plain #RRGGBB color string converts to a solid color brush.
            Border versionPill = new Border { Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#3B82F6"), CornerRadius = new CornerRadius(6), Padding = new Thickness(7, 2, 7, 2), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            versionPill.Child = new TextBlock { Text = "v1.3", FontSize = 10, FontWeight = FontWeights.Bold, Foreground = Brushes.White };
            titleStack.Children.Add(versionPill);
            leftStack.Children.Add(titleStack);
            Grid.SetColumn(leftStack, 0);
            hdrGrid.Children.Add(leftStack);

            // The center stack is centered within the Star column. The pills therefore sit in the
            // middle of the space between the left and right groups, not necessarily in the middle
            // of the window.
            StackPanel centerStack = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            
            // The status pill starts in the translated checking state. Its dot and text are kept
            // in _elStatusDot and _tbStatus so the API status check can update them later.
            _statusPill = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(10, 5, 12, 5), Margin = new Thickness(0, 0, 8, 0) };
            StackPanel psStack = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            _elStatusDot = new Ellipse { Width = 7, Height = 7, Fill = (SolidColorBrush)new BrushConverter().ConvertFromString("#10B981"), Margin = new Thickness(0, 0, 7, 0) };
            _tbStatus = new TextBlock { Text = I18n.Translate("api_checking"), FontSize = 12, FontWeight = FontWeights.Medium };
            psStack.Children.Add(_elStatusDot);
            psStack.Children.Add(_tbStatus);
            _statusPill.Child = psStack;
            centerStack.Children.Add(_statusPill);

            // The demo badge starts collapsed, so it takes no room in the center stack until other
            // code makes it visible.
            _bdDemoBadge = new Border
            {
                BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16),
                Padding = new Thickness(10, 5, 12, 5), Margin = new Thickness(0, 0, 8, 0),
                Visibility = Visibility.Collapsed
            };
            _tbDemoText = new TextBlock { Text = I18n.Translate("demo_badge"), FontSize = 11, FontWeight = FontWeights.SemiBold };
            _bdDemoBadge.Child = _tbDemoText;
            centerStack.Children.Add(_bdDemoBadge);

            _limitPill = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(10, 5, 12, 5) };
            // The limit pill shows the translated label followed by " --" as a placeholder until a
            // rate-limit value is written into _tbRateLimit.
            _tbRateLimit = new TextBlock { Text = I18n.Translate("limit_remaining") + " --", FontSize = 12, FontWeight = FontWeights.Medium };
            _limitPill.Child = _tbRateLimit;
            centerStack.Children.Add(_limitPill);
            Grid.SetColumn(centerStack, 1);
            hdrGrid.Children.Add(centerStack);

            StackPanel rightStack = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            
            // Theme dropdown
            _cbTheme = new ComboBox { Width = 135, Height = 38, Margin = new Thickness(0, 0, 8, 0) };
            // Items are filled before the SelectionChanged handler is attached, so no selection
            // made while filling can trigger a save or re-apply the theme.
            PopulateThemeItems();
            _cbTheme.SelectionChanged += (s, e) =>
            {
                // The handler only acts when the chosen item is a ComboBoxItemData whose id
                // differs from the stored theme. The guard matters because PopulateThemeItems also
                // runs from the language handler after this handler is attached; a refill that
                // ends on the same theme then saves and applies nothing.
                if (_cbTheme.SelectedItem is ComboBoxItemData data)
                {
                    string id = Convert.ToString(data.Id);
                    if (id != _settings.Theme)
                    {
                        _settings.Theme = id;
                        _settings.Save();
                        // _settings.Theme is updated before the theme is applied. The footer
                        // link's hover handlers below also read it, so they follow the new theme
                        // on their next MouseEnter or MouseLeave.
                        ApplyCurrentTheme();
                    }
                }
            };
            rightStack.Children.Add(_cbTheme);

            _cbLanguage = new ComboBox { Width = 72, Height = 38, Margin = new Thickness(0, 0, 8, 0) };
            foreach (var lang in I18n.SupportedLanguages)
            {
                // Each item's Id is the full value from SupportedLanguages, while its displayed
                // Title is the short code from GetLanguageCode, which fits the 72-unit box.
                _cbLanguage.Items.Add(new ComboBoxItemData { Id = lang, Title = I18n.GetLanguageCode(lang) });
            }
            // Preselects the first item whose Id matches CurrentLanguage. With three languages
            // where the second matches, SelectedIndex becomes 1 and the loop stops; if none
            // matches, nothing is selected. This runs before the handler is attached, so the
            // preselection does not re-save the language.
            for (int i = 0; i < _cbLanguage.Items.Count; i++)
            {
                if (_cbLanguage.Items[i] is ComboBoxItemData data && Convert.ToString(data.Id) == I18n.CurrentLanguage)
                {
                    _cbLanguage.SelectedIndex = i;
                    break;
                }
            }
            _cbLanguage.SelectionChanged += (s, e) =>
            {
                if (_cbLanguage.SelectedItem is ComboBoxItemData data)
                {
                    string id = Convert.ToString(data.Id);
                    // I18n.CurrentLanguage is switched first, so that ApplyLocalization and the
                    // theme refill both run under the new language. The choice is also stored in
                    // _settings and saved.
                    if (id != I18n.CurrentLanguage)
                    {
                        I18n.CurrentLanguage = id;
                        _settings.Language = id;
                        _settings.Save();
                        ApplyLocalization();
                        PopulateThemeItems(); // Refresh themes to update names
                    }
                }
            };
            rightStack.Children.Add(_cbLanguage);

            // Log button, shown only when logging is enabled
            _btnDebug = CreateStyledButton("🐞 Лог", "#475569", "#334155", null);
            _btnDebug.Height = 38;
            _btnDebug.MinWidth = 70;
            _btnDebug.Padding = new Thickness(14, 9, 14, 9);
            _btnDebug.Margin = new Thickness(0, 0, 8, 0);
            // Initial visibility follows the stored logging flag. The logging checkbox in the
            // settings panel toggles it later, so the button and the setting stay in step.
            _btnDebug.Visibility = _settings.EnableLogging ? Visibility.Visible : Visibility.Collapsed;
            _btnDebug.Click += OpenDebugWindow;
            rightStack.Children.Add(_btnDebug);

            // A square icon button: Width, MinWidth and Height are all 38 with zero padding. This
            // gives a fixed square the same height as the two combo boxes.
            _btnSettings = CreateStyledButton("⚙", "#1E293B", "#334155", "#475569");
            _btnSettings.Height = 38;
            _btnSettings.Width = 38;
            _btnSettings.MinWidth = 38;
            _btnSettings.Padding = new Thickness(0);
            _btnSettings.FontSize = 17;
            _btnSettings.ToolTip = I18n.Translate("settings_title");
            // Toggles the settings panel between Visible and Collapsed. Because row 1 is Auto,
            // collapsing removes its height and everything below moves up. _pnlSettings is only
            // created further down, but it is read only when the button is clicked.
            _btnSettings.Click += (s, e) => { _pnlSettings.Visibility = (_pnlSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible; };
            rightStack.Children.Add(_btnSettings);
            Grid.SetColumn(rightStack, 2);
            hdrGrid.Children.Add(rightStack);
            _headerBorder.Child = hdrGrid;
            Grid.SetRow(_headerBorder, 0);
            root.Children.Add(_headerBorder);

            // Settings
            _pnlSettings = new Border { BorderThickness = new Thickness(0, 0, 0, 1), Padding = new Thickness(24, 18, 24, 18), Visibility = Visibility.Collapsed };
            StackPanel setPanel = new StackPanel();
            _tbSettingsTitle = new TextBlock { Text = I18n.Translate("settings_title"), FontWeight = FontWeights.Bold, FontSize = 14, Margin = new Thickness(0, 0, 0, 14) };
            setPanel.Children.Add(_tbSettingsTitle);

            // Each settings row has a fixed 150-unit label column and a Star column for the input,
            // so the inputs line up across rows whatever the translated label says.
            Grid rowBase = new Grid { Margin = new Thickness(0, 0, 0, 10) };
            rowBase.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            rowBase.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _tbLblBaseUrl = new TextBlock { Text = I18n.Translate("lbl_base_url"), VerticalAlignment = VerticalAlignment.Center, FontSize = 13 };
            rowBase.Children.Add(_tbLblBaseUrl);
            // Both text boxes start from the stored values. Edits stay in the boxes until the Save
            // handler copies them back into _settings.
            _txtBaseUrl = new TextBox { Text = _settings.BaseUrl };
            Grid.SetColumn(_txtBaseUrl, 1);
            rowBase.Children.Add(_txtBaseUrl);
            setPanel.Children.Add(rowBase);

            Grid rowKey = new Grid { Margin = new Thickness(0, 0, 0, 14) };
            rowKey.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            rowKey.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The key row adds a third Auto column for the demo button, and the key box narrows to
            // make room for it.
            rowKey.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _tbLblApiKey = new TextBlock { Text = I18n.Translate("lbl_api_key"), VerticalAlignment = VerticalAlignment.Center, FontSize = 13 };
            rowKey.Children.Add(_tbLblApiKey);
            _txtApiKey = new TextBox { Text = _settings.ApiKey };
            Grid.SetColumn(_txtApiKey, 1);
            rowKey.Children.Add(_txtApiKey);

            _btnDemo = CreateStyledButton(I18n.Translate("btn_use_demo"), "#4338CA", "#4F46E5", "#6366F1");
            _btnDemo.Margin = new Thickness(10, 0, 0, 0);
            // Only fills the key box with the demo key. Nothing is stored or checked until the
            // user presses Save or Test.
            _btnDemo.Click += (s, e) => { _txtApiKey.Text = "fitment_demo_key"; };
            Grid.SetColumn(_btnDemo, 2);
            rowKey.Children.Add(_btnDemo);
            setPanel.Children.Add(rowKey);

            _chkEnableLogging = new CheckBox { Content = I18n.Translate("chk_enable_debug"), IsChecked = _settings.EnableLogging, FontSize = 13, Margin = new Thickness(0, 4, 0, 16), VerticalContentAlignment = VerticalAlignment.Center, Cursor = System.Windows.Input.Cursors.Hand };
            // The checkbox takes effect at once: it updates _settings, the log button's visibility
            // and Logger.IsEnabled, then saves, without waiting for the Save button.
            _chkEnableLogging.Click += (s, e) =>
            {
                // IsChecked is a nullable bool, so comparing it with true treats both unchecked
                // and indeterminate as off.
                bool enabled = _chkEnableLogging.IsChecked == true;
                _settings.EnableLogging = enabled;
                _btnDebug.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
                Logger.IsEnabled = enabled;
                _settings.Save();
            };
            setPanel.Children.Add(_chkEnableLogging);

            StackPanel setActions = new StackPanel { Orientation = Orientation.Horizontal };
            _btnSave = CreateStyledButton(I18n.Translate("btn_save_settings"), "#059669", "#10B981", "#34D399");
            _btnSave.Click += async (s, e) =>
            {
                // Trim strips leading and trailing spaces, for example ones pasted along with the
                // URL or key, before the values are stored.
                _settings.BaseUrl = _txtBaseUrl.Text.Trim();
                _settings.ApiKey = _txtApiKey.Text.Trim();
                _settings.EnableLogging = _chkEnableLogging.IsChecked == true;
                _settings.Save();
                Logger.IsEnabled = _settings.EnableLogging;
                // The saved message is shown before the reloads start, so it appears at once even
                // if loading brands or the status check takes a while.
                _tbSettingsResult.Text = I18n.Translate("msg_saved");
                // Brands reload with the new URL and key first. The status check runs after
                // that load finishes.
                await LoadBrandsAsync();
                await CheckApiStatusAsync();
            };
            setActions.Children.Add(_btnSave);

            _btnTest = CreateStyledButton(I18n.Translate("btn_test_conn"), "#2563EB", "#3B82F6", "#60A5FA");
            _btnTest.Margin = new Thickness(10, 0, 0, 0);
            // Test runs only the status check. Unlike Save, it does not copy the text boxes into
            // _settings first, so edited values are not stored by this button.
            _btnTest.Click += async (s, e) => { await CheckApiStatusAsync(); };
            setActions.Children.Add(_btnTest);

            // _tbSettingsResult starts empty in green and is filled by the Save handler.
            _tbSettingsResult = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#10B981"), FontSize = 12, FontWeight = FontWeights.Medium };
            setActions.Children.Add(_tbSettingsResult);
            setPanel.Children.Add(setActions);

            _pnlSettings.Child = setPanel;
            Grid.SetRow(_pnlSettings, 1);
            root.Children.Add(_pnlSettings);

            // Tabs
            _navBorder = new Border { Padding = new Thickness(24, 16, 24, 8) };
            _navTabsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            // Four category tabs, added in this order. The tires call is the only one passing true
            // as the third argument. The first arguments match the strings the clear handler
            // compares with _activeCategory.
            AddCategoryTab("tires", "tab_tires", true);
            AddCategoryTab("moto_tires", "tab_moto_tires");
            AddCategoryTab("wipers", "tab_wipers");
            AddCategoryTab("batteries", "tab_batteries");
            _navBorder.Child = _navTabsPanel;
            Grid.SetRow(_navBorder, 2);
            root.Children.Add(_navBorder);

            // Filters
            _filterBorder = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Margin = new Thickness(24, 4, 24, 16), Padding = new Thickness(22, 16, 22, 16) };
            StackPanel filterColumnWrap = new StackPanel();
            // The WrapPanel moves filter groups onto a new line when the window is too narrow for
            // all of them side by side.
            WrapPanel gridFilters = new WrapPanel { Orientation = Orientation.Horizontal };

            // The battery type group starts collapsed. Its label carries a "1." prefix, unlike the
            // other filter labels.
            _spBatteryTypeGroup = new StackPanel { Margin = new Thickness(0, 0, 18, 8), Visibility = Visibility.Collapsed };
            _tbLblBatteryType = new TextBlock { Text = $"1. {I18n.Translate("lbl_transport_type")}:", FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
            _spBatteryTypeGroup.Children.Add(_tbLblBatteryType);
            // Every SearchableSelect gets its placeholder, search prompt and no-results text from
            // I18n at build time.
            _cbBatteryType = new SearchableSelect { Width = 200, Placeholder = I18n.Translate("placeholder_transport"), SearchPlaceholder = I18n.Translate("search_placeholder"), NoResultsText = I18n.Translate("no_results") };
            // Each dropdown's SelectionChanged lambda is async and awaits its own MainWindow
            // handler. The event returns to the UI as soon as that handler first awaits, so the
            // window stays responsive while it loads.
            _cbBatteryType.SelectionChanged += async (s, e) => { await OnBatteryTypeSelectedAsync(); };
            _spBatteryTypeGroup.Children.Add(_cbBatteryType);
            gridFilters.Children.Add(_spBatteryTypeGroup);

            StackPanel sBrandStack = new StackPanel { Margin = new Thickness(0, 0, 18, 8) };
            _tbLblBrand = new TextBlock { Text = I18n.Translate("lbl_brand"), FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
            sBrandStack.Children.Add(_tbLblBrand);
            _cbBrands = new SearchableSelect { Width = 220, Placeholder = I18n.Translate("placeholder_brand"), SearchPlaceholder = I18n.Translate("search_placeholder"), NoResultsText = I18n.Translate("no_results") };
            _cbBrands.SelectionChanged += async (s, e) => { await OnBrandSelectedAsync(); };
            sBrandStack.Children.Add(_cbBrands);
            gridFilters.Children.Add(sBrandStack);

            StackPanel sModelStack = new StackPanel { Margin = new Thickness(0, 0, 18, 8) };
            _tbLblModel = new TextBlock { Text = I18n.Translate("lbl_model"), FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
            sModelStack.Children.Add(_tbLblModel);
            _cbModels = new SearchableSelect { Width = 240, Placeholder = I18n.Translate("placeholder_model"), SearchPlaceholder = I18n.Translate("search_placeholder"), NoResultsText = I18n.Translate("no_results") };
            _cbModels.SelectionChanged += async (s, e) => { await OnModelSelectedAsync(); };
            sModelStack.Children.Add(_cbModels);
            gridFilters.Children.Add(sModelStack);

            // The year and modification groups are kept in fields because their visibility changes
            // elsewhere. The clear handler makes both of them visible again.
            _spYearGroup = new StackPanel { Margin = new Thickness(0, 0, 18, 8) };
            _tbLblYear = new TextBlock { Text = I18n.Translate("lbl_year"), FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
            _spYearGroup.Children.Add(_tbLblYear);
            _cbYears = new SearchableSelect { Width = 150, Placeholder = I18n.Translate("placeholder_year"), SearchPlaceholder = I18n.Translate("search_placeholder"), NoResultsText = I18n.Translate("no_results") };
            _cbYears.SelectionChanged += async (s, e) => { await OnYearSelectedAsync(); };
            _spYearGroup.Children.Add(_cbYears);
            gridFilters.Children.Add(_spYearGroup);

            _spModGroup = new StackPanel { Margin = new Thickness(0, 0, 18, 8) };
            _tbLblMod = new TextBlock { Text = I18n.Translate("lbl_modification"), FontSize = 12, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
            _spModGroup.Children.Add(_tbLblMod);
            _cbModifications = new SearchableSelect { Width = 290, Placeholder = I18n.Translate("placeholder_modification"), SearchPlaceholder = I18n.Translate("search_placeholder"), NoResultsText = I18n.Translate("no_results") };
            _cbModifications.SelectionChanged += async (s, e) => { await OnModificationSelectedAsync(); };
            _spModGroup.Children.Add(_cbModifications);
            gridFilters.Children.Add(_spModGroup);

            // Bottom alignment lines the 40-unit square clear button up with the dropdowns instead
            // of with their labels.
            StackPanel sClearStack = new StackPanel { VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 8) };
            _btnClearFilters = CreateStyledButton("✕", "#64748B", "#EF4444", null);
            _btnClearFilters.Height = 40;
            _btnClearFilters.Width = 40;
            _btnClearFilters.MinWidth = 40;
            _btnClearFilters.Padding = new Thickness(0);
            _btnClearFilters.FontSize = 14;
            _btnClearFilters.FontWeight = FontWeights.Bold;
            _btnClearFilters.ToolTip = I18n.Translate("btn_clear");
            // The clear button starts collapsed and appears only when other code shows it.
            _btnClearFilters.Visibility = Visibility.Collapsed;
            _btnClearFilters.Click += async (s, e) =>
            {
                // Resets year, modification and model, but leaves the brand and battery type
                // selections as they are. For the tire categories, the models of the
                // still-selected brand can then be reloaded.
                ResetDropdown(_cbYears, I18n.Translate("placeholder_year"));
                ResetDropdown(_cbModifications, I18n.Translate("placeholder_modification"));
                ResetDropdown(_cbModels, I18n.Translate("placeholder_model"));
                _spYearGroup.Visibility = Visibility.Visible;
                _spModGroup.Visibility = Visibility.Visible;
                ResetResults();
                // Only the two tire categories reload the brand's models after clearing; the other
                // categories are left with an empty result panel.
                if (_activeCategory == "tires" || _activeCategory == "moto_tires")
                    await ReloadSelectedBrandModelsAsync();
            };
            sClearStack.Children.Add(_btnClearFilters);
            gridFilters.Children.Add(sClearStack);
            filterColumnWrap.Children.Add(gridFilters);
            _filterBorder.Child = filterColumnWrap;
            Grid.SetRow(_filterBorder, 3);
            root.Children.Add(_filterBorder);

            // Result cards
            ScrollViewer scrollCards = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(24, 0, 24, 16) };
            StackPanel scrollWrapper = new StackPanel();

            // The results header (car title and report buttons) starts collapsed. It uses a Star
            // column for the title pill and an Auto column for the buttons.
            _resHeaderGrid = new Grid { Margin = new Thickness(0, 0, 0, 14), Visibility = Visibility.Collapsed };
            _resHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _resHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Left alignment keeps the pill as wide as its content instead of stretching across
            // the Star column.
            _carTitlePill = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(18, 11, 18, 11), HorizontalAlignment = HorizontalAlignment.Left };
            StackPanel sCarInfo = new StackPanel { Orientation = Orientation.Horizontal };
            _tbCarTitleIcon = new TextBlock { Text = "🚗 ", FontSize = 18, VerticalAlignment = VerticalAlignment.Center };
            sCarInfo.Children.Add(_tbCarTitleIcon);
            // _tbCarTitle starts empty. The icon and title blocks are kept in fields so result
            // code can fill them.
            _tbCarTitle = new TextBlock { Text = "", FontSize = 17, FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };
            sCarInfo.Children.Add(_tbCarTitle);
            _carTitlePill.Child = sCarInfo;
            Grid.SetColumn(_carTitlePill, 0);
            _resHeaderGrid.Children.Add(_carTitlePill);

            StackPanel actionPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            // Each report button calls a single MainWindow method with no arguments: copy, print,
            // or save as PDF.
            _btnCopy = CreateActionButton(I18n.Translate("btn_copy_report"));
            _btnCopy.Margin = new Thickness(0, 0, 8, 0);
            _btnCopy.Click += (s, e) => CopyReportToClipboard();
            actionPanel.Children.Add(_btnCopy);

            _btnPrint = CreateActionButton(I18n.Translate("btn_print_report"));
            _btnPrint.Margin = new Thickness(0, 0, 8, 0);
            _btnPrint.Click += (s, e) => PrintReport();
            actionPanel.Children.Add(_btnPrint);

            _btnSavePdf = CreateActionButton(I18n.Translate("btn_pdf_report"));
            _btnSavePdf.Click += (s, e) => SaveReportToPdf();
            actionPanel.Children.Add(_btnSavePdf);
            Grid.SetColumn(actionPanel, 1);
            _resHeaderGrid.Children.Add(actionPanel);

            scrollWrapper.Children.Add(_resHeaderGrid);

            _pnlResults = new StackPanel();
            // ShowEmptyState is called right after _pnlResults is created, so the window first
            // opens showing the translated empty prompt.
            ShowEmptyState(I18n.Translate("empty_prompt"));
            scrollWrapper.Children.Add(_pnlResults);
            scrollCards.Content = scrollWrapper;
            // Row 4 is the Star row, so the scroll viewer gets all remaining height. Its Auto
            // scroll bar appears only when the content is taller than that.
            Grid.SetRow(scrollCards, 4);
            root.Children.Add(scrollCards);

            // Demo banner
            _bdDemoBanner = new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(24, 10, 24, 10),
                Visibility = Visibility.Collapsed
            };
            // Three banner columns: the icon and the buttons size to their content, and the text
            // takes the remaining width.
            Grid bannerGrid = new Grid();
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            bannerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var bannerLightning = new TextBlock { Text = "⚡", FontSize = 18, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 14, 0) };
            Grid.SetColumn(bannerLightning, 0);
            bannerGrid.Children.Add(bannerLightning);

            StackPanel bannerTextStack = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            _tbDemoBannerTitle = new TextBlock { Text = I18n.Translate("demo_banner_title"), FontWeight = FontWeights.Bold, FontSize = 12 };
            _tbDemoBannerDesc = new TextBlock { Text = I18n.Translate("demo_banner_desc"), FontSize = 11, Margin = new Thickness(0, 2, 0, 0) };
            bannerTextStack.Children.Add(_tbDemoBannerTitle);
            bannerTextStack.Children.Add(_tbDemoBannerDesc);
            Grid.SetColumn(bannerTextStack, 1);
            bannerGrid.Children.Add(bannerTextStack);

            StackPanel bannerActions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

            _btnDemoBannerBuy = new Button
            {
                Content = I18n.Translate("btn_buy_api_key") + " ↗",
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                Padding = new Thickness(14, 5, 14, 5),
                Height = 30,
                Cursor = System.Windows.Input.Cursors.Hand,
                Margin = new Thickness(0, 0, 10, 0)
            };
            _btnDemoBannerBuy.Click += OpenDemoBannerLink;
            bannerActions.Children.Add(_btnDemoBannerBuy);

            _btnDemoBannerClose = new Button
            {
                Content = "✕",
                FontSize = 12,
                FontWeight = FontWeights.Bold,
                Width = 28,
                Height = 28,
                Cursor = System.Windows.Input.Cursors.Hand,
                ToolTip = I18n.Translate("btn_clear")
            };
            // Closing hides the banner and records the dismissal in _isDemoBannerDismissed.
            // Nothing in BuildUI sets the flag back to false.
            _btnDemoBannerClose.Click += (s, e) =>
            {
                _isDemoBannerDismissed = true;
                _bdDemoBanner.Visibility = Visibility.Collapsed;
            };
            bannerActions.Children.Add(_btnDemoBannerClose);

            Grid.SetColumn(bannerActions, 2);
            bannerGrid.Children.Add(bannerActions);

            _bdDemoBanner.Child = bannerGrid;
            Grid.SetRow(_bdDemoBanner, 5);
            root.Children.Add(_bdDemoBanner);

            // Footer: status line and website link
            _footerBorder = new Border { BorderThickness = new Thickness(0, 1, 0, 0), Padding = new Thickness(24, 12, 24, 12) };
            // Footer: the info text sits in the Star column, and the toast and link are
            // right-aligned in the Auto column.
            Grid footerGrid = new Grid();
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            _tbFooterInfo = new TextBlock { Text = "Fitment API Client", FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(_tbFooterInfo, 0);
            footerGrid.Children.Add(_tbFooterInfo);

            StackPanel footActionsPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };

            // _tbToast starts empty in green. Until text is set, only its 20-unit right margin
            // takes space.
            _tbToast = new TextBlock { Text = "", FontSize = 13, FontWeight = FontWeights.Bold, Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#10B981"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 20, 0) };
            footActionsPanel.Children.Add(_tbToast);

            // Localized clickable pricing link
            Border linkBorder = new Border
            {
                Cursor = System.Windows.Input.Cursors.Hand,
                Padding = new Thickness(6, 3, 6, 3),
                CornerRadius = new CornerRadius(6),
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = I18n.GetWebsiteUrl(I18n.CurrentLanguage)
            };
            // The tooltip URL is computed once, from the language current when BuildUI runs; the
            // language handler above does not change it. The border is also kept in _linkBorder so
            // other methods can reach it.
            _linkBorder = linkBorder;

            StackPanel linkStack = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            _tbFooterLinkIcon = new TextBlock { Text = "🌐 ", FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
            linkStack.Children.Add(_tbFooterLinkIcon);
            _tbFooterLink = new TextBlock
            {
                Text = I18n.Translate("footer_pricing_link") + " ↗",
                FontSize = 12,
                FontWeight = FontWeights.SemiBold,
                TextDecorations = TextDecorations.Underline,
                VerticalAlignment = VerticalAlignment.Center
            };
            linkStack.Children.Add(_tbFooterLink);
            linkBorder.Child = linkStack;

            // Hover colors are chosen on every MouseEnter from the current theme via
            // ResolveIsLight, so a theme switch needs no rebuild. A light theme gets one text and
            // background pair, a dark theme another.
            linkBorder.MouseEnter += (s, e) =>
            {
                bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
                _tbFooterLink.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(isLight ? "#1D4ED8" : "#60A5FA");
                linkBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFromString(isLight ? "#EFF6FF" : "#1E293B");
            };
            // Leaving restores a transparent background and a link color that differs from the
            // hover color, so the two states stay distinct in both theme modes.
            linkBorder.MouseLeave += (s, e) =>
            {
                bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
                _tbFooterLink.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(isLight ? "#2563EB" : "#38BDF8");
                linkBorder.Background = Brushes.Transparent;
            };
            // The page opens on MouseLeftButtonUp because a Border has no Click event of its own.
            linkBorder.MouseLeftButtonUp += OpenPricingPage;

            footActionsPanel.Children.Add(linkBorder);

            Grid.SetColumn(footActionsPanel, 1);
            footerGrid.Children.Add(footActionsPanel);

            _footerBorder.Child = footerGrid;
            Grid.SetRow(_footerBorder, 6);
            root.Children.Add(_footerBorder);

            // The overlays are added after every row. Among Grid children with equal ZIndex, later
            // ones are drawn on top, so the overlays cover the content added before them.
            BuildOverlayPreloader();
            root.Children.Add(_overlayPreloader);
            BuildRateLimitLockOverlay();
            root.Children.Add(_overlayRateLimitLock);

            // Image zoom overlay is added last so it stays above all other layers
            BuildImageZoomOverlay();
            root.Children.Add(_overlayImageZoom);

            // The window's Content is set only after the whole tree is built and wired.
            Content = root;
        }
    }
}
