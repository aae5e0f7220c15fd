/*
 * Dialog window that takes the current process's main window as its owner when shown and, once
 * loaded, extends the DWM glass frame a small DPI-scaled margin into its client area. The owner is
 * set through the native handle before the base ShowDialog opens the window. Where DwmApi.dll is
 * missing, the window gets a white background instead.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System;
using System.Timers;
using System.Windows.Controls;
using System.Diagnostics;
using System.Drawing;

namespace OutlookContactsParser
{
    /// <summary>
    /// Логика взаимодействия для Settings.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();        
        }

        /// <summary>
        /// Hides Window.ShowDialog with a void method, so the dialog result is dropped, and a
        /// caller holding a plain Window reference reaches the base method instead. A
        /// Win32Exception from the first try leads to one repeat of the same steps; a second one
        /// propagates.
        /// </summary>
        public new void ShowDialog()
        {
            try
            {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                using (Process p = Process.GetCurrentProcess())
                    helper.Owner = p.MainWindowHandle;
                
                base.ShowDialog();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                using (Process p = Process.GetCurrentProcess())
                    helper.Owner = p.MainWindowHandle;
              
                base.ShowDialog();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //extend glass frame into client area
                //get the window handle
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                //get the source of the window
                HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
                hwndSource.CompositionTarget.BackgroundColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);

                //get the DPI
                Graphics graphics = Graphics.FromHwnd(hwnd);
                float dpiX = graphics.DpiX;
                float dpiY = graphics.DpiY;
                graphics.Dispose();
                //create a margin to account for scalar dpi
                NonClientRegionAPI.MARGINS margins = new NonClientRegionAPI.MARGINS();
                // The margin is five pixels scaled by the horizontal DPI, used for all four sides:
                // 120 DPI gives 6.25, rounded to 6, and 144 DPI gives 7.5, rounded to even, 8.
                margins.cxLeftWidth = Convert.ToInt32(5 * (dpiX / 96));
                margins.cxRightWidth = Convert.ToInt32(5 * (dpiX / 96));
                margins.cyTopHeight = Convert.ToInt32(5 * (dpiX / 96));
                margins.cyBottomHeight = Convert.ToInt32(5 * (dpiX / 96));
                //apply the margins
                NonClientRegionAPI.DwmExtendFrameIntoClientArea(hwndSource.Handle, ref margins);
            }
            catch (System.DllNotFoundException)
            {
                // Only a missing DwmApi.dll is caught here; the window then shows white in place
                // of the transparent look.
                this.Background = System.Windows.Media.Brushes.White;
            }
        }
    }
}
