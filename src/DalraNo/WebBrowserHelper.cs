/*
 * Makes the embedded browser that shows web pages in the program render as Internet Explorer 11
 * instead of its IE7 default.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace DalraNo
{
    static class WebBrowserHelper
    {
        public static void FixBrowserVersion()
        {
            using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION" ) )
            {
                key.SetValue( Process.GetCurrentProcess().MainModule.ModuleName, 11001, RegistryValueKind.DWord );
            }
        }
    }
}
