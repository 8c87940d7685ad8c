/*
 * Prepares the main window: it loads saved settings, switches logging on or off, picks the UI
 * language with "uk" as the fallback, sets the window size and text rendering, and assigns an
 * icon. It then calls BuildUI, PopulateBatteryTransportTypes, UpdateFilterStepLabels and
 * ApplyCurrentTheme in that order. The icon is set twice: first through the WPF Icon property,
 * then through Win32 WM_SETICON once the native handle exists. When the window has loaded, it
 * either fetches vehicle brands (VIP with an API key) or shows the preloader briefly and then
 * calls UpdateUIMode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Printing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Web.Script.Serialization;

namespace FitmentDesk
{
    public partial class MainWindow : Window
    {
        #region Win32 icon API
        /// <summary>
        /// With LR_LOADFROMFILE, lpszName is a file path and the icon is loaded at the requested
        /// pixel size. A zero handle means the load failed.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr LoadImage(IntPtr hinst, string lpszName, uint uType, int cxDesired, int cyDesired, uint fuLoad);

        /// <summary>
        /// Used only with WM_SETICON here, to pass native icon handles to the window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Win32 values for LoadImage and SendMessage. ICON_BIG and ICON_SMALL choose which icon
        /// slot WM_SETICON fills.
        /// </summary>
        const uint IMAGE_ICON = 1;
        const uint LR_LOADFROMFILE = 0x00000010;
        const uint WM_SETICON = 0x0080;
        const int ICON_SMALL = 0;
        const int ICON_BIG = 1;
        #endregion

        private AppSettings _settings;
        /// <summary>
        /// Starts with "tires" selected before the user chooses any tab.
        /// </summary>
        private string _activeCategory = "tires";

        // Header
        private Border _headerBorder;
        private TextBlock _tbMainTitle;
        private Border _statusPill;
        private TextBlock _tbStatus;
        private Ellipse _elStatusDot;
        private Border _limitPill;
        private TextBlock _tbRateLimit;
        private Border _bdDemoBadge;
        private TextBlock _tbDemoText;
        private Button _btnDebug;
        private Button _btnSettings;
        private ComboBox _cbLanguage;
        private ComboBox _cbTheme;
        
        // Settings panel
        private Border _pnlSettings;
        private TextBlock _tbSettingsTitle;
        private TextBlock _tbLblBaseUrl;
        private TextBlock _tbLblApiKey;
        private TextBox _txtBaseUrl;
        private TextBox _txtApiKey;
        private Button _btnDemo;
        private CheckBox _chkEnableLogging;
        private Button _btnSave;
        private Button _btnTest;
        private TextBlock _tbSettingsResult;
        private DispatcherTimer _settingsCloseTimer;

        // Category tabs
        private Border _navBorder;
        private StackPanel _navTabsPanel;
        /// <summary>
        /// Created at declaration, so the dictionary itself is never null when buttons are added or
        /// looked up.
        /// </summary>
        private Dictionary<string, Button> _tabButtons = new Dictionary<string, Button>();

        // Filter steps
        private string _activeBatteryType = "cars";
        private StackPanel _spBatteryTypeGroup;
        private TextBlock _tbLblBatteryType;
        private SearchableSelect _cbBatteryType;
        private Border _filterBorder;
        private TextBlock _tbLblBrand;
        private TextBlock _tbLblModel;
        private TextBlock _tbLblYear;
        private TextBlock _tbLblMod;
        private SearchableSelect _cbBrands;
        private SearchableSelect _cbModels;
        private SearchableSelect _cbYears;
        private SearchableSelect _cbModifications;
        private StackPanel _spYearGroup;
        private StackPanel _spModGroup;
        private Button _btnClearFilters;

        // Preloader overlay
        private Grid _overlayPreloader;
        private Border _preloaderCard;
        private TextBlock _tbPreloaderText;
        private Border _spinnerBorder;
        private RotateTransform _spinnerRotate;
        private int _loadingRefCount = 0;

        // Demo banner and rate-limit lock
        private Border _bdDemoBanner;
        private TextBlock _tbDemoBannerTitle;
        private TextBlock _tbDemoBannerDesc;
        private Button _btnDemoBannerBuy;
        private Button _btnDemoBannerClose;
        private bool _isDemoBannerDismissed = false;

        private Grid _overlayRateLimitLock;
        private Border _lockCard;
        private TextBlock _tbLockTitle;
        private TextBlock _tbLockDesc;
        private Button _btnLockBuy;
        private Button _btnLockSettings;
        private bool _isRateLimitLocked = false;

        // Image Lightbox
        private Grid _overlayImageZoom;
        private Border _zoomCard;
        private Image _imgZoomTarget;
        private TextBlock _tbZoomTitle;
        private Button _btnZoomClose;

        // Results UI
        private Grid _resHeaderGrid;
        private Border _carTitlePill;
        private TextBlock _tbCarTitleIcon;
        private TextBlock _tbCarTitle;
        private Button _btnCopy;
        private Button _btnPrint;
        private Button _btnSavePdf;
        private StackPanel _pnlResults;

        // Footer
        private Border _footerBorder;
        private TextBlock _tbFooterInfo;
        private TextBlock _tbToast;
        private DispatcherTimer _toastTimer;
        private Border _linkBorder;
        private TextBlock _tbFooterLink;
        private TextBlock _tbFooterLinkIcon;

        private Dictionary<string, object> _currentDetails;
        private string _currentCarSummary = "";

        public MainWindow()
        {
            // Settings must load first, because the logging flag, the language and the Loaded
            // handler all read from them.
            _settings = AppSettings.Load();
            Logger.IsEnabled = _settings.EnableLogging;
            Logger.Log("Starting Fitment Desk application...");

            // A null or empty saved language falls back to "uk". It is set before the title is
            // translated so the title uses that language.
            I18n.CurrentLanguage = string.IsNullOrEmpty(_settings.Language) ? "uk" : _settings.Language;
            Title = I18n.Translate("app_title") + " — " + I18n.Translate("app_subtitle");

            Width = 1200;
            Height = 840;
            MinWidth = 1000;
            MinHeight = 700;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // WPF tries each family in the comma-separated list in order and uses the first one
            // that is installed.
            FontFamily = new FontFamily("Segoe UI, -apple-system, Roboto, sans-serif");
            // Layout rounding, pixel snapping and Display-mode ClearType keep text and edges
            // aligned to device pixels.
            UseLayoutRounding = true;
            SnapsToDevicePixels = true;
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);
            RenderOptions.SetClearTypeHint(this, ClearTypeHint.Enabled);

            // Early window icon binding
            try
            {
                // The path is built from the application base directory, not the working
                // directory, so the icon is still found when the app is launched from another
                // folder.
                string iconPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.ico");
                if (File.Exists(iconPath))
                {
                    Uri iconUri = new Uri(iconPath, UriKind.Absolute);
                    Icon = BitmapFrame.Create(iconUri);
                }
                else
                {
                    // Try to load embedded resource if app.ico is missing on disk
                    System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                    // If "app.ico" is not embedded, "logo.png" is tried next. If neither exists,
                    // Icon keeps its default, and the empty catch below absorbs any load error.
                    Stream resStream = asm.GetManifestResourceStream("app.ico") ?? asm.GetManifestResourceStream("logo.png");
                    if (resStream != null)
                    {
                        Icon = BitmapFrame.Create(resStream);
                    }
                }
            }
            catch { }

            // Win32 icon binding once the native HWND is initialized
            // The native window handle exists only once SourceInitialized fires; before that,
            // WindowInteropHelper.Handle is zero and WM_SETICON would have no target.
            SourceInitialized += (s, e) =>
            {
                try
                {
                    // By the time SourceInitialized fires, this handle is non-zero.
                    IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    string iconPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.ico");
                    if (File.Exists(iconPath))
                    {
                        // A 48x48 icon is requested first. For example, if that load returns zero,
                        // a 32x32 load is tried instead. The small icon is always requested at
                        // 16x16.
                        IntPtr hIconLarge = LoadImage(IntPtr.Zero, iconPath, IMAGE_ICON, 48, 48, LR_LOADFROMFILE);
                        if (hIconLarge == IntPtr.Zero) hIconLarge = LoadImage(IntPtr.Zero, iconPath, IMAGE_ICON, 32, 32, LR_LOADFROMFILE);
                        IntPtr hIconSmall = LoadImage(IntPtr.Zero, iconPath, IMAGE_ICON, 16, 16, LR_LOADFROMFILE);
                        
                        // Only non-zero handles are sent, so a failed load leaves that icon slot
                        // unchanged.
                        if (hIconLarge != IntPtr.Zero) SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_BIG, hIconLarge);
                        if (hIconSmall != IntPtr.Zero) SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_SMALL, hIconSmall);
                    }
                }
                catch { }
            };

            // BuildUI must run first, because the next three calls fill, label and style the
            // controls it creates.
            BuildUI();
            PopulateBatteryTransportTypes();
            UpdateFilterStepLabels();
            ApplyCurrentTheme();

            // The handler is async, so awaiting the brand fetch or the delay does not block the UI
            // thread.
            this.Loaded += async (s, e) =>
            {
                Logger.Log("Main window successfully loaded.");
                // Brands are fetched only when both conditions hold. If either is false, no brand
                // request is made at startup.
                if (_settings.IsVip && _settings.HasApiKey)
                {
                    Logger.Log("VIP activated, loading vehicle brands...");
                    await LoadBrandsAsync();
                }
                else
                {
                    // The preloader is shown for about 350 ms even though nothing is being loaded.
                    SetLoading(true);
                    await Task.Delay(350); // Let UI settle for a premium feeling launch transition
                    SetLoading(false);
                    // UpdateUIMode runs only after the preloader has been hidden. The VIP branch
                    // does not call it here.
                    UpdateUIMode();
                }
            };
        }
    }
}
