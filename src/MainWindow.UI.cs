/*
 * Builds parts of the main window in code and keeps them in step with the saved language and
 * theme. Button helpers replace the default WPF templates with a rounded Border bound to the
 * button's own brushes, so callers recolour buttons by setting properties on the button.
 * ApplyLocalization and ApplyCurrentTheme walk the fields created elsewhere, then render the
 * results or the empty prompt again. UpdateStatusFromApiResult turns an ApiResult into header
 * status, rate-limit text, demo badge, banner and footer, and raises the lock overlay once the
 * remaining count reaches zero. Both overlays must be built before ShowRateLimitLock or
 * ApplyCurrentTheme runs, since those dereference the overlay fields without null checks.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        // ── Вспомогательные методы создания кнопок и шаблонов ──
        private void UpdateTabButtonVisual(Button btn, bool isSelected, bool isLight)
        {
            // Selected tabs get a 45-degree gradient whatever the theme; only unselected tabs
            // differ between light and dark. Selection is shown through these brushes alone, so
            // this must be called again whenever the active tab or the theme changes, as
            // ApplyCurrentTheme does for every tab.
            if (isSelected)
            {
                btn.Background = new LinearGradientBrush(
                    (Color)ColorConverter.ConvertFromString("#2563EB"), 
                    (Color)ColorConverter.ConvertFromString("#1D4ED8"), 
                    45);
                btn.Foreground = Brushes.White;
            }
            else
            {
                btn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#101726"));
                btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#475569" : "#94A3B8"));
            }
        }

        /// <summary>
        /// The custom template has no hover trigger and no border binding, so a tab shows no
        /// outline and does not react to the mouse; only its bound Background and Padding reach the
        /// visual tree.
        /// </summary>
        private Button CreateTabButton(string text, bool isSelected)
        {
            var btn = new Button
            {
                Content = text,
                FontWeight = FontWeights.SemiBold,
                FontSize = 13,
                Padding = new Thickness(22, 10, 22, 10),
                MinHeight = 42,
                Margin = new Thickness(0, 0, 10, 0),
                BorderThickness = new Thickness(0),
                Cursor = Cursors.Hand
            };

            // Replacing the template removes the default button chrome, including its own hover
            // and pressed highlight, so the bound Border fill is the only background drawn.
            var template = new ControlTemplate(typeof(Button));
            var factory = new FrameworkElementFactory(typeof(Border));
            factory.SetValue(Border.CornerRadiusProperty, new CornerRadius(10));
            // TemplatedParent binding ties the Border to the button's Background, so assigning
            // btn.Background later repaints the tab without rebuilding the template.
            factory.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.PaddingProperty, new System.Windows.Data.Binding("Padding") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            factory.AppendChild(content);
            
            template.VisualTree = factory;
            btn.Template = template;

            // The theme is read from the saved settings once, at creation; a later theme switch
            // reaches existing tabs only through ApplyCurrentTheme.
            UpdateTabButtonVisual(btn, isSelected, AppStyles.ResolveIsLight(_settings.Theme));
            return btn;
        }

        /// <summary>
        /// Sets no Background, Foreground or BorderBrush, so the button is uncoloured until a
        /// caller assigns them; the template binds those properties, so whatever is assigned later
        /// shows up.
        /// </summary>
        private Button CreateActionButton(string text)
        {
            var btn = new Button
            {
                Content = text,
                FontWeight = FontWeights.SemiBold,
                FontSize = 12,
                Padding = new Thickness(14, 6, 14, 6),
                Height = 34,
                Cursor = Cursors.Hand
            };
            
            var template = new ControlTemplate(typeof(Button));
            var factory = new FrameworkElementFactory(typeof(Border));
            // This name must match the TargetName of the hover setter below; WPF resolves the
            // setter against the named element in the template, so renaming only one of them
            // breaks the template.
            factory.Name = "ActBorder";
            factory.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
            factory.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.BorderThicknessProperty, new System.Windows.Data.Binding("BorderThickness") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.PaddingProperty, new System.Windows.Data.Binding("Padding") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            factory.AppendChild(content);
            
            template.VisualTree = factory;

            var trigger = new Trigger
            {
                Property = IsMouseOverProperty,
                Value = true
            };
            // Because the ContentPresenter sits inside the Border, lowering the Border's opacity
            // to 0.85 fades the fill and the label together while the pointer is over the button.
            trigger.Setters.Add(new Setter(Border.OpacityProperty, 0.85, "ActBorder"));
            template.Triggers.Add(trigger);
            
            btn.Template = template;
            return btn;
        }

        /// <summary>
        /// hexNormal is parsed at once, so a string ColorConverter cannot read throws here rather
        /// than when the button is shown. Unlike the other helpers, this one sets a white
        /// Foreground itself.
        /// </summary>
        private Button CreateStyledButton(string text, string hexNormal, string hexHover, string hexBorder)
        {
            var btn = new Button
            {
                Content = text,
                Foreground = Brushes.White,
                FontWeight = FontWeights.SemiBold,
                FontSize = 13,
                Padding = new Thickness(22, 10, 22, 10),
                MinHeight = 40,
                MinWidth = 88,
                Cursor = Cursors.Hand,
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexNormal))
            };
            // A null or empty hexBorder gives a zero-thickness border, so the bound Border draws
            // no outline; any other value must be a parseable colour.
            if (!string.IsNullOrEmpty(hexBorder))
            {
                btn.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexBorder));
                btn.BorderThickness = new Thickness(1);
            }
            else
            {
                btn.BorderThickness = new Thickness(0);
            }
            
            var template = new ControlTemplate(typeof(Button));
            var factory = new FrameworkElementFactory(typeof(Border));
            // Named for the hover setter's TargetName below, with the same pairing rule as
            // ActBorder.
            factory.Name = "BtnBorder";
            factory.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
            factory.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.BorderThicknessProperty, new System.Windows.Data.Binding("BorderThickness") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });
            factory.SetBinding(Border.PaddingProperty, new System.Windows.Data.Binding("Padding") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent) });

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            factory.AppendChild(content);
            
            template.VisualTree = factory;

            var trigger = new Trigger
            {
                Property = IsMouseOverProperty,
                Value = true
            };
            // Same hover fade as the action buttons: opacity 0.85 on the named Border, restored
            // automatically when the trigger no longer holds.
            trigger.Setters.Add(new Setter(Border.OpacityProperty, 0.85, "BtnBorder"));
            template.Triggers.Add(trigger);
            
            btn.Template = template;

            return btn;
        }

        // ── Локализация и обновление интерфейса ──
        private void ApplyLocalization()
        {
            // The window title joins two translated strings with a dash, so both keys must exist
            // for every language.
            Title = I18n.Translate("app_title") + " — " + I18n.Translate("app_subtitle");
            
            // Шапка
            _btnSettings.ToolTip = I18n.Translate("settings_title");

            // Настройки
            _tbSettingsTitle.Text = I18n.Translate("settings_title");
            _tbLblBaseUrl.Text = I18n.Translate("lbl_base_url");
            _tbLblApiKey.Text = I18n.Translate("lbl_api_key");
            _btnDemo.Content = I18n.Translate("btn_use_demo");
            // The null checks let this run before some controls exist; the fields used without
            // checks, such as _btnSettings and _tbSettingsTitle, must already be created.
            if (_chkEnableLogging != null) _chkEnableLogging.Content = I18n.Translate("chk_enable_debug");
            _btnSave.Content = I18n.Translate("btn_save_settings");
            _btnTest.Content = I18n.Translate("btn_test_conn");

            // Вкладки
            foreach (var kvp in _tabButtons)
            {
                // Each tab's Tag holds its translation key, set in AddCategoryTab, so the label is
                // looked up again rather than translated from the displayed text.
                string cat = Convert.ToString(kvp.Value.Tag);
                kvp.Value.Content = I18n.Translate(cat);
            }

            // Шаги фильтров-селекторов
            UpdateFilterStepLabels();
            // The battery select is also refilled, because its item titles are translations; the
            // other selects keep their items and get only new prompt texts.
            if (_cbBatteryType != null)
            {
                _cbBatteryType.Placeholder = I18n.Translate("placeholder_transport");
                _cbBatteryType.SearchPlaceholder = I18n.Translate("search_placeholder");
                _cbBatteryType.NoResultsText = I18n.Translate("no_results");
                PopulateBatteryTransportTypes();
            }
            if (_cbBrands != null)
            {
                _cbBrands.Placeholder = I18n.Translate("placeholder_brand");
                _cbBrands.SearchPlaceholder = I18n.Translate("search_placeholder");
                _cbBrands.NoResultsText = I18n.Translate("no_results");
            }
            if (_cbModels != null)
            {
                _cbModels.Placeholder = I18n.Translate("placeholder_model");
                _cbModels.SearchPlaceholder = I18n.Translate("search_placeholder");
                _cbModels.NoResultsText = I18n.Translate("no_results");
            }
            if (_cbYears != null)
            {
                _cbYears.Placeholder = I18n.Translate("placeholder_year");
                _cbYears.SearchPlaceholder = I18n.Translate("search_placeholder");
                _cbYears.NoResultsText = I18n.Translate("no_results");
            }
            if (_cbModifications != null)
            {
                _cbModifications.Placeholder = I18n.Translate("placeholder_modification");
                _cbModifications.SearchPlaceholder = I18n.Translate("search_placeholder");
                _cbModifications.NoResultsText = I18n.Translate("no_results");
            }
            _btnClearFilters.ToolTip = I18n.Translate("btn_clear");

            if (_btnCopy != null) _btnCopy.Content = I18n.Translate("btn_copy_report");
            if (_btnPrint != null) _btnPrint.Content = I18n.Translate("btn_print_report");
            if (_btnSavePdf != null) _btnSavePdf.Content = I18n.Translate("btn_pdf_report");

            // Баннер Demo и Лок Лимита
            _tbDemoText.Text = I18n.Translate("demo_badge");
            if (_tbDemoBannerTitle != null) _tbDemoBannerTitle.Text = I18n.Translate("demo_banner_title");
            if (_tbDemoBannerDesc != null) _tbDemoBannerDesc.Text = I18n.Translate("demo_banner_desc");
            // The arrow is appended to a freshly translated string each time, so calling this
            // repeatedly never stacks extra arrows.
            if (_btnDemoBannerBuy != null) _btnDemoBannerBuy.Content = I18n.Translate("btn_buy_api_key") + " ↗";

            if (_tbLockTitle != null) _tbLockTitle.Text = I18n.Translate("lock_limit_title");
            if (_tbLockDesc != null) _tbLockDesc.Text = I18n.Translate("lock_limit_desc");
            if (_btnLockBuy != null) _btnLockBuy.Content = "⭐ " + I18n.Translate("btn_buy_api_key") + " ↗";
            if (_btnLockSettings != null) _btnLockSettings.Content = "⚙️ " + I18n.Translate("btn_open_settings");

            // Подвал
            if (_tbFooterLink != null) _tbFooterLink.Text = I18n.Translate("footer_pricing_link") + " ↗";
            // The tooltip shows the website address for the current language, with no second
            // argument passed to GetWebsiteUrl.
            if (_linkBorder != null) _linkBorder.ToolTip = I18n.GetWebsiteUrl(I18n.CurrentLanguage, null);

            // Рабочая область: детали подбора
            if (_currentDetails != null)
            {
                // The result view's text is produced while rendering, so rendering again is how it
                // picks up the new language; with no current details the empty prompt is rebuilt
                // instead.
                RenderFitmentResults();
            }
            else
            {
                ShowEmptyState(GetEmptyPromptText());
            }
        }

        // ── Тест связи с API и обработка лимитов запросов ──
        private void UpdateStatusFromApiResult(ApiResult res)
        {
            // Only Success is read for the online or offline text and dot colour; no error detail
            // from the result is shown here.
            if (res.Success)
            {
                _tbStatus.Text = I18n.Translate("api_online");
                _elStatusDot.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#10B981"));
            }
            else
            {
                _tbStatus.Text = I18n.Translate("api_offline");
                _elStatusDot.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EF4444"));
            }

            // The rate-limit text changes only when a remaining count is present; otherwise the
            // previous text stays. For remaining "12" and limit "60" the text becomes the
            // translated label, then "12 / 60"; with no limit the slash part is dropped.
            if (!string.IsNullOrEmpty(res.RateLimitRemaining))
            {
                _tbRateLimit.Text = string.Format("⚡ {0} {1} {2}",
                    I18n.Translate("limit_remaining"),
                    res.RateLimitRemaining,
                    string.IsNullOrEmpty(res.RateLimitLimit) ? "" : "/ " + res.RateLimitLimit);

                // Если лимит исчерпан, показываем экран блокировки
                int rem = -1;
                // The lock opens only when the remaining count parses as an integer of zero or
                // less: "0" or "-1" locks, "5" does not, and a non-numeric value fails TryParse
                // and never locks. Nothing in this method hides the lock again.
                if (int.TryParse(res.RateLimitRemaining, out rem) && rem <= 0)
                {
                    ShowRateLimitLock();
                }
            }

            // The badge simply follows IsDemoMode, while the banner below also depends on
            // dismissal and the lock.
            _bdDemoBadge.Visibility = res.IsDemoMode ? Visibility.Visible : Visibility.Collapsed;
            
            // In demo mode the banner is shown only if it has not been dismissed and the lock is
            // not up; when either flag is set, neither branch runs and the banner keeps its
            // current visibility. Outside demo mode it is always collapsed.
            if (res.IsDemoMode && !_isDemoBannerDismissed && !_isRateLimitLocked)
            {
                _bdDemoBanner.Visibility = Visibility.Visible;
            }
            else if (!res.IsDemoMode)
            {
                _bdDemoBanner.Visibility = Visibility.Collapsed;
            }

            // The footer shows the configured base URL, the measured response time in milliseconds
            // and the current language code, refreshed on every result.
            _tbFooterInfo.Text = string.Format("URL: {0} | Ping: {1} ms | Lang: {2}",
                _settings.BaseUrl,
                res.ResponseTimeMs,
                I18n.GetLanguageCode(I18n.CurrentLanguage));
        }

        /// <summary>
        /// With no API key, no request is sent: a built-in demo result reports success, 0 ms and 60
        /// of 60 remaining, so it can never trigger the lock. With a key, the transport-types
        /// endpoint is called and its real result drives the status.
        /// </summary>
        private async System.Threading.Tasks.Task TestConnectionAsync(bool showStatus)
        {
            string url = "/v1/meta/battery-transport-types";
            if (string.IsNullOrEmpty(_settings.ApiKey))
            {
                UpdateStatusFromApiResult(new ApiResult 
                { 
                    Success = true, 
                    IsDemoMode = true, 
                    ResponseTimeMs = 0,
                    RateLimitLimit = "60",
                    RateLimitRemaining = "60",
                    ErrorMessage = null
                });
            }
            else
            {
                var res = await RequestApiAsync(url);
                UpdateStatusFromApiResult(res);
            }
        }

        private void BuildOverlayPreloader()
        {
            // The overlay starts collapsed, fully transparent and not hit-testable, so it blocks
            // no input until something makes it visible.
            _overlayPreloader = new Grid
            {
                Visibility = Visibility.Collapsed,
                Opacity = 0,
                IsHitTestVisible = false
            };
            // Spanning seven rows from row 0 covers the layout grid it is placed in; z-index 1000
            // is below the lock overlay's 2000, so the lock stays on top when both are visible.
            Grid.SetRow(_overlayPreloader, 0);
            Grid.SetRowSpan(_overlayPreloader, 7);
            Panel.SetZIndex(_overlayPreloader, 1000);

            // Alpha 95 out of 255 gives a light dimming layer, lighter than the 190 used behind
            // the lock card.
            var dim = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(95, 15, 23, 42))
            };
            _overlayPreloader.Children.Add(dim);

            // The card's background and border colour are not set here; ApplyCurrentTheme paints
            // them, so the card stays uncoloured until the theme is applied.
            _preloaderCard = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                CornerRadius = new CornerRadius(16),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(36, 26, 36, 26),
                MinWidth = 260,
                Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    BlurRadius = 32,
                    ShadowDepth = 6,
                    Opacity = 0.28,
                    Color = Colors.Black
                }
            };

            var sp = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };

            var spinGrid = new Grid { Width = 46, Height = 46, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 14) };
            // A faint full ring sits under the moving arc so the spinner's track stays visible.
            var ring = new Border
            {
                Width = 46,
                Height = 46,
                CornerRadius = new CornerRadius(23),
                BorderThickness = new Thickness(3.5),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CBD5E1")),
                Opacity = 0.35
            };
            spinGrid.Children.Add(ring);

            // The arc draws only its left and top edges, which gives a partial circle; rotating it
            // about its centre through _spinnerRotate makes it spin. Both are kept in fields
            // because nothing here animates them.
            _spinnerRotate = new RotateTransform(0);
            _spinnerBorder = new Border
            {
                Width = 46,
                Height = 46,
                CornerRadius = new CornerRadius(23),
                BorderThickness = new Thickness(3.5, 3.5, 0, 0),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2563EB")),
                RenderTransform = _spinnerRotate,
                RenderTransformOrigin = new Point(0.5, 0.5)
            };
            spinGrid.Children.Add(_spinnerBorder);

            sp.Children.Add(spinGrid);

            // The loading text is set once here; ApplyLocalization does not touch
            // _tbPreloaderText, so it keeps the language active when the overlay was built.
            _tbPreloaderText = new TextBlock
            {
                Text = I18n.Translate("loading_details"),
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center
            };
            sp.Children.Add(_tbPreloaderText);

            _preloaderCard.Child = sp;
            _overlayPreloader.Children.Add(_preloaderCard);
        }

        private void BuildRateLimitLockOverlay()
        {
            // Same hidden starting state as the preloader, but with z-index 2000 so it covers the
            // preloader and everything else.
            _overlayRateLimitLock = new Grid
            {
                Visibility = Visibility.Collapsed,
                Opacity = 0,
                IsHitTestVisible = false
            };
            Grid.SetRow(_overlayRateLimitLock, 0);
            Grid.SetRowSpan(_overlayRateLimitLock, 7);
            Panel.SetZIndex(_overlayRateLimitLock, 2000);

            // Alpha 190 out of 255 dims the window much more heavily than the preloader's 95.
            var dim = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(190, 15, 23, 42))
            };
            _overlayRateLimitLock.Children.Add(dim);

            // MaxWidth 520 together with the wrapping description below keeps long translations
            // from stretching the card across the window.
            _lockCard = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                CornerRadius = new CornerRadius(18),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(40, 32, 40, 32),
                MaxWidth = 520,
                Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    BlurRadius = 36,
                    ShadowDepth = 8,
                    Opacity = 0.35,
                    Color = Colors.Black
                }
            };

            var sp = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };

            var iconBorder = new Border
            {
                Width = 54,
                Height = 54,
                CornerRadius = new CornerRadius(27),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FEF2F2")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FEE2E2")),
                BorderThickness = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 16)
            };
            var iconTb = new TextBlock
            {
                Text = "🔒",
                FontSize = 24,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            iconBorder.Child = iconTb;
            sp.Children.Add(iconBorder);

            _tbLockTitle = new TextBlock
            {
                Text = I18n.Translate("lock_limit_title"),
                FontSize = 18,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 10)
            };
            sp.Children.Add(_tbLockTitle);

            _tbLockDesc = new TextBlock
            {
                Text = I18n.Translate("lock_limit_desc"),
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 24)
            };
            sp.Children.Add(_tbLockDesc);

            var btnSp = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };

            // The lock buttons are plain Buttons with the default template; ApplyCurrentTheme sets
            // their background, border and foreground.
            _btnLockBuy = new Button
            {
                Content = "⭐ " + I18n.Translate("btn_buy_api_key") + " ↗",
                FontSize = 13,
                FontWeight = FontWeights.Bold,
                Padding = new Thickness(22, 10, 22, 10),
                MinHeight = 40,
                Cursor = Cursors.Hand,
                Margin = new Thickness(0, 0, 12, 0)
            };
            // Opens the website address for the current language with the rate_limit_lock argument
            // through the shell. Any exception is caught and ignored, so a failed launch leaves
            // the click without visible effect.
            _btnLockBuy.Click += (s, e) =>
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = I18n.GetWebsiteUrl(I18n.CurrentLanguage, "rate_limit_lock"),
                        UseShellExecute = true
                    });
                }
                catch { }
            };
            btnSp.Children.Add(_btnLockBuy);

            _btnLockSettings = new Button
            {
                Content = "⚙️ " + I18n.Translate("btn_open_settings"),
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Padding = new Thickness(18, 10, 18, 10),
                MinHeight = 40,
                Cursor = Cursors.Hand
            };
            // Only visibility and hit testing are reset, with no fade. _isRateLimitLocked stays
            // true, which still keeps the demo banner from reappearing in
            // UpdateStatusFromApiResult.
            _btnLockSettings.Click += (s, e) =>
            {
                _overlayRateLimitLock.Visibility = Visibility.Collapsed;
                _overlayRateLimitLock.IsHitTestVisible = false;
                _pnlSettings.Visibility = Visibility.Visible;
            };
            btnSp.Children.Add(_btnLockSettings);

            sp.Children.Add(btnSp);

            _lockCard.Child = sp;
            _overlayRateLimitLock.Children.Add(_lockCard);
        }

        /// <summary>
        /// Requires BuildRateLimitLockOverlay to have run, since the overlay field is used without
        /// a check. The flag is set before the overlay shows.
        /// </summary>
        private void ShowRateLimitLock()
        {
            _isRateLimitLocked = true;
            _overlayRateLimitLock.Visibility = Visibility.Visible;
            _overlayRateLimitLock.IsHitTestVisible = true;

            // BeginAnimation replaces any running opacity animation, so calling this again
            // restarts the 200 ms fade from 0.
            var anim = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200));
            _overlayRateLimitLock.BeginAnimation(UIElement.OpacityProperty, anim);
        }

        /// <summary>
        /// key identifies the tab in _tabButtons and in the click handler, and textKey is the
        /// translation key. A repeated key overwrites the dictionary entry, while the earlier
        /// button stays in the panel.
        /// </summary>
        private void AddCategoryTab(string key, string textKey, bool isSelected = false)
        {
            Button btn = CreateTabButton(I18n.Translate(textKey), isSelected);
            // ApplyLocalization re-translates each tab from its Tag.
            btn.Tag = textKey;
            btn.Click += (s, e) => CategoryTabClick(key);
            _tabButtons[key] = btn;
            _navTabsPanel.Children.Add(btn);
        }

        /// <summary>
        /// Shows only the filter groups the active category uses and numbers them in order:
        /// batteries start with the transport type, moto tyres stop at the year, wipers have no year.
        /// </summary>
        private void UpdateFilterStepLabels()
        {
            // Example: for "batteries" the type and modification groups are shown and the year is
            // hidden, giving labels 1 type, 2 brand, 3 model, 4 modification. For "moto_tires" the
            // result is 1 brand, 2 model, 3 year. Any other category that is not "tires" gets 1
            // brand, 2 model, 3 modification.
            bool hasType = _activeCategory == "batteries";
            bool hasYear = _activeCategory == "tires" || _activeCategory == "moto_tires";
            bool hasMod = _activeCategory != "moto_tires";
            _spBatteryTypeGroup.Visibility = hasType ? Visibility.Visible : Visibility.Collapsed;
            _spYearGroup.Visibility = hasYear ? Visibility.Visible : Visibility.Collapsed;
            _spModGroup.Visibility = hasMod ? Visibility.Visible : Visibility.Collapsed;

            // Hidden groups' labels are not rewritten, so they keep stale numbers until their
            // group is shown again and this runs once more.
            int step = 1;
            if (hasType) _tbLblBatteryType.Text = $"{step++}. {I18n.Translate("lbl_transport_type")}:";
            _tbLblBrand.Text = $"{step++}. {I18n.Translate("lbl_brand")}:";
            _tbLblModel.Text = $"{step++}. {I18n.Translate("lbl_model")}:";
            if (hasYear) _tbLblYear.Text = $"{step++}. {I18n.Translate("lbl_year")}:";
            if (hasMod) _tbLblMod.Text = $"{step++}. {I18n.Translate("lbl_modification")}:";
        }

        private void PopulateBatteryTransportTypes()
        {
            // The ids are the battery API's path segments.
            var items = new System.Collections.Generic.List<ComboBoxItemData>();
            // The four ids are fixed and listed in this order; titles come from keys made as
            // "transport_" plus the id.
            foreach (string type in new[] { "cars", "moto", "truck", "boat" })
                items.Add(new ComboBoxItemData { Id = type, Title = I18n.Translate("transport_" + type) });
            _cbBatteryType.SetItems(items);
            // Find returns null when no id equals _activeBatteryType, and that null is what gets
            // assigned as the selection.
            _cbBatteryType.SelectedItem = items.Find(i => (string)i.Id == _activeBatteryType);
        }

        private void PopulateThemeItems()
        {
            // Clearing and rebuilding lets the titles follow the current language; the saved
            // theme's item is reselected, and a saved value matching none of the three leaves
            // nothing selected by this method.
            _cbTheme.Items.Clear();
            foreach (string theme in new[] { "system", "light", "dark" })
            {
                var item = new ComboBoxItemData { Id = theme, Title = I18n.Translate("theme_" + theme) };
                _cbTheme.Items.Add(item);
                if (theme == _settings.Theme) _cbTheme.SelectedItem = item;
            }
        }

        /// <summary>
        /// Colours every part that BuildUI leaves uncoloured for the saved theme, then renders the
        /// results or the empty prompt again, since their cards bake their colours in.
        /// </summary>
        private void ApplyCurrentTheme()
        {
            // The saved theme string is reduced to light or dark by ResolveIsLight; Pick then
            // parses the chosen hex and returns a new brush on every call.
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
            SolidColorBrush Pick(string light, string dark) => new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? light : dark));

            Background = Pick("#F1F5F9", "#0A0F1A");

            _headerBorder.Background = Pick("#FFFFFF", "#0E1626");
            _headerBorder.BorderBrush = Pick("#E2E8F0", "#1E2A3E");
            _tbMainTitle.Foreground = Pick("#0F172A", "#FFFFFF");
            foreach (Border pill in new[] { _statusPill, _limitPill })
            {
                pill.Background = Pick("#F8FAFC", "#111827");
                pill.BorderBrush = Pick("#E2E8F0", "#1F2937");
            }
            _tbStatus.Foreground = Pick("#334155", "#CBD5E1");
            _tbRateLimit.Foreground = Pick("#334155", "#CBD5E1");
            _bdDemoBadge.Background = Pick("#EEF2FF", "#1E1B4B");
            _bdDemoBadge.BorderBrush = Pick("#C7D2FE", "#3730A3");
            _tbDemoText.Foreground = Pick("#4338CA", "#A5B4FC");

            _pnlSettings.Background = Pick("#F8FAFC", "#0E1626");
            _pnlSettings.BorderBrush = Pick("#E2E8F0", "#1E2A3E");
            // Both text inputs are handled as Control for the shared brush properties; CaretBrush
            // needs their concrete type and is set separately below.
            foreach (Control text in new Control[] { _txtBaseUrl, _txtApiKey })
            {
                text.Background = Pick("#FFFFFF", "#111827");
                text.Foreground = Pick("#0F172A", "#F9FAFB");
                text.BorderBrush = Pick("#CBD5E1", "#374151");
            }
            _txtBaseUrl.CaretBrush = _txtApiKey.CaretBrush = Pick("#0F172A", "#F9FAFB");
            _chkEnableLogging.Foreground = Pick("#334155", "#CBD5E1");

            _navBorder.Background = Pick("#F1F5F9", "#0A0F1A");
            // Selection is worked out from _activeCategory, so it must already be up to date
            // before the theme is applied.
            foreach (var kvp in _tabButtons)
                UpdateTabButtonVisual(kvp.Value, kvp.Key == _activeCategory, isLight);

            _filterBorder.Background = Pick("#FFFFFF", "#0E1626");
            _filterBorder.BorderBrush = Pick("#E2E8F0", "#1E2A3E");
            // The searchable selects colour their own inner parts through ApplyTheme; only the
            // light or dark flag is passed.
            foreach (SearchableSelect select in new[] { _cbBatteryType, _cbBrands, _cbModels, _cbYears, _cbModifications })
                select.ApplyTheme(isLight);

            _carTitlePill.Background = Pick("#FFFFFF", "#0E1626");
            _carTitlePill.BorderBrush = Pick("#E2E8F0", "#1E2A3E");
            // The action buttons get their one-pixel outline here, so they show no border until
            // the theme has been applied at least once.
            foreach (Button action in new[] { _btnCopy, _btnPrint, _btnSavePdf })
            {
                action.Background = Pick("#FFFFFF", "#131D31");
                action.BorderBrush = Pick("#CBD5E1", "#1E2C44");
                action.BorderThickness = new Thickness(1);
                action.Foreground = Pick("#0F172A", "#E5E7EB");
            }

            _bdDemoBanner.Background = Pick("#FFFBEB", "#231A06");
            _bdDemoBanner.BorderBrush = Pick("#FDE68A", "#78350F");
            _tbDemoBannerTitle.Foreground = Pick("#92400E", "#FCD34D");
            _tbDemoBannerDesc.Foreground = Pick("#B45309", "#FDE68A");
            // Chained assignment gives both buttons the same brush instance, so the demo banner's
            // buy button and the lock's buy button always match.
            _btnDemoBannerBuy.Background = _btnLockBuy.Background = Pick("#D97706", "#B45309");
            _btnDemoBannerBuy.Foreground = _btnLockBuy.Foreground = Brushes.White;
            _btnDemoBannerClose.Background = _btnLockSettings.Background = Pick("#F1F5F9", "#1E293B");
            _btnDemoBannerClose.BorderBrush = _btnLockSettings.BorderBrush = Pick("#CBD5E1", "#334155");
            _btnDemoBannerClose.Foreground = _btnLockSettings.Foreground = Pick("#475569", "#CBD5E1");

            _footerBorder.Background = Pick("#FFFFFF", "#0E1626");
            _footerBorder.BorderBrush = Pick("#E2E8F0", "#1E2A3E");
            // The link gets the colours its MouseLeave handler restores.
            _tbFooterLink.Foreground = Pick("#2563EB", "#38BDF8");
            // Resetting to Transparent clears any hover background left on the link border.
            _linkBorder.Background = Brushes.Transparent;

            // Both overlay cards are coloured here, which is why the overlays must be built before
            // this method runs.
            foreach (Border card in new[] { _preloaderCard, _lockCard })
            {
                card.Background = Pick("#FFFFFF", "#0F172A");
                card.BorderBrush = Pick("#E2E8F0", "#334155");
            }

            // The remaining texts share the main and the muted text colour.
            foreach (TextBlock tb in new[] { _tbSettingsTitle, _tbLblBaseUrl, _tbLblApiKey, _tbLblBatteryType, _tbLblBrand, _tbLblModel, _tbLblYear, _tbLblMod, _tbCarTitle, _tbLockTitle, _tbPreloaderText })
                tb.Foreground = Pick("#0F172A", "#F9FAFB");
            foreach (TextBlock tb in new[] { _tbFooterInfo, _tbFooterLinkIcon, _tbLockDesc })
                tb.Foreground = Pick("#64748B", "#94A3B8");

            // Result and prompt cards bake their colours in when built, so they are rebuilt to
            // pick up the new theme.
            if (_currentDetails != null)
                RenderFitmentResults();
            else
                ShowEmptyState(GetEmptyPromptText());
        }

        /// <summary>
        /// The header logo: app.ico or logo.png beside the executable, else the embedded resource
        /// of either name; null where there is none.
        /// </summary>
        private ImageSource LoadAppLogoSource()
        {
            try
            {
                // Files beside the executable are preferred over embedded resources, and app.ico
                // is tried before logo.png; the first file found is returned.
                foreach (string name in new[] { "app.ico", "logo.png" })
                {
                    string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                    if (System.IO.File.Exists(path))
                        return System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(path, UriKind.Absolute));
                }
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                // Manifest resources are looked up by exact name, so only resources named
                // literally app.ico or logo.png are found, again with app.ico first.
                System.IO.Stream resStream = asm.GetManifestResourceStream("app.ico") ?? asm.GetManifestResourceStream("logo.png");
                if (resStream != null) return System.Windows.Media.Imaging.BitmapFrame.Create(resStream);
            }
            catch (Exception ex)
            {
                // Any failure while reading or decoding is logged and falls through to null, so
                // callers must handle a missing logo.
                Logger.LogException("LoadAppLogoSource", ex);
            }
            return null;
        }
    }
}
