/*
 * Handles the main window's events: saving and testing the connection settings, switching category
 * tabs, and a cascade of dropdowns (battery type, brand, model, year, modification) in which each
 * level loads the next. Each selection handler first empties the dropdowns and results below its
 * level, then reads its own selection and calls the loader for the next level. The settings
 * handlers copy the base URL and key into the shared _settings before any request is made.
 * _activeCategory decides which path the cascade takes. Exceptions are caught per handler and
 * shown in a dialog.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {

        // -----------------------------------------------------------------------
        // Settings event handlers
        // -----------------------------------------------------------------------

        private async void SaveSettings_Click(object sender, RoutedEventArgs e)
        {
            // The method is async void, so an uncaught exception would be rethrown on the
            // dispatcher; the catch shows it in a dialog instead.
            try
            {
                _settings.BaseUrl = _txtBaseUrl.Text.Trim();
                _settings.ApiKey = _txtApiKey.Text.Trim();
                // IsChecked is a nullable bool, so an indeterminate checkbox counts as logging
                // off.
                _settings.EnableLogging = _chkEnableLogging.IsChecked == true;
                // The debug button is only reachable while logging is on, and the logger follows
                // the same flag.
                _btnDebug.Visibility = _settings.EnableLogging
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                Logger.IsEnabled = _settings.EnableLogging;
                // Save runs only after every field has been copied from the form, so the stored
                // settings match what was entered.
                _settings.Save();
                _tbSettingsResult.Text = I18n.Translate("msg_saved");
                _tbSettingsResult.Foreground = new System.Windows.Media.SolidColorBrush(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#10B981"));

                // A previous countdown is stopped and replaced, so repeated saves restart the
                // 5-second delay instead of stacking timers that each hide the panel.
                if (_settingsCloseTimer != null) _settingsCloseTimer.Stop();
                _settingsCloseTimer = new DispatcherTimer();
                _settingsCloseTimer.Interval = TimeSpan.FromSeconds(5);
                _settingsCloseTimer.Tick += HideSettingsPanel;
                _settingsCloseTimer.Start();

                // The connection test is awaited before brands load, but its outcome is not
                // checked here; brands load unless the test throws.
                await TestConnectionAsync(showStatus: true);
                await LoadBrandsAsync();
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("SaveSettings", ex);
            }
        }

        private async void TestConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The typed values are written to the in-memory settings without Save, so a test
                // uses them but does not persist them.
                _settings.BaseUrl = _txtBaseUrl.Text.Trim();
                _settings.ApiKey = _txtApiKey.Text.Trim();
                await TestConnectionAsync(showStatus: true);
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("TestConnection", ex);
            }
        }

        // -----------------------------------------------------------------------
        // Cascade selection events
        // -----------------------------------------------------------------------

        private async Task OnBatteryTypeSelectedAsync()
        {
            try
            {
                ComboBoxItemData btItem = _cbBatteryType.SelectedItem;
                if (btItem == null) return;
                // The selected Id is compared as a string, so reselecting the current transport
                // type returns without resetting the cascade.
                string newType = Convert.ToString(btItem.Id);
                if (newType == _activeBatteryType) return;
                _activeBatteryType = newType;
                Logger.Log("Battery transport type selected: " + _activeBatteryType);
                // A new transport type invalidates every lower selection, so the cascade is
                // cleared before brands are reloaded.
                ResetCascade();
                await LoadBrandsAsync();
                UpdateClearButtonVisibility();
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("BatteryType SelectionChanged", ex);
            }
        }

        private async Task OnBrandSelectedAsync()
        {
            try
            {
                // The lower dropdowns and results are cleared before the null check, so
                // deselecting the brand also leaves models, years and modifications empty.
                UpdateClearButtonVisibility();
                ResetResults();
                _cbModels.Clear();
                _cbYears.Clear();
                _cbModifications.Clear();
                ComboBoxItemData brand = _cbBrands.SelectedItem;
                if (brand == null) return;
                Logger.Log(string.Format("Brand selected: {0} (Id={1})", brand.Title, brand.Id));
                await LoadModelsAsync(brand.Id);
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("Brand SelectionChanged", ex);
            }
        }

        private async Task OnModelSelectedAsync()
        {
            try
            {
                UpdateClearButtonVisibility();
                ResetResults();
                _cbYears.Clear();
                _cbModifications.Clear();
                ComboBoxItemData model = _cbModels.SelectedItem;
                if (model == null) return;
                Logger.Log(string.Format("Model selected: {0} (Id={1})", model.Title, model.Id));

                // Tire categories insert a year step between model and modification; every other
                // category goes straight from model to modifications.
                if (_activeCategory == "tires" || _activeCategory == "moto_tires")
                    await LoadYearsAsync(model.Id);
                else
                    await LoadModificationsDirectAsync(model.Id);
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("Model SelectionChanged", ex);
            }
        }

        private async Task OnYearSelectedAsync()
        {
            try
            {
                UpdateClearButtonVisibility();
                ResetResults();
                _cbModifications.Clear();
                ComboBoxItemData year = _cbYears.SelectedItem;
                ComboBoxItemData model = _cbModels.SelectedItem;
                // Both selections are required because the year loaders take the model's Id
                // together with the year's Title text.
                if (year == null || model == null) return;
                Logger.Log(string.Format("Year selected: {0} for model {1}", year.Title, model.Title));

                // For moto tires the year is the last step and loads fitment directly; for car
                // tires it loads the modification list.
                if (_activeCategory == "moto_tires")
                    await LoadMotoFitmentByYearAsync(model.Id, year.Title);
                else
                    await LoadModificationsTiresAsync(model.Id, year.Title);
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("Year SelectionChanged", ex);
            }
        }

        private async Task OnModificationSelectedAsync()
        {
            try
            {
                UpdateClearButtonVisibility();
                ComboBoxItemData modification = _cbModifications.SelectedItem;
                // Results are cleared only when the modification is deselected; a real selection
                // leaves showing the results to the details loader.
                if (modification == null) { ResetResults(); return; }
                Logger.Log(string.Format("Modification selected: {0} (Id={1})", modification.Title, modification.Id));
                await LoadFitmentDetailsAsync(modification.Id);
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("Modification SelectionChanged", ex);
            }
        }

        private async void ClearFilter_Click(object sender, RoutedEventArgs e)
        {
            // Clearing resets the whole cascade and reloads brands, the same steps a battery type
            // change takes.
            ResetCascade();
            await LoadBrandsAsync();
            UpdateClearButtonVisibility();
        }

        // -----------------------------------------------------------------------
        // Menu / tab events
        // -----------------------------------------------------------------------

        private async void CategoryTabClick(string catKey)
        {
            try
            {
                // Clicking the tab that is already active does nothing, so the current selections
                // are kept.
                if (_activeCategory == catKey) return;
                _activeCategory = catKey;
                Logger.Log("Category changed to: " + catKey);

                bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
                // Every tab button is restyled for the current theme, with only the clicked one
                // marked active.
                foreach (var kvp in _tabButtons)
                    UpdateTabButtonVisual(kvp.Value, kvp.Key == catKey, isLight);

                UpdateFilterStepLabels();

                // Battery transport types are filled before the reset and brand load, since the
                // battery category adds that level above brands.
                if (_activeCategory == "batteries")
                {
                    PopulateBatteryTransportTypes();
                }

                ResetCascade();
                await LoadBrandsAsync();
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("CategoryTab_Click", ex);
            }
        }

        /// <summary>
        /// The start screen without a purchased key, where no catalogue is requested: the demo
        /// badge, the demo banner unless it was dismissed, and the settings panel opened so a key
        /// can be entered or the demo key inserted and saved (saving loads the brands).
        /// </summary>
        private void UpdateUIMode()
        {
            _bdDemoBadge.Visibility = Visibility.Visible;
            if (!_isDemoBannerDismissed) _bdDemoBanner.Visibility = Visibility.Visible;
            _pnlSettings.Visibility = Visibility.Visible;
        }

        private void ResetDropdown(SearchableSelect select, string placeholder)
        {
            // The selection and items are cleared first, then the placeholder shown in the empty
            // dropdown is set.
            select.Clear();
            select.Placeholder = placeholder;
        }

        /// <summary>
        /// After the clear button has kept the brand, loads that brand's models again. Without a
        /// brand there is nothing to load.
        /// </summary>
        private async Task ReloadSelectedBrandModelsAsync()
        {
            ComboBoxItemData brand = _cbBrands.SelectedItem;
            if (brand == null) return;
            await LoadModelsAsync(brand.Id);
        }
    }
}
