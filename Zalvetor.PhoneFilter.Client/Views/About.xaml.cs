using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.Services.Interfaces;

namespace Zalvetor.PhoneFilter.Client.Views
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        #region Constants:

        /// <summary>
        /// Win32 hit-test message and the result codes it can return.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTBORDER = 18;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;

        #endregion Constants

        #region Member variables:

        private readonly string _productName;

        private readonly string _version;

        private readonly string _copyright;

        private readonly IApplicationService _appService = ServiceManager.Get<IApplicationService>();

        #endregion Member variables

        #region Properties:

        public string ProductName
        {
            get { return _productName; }
        }

        public string Version
        {
            get { return _version; }
        }

        public string Copyright
        {
            get { return _copyright; }
        }

        #endregion Properties

        #region Constructor:

        public About()
        {
            _productName = _appService.ProductName;
            _version = _appService.Version.ToString();
            _copyright = _appService.Copyright;

            // The fields are filled before this and have no change notification, so bindings must
            // find them already set.
            this.DataContext = this;

            InitializeComponent();

            // The window handle and HwndSource only exist once the window has loaded.
            Loaded += AboutLoaded;
        }

        #endregion Constructor

        #region Events:

        private void AboutLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //get HWND reference
                var hwnd = new WindowInteropHelper(this).Handle;
                var hwndSource = HwndSource.FromHwnd(hwnd);
                // FromHwnd returns null when no HwndSource owns the handle.
                if (hwndSource == null) return; //abort if null

                //allow Aero to extend frame (a.k.a. background)
                if (hwndSource.CompositionTarget == null) return; //abort if null
                // A fully transparent background lets the extended DWM frame show through the
                // client area.
                hwndSource.CompositionTarget.BackgroundColor = Color.FromArgb(0, 0, 0, 0);

                //attach hook
                hwndSource.AddHook(WndProc);

                //extend frame into client area
                var margins = new MARGINS
                {
                    cxLeftWidth = 10,
                    cxRightWidth = 10,
                    cyBottomHeight = 10,
                    cyTopHeight = 10
                };
                // Extends the frame 10 pixels into the client area on each side.
                DwmExtendFrameIntoClientArea(hwndSource.Handle, ref margins);
            }
            catch (System.DllNotFoundException)
            {
                // Desktop composition is not available on this system
            }
        }

        /// <summary>
        /// Handles the WindowInteropHelper Hook.
        /// 
        /// This makes it so the user can resize the window from any edge of the window, including the edges of the DropShadow.  The default
        /// behavior is just resizing the window borders, NOT the dropshadow area.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
          ref bool handled)
        {
            //we only need to compute too-large-bounds when resizing the window
            if (msg == WM_NCHITTEST)
            {
                // Marks WM_NCHITTEST as handled, so this return value replaces WPF's own hit
                // testing.
                handled = true;
                var pos = DefWindowProc(hwnd, msg, wParam, lParam).ToInt32();
                switch (pos)
                {
                    case HTLEFT:
                    case HTRIGHT:
                    case HTTOP:
                    case HTTOPLEFT:
                    case HTTOPRIGHT:
                    case HTBOTTOM:
                    case HTBOTTOMLEFT:
                    case HTBOTTOMRIGHT:
                        // Every edge and corner code becomes HTBORDER, a border hit that does not
                        // start a resize.
                        pos = HTBORDER;
                        break;
                }
                return new IntPtr(pos);
            }
            // For other messages handled stays false, so WPF processes them normally.
            return IntPtr.Zero;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion Events

        #region Native Methods:

        [DllImportAttribute("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(
            IntPtr hwnd,
            ref MARGINS pMarInset);
        [DllImportAttribute("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr DefWindowProc(
             IntPtr hWnd,
             int msg,
             IntPtr wParam,
             IntPtr lParam);

        #endregion Native Methods
    }
}
