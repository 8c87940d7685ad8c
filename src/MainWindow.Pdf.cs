/*
 * Exports the current fitment report to a PDF and holds the window's startup, icon, link and
 * settings-panel handlers. SaveReportToPdf asks for a target file, writes the page from
 * GenerateReportHtml into a fresh temp folder, and runs a headless browser found by
 * FindEdgeOrChromePath to print that page to PDF. If no file appears, TryNativePrintToPdf sends a
 * printable visual to the Windows print-to-PDF queue instead. Both routes read the shared
 * _currentDetails, _currentCarSummary and _activeCategory fields, so a report must be loaded
 * before export. Main attaches three global exception handlers before it creates and runs the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Script.Serialization;
using System.Printing;
using System.Runtime.InteropServices;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs synchronously on the calling thread, so the browser wait and the polling loop below
        /// can hold it for about 18 seconds in the worst case (a 15 s wait plus 20 × 150 ms).
        /// Success is judged only by a non-empty file at the chosen path, never by an exit code.
        /// The user sees either the open-it prompt or the warning, unless an exception reaches the
        /// catch at the end.
        /// </summary>
        private void SaveReportToPdf()
        {
            // With no report loaded there is nothing to render, and GenerateReportHtml reads
            // _currentDetails without its own null check.
            if (_currentDetails == null) return;
            try
            {
                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "PDF Document (*.pdf)|*.pdf";
                // The suggested name comes from the car summary. For example, "X / Y" becomes
                // Fitment_X___Y.pdf, as traced in SanitizeFileName.
                sfd.FileName = "Fitment_" + SanitizeFileName(_currentCarSummary) + ".pdf";
                // ShowDialog returns a nullable bool, so both cancel and close end the export
                // before anything is written.
                if (sfd.ShowDialog() != true) return;
                
                string targetPdfPath = sfd.FileName;
                // The dialog has confirmed the overwrite; the old file goes first so that it can't
                // pass the checks below as the new export.
                System.IO.File.Delete(targetPdfPath);
                Logger.Log("Starting PDF export to: " + targetPdfPath);

                // 1. Готуємо тимчасову папку
                string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fitment_pdf_" + Guid.NewGuid().ToString("N"));
                // The GUID in the folder name keeps repeated exports from sharing files. The whole
                // folder, including the browser profile, is removed after either route finishes.
                System.IO.Directory.CreateDirectory(tempDir);
                string tempHtmlPath = System.IO.Path.Combine(tempDir, "report.html");

                // 2. Готуємо HTML контент звіту та зберігаємо його
                string htmlContent = GenerateReportHtml();
                // The page is written as UTF-8 to match the meta charset in its head, so
                // translated labels and the banner emoji render as intended.
                System.IO.File.WriteAllText(tempHtmlPath, htmlContent, Encoding.UTF8);
                
                // 3. Шукаємо headless-браузер (Edge або Chrome) для автоматичної генерації PDF
                string browserPath = FindEdgeOrChromePath();
                bool success = false;
                
                // A null path means no browser was found, so control goes straight to the
                // print-queue fallback.
                if (!string.IsNullOrEmpty(browserPath))
                {
                    // Перетворюємо шлях у формат URL (file:///C:/...)
                    string fileUrl = "file:///" + tempHtmlPath.Replace("\\", "/");
                    
                    // Пишемо headless browse команду для збереження PDF
                    string userDataDir = System.IO.Path.Combine(tempDir, "edge_profile");
                    // The browser gets its own profile directory inside the temp folder, so that
                    // profile is deleted together with the folder afterwards.
                    System.IO.Directory.CreateDirectory(userDataDir);
                    
                    string args = string.Format("--headless=new --disable-gpu --no-pdf-header-footer --user-data-dir=\"{0}\" --print-to-pdf=\"{1}\" \"{2}\"", 
                        userDataDir, targetPdfPath, fileUrl);
                    
                    Logger.Log(string.Format("Launching PDF generator: {0} {1}", browserPath, args));
                    
                    // UseShellExecute must be false so the executable runs directly with these
                    // arguments; CreateNoWindow suppresses a console window.
                    var psi = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = browserPath,
                        Arguments = args,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    };
                    
                    // Disposing the Process object only releases its handle and does not stop a
                    // browser that is still running after the wait.
                    using (var p = System.Diagnostics.Process.Start(psi))
                    {
                        // Чекаємо завершення процесу (до 15 секунд)
                        // A browser still running has no exit code yet; the file check below
                        // decides the outcome either way.
                        if (p.WaitForExit(15000))
                            Logger.Log("PDF generator exited with code: " + p.ExitCode);
                    }
                    
                    // Перевіряємо, чи створився файл PDF
                    for (int i = 0; i < 20; i++)
                    {
                        // The file can appear after the process exits or after the wait expires,
                        // so it is polled 20 times, 150 ms apart (about 3 s in all). A zero-length
                        // file counts as not yet written.
                        if (System.IO.File.Exists(targetPdfPath) && new System.IO.FileInfo(targetPdfPath).Length > 0)
                        {
                            success = true;
                            break;
                        }
                        System.Threading.Thread.Sleep(150);
                    }
                }
                
                // This branch is reached when no browser was found, when the browser failed, or
                // when the file did not appear in time.
                if (!success)
                {
                    // Якщо браузер не знайдено або він не зміг створити PDF,
                    // спробуємо віртуальний принтер (Microsoft Print to PDF)
                    Logger.Log("Headless browser PDF generation did not create file. Attempting native Print to PDF fallback...");
                    // The fallback returns true as soon as the print job is handed over, so the
                    // file check further down still decides the result.
                    success = TryNativePrintToPdf(targetPdfPath);
                }
                
                try
                {
                    // A cleanup failure, such as a file still held open by the browser, is ignored
                    // so it cannot turn a finished export into an error.
                    System.IO.Directory.Delete(tempDir, true);
                }
                catch { }
                
                // Both conditions must hold, because the print fallback can report success before
                // any file exists at targetPdfPath.
                if (success && System.IO.File.Exists(targetPdfPath))
                {
                    Logger.Log("PDF successfully generated: " + targetPdfPath);
                    // The toast is non-blocking; the following question box is modal and decides
                    // whether the file is opened.
                    ShowToast(I18n.Translate("msg_pdf_saved"));
                    var ask = System.Windows.MessageBox.Show(I18n.Translate("msg_pdf_saved_open"), "Fitment Desk",
                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information);
                    if (ask == System.Windows.MessageBoxResult.Yes)
                    {
                        // With UseShellExecute the PDF opens in whatever viewer the system has
                        // registered for the file type.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = targetPdfPath,
                            UseShellExecute = true
                        });
                    }
                }
                else
                {
                    Logger.Log("ERROR: PDF generation failed!");
                    // This message points the user to the manual print route using the same
                    // print-to-PDF queue.
                    System.Windows.MessageBox.Show("Не вдалося створити PDF файл автоматично. Скористайтеся кнопкою '🖨️ Друк' та оберіть 'Microsoft Print to PDF'.", 
                        "Fitment Desk", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown above ends here and is both logged and shown in the debug
                // dialog. This includes exceptions from the file delete, the HTML builder's casts
                // or the process start.
                Logger.LogException("SaveReportToPdf", ex);
                DebugWindow.ShowExceptionDialog("SaveReportToPdf", ex);
            }
        }

        /// <summary>
        /// Returns false when the print-to-PDF queue is not installed or printing throws, and true
        /// once PrintVisual returns. Where the output file goes is left to the print queue, and the
        /// caller checks targetPdf afterwards.
        /// </summary>
        private bool TryNativePrintToPdf(string targetPdf)
        {
            try
            {
                // Перевіряємо, чи існує черга друку Microsoft Print to PDF
                System.Printing.LocalPrintServer server = new System.Printing.LocalPrintServer();
                System.Printing.PrintQueue queue = null;
                // GetPrintQueue throws when no queue has that name. The empty catch turns that
                // into a null queue, and so into a false result.
                try { queue = server.GetPrintQueue("Microsoft Print to PDF"); } catch { }
                
                if (queue != null)
                {
                    PrintDialog pd = new PrintDialog();
                    // The queue is set before the visual is built, so PrintableAreaWidth below is
                    // that queue's printable width.
                    pd.PrintQueue = queue;
                    
                    // Готуємо тіло звіту для друку
                    FrameworkElement visualToPrint = BuildPrintableVisual(pd.PrintableAreaWidth);
                    
                    // The job name shown in the print queue includes the car summary.
                    pd.PrintVisual(visualToPrint, "Fitment Desk — " + _currentCarSummary);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("TryNativePrintToPdf", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the first existing path in this fixed order, or null when none exists. Only
        /// these four install locations are checked.
        /// </summary>
        private static string FindEdgeOrChromePath()
        {
            string[] paths = new string[] {
                @"C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe",
                @"C:\Program Files\Microsoft\Edge\Application\msedge.exe",
                @"C:\Program Files\Google\Chrome\Application\chrome.exe",
                @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe"
            };
            foreach (var p in paths)
            {
                if (System.IO.File.Exists(p)) return p;
            }
            return null;
        }

        /// <summary>
        /// Maps each invalid filename character, the bullet, the em dash and both slashes to an
        /// underscore, then turns spaces into underscores and trims underscores from both ends. For
        /// " —Z", the dash becomes _ to give " _Z", the space becomes _ to give "__Z", and trimming
        /// gives "Z". Null or empty input gives "report", but a name made only of such characters
        /// ends up empty.
        /// </summary>
        private static string SanitizeFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return "report";
            char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
            var sb = new StringBuilder();
            foreach (char c in name)
            {
                if (Array.IndexOf(invalidChars, c) < 0 && c != '•' && c != '—' && c != '/' && c != '\\') sb.Append(c);
                else sb.Append('_');
            }
            return sb.ToString().Replace(" ", "_").Trim('_');
        }

        /// <summary>
        /// Builds one self-contained page: inline CSS, a header with title, local time and link, a
        /// banner with the car summary, the sections for _activeCategory, and a footer. Every text
        /// taken from data or translations passes through HtmlEncode. The casts expect the nested
        /// Dictionary&lt;string, object&gt; and ArrayList shape a JSON deserializer produces. A
        /// missing key or a different type throws, and the caller's catch reports it.
        /// </summary>
        private string GenerateReportHtml()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html lang=\"" + I18n.CurrentLanguage + "\">");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta charset=\"utf-8\">");
            sb.AppendLine("<title>Fitment Desk Report - " + System.Net.WebUtility.HtmlEncode(_currentCarSummary) + "</title>");
            sb.AppendLine("<style>");
            sb.AppendLine("body { font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, Helvetica, Arial, sans-serif; margin: 0; padding: 30px; color: #0f172a; background: #ffffff; }");
            sb.AppendLine(".header { display: flex; justify-content: space-between; align-items: center; border-bottom: 2px solid #2563eb; padding-bottom: 14px; margin-bottom: 20px; }");
            sb.AppendLine(".title { font-size: 22px; font-weight: bold; color: #1e3a8a; }");
            sb.AppendLine(".subtitle { font-size: 11px; color: #64748b; margin-top: 2px; }");
            sb.AppendLine(".meta { text-align: right; font-size: 11px; color: #475569; }");
            sb.AppendLine(".meta a { color: #2563eb; text-decoration: none; font-weight: 600; }");
            sb.AppendLine(".car-banner { background: #f8fafc; border: 1px solid #cbd5e1; border-radius: 8px; padding: 12px 16px; font-size: 16px; font-weight: bold; color: #0f172a; margin-bottom: 20px; }");
            sb.AppendLine(".section { margin-bottom: 22px; }");
            sb.AppendLine(".section-title { font-size: 13px; font-weight: bold; color: #1e293b; text-transform: uppercase; letter-spacing: 0.5px; border-bottom: 1px solid #e2e8f0; padding-bottom: 6px; margin-bottom: 10px; }");
            sb.AppendLine("table { width: 100%; border-collapse: collapse; margin-top: 6px; }");
            sb.AppendLine("th, td { border: 1px solid #e2e8f0; padding: 9px 12px; text-align: left; font-size: 13px; }");
            sb.AppendLine("th { background: #f1f5f9; color: #475569; font-weight: 600; width: 40%; }");
            sb.AppendLine("td { color: #0f172a; }");
            sb.AppendLine(".badge { display: inline-block; padding: 2px 8px; border-radius: 4px; font-size: 11px; font-weight: 600; background: #eff6ff; color: #1d4ed8; }");
            sb.AppendLine(".footer { margin-top: 36px; padding-top: 14px; border-top: 1px solid #e2e8f0; text-align: center; font-size: 11px; color: #94a3b8; }");
            // Under print media, which is what the browser's PDF output uses, the 30px screen
            // padding is replaced by 15 mm on every side.
            sb.AppendLine("@media print { body { padding: 15mm; } }");
            sb.AppendLine("</style>");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<div class=\"header\">");
            sb.AppendLine("  <div>");
            sb.AppendLine("    <div class=\"title\">Fitment Desk</div>");
            sb.AppendLine("    <div class=\"subtitle\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("app_subtitle")) + "</div>");
            sb.AppendLine("  </div>");
            sb.AppendLine("  <div class=\"meta\">");
            // Shows local time as day.month.year hours:minutes in a fixed form, whatever the UI
            // language.
            sb.AppendLine("    <div>" + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + "</div>");
            // The link target and its visible text come from two separate GetWebsiteUrl calls, one
            // with context pdf_header and one with null.
            sb.AppendLine("    <div><a href=\"" + System.Net.WebUtility.HtmlEncode(I18n.GetWebsiteUrl(I18n.CurrentLanguage, "pdf_header")) + "\">" + System.Net.WebUtility.HtmlEncode(I18n.GetWebsiteUrl(I18n.CurrentLanguage, null)) + "</a></div>");
            sb.AppendLine("  </div>");
            sb.AppendLine("</div>");
            // The motorcycle category gets its own banner emoji; every other category uses the car
            // one.
            sb.AppendLine("<div class=\"car-banner\">" + (_activeCategory == "moto_tires" ? "🏍️ " : "🚗 ") + System.Net.WebUtility.HtmlEncode(_currentCarSummary) + "</div>");

            // tires, moto_tires and wipers have their own branches. Any other category value falls
            // into the battery branch at the end.
            if (_activeCategory == "tires")
            {
                // Only drilling, dia and bolt_size are read from wheel_specs, and each must be
                // present. dia is the only one shown with a mm unit.
                if (_currentDetails.ContainsKey("wheel_specs"))
                {
                    var spec = (Dictionary<string, object>)_currentDetails["wheel_specs"];
                    sb.AppendLine("<div class=\"section\">");
                    sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_wheel_specs")) + "</div>");
                    sb.AppendLine("  <table>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("spec_drilling")) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatVal(spec["drilling"], null)) + "</b></td></tr>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("spec_dia")) + "</th><td>" + System.Net.WebUtility.HtmlEncode(FormatVal(spec["dia"], "mm")) + "</td></tr>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("spec_bolt")) + "</th><td>" + System.Net.WebUtility.HtmlEncode(FormatVal(spec["bolt_size"], null)) + "</td></tr>");
                    sb.AppendLine("  </table>");
                    sb.AppendLine("</div>");
                }

                if (_currentDetails.ContainsKey("tires"))
                {
                    // The factory list is not checked for emptiness, so an empty list still
                    // produces a titled section with an empty table, unlike the tuning list below.
                    var tires = (Dictionary<string, object>)_currentDetails["tires"];
                    if (tires.ContainsKey("factory"))
                    {
                        sb.AppendLine("<div class=\"section\">");
                        sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_factory_tires")) + "</div>");
                        sb.AppendLine("  <table>");
                        foreach (Dictionary<string, object> f in (System.Collections.ArrayList)tires["factory"])
                        {
                            sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(FormatAxleTitle(f["axle_title"])) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatVal(f["size"], null)) + "</b></td></tr>");
                        }
                        sb.AppendLine("  </table>");
                        sb.AppendLine("</div>");
                    }
                    if (tires.ContainsKey("tuning"))
                    {
                        var tuningList = (System.Collections.ArrayList)tires["tuning"];
                        // An empty or null tuning list produces no section at all.
                        if (tuningList != null && tuningList.Count > 0)
                        {
                            sb.AppendLine("<div class=\"section\">");
                            sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_tuning_tires")) + "</div>");
                            sb.AppendLine("  <table>");
                            foreach (Dictionary<string, object> t in tuningList)
                            {
                                // Every tuning row uses the same translated badge text as its
                                // header cell.
                                sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("badge_tuning")) + "</th><td>" + System.Net.WebUtility.HtmlEncode(FormatVal(t["size"], null)) + "</td></tr>");
                            }
                            sb.AppendLine("  </table>");
                            sb.AppendLine("</div>");
                        }
                    }
                }

                if (_currentDetails.ContainsKey("wheels"))
                {
                    // Each factory wheel row is labelled with the stock badge, and the sizes are
                    // shown without a unit.
                    var wheels = (Dictionary<string, object>)_currentDetails["wheels"];
                    if (wheels.ContainsKey("factory"))
                    {
                        sb.AppendLine("<div class=\"section\">");
                        sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_wheels")) + "</div>");
                        sb.AppendLine("  <table>");
                        foreach (Dictionary<string, object> w in (System.Collections.ArrayList)wheels["factory"])
                        {
                            sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("badge_stock")) + "</th><td>" + System.Net.WebUtility.HtmlEncode(FormatVal(w["size"], null)) + "</td></tr>");
                        }
                        sb.AppendLine("  </table>");
                        sb.AppendLine("</div>");
                    }
                }
            }
            else if (_activeCategory == "moto_tires")
            {
                if (_currentDetails.ContainsKey("tires"))
                {
                    // The motorcycle branch uses as-casts, so a tires value or front/rear lists of
                    // another type are skipped quietly instead of throwing.
                    var t = _currentDetails["tires"] as Dictionary<string, object>;
                    if (t != null)
                    {
                        var frontList = t.ContainsKey("front") ? t["front"] as System.Collections.ArrayList : null;
                        if (frontList != null && frontList.Count > 0)
                        {
                            sb.AppendLine("<div class=\"section\">");
                            sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_moto_front_tires")) + "</div>");
                            sb.AppendLine("  <table>");
                            foreach (Dictionary<string, object> f in frontList)
                            {
                                // The header cell shows the formatted size system when the entry
                                // has one that formats to a non-empty string. Otherwise it shows
                                // the translated front-axle label.
                                string sysStr = f.ContainsKey("size_system") ? FormatMotoSizeSystem(f["size_system"]) : "";
                                sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(string.IsNullOrEmpty(sysStr) ? I18n.Translate("axle_front") : sysStr) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatMotoTireDisplay(f)) + "</b></td></tr>");
                            }
                            sb.AppendLine("  </table>");
                            sb.AppendLine("</div>");
                        }
                        var rearList = t.ContainsKey("rear") ? t["rear"] as System.Collections.ArrayList : null;
                        if (rearList != null && rearList.Count > 0)
                        {
                            sb.AppendLine("<div class=\"section\">");
                            sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_moto_rear_tires")) + "</div>");
                            sb.AppendLine("  <table>");
                            foreach (Dictionary<string, object> r in rearList)
                            {
                                // This uses the same fallback as the front list, but with the
                                // rear-axle label.
                                string sysStr = r.ContainsKey("size_system") ? FormatMotoSizeSystem(r["size_system"]) : "";
                                sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(string.IsNullOrEmpty(sysStr) ? I18n.Translate("axle_rear") : sysStr) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatMotoTireDisplay(r)) + "</b></td></tr>");
                            }
                            sb.AppendLine("  </table>");
                            sb.AppendLine("</div>");
                        }
                    }
                }
            }
            else if (_activeCategory == "wipers")
            {
                if (_currentDetails.ContainsKey("fitment"))
                {
                    // All four fitment keys must exist. Driver and passenger lengths are bold, the
                    // rear length is plain, and the mount type is shown as a badge.
                    var fitment = (Dictionary<string, object>)_currentDetails["fitment"];
                    sb.AppendLine("<div class=\"section\">");
                    sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_wiper_lens")) + "</div>");
                    sb.AppendLine("  <table>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("wiper_driver")) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatVal(fitment["driver_length"], "mm")) + "</b></td></tr>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("wiper_passenger")) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatVal(fitment["passenger_length"], "mm")) + "</b></td></tr>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("wiper_rear")) + "</th><td>" + System.Net.WebUtility.HtmlEncode(FormatVal(fitment["rear_length"], "mm")) + "</td></tr>");
                    sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_wiper_mount")) + "</th><td><span class=\"badge\">" + System.Net.WebUtility.HtmlEncode(FormatVal(fitment["mount_type"], null)) + "</span></td></tr>");
                    sb.AppendLine("  </table>");
                    sb.AppendLine("</div>");
                }
            }
            else
            {
                if (_currentDetails.ContainsKey("battery"))
                {
                    // The specs and sizes sections are independent, so a battery entry with only
                    // one of them still renders that one.
                    var b = (Dictionary<string, object>)_currentDetails["battery"];
                    if (b.ContainsKey("specs"))
                    {
                        var spec = (Dictionary<string, object>)b["specs"];
                        sb.AppendLine("<div class=\"section\">");
                        sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_battery_specs")) + "</div>");
                        sb.AppendLine("  <table>");
                        // The capacity is formatted together with the unit from the same specs
                        // entry.
                        sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("battery_capacity")) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatBatteryCapacity(spec["capacity"], spec["unit"])) + "</b></td></tr>");
                        sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(I18n.Translate("battery_polarity")) + "</th><td>" + System.Net.WebUtility.HtmlEncode(FormatPolarity(spec["polarity"])) + "</td></tr>");
                        sb.AppendLine("  </table>");
                        sb.AppendLine("</div>");
                    }
                    if (b.ContainsKey("sizes"))
                    {
                        sb.AppendLine("<div class=\"section\">");
                        sb.AppendLine("  <div class=\"section-title\">" + System.Net.WebUtility.HtmlEncode(I18n.Translate("card_battery_sizes")) + "</div>");
                        sb.AppendLine("  <table>");
                        foreach (Dictionary<string, object> s in (System.Collections.ArrayList)b["sizes"])
                        {
                            // Convert.ToBoolean accepts a boolean or a string such as "true"; a
                            // null value gives false and so the optional label.
                            string lbl = Convert.ToBoolean(s["is_main"]) ? I18n.Translate("size_main") : I18n.Translate("size_optional");
                            sb.AppendLine("    <tr><th>" + System.Net.WebUtility.HtmlEncode(lbl) + "</th><td><b>" + System.Net.WebUtility.HtmlEncode(FormatVal(s["size"], "mm")) + "</b></td></tr>");
                        }
                        sb.AppendLine("  </table>");
                        sb.AppendLine("</div>");
                    }
                }
            }

            sb.AppendLine("<div class=\"footer\">");
            // The footer link target comes from GetWebsiteUrl with context pdf_footer, while its
            // visible text is fixed.
            sb.AppendLine("  Fitment Desk • " + System.Net.WebUtility.HtmlEncode(I18n.Translate("app_subtitle")) + " • <a href=\"" + System.Net.WebUtility.HtmlEncode(I18n.GetWebsiteUrl(I18n.CurrentLanguage, "pdf_footer")) + "\">parts-lookup.example</a>");
            sb.AppendLine("</div>");
            
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            
            return sb.ToString();
        }


        // ===== LIFECYCLE =====

        [STAThread]
        public static void Main()
        {
            // The handlers are attached before the Application and window exist, so failures in
            // the MainWindow constructor also reach a dialog. This handler only reports: the
            // runtime still ends the process after an unhandled exception, and thrown objects that
            // are not Exception are ignored.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                if (e.ExceptionObject is Exception ex)
                {
                    DebugWindow.ShowExceptionDialog("AppDomain Unhandled Exception", ex);
                }
            };

            Application app = new Application();
            // Setting Handled keeps the application running after an exception on the UI thread,
            // so the window stays open once the dialog is dismissed.
            app.DispatcherUnhandledException += (s, e) =>
            {
                DebugWindow.ShowExceptionDialog("Dispatcher Unhandled Exception", e.Exception);
                e.Handled = true;
            };

            // This fires when a faulted task whose exception was never observed is finalized, so
            // it arrives late and not on the UI thread. SetObserved marks the fault as dealt with.
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                DebugWindow.ShowExceptionDialog("TaskScheduler Unobserved Exception", e.Exception);
                e.SetObserved();
            };

            MainWindow win = new MainWindow();
            // Run blocks until the window closes and the application shuts down.
            app.Run(win);
        }

        /// <summary>
        /// Sets the native big and small window icons from app.ico in the base directory, using
        /// LoadImage and WM_SETICON. It needs the window's native handle, so it only has an effect
        /// once that handle exists. A missing file, a failed load or any exception leaves the
        /// current icon unchanged.
        /// </summary>
        private void SetWindowIcon(object s, EventArgs e)
        {
            try
            {
                var helper = new System.Windows.Interop.WindowInteropHelper(this);
                IntPtr hwnd = helper.Handle;
                string iconPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.ico");
                if (System.IO.File.Exists(iconPath))
                {
                    // Load 48x48 for big icon (taskbar, alt+tab)
                    IntPtr hBig48 = LoadImage(IntPtr.Zero, iconPath, IMAGE_ICON, 48, 48, LR_LOADFROMFILE);
                    // Falls back to 32x32 when loading at 48x48 returns no handle.
                    if (hBig48 == IntPtr.Zero) hBig48 = LoadImage(IntPtr.Zero, iconPath, IMAGE_ICON, 32, 32, LR_LOADFROMFILE);
                    // Load 16x16 for small icon (title bar, window menu)
                    IntPtr hSmall16 = LoadImage(IntPtr.Zero, iconPath, IMAGE_ICON, 16, 16, LR_LOADFROMFILE);
                    
                    // Each size is sent only if its own load succeeded, so one icon can be set
                    // without the other.
                    if (hBig48 != IntPtr.Zero) SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_BIG, hBig48);
                    if (hSmall16 != IntPtr.Zero) SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_SMALL, hSmall16);
                }
            }
            catch { }
        }

        /// <summary>
        /// In an async void handler the try/catch is what keeps an exception from either awaited
        /// call from escaping to the dispatcher. Brands load only after the connection test
        /// completes without throwing.
        /// </summary>
        private async void OnLoadedAsync(object s, RoutedEventArgs e)
        {
            try
            {
                await TestConnectionAsync(false);
                await LoadBrandsAsync();
            }
            catch (Exception ex)
            {
                DebugWindow.ShowExceptionDialog("MainWindow_Loaded", ex);
            }
        }

        private static void OpenDebugWindow(object s, RoutedEventArgs e)
        {
            // ShowDialog is modal, so the main window takes no input until the debug window
            // closes.
            DebugWindow dw = new DebugWindow();
            dw.ShowDialog();
        }


        // ===== WEBSITE LINK (Demo Banner + Footer) =====

        private static void OpenDemoBannerLink(object s, RoutedEventArgs e)
        {
            try
            {
                // Any failure to open the link is swallowed without a log entry, while
                // OpenPricingPage logs its failures under OpenWebsite.
                string url = I18n.GetWebsiteUrl(I18n.CurrentLanguage, "demo_banner");
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url, UseShellExecute = true
                });
            }
            catch { }
        }

        private static void OpenPricingPage(object s, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // With UseShellExecute the URL goes to the system's default handler for that kind
                // of address.
                string url = I18n.GetWebsiteUrl(I18n.CurrentLanguage, "footer_pricing");
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url, UseShellExecute = true
                });
            }
            catch (Exception ex) { Logger.LogException("OpenWebsite", ex); }
        }

        // ===== SETTINGS PANEL =====

        private void HideSettingsPanel(object sender, EventArgs e)
        {
            // Stopping the timer first keeps a pending tick from running this handler again.
            // Collapsed also removes the panel from layout, not just from view.
            _settingsCloseTimer.Stop();
            _pnlSettings.Visibility = Visibility.Collapsed;
        }
    }
}
