/*
 * Finds the shell icon registered for a file's extension in the registry and converts it to a WPF
 * bitmap. IconFromExtension follows the extension key to its program identifier, then to that
 * identifier's DefaultIcon value. A "file,index" value is loaded with ExtractIconEx, while a
 * quoted %1 value goes through the COM icon handler listed under ShellEx. A missing key, value,
 * type or handle ends in null rather than an exception. ToWPFImage then copies the resulting Icon
 * into a BitmapImage through a memory stream.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using System.Windows;
using System.Drawing;

namespace OutlookContactsParser
{
    public static class FileIcon
    {
        [DllImport("Shell32", CharSet = CharSet.Auto)]
        private static extern int ExtractIconEx(
            [MarshalAs(UnmanagedType.LPTStr)]
            string lpszFile,
            int nIconIndex,
            IntPtr[] phIconLarge,
            IntPtr[] phIconSmall,
            int nIcons
            );

        [DllImport("User32")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        internal static BitmapImage ToWPFImage(Icon icon)
        {
            if (icon == null)
                return null;

            BitmapImage WPFIcon = new BitmapImage();
            WPFIcon.BeginInit();
            MemoryStream MS = new MemoryStream();
            icon.Save(MS);
            // The stream is rewound after Save so the BitmapImage decodes from its first byte
            // between BeginInit and EndInit.
            MS.Seek(0, SeekOrigin.Begin);
            WPFIcon.StreamSource = MS;
            WPFIcon.EndInit();

            return WPFIcon;
        }

        public static Icon IconFromExtension(string extension)
        {
            // Only the part from the last dot is kept: "report.pdf" gives ".pdf". A name without a
            // dot gives an empty string, and the method returns null.
            extension = Path.GetExtension(extension);

            if (string.IsNullOrEmpty(extension))
                return null;

            if (extension[0] != '.')
                extension = '.' + extension;

            RegistryKey classesRoot = Registry.ClassesRoot;
            RegistryKey MyFileType = classesRoot.OpenSubKey(extension);

            if (MyFileType == null)
                return null;

            MyFileType.GetValueNames();

            // The extension key's default value names the program identifier, whose own key holds
            // the DefaultIcon setting.
            object progId = MyFileType.GetValue("");

            if (progId == null)
                return null;

            RegistryKey extension_info = classesRoot.OpenSubKey(progId.ToString());
            if (extension_info == null)
                return null;
            RegistryKey DefaultIcon = extension_info.OpenSubKey("DefaultIcon");

            if (DefaultIcon == null)
                return null;

            string[] file_info_splitted;
            IntPtr[] phiconSmall;
            IntPtr[] phiconLarge;

            // A missing default value becomes an empty string. That string takes the file,index
            // branch and splits into a single part, so the length check returns null.
            string DefaultIconInfo = (DefaultIcon.GetValue("") ?? "").ToString();
            if (DefaultIconInfo != "\"%1\"")
            {
                // A value such as "C:\app.exe,2" splits into the path and the index 2. The
                // surrounding quotes are trimmed from the path before the call, and only one icon
                // is requested.
                file_info_splitted = DefaultIconInfo.Split(',');

                if (file_info_splitted.Length < 2)
                    return null;

                if(file_info_splitted[1] == null) { file_info_splitted[1] = "0"; }
                phiconSmall = new IntPtr[1];
                phiconLarge = new IntPtr[1];
                ExtractIconEx(file_info_splitted[0].Trim('"'),//get file path
                    Convert.ToInt16(file_info_splitted[1]),//get icon index
                    phiconLarge, phiconSmall, 1);
                // The small icon is not used, so its handle is destroyed here.
                if (phiconSmall[0] != IntPtr.Zero)
                    DestroyIcon(phiconSmall[0]);

                if (phiconLarge[0] == IntPtr.Zero)
                    return null;

                return Icon.FromHandle(phiconLarge[0]);
            }
            else
            {
                // The quoted %1 placeholder means the icon depends on each file, so the icon
                // handler's CLSID is read from ShellEx\IconHandler and the handler is created
                // through COM.
                RegistryKey ShellEx = extension_info.OpenSubKey("ShellEx");
                if (ShellEx == null)
                    return null;
                DefaultIcon = ShellEx.OpenSubKey("IconHandler");
                if (DefaultIcon == null)
                    return null;

                string GUID = (DefaultIcon.GetValue("") ?? "").ToString();
                if (GUID == "")
                    return null;
                Guid ClsID = new Guid(GUID);
                Type iconHandlerType = Type.GetTypeFromCLSID(ClsID);

                if (iconHandlerType == null)
                    return null;

                IExtractIcon iei = Activator.CreateInstance(iconHandlerType) as IExtractIcon;

                if (iei == null)
                    return null;

                // The builder's capacity and the size passed to GetIconLocation are both 500, so
                // the handler is told exactly how much room the location buffer has.
                StringBuilder sbLocation = new StringBuilder(500);//Unicode chars
                int Index = -1;
                uint Flags = 0;
                int hr = iei.GetIconLocation(
                    128,
                    sbLocation,//Pre-allocated Location
                    500,//Size of location
                    out Index,//Index
                    out Flags);//out Flags

                // Any nonzero HRESULT, including success codes other than zero, is treated as
                // failure here and after Extract.
                if (hr != 0)
                    return null;

                IntPtr hLarge, hSmall;
                hr = iei.Extract(sbLocation.ToString(),
                        (uint)Index,
                        out hLarge,
                        out hSmall,
                        0x00100030);
                if (hr != 0)
                    return null;

                // The large handle is preferred here, as in the static-icon path.
                if (hLarge != IntPtr.Zero)
                    return Icon.FromHandle(hLarge);

                // The small handle is used only when the handler returned no large one. If neither
                // is set, the method falls through to null.
                if (hSmall != IntPtr.Zero)
                    return Icon.FromHandle(hSmall);
            }

            return null;                
        }
    }
}
