/*
 * Reaches the vendor's web site: whether it answers at all, and the text of a page, such as the
 * user's IP address or the current version number.
 */
using System;
using System.Net;

namespace DalraNo
{
    static class Online
    {
        public static string IP = string.Empty;
        public static double CurrentVersion;

        public static bool CheckForInternetConnection()
        {
            try
            {
                using ( WebClient client = new WebClient() )
                using ( client.OpenRead( "https://www.crewvendor.example/" ) )
                {
                    return true;
                }
            }
            catch ( Exception )
            {
                return false;
            }
        }

        public static string Get( string url )
        {
            try
            {
                using ( WebClient client = new WebClient() )
                {
                    return client.DownloadString( url );
                }
            }
            catch ( Exception )
            {
                return string.Empty;
            }
        }
    }
}
