/*
 * Builds the result cards for motorcycle tires, wipers and batteries from nested dictionaries and
 * ArrayLists held in _currentDetails, and appends each set to _pnlResults. Each render method lays
 * out a two-column Grid of left and right StackPanels. It fills cards from CreateModernCard by
 * appending spec rows or badge rows to the card's inner StackPanel, then adds the grid after
 * whatever _pnlResults already holds. The formatting helpers turn raw payload values into display
 * text, and most of them map null, blank or literal "null" values to "-". For wipers, a mount
 * picture is found from an explicit URL or from a mount-type-to-filename map, and a bundled local
 * file is preferred over the remote URL. Every builder reads
 * AppStyles.ResolveIsLight(_settings.Theme) when it runs, so colors follow the theme in force when
 * the cards are built.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        // ======================== MOTO ========================
        private void RenderMotoTiresResults()
        {
            // Nothing is added when there is no "tires" entry or it is not a string-keyed
            // dictionary; _pnlResults is then left as it was.
            if (!_currentDetails.ContainsKey("tires")) return;
            var tiresDict = _currentDetails["tires"] as Dictionary<string, object>;
            if (tiresDict == null) return;

            // Two equal star columns hold front tires on the left and rear tires on the right; the
            // panels' inner margins of 10 each give a 20-unit gap between them.
            var grid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var frontPanel = new StackPanel { Margin = new Thickness(0, 0, 10, 0) };
            var rearPanel = new StackPanel { Margin = new Thickness(10, 0, 0, 0) };

            // Front
            var frontCard = CreateModernCard(I18n.Translate("card_moto_front_tires"), "#059669");
            var frontBadges = new StackPanel();
            // "front" must be an ArrayList; any other type makes the as-cast yield null, which is
            // shown the same way as an empty list, as a gray "--".
            var frontList = tiresDict.ContainsKey("front") ? tiresDict["front"] as ArrayList : null;
            if (frontList == null || frontList.Count == 0)
            {
                frontBadges.Children.Add(new TextBlock { Text = "--", Foreground = Brushes.Gray });
            }
            else
            {
                // The foreach casts every element to Dictionary<string, object>, so an element of
                // another type throws InvalidCastException here.
                foreach (Dictionary<string, object> t in frontList)
                {
                    string displaySize = FormatMotoTireDisplay(t);
                    // With no "size_system" key the tag is empty, and CreateBadgeRow then draws
                    // the size without a tag pill.
                    string sizeSystemLabel = t.ContainsKey("size_system") ? FormatMotoSizeSystem(t["size_system"]) : "";
                    // Colors are passed in CreateBadgeRow's order: light background, light
                    // foreground, dark background, dark foreground; green here for front.
                    frontBadges.Children.Add(CreateBadgeRow(displaySize, sizeSystemLabel, "#ECFDF5", "#047857", "#064E3B", "#34D399"));
                }
            }
            ((StackPanel)frontCard.Child).Children.Add(frontBadges);
            frontPanel.Children.Add(frontCard);

            // Rear
            var rearCard = CreateModernCard(I18n.Translate("card_moto_rear_tires"), "#2563EB");
            var rearBadges = new StackPanel();
            // The rear column follows the same rules as the front one and differs only in its blue
            // palette.
            var rearList = tiresDict.ContainsKey("rear") ? tiresDict["rear"] as ArrayList : null;
            if (rearList == null || rearList.Count == 0)
            {
                rearBadges.Children.Add(new TextBlock { Text = "--", Foreground = Brushes.Gray });
            }
            else
            {
                foreach (Dictionary<string, object> t in rearList)
                {
                    string displaySize = FormatMotoTireDisplay(t);
                    string sizeSystemLabel = t.ContainsKey("size_system") ? FormatMotoSizeSystem(t["size_system"]) : "";
                    rearBadges.Children.Add(CreateBadgeRow(displaySize, sizeSystemLabel, "#EFF6FF", "#1D4ED8", "#1E3A8A", "#93C5FD"));
                }
            }
            ((StackPanel)rearCard.Child).Children.Add(rearBadges);
            rearPanel.Children.Add(rearCard);

            Grid.SetColumn(frontPanel, 0);
            Grid.SetColumn(rearPanel,   1);
            grid.Children.Add(frontPanel);
            grid.Children.Add(rearPanel);
            // The grid is appended rather than replacing children, so clearing _pnlResults
            // beforehand is left to the caller.
            _pnlResults.Children.Add(grid);
        }

        /// <summary>
        /// Returns the size alone, or the size followed by the metric size when the entry is marked
        /// converted. For example, size "3.00-18" with is_converted true and metric_size
        /// "80/100-18" gives "3.00-18  (≈ 80/100-18)".
        /// </summary>
        private static string FormatMotoTireDisplay(Dictionary<string, object> t)
        {
            string size = t.ContainsKey("size") ? FormatVal(t["size"]) : "-";
            bool converted = false;
            if (t.ContainsKey("is_converted") && t["is_converted"] != null)
            {
                // Convert.ToBoolean accepts bools, numbers (non-zero is true) and "True"/"False"
                // text; anything else throws, the exception is swallowed, and converted stays
                // false.
                try { converted = Convert.ToBoolean(t["is_converted"]); } catch { }
            }
            if (converted)
            {
                string metric = t.ContainsKey("metric_size") && t["metric_size"] != null
                    ? Convert.ToString(t["metric_size"]).Trim() : "";
                // The metric part is dropped when it is blank, the literal "null", or equal to the
                // size ignoring case, so text like "X (≈ X)" is never produced.
                if (!string.IsNullOrEmpty(metric) &&
                    !metric.Equals("null", StringComparison.OrdinalIgnoreCase) &&
                    !metric.Equals(size, StringComparison.OrdinalIgnoreCase))
                {
                    return size + "  (≈ " + metric + ")";
                }
            }
            return size;
        }

        /// <summary>
        /// Input is trimmed and lower-cased before matching, so " Metric" finds the metric label.
        /// Unknown systems are returned lower-cased and untranslated, and null gives "", which
        /// suppresses the tag.
        /// </summary>
        private static string FormatMotoSizeSystem(object raw)
        {
            if (raw == null) return "";
            string v = Convert.ToString(raw).Trim().ToLowerInvariant();
            switch (v)
            {
                case "metric": return I18n.Translate("moto_size_metric");
                case "inch": return I18n.Translate("moto_size_inch");
                case "alpha": return I18n.Translate("moto_size_alpha");
                case "flotation": return I18n.Translate("moto_size_flotation");
                case "other": return I18n.Translate("moto_size_other");
                default: return v;
            }
        }

        // ======================== WIPERS ========================
        private void RenderWipersResults()
        {
            // Only the presence of "fitment" is checked. The cast and the key lookups below throw
            // if the value is not a dictionary or if driver_length, passenger_length, rear_length
            // or mount_type is absent.
            if (!_currentDetails.ContainsKey("fitment")) return;
            var fd = (Dictionary<string, object>)_currentDetails["fitment"];

            var grid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var leftPanel = new StackPanel { Margin = new Thickness(0, 0, 10, 0) };
            var rightPanel = new StackPanel { Margin = new Thickness(10, 0, 0, 0) };

            var lensCard = CreateModernCard(I18n.Translate("card_wiper_lens"), "#2563EB");
            var lensSp = new StackPanel();
            // Driver and passenger lengths are highlighted and rear is not. FormatVal turns 600
            // into "600 mm" but turns 0 or null into a bare "-" without the unit.
            lensSp.Children.Add(CreateSpecRow(I18n.Translate("wiper_driver"), FormatVal(fd["driver_length"], "mm"), true));
            lensSp.Children.Add(CreateSpecRow(I18n.Translate("wiper_passenger"), FormatVal(fd["passenger_length"], "mm"), true));
            lensSp.Children.Add(CreateSpecRow(I18n.Translate("wiper_rear"), FormatVal(fd["rear_length"], "mm"), false));
            ((StackPanel)lensCard.Child).Children.Add(lensSp);
            leftPanel.Children.Add(lensCard);

            var mountCard = CreateModernCard(I18n.Translate("card_wiper_mount"), "#059669");
            var mountSp = new StackPanel();
            string mountType = FormatVal(fd["mount_type"]);
            // The tag text "Adapter" is a literal and does not go through I18n.Translate like the
            // other labels.
            mountSp.Children.Add(CreateBadgeRow(mountType, "Adapter", "#ECFDF5", "#047857", "#064E3B", "#34D399"));
            // Mount illustration: prefer direct image URL from payload, fallback to known wiper asset mapping.
            string imgUrl = ResolveMountImageUrl(fd);
            // The raw mount_type is not trimmed here. Surrounding spaces still resolve, because
            // the soft match in ResolveMountImageFilename strips them. Convert.ToString of a null
            // object gives "", which yields no local path.
            string localFallback = GetLocalMountImageFallbackPath(Convert.ToString(fd["mount_type"]));
            // The preview is null when neither source loads, and the card then shows only the
            // mount-type badge.
            var imgBorder = CreateMountImagePreview(imgUrl, localFallback, mountType);
            if (imgBorder != null) mountSp.Children.Add(imgBorder);
            ((StackPanel)mountCard.Child).Children.Add(mountSp);
            rightPanel.Children.Add(mountCard);

            Grid.SetColumn(leftPanel,  0);
            Grid.SetColumn(rightPanel, 1);
            grid.Children.Add(leftPanel);
            grid.Children.Add(rightPanel);
            _pnlResults.Children.Add(grid);
        }

        // ======================== BATTERIES ========================
        private void RenderBatteriesResults()
        {
            // Same layout as wipers: "specs" on the left and "sizes" on the right, each card added
            // only when its key exists.
            if (!_currentDetails.ContainsKey("battery")) return;
            var bd = (Dictionary<string, object>)_currentDetails["battery"];

            var grid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var leftPanel = new StackPanel { Margin = new Thickness(0, 0, 10, 0) };
            var rightPanel = new StackPanel { Margin = new Thickness(10, 0, 0, 0) };

            if (bd.ContainsKey("specs"))
            {
                // The specs dictionary must contain "capacity", "unit" and "polarity" keys; the
                // indexer throws on a missing one.
                var specs = (Dictionary<string, object>)bd["specs"];
                var specCard = CreateModernCard(I18n.Translate("card_battery_specs"), "#D97706");
                var specSp = new StackPanel();
                specSp.Children.Add(CreateSpecRow(I18n.Translate("battery_capacity"), FormatBatteryCapacity(specs["capacity"], specs["unit"]), true));
                specSp.Children.Add(CreateSpecRow(I18n.Translate("battery_polarity"), FormatPolarity(specs["polarity"]), true));
                ((StackPanel)specCard.Child).Children.Add(specSp);
                leftPanel.Children.Add(specCard);
            }
            if (bd.ContainsKey("sizes"))
            {
                // "sizes" must be an ArrayList of dictionaries, each with "is_main" and "size"
                // keys.
                var sizes = (ArrayList)bd["sizes"];
                var sizeCard = CreateModernCard(I18n.Translate("card_battery_sizes"), "#2563EB");
                var sizeSp = new StackPanel();
                foreach (Dictionary<string, object> s in sizes)
                {
                    // is_main picks a blue "main" badge; otherwise the badge is slate with the
                    // "optional" label.
                    bool isMain = Convert.ToBoolean(s["is_main"]);
                    string sizeStr = FormatVal(s["size"], "mm");
                    string tagStr = isMain ? I18n.Translate("size_main") : I18n.Translate("size_optional");
                    sizeSp.Children.Add(CreateBadgeRow(sizeStr, tagStr,
                        isMain ? "#EFF6FF" : "#F1F5F9", isMain ? "#1D4ED8" : "#475569",
                        isMain ? "#1E3A8A" : "#1E293B", isMain ? "#93C5FD" : "#CBD5E1"));
                }
                ((StackPanel)sizeCard.Child).Children.Add(sizeSp);
                rightPanel.Children.Add(sizeCard);
            }

            Grid.SetColumn(leftPanel,  0);
            Grid.SetColumn(rightPanel, 1);
            grid.Children.Add(leftPanel);
            grid.Children.Add(rightPanel);
            _pnlResults.Children.Add(grid);
        }

        // ======================== REUSABLE CARD / ROW HELPERS ========================
        private static string FormatVal(object raw, string suffix = null)
        {
            // Returns "-" for null, blank text, exactly "0", or "null" in any case; otherwise it
            // returns the trimmed text plus a space and the suffix. (" 475 ", "mm") gives "475
            // mm", while "0.0" is not caught and gives "0.0 mm".
            if (raw == null) return "-";
            string s = Convert.ToString(raw).Trim();
            if (string.IsNullOrEmpty(s) || s == "0" || s.Equals("null", StringComparison.OrdinalIgnoreCase)) return "-";
            return string.IsNullOrEmpty(suffix) ? s : s + " " + suffix;
        }

        /// <summary>
        /// A blank, "0" or "null" capacity yields "-" whatever the unit. A null or blank unit
        /// defaults to "Ah", so (60, null) gives "60 Ah".
        /// </summary>
        private static string FormatBatteryCapacity(object capRaw, object unitRaw)
        {
            string cap = capRaw == null ? "" : Convert.ToString(capRaw).Trim();
            if (string.IsNullOrEmpty(cap) || cap == "0" || cap.Equals("null", StringComparison.OrdinalIgnoreCase)) return "-";
            string unit = unitRaw == null ? "Ah" : Convert.ToString(unitRaw).Trim();
            if (string.IsNullOrEmpty(unit)) unit = "Ah";
            return cap + " " + unit;
        }

        /// <summary>
        /// Only the exact, case-sensitive strings "R+" and "L+" get a descriptive suffix; "r+" or
        /// any other value is returned trimmed as given.
        /// </summary>
        private static string FormatPolarity(object polRaw)
        {
            if (polRaw == null) return "-";
            string p = Convert.ToString(polRaw).Trim();
            if (string.IsNullOrEmpty(p) || p.Equals("null", StringComparison.OrdinalIgnoreCase)) return "-";
            if (p == "R+") return "R+ (European / Reverse)";
            if (p == "L+") return "L+ (Direct)";
            return p;
        }

        /// <summary>
        /// Maps an axle value to a localized label by case-insensitive substring match on English
        /// or Cyrillic stems, checked in the order front, rear, universal. A text containing both
        /// "Front" and "Rear" therefore becomes the front label. Null, blank or "-" give "", and
        /// unrecognized text is returned trimmed.
        /// </summary>
        private static string FormatAxleTitle(object raw)
        {
            if (raw == null) return "";
            string s = Convert.ToString(raw).Trim();
            if (string.IsNullOrEmpty(s) || s == "-") return "";
            if (s.IndexOf("Front", StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf("Передн", StringComparison.OrdinalIgnoreCase) >= 0)
                return I18n.Translate("axle_front");
            if (s.IndexOf("Rear", StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf("Задн", StringComparison.OrdinalIgnoreCase) >= 0)
                return I18n.Translate("axle_rear");
            if (s.IndexOf("Universal", StringComparison.OrdinalIgnoreCase) >= 0 || s.IndexOf("Універсальн", StringComparison.OrdinalIgnoreCase) >= 0)
                return I18n.Translate("axle_universal");
            return s;
        }

        /// <summary>
        /// Resolve direct mount image URL from fitment payload.
        /// Supports:
        /// 1) API value fitment.mount_image_url
        /// 2) Server URLs under assets/wipers/ when file name can be resolved from mount_type
        /// </summary>
        private string ResolveMountImageUrl(object fitmentObj)
        {
            // Any argument that is not a string-keyed dictionary yields null, meaning there is no
            // remote image.
            if (fitmentObj is Dictionary<string, object> fd)
            {
                // First priority: explicit URL from API.
                if (fd.ContainsKey("mount_image_url") && fd["mount_image_url"] != null)
                {
                    string explicitUrl = Convert.ToString(fd["mount_image_url"]).Trim();
                    // A literal "null" string is ignored like a missing value, so resolution falls
                    // through to the mount_type mapping.
                    if (!string.IsNullOrEmpty(explicitUrl) && !explicitUrl.Equals("null", StringComparison.OrdinalIgnoreCase))
                    {
                        return explicitUrl;
                    }
                }

                // Second priority: build URL from mount_type if we know image filename.
                if (fd.ContainsKey("mount_type") && fd["mount_type"] != null)
                {
                    string mountType = Convert.ToString(fd["mount_type"]).Trim();
                    string filename = ResolveMountImageFilename(mountType);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        // Trailing slashes are trimmed from BaseUrl to avoid "//", and
                        // EscapeDataString encodes spaces in the filename. For example, "Hook
                        // 9x3.jpg" becomes ".../assets/wipers/Hook%209x3.jpg".
                        string baseUrl = _settings.BaseUrl.TrimEnd('/');
                        return baseUrl + "/assets/wipers/" + Uri.EscapeDataString(filename);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the image filename for a mount type. It tries a case-insensitive exact lookup
        /// first, because the map uses OrdinalIgnoreCase, and then a soft match. Null or empty
        /// input returns null.
        /// </summary>
        private static string ResolveMountImageFilename(string mountType)
        {
            if (string.IsNullOrEmpty(mountType)) return null;
            var map = GetMountFilenameMap();

            string found;
            if (map.TryGetValue(mountType, out found))
            {
                return found;
            }

            // Soft match: strip spaces and punctuation (including unicode quotes) and lower case.
            string key = Regex.Replace(mountType, @"[^a-zA-Z0-9]", "").ToLowerInvariant();
            // If several keys normalize to the same string, the first one met in enumeration wins.
            foreach (var kv in map)
            {
                string k = Regex.Replace(kv.Key, @"[^a-zA-Z0-9]", "").ToLowerInvariant();
                if (key == k) return kv.Value;
            }
            return null;
        }

        /// <summary>
        /// The map is rebuilt on every call. Several mount types share one picture, for example
        /// "Push Button T27" with the 19mm image, "Side Pin Jet" with the 22mm image, and both
        /// "Special" entries with claw.png.
        /// </summary>
        private static Dictionary<string, string> GetMountFilenameMap()
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            map["AeroClip"] = "Aero_clip_big.png";
            map["Bayonet Arm"] = "AA Bayonet arm.jpg";
            map["Claw"] = "claw.png";
            map["DNTL1.1"] = "DNTL1.1.jpg";
            map["DYTL1.1"] = "DYTL1.1.png";
            map["Hook 9x3"] = "Hook 9x3.jpg";
            map["Hook 9x4"] = "Hook 9x4.png";
            map["Large Hook 12x4"] = "Large Hook 12x4.jpg";
            map["MBTL1.1"] = "MBTL1.1.jpg";
            map["MG (GWB071)"] = "MG (GWB071).png";
            map["Pin 7.1x2.5"] = "Pin 7.1x2.5.png";
            map["Pin Lock"] = "Pin Lock.png";
            map["Pinch Tab"] = "Pinch Tab.png";
            map["Pinch Tab Aquablade"] = "Pinch Tab Aquablade.webp";
            map["Push Button 12mm"] = "Push Button 12mm.jpeg";
            map["Push Button 16mm"] = "Push Button 16mm.jpeg";
            map["Push button 16mm Jet"] = "Push button 16mm Jet.jpg";
            map["Push Button 19mm"] = "Push Button 19mm.jpg";
            map["Push Button Aquablade"] = "Push Button Aquablade.jpg";
            map["Push Button T27"] = "Push Button 19mm.jpg";
            map["Screw 25/8"] = "Screw 25-8.webp";
            map["Screw 27/8"] = "Screw 27-8.jpg";
            map["Short Hook 9x3"] = "Short Hook 9x3.jpeg";
            map["Side Mounting"] = "Side Mounting.png";
            map["Side Pin 17mm"] = "Side Pin 17mm.png";
            map["Side Pin 22mm"] = "Side Pin 22mm.png";
            map["Side Pin Jet"] = "Side Pin 22mm.png";
            map["Special"] = "claw.png";
            map["Special PJ"] = "claw.png";
            map["Top lock"] = "Top lock.png";
            map["VATL5.1"] = "VATL5.1.png";
            map["VATL5.1-Arkana"] = "VATL5.1-Arkana.png";
            return map;
        }

        /// <summary>Best-effort path to bundled PNG/JPG under api/assets/wipers (repo or installed folder).</summary>
        private static string GetLocalMountImageFallbackPath(string mountType)
        {
            // Returns a full path only for a file that exists. The candidates are checked in
            // order: an assets folder beside the executable, an api folder one level up, then an
            // api subfolder. The first hit wins.
            string filename = ResolveMountImageFilename(mountType);
            if (string.IsNullOrEmpty(filename)) return null;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string[] tryPaths =
            {
                Path.Combine(baseDir, "assets", "wipers", filename),
                Path.Combine(baseDir, "..", "api", "assets", "wipers", filename),
                Path.Combine(baseDir, "api", "assets", "wipers", filename),
            };
            foreach (var tryPath in tryPaths)
            {
                // An exception on one candidate path is swallowed and the next candidate is tried.
                try
                {
                    if (File.Exists(tryPath))
                        return Path.GetFullPath(tryPath);
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Local disk wins first (BitmapCacheOption.OnLoad + file URI — avoids stale HTTP cache).
        /// Then HTTP URL if file missing or decode fails.
        /// </summary>
        private Border CreateMountImagePreview(string imageUrl, string localFallbackPath, string title)
        {
            // Returns null when there is neither a URL nor a local path, so the caller adds no
            // frame.
            if (string.IsNullOrEmpty(imageUrl) && string.IsNullOrEmpty(localFallbackPath)) return null;
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
            var container = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#F8FAFC" : "#131D31")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#1E2C44")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(12),
                Margin = new Thickness(0, 10, 0, 0),
                Cursor = Cursors.Hand,
                ToolTip = I18n.Translate("hint_zoom_image"),
            };

            var sp = new StackPanel();
            var img = new Image
            {
                MaxHeight = 160,
                Stretch = Stretch.Uniform,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);

            // decoded decides whether the remote URL is tried and whether any preview is returned
            // at all.
            bool decoded = false;

            // 1) Local file first — always reflects latest bundled image.
            if (!string.IsNullOrEmpty(localFallbackPath) && File.Exists(localFallbackPath))
            {
                try
                {
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // afterwards; Freeze makes the bitmap immutable.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(localFallbackPath, UriKind.Absolute);
                    bmp.EndInit();
                    bmp.Freeze();
                    img.Source = bmp;
                    decoded = true;
                }
                catch { }
            }

            // 2) Remote URL only if local missing or unreadable.
            if (!decoded && !string.IsNullOrEmpty(imageUrl))
            {
                try
                {
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    // RelativeOrAbsolute accepts the URL as given. Any exception from constructing
                    // the Uri or initializing the bitmap is swallowed and leaves decoded false.
                    bmp.UriSource = new Uri(imageUrl, UriKind.RelativeOrAbsolute);
                    bmp.EndInit();
                    img.Source = bmp;
                    decoded = true;
                }
                catch { }
            }

            // The method returns null without building an empty frame when neither source produced
            // a bitmap.
            if (!decoded)
                return null;

            sp.Children.Add(img);

            var hint = new TextBlock
            {
                Text = I18n.Translate("hint_zoom_image"),
                FontSize = 11,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#64748B" : "#94A3B8")),
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 8, 0, 0)
            };
            sp.Children.Add(hint);
            container.Child = sp;

            // Click to zoom
            container.MouseEnter += (s, e) => container.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3B82F6"));
            container.MouseLeave += (s, e) => container.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#1E2C44"));
            // img.Source is read at click time and handed to ShowImageZoom, with the formatted
            // mount type as its title.
            container.MouseLeftButtonUp += (s, e) => ShowImageZoom(img.Source, title);

            return container;
        }

        /// <summary>
        /// Returns a Border whose Child is a StackPanel holding the header. Callers cast card.Child
        /// to StackPanel and append their content below the header, so that child type must stay a
        /// StackPanel.
        /// </summary>
        private Border CreateModernCard(string title, string accentHex)
        {
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
            var card = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#FFFFFF" : "#0E1626")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#1E2A3E")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12),
                Padding = new Thickness(20),
                Margin = new Thickness(0, 0, 0, 16),
            };
            var sp = new StackPanel();
            var header = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 16) };
            // The accent bar is the only element colored by accentHex, and ColorConverter throws
            // if that string is not a valid color.
            var accent = new Border
            {
                Width = 4,
                Height = 18,
                CornerRadius = new CornerRadius(2),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentHex)),
                Margin = new Thickness(0, 0, 10, 0)
            };
            header.Children.Add(accent);
            header.Children.Add(new TextBlock
            {
                Text = title,
                FontWeight = FontWeights.Bold,
                FontSize = 14,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#0F172A" : "#FFFFFF"))
            });
            sp.Children.Add(header);
            card.Child = sp;
            return card;
        }

        /// <summary>
        /// Builds a label/value row with a fixed 180-unit label column; highlight makes the value
        /// bold and sky blue instead of the plain text color.
        /// </summary>
        private Grid CreateSpecRow(string label, string val, bool highlight)
        {
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
            var row = new Grid { Margin = new Thickness(0, 7, 0, 7) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(180) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var lblBlock = new TextBlock
            {
                Text = label,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#64748B" : "#94A3B8")),
                FontSize = 13,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(lblBlock, 0);

            var valBlock = new TextBlock
            {
                Text = val,
                Foreground = highlight
                    ? new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#0284C7" : "#38BDF8"))
                    : new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#0F172A" : "#FFFFFF")),
                FontWeight = highlight ? FontWeights.Bold : FontWeights.Normal,
                FontSize = 14,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(valBlock, 1);

            row.Children.Add(lblBlock);
            row.Children.Add(valBlock);
            return row;
        }

        /// <summary>
        /// The outer badge colors depend only on the theme. The four color arguments affect only
        /// the tag pill, and the theme picks either the light pair or the dark pair.
        /// </summary>
        private Border CreateBadgeRow(string text, string tag, string lightBg, string lightFg, string darkBg, string darkFg)
        {
            bool isLight = AppStyles.ResolveIsLight(_settings.Theme);
            var badgeBorder = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#F8FAFC" : "#131D31")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#E2E8F0" : "#1E2C44")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(16, 11, 16, 11),
                Margin = new Thickness(0, 4, 0, 4)
            };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var sizeBlock = new TextBlock
            {
                Text = text,
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? "#0F172A" : "#FFFFFF")),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(sizeBlock, 0);
            grid.Children.Add(sizeBlock);

            // With a null or empty tag no pill is added, and the text alone fills the star column.
            if (!string.IsNullOrEmpty(tag))
            {
                var tagBorder = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? lightBg : darkBg)),
                    CornerRadius = new CornerRadius(6),
                    Padding = new Thickness(12, 4, 12, 4)
                };
                tagBorder.Child = new TextBlock
                {
                    Text = tag,
                    FontSize = 11,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isLight ? lightFg : darkFg))
                };
                Grid.SetColumn(tagBorder, 1);
                grid.Children.Add(tagBorder);
            }

            badgeBorder.Child = grid;
            return badgeBorder;
        }
    }
}
