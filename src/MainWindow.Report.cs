/*
 * Turns the currently loaded fitment details into two outputs: a plain-text report placed on the
 * clipboard, and a styled WPF visual sent to a printer. CopyReportToClipboard and
 * BuildPrintableVisual both read the shared _currentDetails dictionary, _currentCarSummary and
 * _activeCategory, and branch the same way: tires, moto_tires, wipers, and anything else treated
 * as battery data. The details are nested string-keyed dictionaries holding ArrayList lists, read
 * through direct key lookups and casts. PrintReport asks for a printer, builds the visual at the
 * printable width and prints it. ShowToast announces success of either action in _tbToast, and
 * three static helpers build the bordered label/value tables used in print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds the report line by line in a StringBuilder. The title, the "Vehicle:" line and
        /// the closing API line (the base URL from _settings) are fixed English; only section
        /// headings and labels go through I18n.Translate. Nothing happens while no details are
        /// loaded.
        /// </summary>
        private void CopyReportToClipboard()
        {
            if (_currentDetails == null) return;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("📋 FITMENT API REFERENCE REPORT");
            sb.AppendLine("Vehicle: " + _currentCarSummary);
            sb.AppendLine("----------------------------------------");

            // Any _activeCategory other than tires, moto_tires or wipers, including null, falls
            // through to the battery branch at the end.
            if (_activeCategory == "tires")
            {
                if (_currentDetails.ContainsKey("wheel_specs"))
                {
                    // Inner keys are read with the indexer and direct casts, so a present section
                    // must hold every listed key with that type. A missing key throws
                    // KeyNotFoundException, and only the clipboard call further down sits inside a
                    // try.
                    var specs = (Dictionary<string, object>)_currentDetails["wheel_specs"];
                    sb.AppendLine(I18n.Translate("card_wheel_specs") + ":");
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("spec_drilling"), FormatVal(specs["drilling"], null)));
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("spec_dia"), FormatVal(specs["dia"], "mm")));
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("spec_bolt"), FormatVal(specs["bolt_size"], null)));
                }
                if (_currentDetails.ContainsKey("tires"))
                {
                    var tires = (Dictionary<string, object>)_currentDetails["tires"];
                    if (tires.ContainsKey("factory"))
                    {
                        // The leading "\n" leaves a blank line between sections. The first heading
                        // of each branch has none, so the text starts right under the separator.
                        sb.AppendLine("\n" + I18n.Translate("card_factory_tires") + ":");
                        foreach (Dictionary<string, object> item in (ArrayList)tires["factory"])
                        {
                            string axle = FormatAxleTitle(item["axle_title"]);
                            // The axle title is added in parentheses only when it is neither empty
                            // nor "-". An axle of "-" therefore gives just "• " plus the size.
                            sb.AppendLine("• " + FormatVal(item["size"], null) + (string.IsNullOrEmpty(axle) || axle == "-" ? "" : " (" + axle + ")"));
                        }
                    }
                    if (tires.ContainsKey("tuning"))
                    {
                        // This heading is written even when the tuning list is empty. The printed
                        // version skips empty tuning lists.
                        sb.AppendLine("\n" + I18n.Translate("card_tuning_tires") + ":");
                        foreach (Dictionary<string, object> item in (ArrayList)tires["tuning"])
                        {
                            sb.AppendLine("• " + FormatVal(item["size"], null));
                        }
                    }
                }
                if (_currentDetails.ContainsKey("wheels"))
                {
                    var wheels = (Dictionary<string, object>)_currentDetails["wheels"];
                    if (wheels.ContainsKey("factory"))
                    {
                        sb.AppendLine("\n" + I18n.Translate("card_wheels") + ":");
                        foreach (Dictionary<string, object> item in (ArrayList)wheels["factory"])
                        {
                            // Every factory wheel size gets the translated stock badge in
                            // parentheses. There is no per-item axle or label here.
                            sb.AppendLine("• " + FormatVal(item["size"], null) + " (" + I18n.Translate("badge_stock") + ")");
                        }
                    }
                }
            }
            else if (_activeCategory == "moto_tires")
            {
                if (_currentDetails.ContainsKey("tires"))
                {
                    // The "as" cast makes a non-dictionary "tires" value skip the motorcycle
                    // section silently. The car tire branch uses a direct cast instead, which
                    // would throw.
                    var motoTires = _currentDetails["tires"] as Dictionary<string, object>;
                    if (motoTires != null)
                    {
                        if (motoTires.ContainsKey("front"))
                        {
                            sb.AppendLine(I18n.Translate("card_moto_front_tires") + ":");
                            foreach (Dictionary<string, object> item in (ArrayList)motoTires["front"])
                            {
                                // size_system is optional. When it is absent, or formats to an
                                // empty string, no parentheses are added. The rear loop repeats
                                // this logic with only the key and the heading changed.
                                string sys = item.ContainsKey("size_system") ? FormatMotoSizeSystem(item["size_system"]) : "";
                                sb.AppendLine("• " + FormatMotoTireDisplay(item) + (string.IsNullOrEmpty(sys) ? "" : " (" + sys + ")"));
                            }
                        }
                        if (motoTires.ContainsKey("rear"))
                        {
                            sb.AppendLine("\n" + I18n.Translate("card_moto_rear_tires") + ":");
                            foreach (Dictionary<string, object> item in (ArrayList)motoTires["rear"])
                            {
                                string sys = item.ContainsKey("size_system") ? FormatMotoSizeSystem(item["size_system"]) : "";
                                sb.AppendLine("• " + FormatMotoTireDisplay(item) + (string.IsNullOrEmpty(sys) ? "" : " (" + sys + ")"));
                            }
                        }
                    }
                }
            }
            else if (_activeCategory == "wipers")
            {
                if (_currentDetails.ContainsKey("fitment"))
                {
                    var fit = (Dictionary<string, object>)_currentDetails["fitment"];
                    sb.AppendLine(I18n.Translate("card_wiper_lens") + ":");
                    // The three lengths are formatted with the "mm" unit; the mount type gets no
                    // unit.
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("wiper_driver"), FormatVal(fit["driver_length"], "mm")));
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("wiper_passenger"), FormatVal(fit["passenger_length"], "mm")));
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("wiper_rear"), FormatVal(fit["rear_length"], "mm")));
                    sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("card_wiper_mount"), FormatVal(fit["mount_type"], null)));
                }
            }
            else
            {
                if (_currentDetails.ContainsKey("battery"))
                {
                    var bat = (Dictionary<string, object>)_currentDetails["battery"];
                    if (bat.ContainsKey("specs"))
                    {
                        var specs = (Dictionary<string, object>)bat["specs"];
                        sb.AppendLine(I18n.Translate("card_battery_specs") + ":");
                        // Capacity is formatted together with its separate "unit" value. Both keys
                        // must exist inside specs.
                        sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("battery_capacity"), FormatBatteryCapacity(specs["capacity"], specs["unit"])));
                        sb.AppendLine(string.Format("• {0} {1}", I18n.Translate("battery_polarity"), FormatPolarity(specs["polarity"])));
                    }
                    if (bat.ContainsKey("sizes"))
                    {
                        sb.AppendLine(I18n.Translate("card_battery_sizes") + ":");
                        foreach (Dictionary<string, object> item in (ArrayList)bat["sizes"])
                        {
                            // Convert.ToBoolean returns false for a null is_main, so such a size
                            // is listed as optional. It also accepts bools and "true"/"false"
                            // strings. These rows use "  - " instead of bullets, and no blank line
                            // comes before this heading.
                            sb.AppendLine(string.Format("  - {0} ({1})", FormatVal(item["size"], "mm"), Convert.ToBoolean(item["is_main"]) ? I18n.Translate("size_main") : I18n.Translate("size_optional")));
                        }
                    }
                }
            }

            sb.AppendLine("----------------------------------------");
            sb.AppendLine("Fitment API: " + _settings.BaseUrl);

            try
            {
                // Clipboard.SetText can throw, for example while another process holds the
                // clipboard. The toast appears only after a successful copy; a failure shows a
                // message box with the exception text instead.
                Clipboard.SetText(sb.ToString());
                ShowToast(I18n.Translate("msg_copied"));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Clipboard error: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the text directly, so it must run on the thread that owns _tbToast; both callers
        /// here run from UI actions.
        /// </summary>
        private void ShowToast(string msg)
        {
            _tbToast.Text = msg;
            // Each call starts its own timer, which ticks on the dispatcher thread and can
            // therefore set _tbToast directly. The handler stops it after the first tick, so it
            // clears the text once, 3 seconds later. The previous toast's timer is stopped first,
            // so it cannot clear this newer toast early.
            if (_toastTimer != null) _toastTimer.Stop();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            _toastTimer = timer;
            // The handler captures the local timer rather than _toastTimer. It therefore stops its
            // own instance even after a later call has replaced the field.
            timer.Tick += (s, e) =>
            {
                _tbToast.Text = "";
                timer.Stop();
            };
            timer.Start();
        }

        /// <summary>
        /// Prints the same content as the clipboard report, but as a laid-out visual. Nothing
        /// happens while no details are loaded.
        /// </summary>
        private void PrintReport()
        {
            if (_currentDetails == null) return;
            try
            {
                PrintDialog pd = new PrintDialog();
                // ShowDialog returns bool?, so "== true" treats both cancel (false) and null as
                // "do not print". Nothing is built in that case.
                if (pd.ShowDialog() == true)
                {
                    // The chosen printer's printable width is passed in. BuildPrintableVisual
                    // clamps it, so the visual is sized before PrintVisual renders it.
                    FrameworkElement printVisual = BuildPrintableVisual(pd.PrintableAreaWidth);
                    // The description argument names the print job after the vehicle summary.
                    pd.PrintVisual(printVisual, "Fitment Desk — " + _currentCarSummary);
                    ShowToast(I18n.Translate("msg_printed"));
                }
            }
            catch (Exception ex)
            {
                // Failures in the dialog, the visual building or printing all go to the exception
                // dialog tagged "PrintReport". No toast is shown then.
                DebugWindow.ShowExceptionDialog("PrintReport", ex);
            }
        }

        /// <summary>
        /// Builds a standalone element tree from top to bottom: a branding and date header, a blue
        /// rule, the vehicle box, category sections made of tables, and a footer. It returns the
        /// tree already measured and arranged.
        /// </summary>
        private FrameworkElement BuildPrintableVisual(double pageWidth)
        {
            // Clamps the width to the 700–900 range: a 600-wide printable area gives 700, 816
            // stays 816, and 1100 gives 900. The 36-unit padding then leaves content 72 narrower.
            double visWidth = Math.Max(700, Math.Min(900, pageWidth));
            Border pageContainer = new Border { Width = visWidth, Background = Brushes.White, Padding = new Thickness(36), SnapsToDevicePixels = true, UseLayoutRounding = true };
            // TextOptions are inherited, so setting them on the container applies display-mode
            // ClearType text to every TextBlock inside.
            TextOptions.SetTextFormattingMode(pageContainer, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(pageContainer, TextRenderingMode.ClearType);

            StackPanel mainStack = new StackPanel();

            // The star column holds the branding and takes the spare width. The auto column keeps
            // the date and URL at their natural width on the right.
            Grid header = new Grid { Margin = new Thickness(0, 0, 0, 16) };
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel appBranding = new StackPanel();
            TextBlock appTitle = new TextBlock { Text = "Fitment Desk", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E3A8A")) };
            TextBlock appSubtitle = new TextBlock { Text = I18n.Translate("app_subtitle"), FontSize = 11, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#64748B")), Margin = new Thickness(0, 2, 0, 0) };
            appBranding.Children.Add(appTitle);
            appBranding.Children.Add(appSubtitle);
            header.Children.Add(appBranding);

            StackPanel meta = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right };
            // Shows the local time when the visual is built, as day.month.year with 24-hour hours
            // and minutes.
            meta.Children.Add(new TextBlock { Text = DateTime.Now.ToString("dd.MM.yyyy HH:mm"), FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#334155")), TextAlignment = TextAlignment.Right });
            meta.Children.Add(new TextBlock { Text = I18n.GetWebsiteUrl(I18n.CurrentLanguage, null), FontSize = 11, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2563EB")), TextAlignment = TextAlignment.Right });
            Grid.SetColumn(meta, 1);
            header.Children.Add(meta);

            mainStack.Children.Add(header);
            // A 2-unit-high blue bar acts as the rule under the header.
            mainStack.Children.Add(new Border { Height = 2, Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2563EB")), Margin = new Thickness(0, 0, 0, 18) });

            Border vehicleBox = new Border { Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F1F5F9")), BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CBD5E1")), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(16, 12, 16, 12), Margin = new Thickness(0, 0, 0, 20) };
            // Motorcycle reports get the motorcycle emoji followed by U+FE0F, which requests emoji
            // presentation; every other category gets the car emoji.
            vehicleBox.Child = new TextBlock { Text = (_activeCategory == "moto_tires" ? "🏍\uFE0F " : "🚗 ") + _currentCarSummary, FontSize = 16, FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F172A")) };
            mainStack.Children.Add(vehicleBox);

            // Same branch selection and data access as the clipboard report. Each section is a
            // heading from CreatePrintSectionHeader plus a table from CreatePrintGrid filled by
            // AddPrintRow.
            if (_activeCategory == "tires")
            {
                if (_currentDetails.ContainsKey("wheel_specs"))
                {
                    var specs = (Dictionary<string, object>)_currentDetails["wheel_specs"];
                    mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_wheel_specs")));
                    Border specsTable = CreatePrintGrid();
                    AddPrintRow(specsTable, I18n.Translate("spec_drilling"), FormatVal(specs["drilling"], null));
                    AddPrintRow(specsTable, I18n.Translate("spec_dia"), FormatVal(specs["dia"], "mm"));
                    AddPrintRow(specsTable, I18n.Translate("spec_bolt"), FormatVal(specs["bolt_size"], null));
                    mainStack.Children.Add(specsTable);
                }
                if (_currentDetails.ContainsKey("tires"))
                {
                    var tires = (Dictionary<string, object>)_currentDetails["tires"];
                    if (tires.ContainsKey("factory"))
                    {
                        mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_factory_tires")));
                        Border factoryTable = CreatePrintGrid();
                        foreach (Dictionary<string, object> item in (ArrayList)tires["factory"])
                        {
                            // The formatted axle title becomes the row label as is, even when
                            // empty or "-". The clipboard text drops those values instead.
                            AddPrintRow(factoryTable, FormatAxleTitle(item["axle_title"]), FormatVal(item["size"], null));
                        }
                        mainStack.Children.Add(factoryTable);
                    }
                    if (tires.ContainsKey("tuning"))
                    {
                        ArrayList tuningList = (ArrayList)tires["tuning"];
                        // A null or empty tuning list omits the whole section, so no heading
                        // appears without a table.
                        if (tuningList != null && tuningList.Count > 0)
                        {
                            mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_tuning_tires")));
                            Border tuningTable = CreatePrintGrid();
                            foreach (Dictionary<string, object> item in tuningList)
                            {
                                AddPrintRow(tuningTable, I18n.Translate("badge_tuning"), FormatVal(item["size"], null));
                            }
                            mainStack.Children.Add(tuningTable);
                        }
                    }
                }
                if (_currentDetails.ContainsKey("wheels"))
                {
                    var wheels = (Dictionary<string, object>)_currentDetails["wheels"];
                    if (wheels.ContainsKey("factory"))
                    {
                        mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_wheels")));
                        Border wheelsTable = CreatePrintGrid();
                        foreach (Dictionary<string, object> item in (ArrayList)wheels["factory"])
                        {
                            AddPrintRow(wheelsTable, I18n.Translate("badge_stock"), FormatVal(item["size"], null));
                        }
                        mainStack.Children.Add(wheelsTable);
                    }
                }
            }
            else if (_activeCategory == "moto_tires")
            {
                if (_currentDetails.ContainsKey("tires"))
                {
                    var motoTires = _currentDetails["tires"] as Dictionary<string, object>;
                    if (motoTires != null)
                    {
                        if (motoTires.ContainsKey("front"))
                        {
                            // The "as" cast plus the count check skip the front section when the
                            // value is not an ArrayList or is empty. The rear section below does
                            // the same.
                            ArrayList frontList = motoTires["front"] as ArrayList;
                            if (frontList != null && frontList.Count > 0)
                            {
                                mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_moto_front_tires")));
                                Border frontTable = CreatePrintGrid();
                                foreach (Dictionary<string, object> item in frontList)
                                {
                                    string sys = item.ContainsKey("size_system") ? FormatMotoSizeSystem(item["size_system"]) : "";
                                    // The label is the formatted size system when there is one,
                                    // otherwise the translated word for the front axle.
                                    AddPrintRow(frontTable, string.IsNullOrEmpty(sys) ? I18n.Translate("axle_front") : sys, FormatMotoTireDisplay(item));
                                }
                                mainStack.Children.Add(frontTable);
                            }
                        }
                        if (motoTires.ContainsKey("rear"))
                        {
                            ArrayList rearList = motoTires["rear"] as ArrayList;
                            if (rearList != null && rearList.Count > 0)
                            {
                                mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_moto_rear_tires")));
                                Border rearTable = CreatePrintGrid();
                                foreach (Dictionary<string, object> item in rearList)
                                {
                                    string sys = item.ContainsKey("size_system") ? FormatMotoSizeSystem(item["size_system"]) : "";
                                    AddPrintRow(rearTable, string.IsNullOrEmpty(sys) ? I18n.Translate("axle_rear") : sys, FormatMotoTireDisplay(item));
                                }
                                mainStack.Children.Add(rearTable);
                            }
                        }
                    }
                }
            }
            else if (_activeCategory == "wipers")
            {
                if (_currentDetails.ContainsKey("fitment"))
                {
                    var fit = (Dictionary<string, object>)_currentDetails["fitment"];
                    mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_wiper_lens")));
                    Border wiperTable = CreatePrintGrid();
                    AddPrintRow(wiperTable, I18n.Translate("wiper_driver"), FormatVal(fit["driver_length"], "mm"));
                    AddPrintRow(wiperTable, I18n.Translate("wiper_passenger"), FormatVal(fit["passenger_length"], "mm"));
                    AddPrintRow(wiperTable, I18n.Translate("wiper_rear"), FormatVal(fit["rear_length"], "mm"));
                    AddPrintRow(wiperTable, I18n.Translate("card_wiper_mount"), FormatVal(fit["mount_type"], null));
                    mainStack.Children.Add(wiperTable);
                }
            }
            else
            {
                if (_currentDetails.ContainsKey("battery"))
                {
                    var bat = (Dictionary<string, object>)_currentDetails["battery"];
                    if (bat.ContainsKey("specs"))
                    {
                        var specs = (Dictionary<string, object>)bat["specs"];
                        mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_battery_specs")));
                        Border batTable = CreatePrintGrid();
                        AddPrintRow(batTable, I18n.Translate("battery_capacity"), FormatBatteryCapacity(specs["capacity"], specs["unit"]));
                        AddPrintRow(batTable, I18n.Translate("battery_polarity"), FormatPolarity(specs["polarity"]));
                        mainStack.Children.Add(batTable);
                    }
                    if (bat.ContainsKey("sizes"))
                    {
                        mainStack.Children.Add(CreatePrintSectionHeader(I18n.Translate("card_battery_sizes")));
                        Border sizesTable = CreatePrintGrid();
                        foreach (Dictionary<string, object> item in (ArrayList)bat["sizes"])
                        {
                            // Same Convert.ToBoolean rule as the clipboard report: a null is_main
                            // gives the optional label.
                            string typeLabel = Convert.ToBoolean(item["is_main"]) ? I18n.Translate("size_main") : I18n.Translate("size_optional");
                            AddPrintRow(sizesTable, typeLabel, FormatVal(item["size"], "mm"));
                        }
                        mainStack.Children.Add(sizesTable);
                    }
                }
            }

            Border footer = new Border { BorderThickness = new Thickness(0, 1, 0, 0), BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E2E8F0")), Margin = new Thickness(0, 24, 0, 0), Padding = new Thickness(0, 12, 0, 0) };
            // The footer repeats the app name, subtitle and website URL in small grey centred
            // text, above a thin top border.
            TextBlock footerLegal = new TextBlock { Text = string.Format("Fitment Desk • {0} • {1}", I18n.Translate("app_subtitle"), I18n.GetWebsiteUrl(I18n.CurrentLanguage, null)), FontSize = 10, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#94A3B8")), TextAlignment = TextAlignment.Center };
            footer.Child = footerLegal;
            mainStack.Children.Add(footer);

            pageContainer.Child = mainStack;
            // The tree is not attached to any window, so WPF never lays it out on its own.
            // Measuring at the fixed width with unlimited height lets the stack take its natural
            // height. Arranging at DesiredSize then gives it the bounds that PrintVisual renders.
            // Without these steps the element would have no size.
            pageContainer.Measure(new Size(visWidth, double.PositiveInfinity));
            pageContainer.Arrange(new Rect(new Point(0, 0), pageContainer.DesiredSize));
            // Forces any layout work still pending before the visual is handed to the printer.
            pageContainer.UpdateLayout();
            return pageContainer;
        }

        /// <summary>
        /// The heading has 12 units of space above and only 6 below, so it sits closer to the table
        /// it introduces.
        /// </summary>
        private static TextBlock CreatePrintSectionHeader(string title)
        {
            return new TextBlock { Text = title, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E293B")), Margin = new Thickness(0, 12, 0, 6) };
        }

        /// <summary>
        /// Returns a Border wrapping an empty StackPanel. AddPrintRow depends on exactly this
        /// structure to find where rows go.
        /// </summary>
        private static Border CreatePrintGrid()
        {
            Border border = new Border { BorderThickness = new Thickness(1), BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CBD5E1")), CornerRadius = new CornerRadius(6), ClipToBounds = true, Margin = new Thickness(0, 4, 0, 14) };
            StackPanel panel = new StackPanel();
            border.Child = panel;
            return border;
        }

        private static void AddPrintRow(Border tableBorder, string label, string val)
        {
            // A border whose child is not a StackPanel is ignored without error, so only tables
            // from CreatePrintGrid receive rows.
            StackPanel panel = tableBorder.Child as StackPanel;
            if (panel == null) return;
            Border row = new Border { BorderThickness = new Thickness(0, 0, 0, panel.Children.Count > 0 ? 1 : 0), BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E2E8F0")) };
            Grid grid = new Grid();
            // The label column is fixed at 220 units and the value column takes the rest. At a
            // 900-wide page: 900 − 72 padding = 828, minus 2 for the table border = 826, minus 220
            // leaves 606 for values.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The label cell's 1-unit right border draws the divider between label and value.
            Border labelCell = new Border { Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F8FAFC")), BorderThickness = new Thickness(0, 0, 1, 0), BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E2E8F0")), Padding = new Thickness(12, 7, 12, 7) };
            labelCell.Child = new TextBlock { Text = label, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#475569")), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(labelCell, 0);
            grid.Children.Add(labelCell);

            Border valCell = new Border { Background = Brushes.White, Padding = new Thickness(12, 7, 12, 7) };
            valCell.Child = new TextBlock { Text = val, FontSize = 12, FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F172A")), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(valCell, 1);
            grid.Children.Add(valCell);

            row.Child = grid;
            // Each new row is added with no bottom border, and the row before it gets a 1-unit
            // bottom border. Dividers thus appear only between rows, and the last row never
            // doubles the table's outer border. Trace: first row, nothing before it; second row,
            // the first gains a divider; third row, the second gains one.
            if (panel.Children.Count > 0)
            {
                // The panel only ever holds rows created here, so the last child is a Border. The
                // null check simply skips anything else.
                Border prevRow = panel.Children[panel.Children.Count - 1] as Border;
                if (prevRow != null) prevRow.BorderThickness = new Thickness(0, 0, 0, 1);
            }
            row.BorderThickness = new Thickness(0);
            panel.Children.Add(row);
        }
    }
}
