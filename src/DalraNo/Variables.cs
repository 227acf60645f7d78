/*
 * Holds process-wide flags and paths that the other classes read and overwrite, so their values
 * depend on which setup steps have already run.
 */
using System;
using System.IO;

namespace DalraNo
{
    public class Variables
    {
        public static bool p3dv4_above = false;
        public static string p3dVersion = "";
        public static bool isP3D = false;

        public static string StartupPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string LogPath = Path.Combine(StartupPath, "log.txt");
        /// <summary>
        /// Goes four levels up from the startup folder. If that path ends with a separator, the
        /// first call only strips the separator.
        /// </summary>
        public static string FSXpath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(StartupPath))));
        public static string MinoTixCore = FSXpath + "\\MinoTix2010";

        public static string P3Daddons = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\Prepar3D v4 Add-ons\\FSLabs";
    }
}
