/*
 * Builds and drives the overlays and result views in the main window's results area: a full-window
 * image zoom overlay, a loading preloader with a spinner, the empty-state card, and the tire
 * fitment layout. BuildImageZoomOverlay must run before ShowImageZoom or HideImageZoom, because
 * both dereference the fields it creates. RenderFitmentResults reads _currentDetails and the four
 * cascade selectors, writes the summary header, and then dispatches on _activeCategory to one of
 * four category renderers. ResetCascade and ResetResults go the other way, clearing selections and
 * details and falling back to ShowEmptyState. Colours come from _settings.Theme each time an
 * element is shown or built, so a theme change affects only elements created afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Printing;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        // ====================================================================
        // IMAGE ZOOM OVERLAY (click mount image → enlarge with close X, ESC closes)
        // ====================================================================
        private void BuildImageZoomOverlay()
        {
            // The overlay starts collapsed, fully transparent and not hit-testable, so it neither
            // draws nor swallows clicks until ShowImageZoom turns all three on.
            _overlayImageZoom = new Grid
            {
                Visibility = Visibility.Collapsed,
                Opacity    = 0.0,
                IsHitTestVisible = false
            };
            Grid.SetRow(_overlayImageZoom, 0);
            // Spanning seven rows from row 0, together with a z-index of 2500, lets the overlay
            // cover the rows of the parent grid and sit above siblings with a lower z-index.
            Grid.SetRowSpan(_overlayImageZoom, 7);
            Panel.SetZIndex(_overlayImageZoom, 2500);

            // Dim backdrop – click on dark area also closes
            Border backdrop = new Border
            {
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(0xD7, 0x0A, 0x0F, 0x1A))
            };
            // The backdrop and the card are siblings in the overlay grid, and the card is added
            // later so it draws on top. A click on the card therefore never reaches this handler,
            // and only clicks on the dark area close the overlay.
            backdrop.MouseLeftButtonUp += (s, e) => HideImageZoom();
            _overlayImageZoom.Children.Add(backdrop);

            // The card's Background and BorderBrush are left unset here because ShowImageZoom
            // assigns them from the current theme on every show.
            _zoomCard = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment   = VerticalAlignment.Center,
                CornerRadius    = new CornerRadius(16),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(24),
                MaxWidth  = 760,
                MaxHeight = 620,
                Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    BlurRadius = 40, ShadowDepth = 10, Opacity = 0.45,
                    Color = System.Windows.Media.Colors.Black
                }
            };

            StackPanel panel = new StackPanel();

            // Header row: title + close X
            Grid hdr = new Grid { Margin = new Thickness(0,0,0,16) };
            hdr.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            hdr.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            _tbZoomTitle = new TextBlock
            {
                Text = "", FontSize = 16, FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(_tbZoomTitle, 0);
            hdr.Children.Add(_tbZoomTitle);

            _btnZoomClose = new Button
            {
                Content = "✕",
                FontSize = 14, FontWeight = FontWeights.Bold,
                Width = 32, Height = 32,
                Cursor = System.Windows.Input.Cursors.Hand,
                ToolTip = "Close (Esc)"
            };
            _btnZoomClose.Click += (s, e) => HideImageZoom();
            Grid.SetColumn(_btnZoomClose, 1);
            hdr.Children.Add(_btnZoomClose);
            panel.Children.Add(hdr);

            // White padded area for the diagram (diagrams are mostly white with transparent sides)
            Border diagramBg = new Border
            {
                Background = System.Windows.Media.Brushes.White,
                CornerRadius = new CornerRadius(10),
                BorderThickness = new Thickness(1),
                BorderBrush = new System.Windows.Media.SolidColorBrush(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#CBD5E1")),
                Padding = new Thickness(16),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Uniform stretch keeps the diagram's aspect ratio while it is scaled to fit within
            // these maximums and the space left inside the card's padding.
            _imgZoomTarget = new System.Windows.Controls.Image
            {
                MaxHeight = 460,
                MaxWidth  = 680,
                Stretch   = System.Windows.Media.Stretch.Uniform,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // HighQuality scaling smooths the resampling whenever a diagram is drawn at a size
            // other than its native one.
            RenderOptions.SetBitmapScalingMode(_imgZoomTarget, System.Windows.Media.BitmapScalingMode.HighQuality);
            diagramBg.Child = _imgZoomTarget;
            panel.Children.Add(diagramBg);

            _zoomCard.Child = panel;
            _overlayImageZoom.Children.Add(_zoomCard);

            // ESC closes zoom overlay (intercept preview key at window level)
            this.PreviewKeyDown += (s, e) =>
            {
                // PreviewKeyDown tunnels from the window before the focused control sees the key.
                // Checking Visibility means Esc passes through untouched whenever the overlay is
                // closed, and setting Handled only in the open case stops the focused control from
                // also acting on that Esc.
                if (e.Key == System.Windows.Input.Key.Escape && _overlayImageZoom.Visibility == Visibility.Visible)
                {
                    HideImageZoom();
                    e.Handled = true;
                }
            };
        }

        private void ShowImageZoom(System.Windows.Media.ImageSource source, string title)
        {
            // A null source returns without opening the overlay, so the previous state stays as it
            // was.
            if (source == null) return;
            _imgZoomTarget.Source = source;
            // An empty or null title falls back to the translated wiper-mount caption.
            _tbZoomTitle.Text = string.IsNullOrEmpty(title)
                ? I18n.Translate("card_wiper_mount")
                : title;

            // Colours are resolved on every show rather than once in BuildImageZoomOverlay, so a
            // theme switch between two zooms is reflected on the next open.
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
            _zoomCard.Background    = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#FFFFFF" : "#0F172A"));
            _zoomCard.BorderBrush   = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#334155"));
            _tbZoomTitle.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#0F172A" : "#FFFFFF"));
            _btnZoomClose.Background   = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#F1F5F9" : "#1E293B"));
            _btnZoomClose.BorderBrush  = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#CBD5E1" : "#334155"));
            _btnZoomClose.Foreground   = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#475569" : "#CBD5E1"));

            _overlayImageZoom.Visibility = Visibility.Visible;
            _overlayImageZoom.IsHitTestVisible = true;
            // The fade runs from an explicit 0 to 1 over 180 ms, so the card always fades in from
            // invisible, whatever opacity the overlay had before.
            var fadeIn = new System.Windows.Media.Animation.DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(180));
            _overlayImageZoom.BeginAnimation(OpacityProperty, fadeIn);
        }

        private void HideImageZoom()
        {
            var fadeOut = new System.Windows.Media.Animation.DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(120));
            // Collapsing and disabling hit-testing wait until the 120 ms fade finishes, so the
            // fade stays visible. Clearing Source at that point drops the reference to the
            // enlarged image.
            fadeOut.Completed += (s, e) =>
            {
                _overlayImageZoom.Visibility = Visibility.Collapsed;
                _overlayImageZoom.IsHitTestVisible = false;
                _imgZoomTarget.Source = null;
            };
            _overlayImageZoom.BeginAnimation(OpacityProperty, fadeOut);
        }

        private void StartSpinner()
        {
            // The spinner transform may not exist, in which case both start and stop do nothing.
            if (_spinnerRotate == null) return;
            var anim = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromSeconds(0.85)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
            };
            // BeginAnimation replaces any running angle animation, so repeated StartSpinner calls
            // restart the rotation at 0 instead of stacking. One full turn takes 0.85 s.
            _spinnerRotate.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, anim);
        }

        private void StopSpinner()
        {
            if (_spinnerRotate == null) return;
            // Passing null removes the animation, and the angle returns to the transform's
            // unanimated value.
            _spinnerRotate.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
        }

        private void SetLoading(bool loading, string textKey = "loading_details")
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so callers on
            // background threads can use SetLoading. It also means every read and write of
            // _loadingRefCount happens on that one thread.
            Dispatcher.Invoke(() => {
                if (loading)
                {
                    // The count tracks overlapping loads. For example, two SetLoading(true) calls
                    // bring it to 2, the first SetLoading(false) brings it to 1 with the overlay
                    // still up, and the second brings it to 0 and starts the fade-out. The count
                    // rises even when the preloader overlay does not exist.
                    _loadingRefCount++;
                    if (_tbPreloaderText != null)
                    {
                        // Each true call overwrites the caption, so with overlapping loads the
                        // most recent caller's text is shown.
                        _tbPreloaderText.Text = I18n.Translate(textKey);
                    }
                    if (_overlayPreloader != null)
                    {
                        _overlayPreloader.Visibility = Visibility.Visible;
                        _overlayPreloader.IsHitTestVisible = true;
                        StartSpinner();
                        // No From value is set, so the fade-in continues from the current opacity.
                        // This matters when a new load starts during a fade-out: the fade-in takes
                        // over from the partly faded value instead of jumping.
                        var fadeIn = new System.Windows.Media.Animation.DoubleAnimation
                        {
                            To = 1.0,
                            Duration = TimeSpan.FromMilliseconds(120)
                        };
                        _overlayPreloader.BeginAnimation(OpacityProperty, fadeIn);
                    }
                }
                else
                {
                    _loadingRefCount--;
                    if (_loadingRefCount <= 0)
                    {
                        // Extra false calls would push the count below zero, so it is clamped back
                        // to 0. This keeps the next true call bringing it to exactly 1.
                        _loadingRefCount = 0;
                        if (_overlayPreloader != null)
                        {
                            var fadeOut = new System.Windows.Media.Animation.DoubleAnimation
                            {
                                To = 0.0,
                                Duration = TimeSpan.FromMilliseconds(150)
                            };
                            fadeOut.Completed += (s, e) => {
                                // The count is checked again when the 150 ms fade ends, because a
                                // SetLoading(true) during the fade raises it above 0. In that case
                                // the overlay must stay visible and the spinner keep running.
                                if (_loadingRefCount == 0)
                                {
                                    _overlayPreloader.Visibility = Visibility.Collapsed;
                                    _overlayPreloader.IsHitTestVisible = false;
                                    StopSpinner();
                                }
                            };
                            _overlayPreloader.BeginAnimation(OpacityProperty, fadeOut);
                        }
                    }
                }
            });
        }

        private string GetEmptyPromptText()
        {
            // Only the motorcycle tire category has its own prompt; every other category shares
            // the generic one.
            return _activeCategory == "moto_tires"
                ? I18n.Translate("empty_prompt_moto")
                : I18n.Translate("empty_prompt");
        }

        private void ResetResults()
        {
            // Clearing the details and summary means a later RenderFitmentResults call, without
            // new details, only empties the panel and does not re-render the old fitment.
            _currentDetails = null;
            _currentCarSummary = "";
            if (_resHeaderGrid != null)
                _resHeaderGrid.Visibility = Visibility.Collapsed;

            ShowEmptyState(GetEmptyPromptText());
        }

        private void ResetCascade()
        {
            // Each of the four selectors is cleared only if it exists. UpdateClearButtonVisibility
            // runs last so it reads the selectors after they were cleared.
            Logger.Log("Resetting cascade filters...");
            if (_cbBrands != null) _cbBrands.Clear();
            if (_cbModels != null) _cbModels.Clear();
            if (_cbYears != null) _cbYears.Clear();
            if (_cbModifications != null) _cbModifications.Clear();
            ResetResults();
            UpdateClearButtonVisibility();
        }

        private void UpdateClearButtonVisibility()
        {
            // A selector that does not exist counts as having no selection.
            bool hasBrand = _cbBrands != null && _cbBrands.SelectedItem != null;
            bool hasModel = _cbModels != null && _cbModels.SelectedItem != null;
            bool hasYear = _cbYears != null && _cbYears.SelectedItem != null;
            bool hasMod = _cbModifications != null && _cbModifications.SelectedItem != null;
            // The clear button shows as soon as any one of the four selectors has a selection; for
            // instance, a brand alone is enough.
            bool showClear = hasBrand || hasModel || hasYear || hasMod;

            if (_btnClearFilters != null)
            {
                _btnClearFilters.Visibility = showClear ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private string GetBatteryCategory(string cat)
        {
            // The batteries category maps to the currently chosen battery type, trucks and boats
            // map to their singular forms, and any other value, such as "moto", passes through
            // unchanged.
            if (cat == "batteries") return _activeBatteryType;
            if (cat == "trucks") return "truck";
            if (cat == "boats") return "boat";
            return cat;
        }

        private string GetBrandsEndpoint()
        {
            // An unrecognised category falls back to the tire brands path. The batteries case
            // builds its path from _activeBatteryType; if that held "moto", the result would equal
            // the "moto" case's path.
            switch (_activeCategory)
            {
                case "tires": return "/v1/tires/brands";
                case "moto_tires": return "/v1/moto-tires/brands";
                case "wipers": return "/v1/wipers/brands";
                case "batteries": return $"/v1/batteries/{_activeBatteryType}/brands";
                case "cars": return "/v1/batteries/cars/brands";
                case "moto": return "/v1/batteries/moto/brands";
                case "trucks": return "/v1/batteries/truck/brands";
                case "boats": return "/v1/batteries/boat/brands";
                default: return "/v1/tires/brands";
            }
        }

        private void ShowEmptyState(string text)
        {
            // Any existing result or empty card is removed first, so the panel holds exactly one
            // empty-state card afterwards.
            _pnlResults.Children.Clear();
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);

            Border emptyBorder = new Border
            {
                Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#FFFFFF" : "#0E1626")),
                BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#1E2A3E")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(14),
                Padding = new Thickness(50),
                Margin = new Thickness(0, 10, 0, 0)
            };

            StackPanel sp = new StackPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
            sp.Children.Add(new TextBlock
            {
                Text = _activeCategory == "moto_tires" ? "🏍\uFE0F" : "🚘",
                FontSize = 48,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 14)
            });
            sp.Children.Add(new TextBlock
            {
                Text = text,
                FontSize = 14,
                Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isLight ? "#64748B" : "#94A3B8")),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                TextAlignment = System.Windows.TextAlignment.Center
            });
            emptyBorder.Child = sp;
            _pnlResults.Children.Add(emptyBorder);
            // The header is hidden here as well as in ResetResults, so direct callers of
            // ShowEmptyState also get a header-free view.
            _resHeaderGrid.Visibility = Visibility.Collapsed;

            // Starting the fade at 0.2 instead of 0 gives a short brighten-in rather than a full
            // fade from blank.
            var fadeAnim = new System.Windows.Media.Animation.DoubleAnimation(0.2, 1.0, TimeSpan.FromMilliseconds(180));
            _pnlResults.BeginAnimation(UIElement.OpacityProperty, fadeAnim);
        }

        private void RenderFitmentResults()
        {
            // The panel is cleared before the null check, so missing details leave an empty panel.
            // In that case the header keeps whatever visibility it had.
            _pnlResults.Children.Clear();
            if (_currentDetails == null)
            {
                return;
            }

            // A selector with no selection contributes an empty string. For example, a tire lookup
            // with no year selected produces "Brand Model () • Mod".
            string brand = _cbBrands.SelectedItem != null ? _cbBrands.SelectedItem.ToString() : "";
            string model = _cbModels.SelectedItem != null ? _cbModels.SelectedItem.ToString() : "";
            string modification = _cbModifications.SelectedItem != null ? _cbModifications.SelectedItem.ToString() : "";
            string year = _cbYears.SelectedItem != null ? _cbYears.SelectedItem.ToString() : "";
            // Tire summaries include both year and modification, motorcycle tire summaries drop
            // the modification, and every other category drops the year.
            if (_activeCategory == "tires")
                _currentCarSummary = $"{brand} {model} ({year}) • {modification}";
            else if (_activeCategory == "moto_tires")
                _currentCarSummary = $"{brand} {model} ({year})";
            else
                _currentCarSummary = $"{brand} {model} • {modification}";

            if (_tbCarTitleIcon != null)
                _tbCarTitleIcon.Text = _activeCategory == "moto_tires" ? "🏍\uFE0F " : "🚗 ";
            _tbCarTitle.Text = _currentCarSummary;
            _resHeaderGrid.Visibility = Visibility.Visible;

            // Wipers and the two tire categories each have their own renderer. All remaining
            // categories, including cars, moto, trucks and boats, go to the battery renderer.
            if (_activeCategory == "tires")
            {
                RenderTiresResults();
            }
            else if (_activeCategory == "moto_tires")
            {
                RenderMotoTiresResults();
            }
            else if (_activeCategory == "wipers")
            {
                RenderWipersResults();
            }
            else
            {
                RenderBatteriesResults();
            }

            // The panel fades from 0.2 to 1 over 200 ms after its contents are built, matching the
            // empty-state transition.
            var fadeAnim = new System.Windows.Media.Animation.DoubleAnimation(0.2, 1.0, TimeSpan.FromMilliseconds(200));
            _pnlResults.BeginAnimation(UIElement.OpacityProperty, fadeAnim);
        }

        private void RenderTiresResults()
        {
            // Two equal star columns split the width in half. The left column takes wheel specs
            // and factory tires, and the right takes tuning tires and wheels.
            Grid mainGrid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            StackPanel leftPanel = new StackPanel { Margin = new Thickness(0, 0, 10, 0) };
            StackPanel rightPanel = new StackPanel { Margin = new Thickness(10, 0, 0, 0) };

            // Each section is added only when its key is present, so a missing key leaves that
            // card out of its column entirely.
            if (_currentDetails.ContainsKey("wheel_specs"))
            {
                // The casts require the details to hold nested Dictionary<string, object> and
                // ArrayList values, and a different type throws InvalidCastException. Indexing
                // drilling, dia and bolt_size throws KeyNotFoundException if any of them is
                // absent.
                var wheelSpecs = (Dictionary<string, object>)_currentDetails["wheel_specs"];
                Border headSpec = CreateModernCard(I18n.Translate("card_wheel_specs"), "#2563EB");
                StackPanel spList = new StackPanel();
                spList.Children.Add(CreateSpecRow(I18n.Translate("spec_drilling"), FormatVal(wheelSpecs["drilling"], null), true));
                spList.Children.Add(CreateSpecRow(I18n.Translate("spec_dia"), FormatVal(wheelSpecs["dia"], "mm"), false));
                spList.Children.Add(CreateSpecRow(I18n.Translate("spec_bolt"), FormatVal(wheelSpecs["bolt_size"], null), false));
                ((StackPanel)headSpec.Child).Children.Add(spList);
                leftPanel.Children.Add(headSpec);
            }

            if (_currentDetails.ContainsKey("tires"))
            {
                var tiresObj = (Dictionary<string, object>)_currentDetails["tires"];
                if (tiresObj.ContainsKey("factory"))
                {
                    var factoryTires = (ArrayList)tiresObj["factory"];
                    Border headTireF = CreateModernCard(I18n.Translate("card_factory_tires"), "#059669");
                    StackPanel containerF = new StackPanel();
                    // An empty factory list shows a grey "--" placeholder, so the card never
                    // appears blank.
                    if (factoryTires.Count == 0)
                    {
                        containerF.Children.Add(new TextBlock { Text = "--", Foreground = System.Windows.Media.Brushes.Gray });
                    }
                    // The explicit element type casts each ArrayList entry to Dictionary<string,
                    // object> and throws if an entry has another type. The axle label is empty
                    // when axle_title is absent.
                    foreach (Dictionary<string, object> itm in factoryTires)
                    {
                        string s = Convert.ToString(itm["size"]);
                        string axle = itm.ContainsKey("axle_title") ? FormatAxleTitle(itm["axle_title"]) : "";
                        containerF.Children.Add(CreateBadgeRow(s, axle, "#ECFDF5", "#047857", "#064E3B", "#34D399"));
                    }
                    ((StackPanel)headTireF.Child).Children.Add(containerF);
                    leftPanel.Children.Add(headTireF);
                }

                if (tiresObj.ContainsKey("tuning"))
                {
                    var tuningTires = (ArrayList)tiresObj["tuning"];
                    Border headTireT = CreateModernCard(I18n.Translate("card_tuning_tires"), "#7C3AED");
                    StackPanel containerT = new StackPanel();
                    // Tuning tires follow the same placeholder and axle rules as factory tires,
                    // with their own badge colours, and go in the right column.
                    if (tuningTires.Count == 0)
                    {
                        containerT.Children.Add(new TextBlock { Text = "--", Foreground = System.Windows.Media.Brushes.Gray });
                    }
                    foreach (Dictionary<string, object> itm in tuningTires)
                    {
                        string s = Convert.ToString(itm["size"]);
                        string axle = itm.ContainsKey("axle_title") ? FormatAxleTitle(itm["axle_title"]) : "";
                        containerT.Children.Add(CreateBadgeRow(s, axle, "#F5F3FF", "#6D28D9", "#3B0764", "#C4B5FD"));
                    }
                    ((StackPanel)headTireT.Child).Children.Add(containerT);
                    rightPanel.Children.Add(headTireT);
                }
            }

            if (_currentDetails.ContainsKey("wheels"))
            {
                var wheelsObj = (Dictionary<string, object>)_currentDetails["wheels"];
                Border headWheelW = CreateModernCard(I18n.Translate("card_wheels"), "#D97706");
                StackPanel containerW = new StackPanel();
                // Unlike the tire cards, the wheels card has no placeholder. If both lists are
                // empty or both keys are missing, the card is still added with only its header.
                if (wheelsObj.ContainsKey("factory"))
                {
                    var factoryWheels = (ArrayList)wheelsObj["factory"];
                    if (factoryWheels.Count > 0)
                    {
                        foreach (Dictionary<string, object> itm in factoryWheels)
                        {
                            // Factory wheel badges are labelled with the translated stock badge
                            // text instead of an axle title.
                            containerW.Children.Add(CreateBadgeRow(Convert.ToString(itm["size"]), I18n.Translate("badge_stock"), "#FFFBEB", "#B45309", "#78350F", "#FDE68A"));
                        }
                    }
                }
                if (wheelsObj.ContainsKey("tuning"))
                {
                    var tuningWheels = (ArrayList)wheelsObj["tuning"];
                    if (tuningWheels.Count > 0)
                    {
                        foreach (Dictionary<string, object> itm in tuningWheels)
                        {
                            // Tuning wheels follow factory wheels in the same container, so stock
                            // sizes always list first.
                            containerW.Children.Add(CreateBadgeRow(Convert.ToString(itm["size"]), I18n.Translate("badge_tuning"), "#F1F5F9", "#475569", "#1E293B", "#CBD5E1"));
                        }
                    }
                }
                ((StackPanel)headWheelW.Child).Children.Add(containerW);
                rightPanel.Children.Add(headWheelW);
            }

            // The column assignment is done before the panels are added to the grid. Both panels
            // are added even when empty, which keeps the two-column widths fixed.
            Grid.SetColumn(leftPanel, 0);
            Grid.SetColumn(rightPanel, 1);
            mainGrid.Children.Add(leftPanel);
            mainGrid.Children.Add(rightPanel);
            _pnlResults.Children.Add(mainGrid);

        }
    }
}
