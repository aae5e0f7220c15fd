using System;
using System.Text;
using System.Runtime.InteropServices;


namespace OutlookContactsParser
{
    // IDL definition of IExtractIcon

    //HRESULT GetIconLocation(
    //  UINT uFlags,               // see doc for GetIconLocation  
    //  LPTSTR szIconFile,         // [out] icon file name  
    //  UINT cchMax,               // [in] max length     
    //  int *piIndex,              // [out] icon index      
    //  UINT *pwFlags);            // [in, out] see doc for GetIconLocation  

    //HRESULT Extract(
    //  LPCTSTR pszFile,           // [in] icon file name 
    //  UINT nIconIndex,           // [in] icon index
    //  HICON *phiconLarge,        // [out] large icon
    //  HICON *phiconSmall,        // [out] small icon
    //  UINT nIconSize);           // [in] icon size

    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214fa-0000-0000-c000-000000000046")]
    interface IExtractIcon
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT, so success codes such as S_FALSE reach the caller
        /// instead of being thrown as exceptions.
        /// </summary>
        [PreserveSig]
        int GetIconLocation(
          uint uFlags,
      [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder szIconFile,
          int cchMax,
          out int piIndex,
          out uint pwFlags);

        /// <summary>
        /// Caller owns any returned icon handles and must destroy them when done.
        /// </summary>
        [PreserveSig]
        int Extract([MarshalAs(UnmanagedType.LPWStr)] string pszFile,
          uint nIconIndex,
          out IntPtr phiconLarge,
          out IntPtr phiconSmall,
          uint nIconSize
        );
    }
}
