/*
 * Loads modification lists and fitment details from the API for the active product category,
 * chosen by `_activeCategory`. Modifications fill `_cbModifications`, while fitment results are
 * stored in `_currentDetails` before `RenderFitmentResults` is called. Every method turns the
 * loading indicator on first and off on both the normal and the exception path.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Printing;
using System.Web.Script.Serialization;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        private async Task LoadModificationsDirectAsync(object modelId)
        {
            try
            {
                SetLoading(true, "loading_mods");
                // The combo is emptied before the request, so it stays empty if the request or
                // parsing fails.
                _cbModifications.Clear();

                string endpoint = "";
                // Only "wipers" has its own route; every other category goes to the battery route
                // through `GetBatteryCategory`. For example, "wipers" with model 42 gives
                // "/v1/wipers/models/42/modifications".
                if (_activeCategory == "wipers") endpoint = string.Format("/v1/wipers/models/{0}/modifications", modelId);
                else endpoint = string.Format("/v1/batteries/{0}/models/{1}/modifications", GetBatteryCategory(_activeCategory), modelId);
                List<Dictionary<string, object>> items = await RequestAllItemsAsync(endpoint);

                SetLoading(false, "loading_details");
                Logger.Log(string.Format("Loaded {0} direct modifications for model {1}.", items.Count, modelId));

                var comboItems = new List<ComboBoxItemData>(items.Count);
                foreach (var el in items)
                {
                    // Each item must contain "id" and "name" keys; a missing key makes the
                    // dictionary indexer throw `KeyNotFoundException`, which the catch below
                    // reports.
                    comboItems.Add(new ComboBoxItemData
                    {
                        Id = el["id"],
                        Title = Convert.ToString(el["name"])
                    });
                }
                // The whole list is handed over in one call after it is fully built.
                _cbModifications.SetItems(comboItems);
            }
            catch (Exception ex)
            {
                // Resetting the indicator here keeps it from staying on after a failure.
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadModificationsDirectAsync", ex);
            }
        }

        /// <summary>Завантаження специфікацій мотошин для обраного року та моделі</summary>
        private async Task LoadMotoFitmentByYearAsync(object modelId, string year)
        {
            try
            {
                SetLoading(true, "loading_details");
                // The year is inserted as given, so model 7 and year "2019" give
                // "/v1/moto-tires/models/7/years/2019".
                string endpoint = string.Format("/v1/moto-tires/models/{0}/years/{1}", modelId, year);
                ApiResult result = await RequestApiAsync(endpoint);
                SetLoading(false, "loading_details");
                // The status is updated before branching, so both success and failure are
                // reflected.
                UpdateStatusFromApiResult(result);

                if (result.Success)
                {
                    // The details are assigned before rendering, because `RenderFitmentResults`
                    // takes no arguments.
                    _currentDetails = result.Data;
                    RenderFitmentResults();
                }
                else
                {
                    MessageBox.Show("Помилка завантаження: " + result.ErrorMessage, "Fitment Desk", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadMotoFitmentByYearAsync", ex);
            }
        }

        /// <summary>Завантаження детальних характеристик обраної модифікації</summary>
        private async Task LoadFitmentDetailsAsync(object modificationId)
        {
            try
            {
                SetLoading(true, "loading_details");
                string endpoint = "";
                
                // The cases are "tires" and "wipers"; any other value, including an unrecognised
                // one, falls to the battery route.
                switch (_activeCategory)
                {
                    case "tires":
                        endpoint = string.Format("/v1/tires/modifications/{0}", modificationId);
                        break;
                    case "wipers":
                        endpoint = string.Format("/v1/wipers/modifications/{0}", modificationId);
                        break;
                    default:
                        endpoint = string.Format("/v1/batteries/{0}/modifications/{1}", GetBatteryCategory(_activeCategory), modificationId);
                        break;
                }

                ApiResult result = await RequestApiAsync(endpoint);
                SetLoading(false, "loading_details");
                UpdateStatusFromApiResult(result);

                // On failure, `_currentDetails` keeps its previous value and only a message box is
                // shown.
                if (result.Success)
                {
                    _currentDetails = result.Data;
                    RenderFitmentResults();
                }
                else
                {
                    MessageBox.Show("Помилка завантаження: " + result.ErrorMessage, "Fitment Desk", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadFitmentDetailsAsync", ex);
            }
        }
    }
}
