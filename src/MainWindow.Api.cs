/*
 * Fetches JSON from the configured HTTP API and fills a cascade of selection lists (brand, model,
 * year, modification) for the active category. RequestApiAsync performs one GET and records
 * timing, rate-limit headers, demo flags and errors into an ApiResult rather than throwing.
 * RequestAllItemsAsync calls it page by page and merges each page's "items" array. Each Load
 * method clears its own list and every list below it, fetches through the pager, then maps items
 * to ComboBoxItemData. CheckApiStatusAsync reuses the brands endpoint as a connectivity probe, and
 * all of them depend on the shared _settings, _activeCategory and combo box fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Web.Script.Serialization;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns an ApiResult in every case; exceptions are caught and turned into Success false
        /// with the exception message. The endpoint is appended to the base URL after trailing
        /// slashes are trimmed, so "/v1/tires/brands" on a base ending in "/" yields a single slash
        /// between them.
        /// </summary>
        private async Task<ApiResult> RequestApiAsync(string endpoint)
        {
            ApiResult apiResult = new ApiResult();
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // ServicePointManager is process-wide, so this protocol setting also applies to
                // every other connection the process makes afterwards.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                // A new client per call means the headers added below belong to this request only
                // and never accumulate across calls.
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(12);
                    string baseUrl = _settings.BaseUrl.TrimEnd('/');
                    string url = baseUrl + endpoint;
                    Logger.Log("API GET: " + url);

                    if (!string.IsNullOrEmpty(_settings.ApiKey))
                    {
                        client.DefaultRequestHeaders.Add("X-Api-Token", _settings.ApiKey);
                    }
                    client.DefaultRequestHeaders.Add("Accept-Language", I18n.CurrentLanguage);


                    // GetAsync by default waits until the body is buffered, so the measured time
                    // includes the download but not the JSON parsing below.
                    HttpResponseMessage response = await client.GetAsync(url);
                    sw.Stop();
                    apiResult.ResponseTimeMs = sw.ElapsedMilliseconds;
                    Logger.Log(string.Format("API STATUS: {0} in {1} ms", response.StatusCode, apiResult.ResponseTimeMs));

                    // Parse custom rate-limit headers
                    IEnumerable<string> headerVals;
                    // If a header appears more than once, the loop leaves the last value; values
                    // are kept as unparsed strings.
                    if (response.Headers.TryGetValues("X-RateLimit-Remaining", out headerVals))
                    {
                        foreach (string val in headerVals) apiResult.RateLimitRemaining = val;
                    }
                    if (response.Headers.TryGetValues("X-RateLimit-Limit", out headerVals))
                    {
                        foreach (string val in headerVals) apiResult.RateLimitLimit = val;
                    }
                    // The mere presence of this header marks demo mode, whatever its value.
                    if (response.Headers.TryGetValues("X-Demo-Mode", out headerVals))
                    {
                        apiResult.IsDemoMode = true;
                    }

                    // Error responses return early without reading the body or setting Data.
                    if (!response.IsSuccessStatusCode)
                    {
                        apiResult.Success = false;
                        apiResult.ErrorMessage = string.Format("HTTP {0}: {1}", (int)response.StatusCode, response.ReasonPhrase);
                        Logger.Log("API ERROR: " + apiResult.ErrorMessage);
                        
                        // A 429 also triggers ShowRateLimitLock, besides returning the failure to
                        // the caller.
                        if ((int)response.StatusCode == 429) // TooManyRequests
                        {
                            ShowRateLimitLock();
                        }
                        return apiResult;
                    }

                    string responseBody = await response.Content.ReadAsStringAsync();
                    var serializer = new JavaScriptSerializer();
                    // Raised so that large pages (up to 1000 items) are not rejected by the
                    // serializer's default length limit.
                    serializer.MaxJsonLength = int.MaxValue;
                    // A body that is not a JSON object makes Deserialize throw, which lands in the
                    // catch below and yields Success false.
                    apiResult.Data = serializer.Deserialize<Dictionary<string, object>>(responseBody);
                    apiResult.Success = true;

                    // Either this body field or the X-Demo-Mode header can set IsDemoMode; neither
                    // ever clears it.
                    if (apiResult.Data.ContainsKey("demo_mode") && Convert.ToBoolean(apiResult.Data["demo_mode"]))
                    {
                        apiResult.IsDemoMode = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached on the 12-second timeout, network failures and parse errors;
                // ResponseTimeMs is then the time until the failure.
                sw.Stop();
                apiResult.ResponseTimeMs = sw.ElapsedMilliseconds;
                apiResult.Success = false;
                apiResult.ErrorMessage = ex.Message;
                Logger.LogException("RequestApiAsync: " + endpoint, ex);
            }
            return apiResult;
        }

        /// <summary>
        /// Updates the status bar on every call; showInSettings additionally writes a green success
        /// text with the response time or a red error text.
        /// </summary>
        private async Task CheckApiStatusAsync(bool showInSettings = true)
        {
            _tbStatus.Text = I18n.Translate("api_checking");
            // Fetched without paging parameters, so only the first page is requested for the
            // check.
            string endpoint = "/v1/tires/brands";
            var resp = await RequestApiAsync(endpoint);
            UpdateStatusFromApiResult(resp);

            if (showInSettings)
            {
                if (resp.Success)
                {
                    _tbSettingsResult.Text = I18n.Translate("msg_conn_success", resp.ResponseTimeMs);
                    _tbSettingsResult.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#10B981"));
                }
                else
                {
                    _tbSettingsResult.Text = "✕ " + resp.ErrorMessage;
                    _tbSettingsResult.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EF4444"));
                }
            }
        }

        /// <summary>
        /// Requests pages of 1000 starting at page 1 until total_pages is reached or 50 pages have
        /// been read. For example, total_pages 3 fetches pages 1, 2 and 3, then page becomes 4 and
        /// the loop ends. A failed page, a missing total_pages or an exception stops the loop and
        /// returns the items gathered so far, never throwing.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> RequestAllItemsAsync(string baseEndpoint)
        {
            List<Dictionary<string, object>> allItems = new List<Dictionary<string, object>>();
            int page = 1;
            int totalPages = 1;

            try
            {
                do
                {
                    // Keeps existing query strings valid: "/v1/x?type=a" becomes
                    // "/v1/x?type=a&limit=1000&page=1".
                    string separator = baseEndpoint.Contains("?") ? "&" : "?";
                    string pagedEndpoint = string.Format("{0}{1}limit=1000&page={2}", baseEndpoint, separator, page);
                    ApiResult result = await RequestApiAsync(pagedEndpoint);
                    UpdateStatusFromApiResult(result);

                    if (result.Success && result.Data != null)
                    {
                        if (result.Data.ContainsKey("items"))
                        {
                            // JavaScriptSerializer turns JSON arrays into ArrayList and objects
                            // into Dictionary<string, object>; array elements that are not objects
                            // are skipped.
                            var rawItems = result.Data["items"] as System.Collections.ArrayList;
                            if (rawItems != null)
                            {
                                foreach (var obj in rawItems)
                                {
                                    if (obj is Dictionary<string, object> item) allItems.Add(item);
                                }
                            }
                        }

                        if (result.Data.ContainsKey("total_pages"))
                        {
                            // An unparsable total_pages falls back to 1, so the loop ends after
                            // the current page.
                            try { totalPages = Convert.ToInt32(result.Data["total_pages"]); } catch { totalPages = 1; }
                            page++;
                        }
                        else
                        {
                            // Without total_pages the response is treated as a single, unpaged
                            // list.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                while (page <= totalPages && page <= 50); // Limit up to 50,000 items safely
            }
            catch (Exception ex)
            {
                Logger.LogException("RequestAllItemsAsync: " + baseEndpoint, ex);
            }

            return allItems;
        }

        /// <summary>
        /// Clears all four lists because a new brand list invalidates any model, year or
        /// modification chosen before.
        /// </summary>
        private async Task LoadBrandsAsync()
        {
            try
            {
                SetLoading(true, "loading_brands");
                
                _cbBrands.Clear();
                _cbModels.Clear();
                _cbYears.Clear();
                _cbModifications.Clear();

                List<Dictionary<string, object>> items = await RequestAllItemsAsync(GetBrandsEndpoint());

                // The loading indicator is switched off on both the success and the failure path,
                // so it is not left on after an error.
                SetLoading(false, "loading_details");
                Logger.Log(string.Format("Loaded {0} brands for {1}.", items.Count, _activeCategory));
                
                List<ComboBoxItemData> data = new List<ComboBoxItemData>(items.Count);
                foreach (Dictionary<string, object> item in items)
                {
                    // A missing "id" or "name" key throws, the catch shows a dialog, and the brand
                    // list stays empty because SetItems is never reached.
                    data.Add(new ComboBoxItemData
                    {
                        Id = item["id"],
                        Title = Convert.ToString(item["name"])
                    });
                }
                _cbBrands.SetItems(data);
            }
            catch (Exception ex)
            {
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadBrandsAsync", ex);
            }
        }

        /// <summary>
        /// Clears models and everything below them. Any category other than tires, moto_tires and
        /// wipers falls through to the battery path built with GetBatteryCategory.
        /// </summary>
        private async Task LoadModelsAsync(object brandId)
        {
            try
            {
                SetLoading(true, "loading_models");
                _cbModels.Clear();
                _cbYears.Clear();
                _cbModifications.Clear();

                string endpoint = "";
                if (_activeCategory == "tires")
                    endpoint = string.Format("/v1/tires/brands/{0}/models", brandId);
                else if (_activeCategory == "moto_tires")
                    endpoint = string.Format("/v1/moto-tires/brands/{0}/models", brandId);
                else if (_activeCategory == "wipers")
                    endpoint = string.Format("/v1/wipers/brands/{0}/models", brandId);
                else
                    endpoint = string.Format("/v1/batteries/{0}/brands/{1}/models", GetBatteryCategory(_activeCategory), brandId);

                // Any paging failure yields a partial or empty list here rather than an exception.
                List<Dictionary<string, object>> items = await RequestAllItemsAsync(endpoint);

                SetLoading(false, "loading_details");
                Logger.Log(string.Format("Loaded {0} models for brand {1}.", items.Count, brandId));
                
                List<ComboBoxItemData> data = new List<ComboBoxItemData>(items.Count);
                foreach (Dictionary<string, object> item in items)
                {
                    data.Add(new ComboBoxItemData
                    {
                        Id = item["id"],
                        Title = Convert.ToString(item["name"])
                    });
                }
                _cbModels.SetItems(data);
            }
            catch (Exception ex)
            {
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadModelsAsync", ex);
            }
        }

        /// <summary>
        /// Only moto_tires uses the moto path; every other category requests years from the tires
        /// path.
        /// </summary>
        private async Task LoadYearsAsync(object modelId)
        {
            try
            {
                SetLoading(true, "loading_years");
                _cbYears.Clear();
                _cbModifications.Clear();

                string endpoint = _activeCategory == "moto_tires" 
                    ? string.Format("/v1/moto-tires/models/{0}/years", modelId) 
                    : string.Format("/v1/tires/models/{0}/years", modelId);
                List<Dictionary<string, object>> items = await RequestAllItemsAsync(endpoint);

                SetLoading(false, "loading_details");
                Logger.Log(string.Format("Loaded {0} years for model {1}.", items.Count, modelId));
                
                List<ComboBoxItemData> data = new List<ComboBoxItemData>(items.Count);
                foreach (Dictionary<string, object> item in items)
                {
                    // When an item has no "id", the year value itself serves as the identifier; a
                    // missing "year" throws and is reported by the catch.
                    data.Add(new ComboBoxItemData
                    {
                        Id = item.ContainsKey("id") ? item["id"] : item["year"],
                        Title = Convert.ToString(item["year"])
                    });
                }
                _cbYears.SetItems(data);
            }
            catch (Exception ex)
            {
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadYearsAsync", ex);
            }
        }

        /// <summary>
        /// Always uses the tires path, whatever the active category, with the year string inserted
        /// into the URL as given.
        /// </summary>
        private async Task LoadModificationsTiresAsync(object modelId, string year)
        {
            try
            {
                SetLoading(true, "loading_mods");
                _cbModifications.Clear();

                string endpoint = string.Format("/v1/tires/models/{0}/years/{1}/modifications", modelId, year);
                List<Dictionary<string, object>> items = await RequestAllItemsAsync(endpoint);

                SetLoading(false, "loading_details");
                Logger.Log(string.Format("Loaded {0} modifications for model {1}, year {2}.", items.Count, modelId, year));
                
                List<ComboBoxItemData> data = new List<ComboBoxItemData>(items.Count);
                foreach (Dictionary<string, object> item in items)
                {
                    data.Add(new ComboBoxItemData
                    {
                        Id = item["id"],
                        Title = Convert.ToString(item["name"])
                    });
                }
                // Only the modification list is replaced; the brand, model and year selections
                // above it are left untouched.
                _cbModifications.SetItems(data);
            }
            catch (Exception ex)
            {
                SetLoading(false, "loading_details");
                DebugWindow.ShowExceptionDialog("LoadModificationsTiresAsync", ex);
            }
        }
    }
}
