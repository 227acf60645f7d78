/*
 * Locates the simulator's add-on folder, records registration in an INI file under the roaming
 * application data folder, and edits each listed aircraft's panel.cfg. Variables.isP3D, p3dVersion
 * and P3Daddons must be set, and the folder list must be passed to Init, before the panel.cfg
 * methods run, because every path is built from them. FindAddonsPath and GetRegistration may
 * overwrite Variables.P3Daddons, while AddonPath stores a folder the user picks under the ADDONS
 * key, which GetRegistration reads back on a later run. The editing methods read a whole
 * panel.cfg, split it on newlines, change the line list and rewrite the file with CRLF endings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ini;
using Microsoft.Win32;
using System.IO;

namespace DalraNo
{
    partial class MinoTix
    {
        /// <summary>
        /// Aircraft folder names that the panel.cfg methods visit. Until Init is given a list it is
        /// empty, and those loops do nothing.
        /// </summary>
        static List<string> MinoTixFolders = new List<string>();
        static List<string> MinoTixList = new List<string>();

        public MinoTix()
        {
        }

        public static void Init()
        {
            MinoTixFolders = new List<string>();
        }

        /// <summary>
        /// Keeps the caller's list object itself, so any later change the caller makes to it is
        /// seen here.
        /// </summary>
        public static void Init(List<string> folders)
        {
            MinoTixFolders = folders;
        }

        /// <summary>
        /// Tries the simulator's add-ons.cfg first. If no usable entry is found, it falls back to
        /// the INI file and AddonPath, which may prompt the user.
        /// </summary>
        public static void FindAddonsPath()
        {
            //try automatic
            string CFGpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                 + @"\Lockheed Martin\Prepar3D v" + Variables.p3dVersion + @"\add-ons.cfg";

            // Splitting on '\n' leaves a trailing '\r' on CRLF lines, hence the Trim calls. If
            // add-ons.cfg is missing, ReadAllText throws out of this method.
            List<string> CFGentries = new List<string>(File.ReadAllText(CFGpath).Split('\n'));
            File.AppendAllText(Variables.LogPath, "add-ons.cfg path:" + CFGpath + ", lines " + CFGentries.Count.ToString() + "\n");

            for (int ii = 0; ii < CFGentries.Count; ii++)
            {
                string line = CFGentries[ii];
                // A matching title line must contain "title" and, past its first character, the
                // other two keywords. The add-on's path is expected on the line just before it,
                // written as key=path.
                if (line.ToLower().IndexOf("title") >= 0 && line.ToLower().IndexOf("fslabs") > 0 && line.ToLower().IndexOf("family") > 0)
                {
                    File.AppendAllText(Variables.LogPath, "FSLabs title line:" + CFGentries[ii].Trim() + "\n");
                    File.AppendAllText(Variables.LogPath, "FSLabs path line:" + CFGentries[ii - 1].Trim() + "\n");

                    string[] split = CFGentries[ii - 1].Trim().Split(new char[] { '=' });

                    // A path line that does not split into exactly two parts on '=' ends the
                    // search; later entries are not tried.
                    if (split.Length != 2)
                        break;

                    // No newline here: the EXISTS or NOT FOUND marker written next completes this
                    // log line.
                    File.AppendAllText(Variables.LogPath, "Auto path:" + split[1]);

                    // The folder is accepted only if it exists and holds the known aircraft's
                    // panel.cfg. Success returns early and skips the INI fallback.
                    if (Directory.Exists(split[1]) && File.Exists(split[1] + "\\SimObjects\\Airplanes\\FSLabs A320 CFM\\panel\\panel.cfg"))
                    {
                        Variables.P3Daddons = split[1];
                        File.AppendAllText(Variables.LogPath, "\t\tEXISTS\n");
                        return;
                    }
                    else
                    {
                        File.AppendAllText(Variables.LogPath, "\t\tNOT FOUND\n");
                        break;
                    }
                }
            }
            string MinoTixDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                       + @"\MinoTix2010\Versions\AirbusLabs\SavedData\MinoTixData.ini";

            // Without the INI file only a message is shown, and Variables.P3Daddons keeps its
            // previous value.
            if (File.Exists(MinoTixDataPath))
            {
                AddonPath(new IniFile(MinoTixDataPath));
            }
            else
            {
                MessageBox.Show("Could not find MinoTix configuration file.");
            }
        }

        /// <summary>
        /// Acts only when isP3D is set. If Variables.P3Daddons lacks the known panel.cfg, the user
        /// is asked for any panel.cfg and the matching ancestor folder is saved under ADDONS.
        /// Variables.P3Daddons itself is not changed here; the choice takes effect when
        /// GetRegistration next reads that key.
        /// </summary>
        public static void AddonPath(IniFile MinoTixData)
        {
            if (Variables.isP3D)
            {
                //verify v4 path automatically
                if (!Directory.Exists(Variables.P3Daddons) || !File.Exists(Variables.P3Daddons + "\\SimObjects\\Airplanes\\FSLabs A320 CFM\\panel\\panel.cfg"))
                {
                    MessageBox.Show("The FSLabs Airbus was not found in the default Prepar3D Add-ons folder.\n\n" +
                                    "Please manually point to any panel.cfg file belonging to the FSLabs Airbus in the next window.\n\n" +
                                    "This way MinoTix can locate the proper path to your FSLabs Airbus.\n\n" +
                                    "Please contact MinoTix Support if you require assistance.", "MinoTix", MessageBoxButton.OK, MessageBoxImage.Warning);

                    //REQUIRES USER MANUAL INPUT
                    OpenFileDialog dialog = new OpenFileDialog();

                    // Repeats until a valid file is chosen or the dialog is cancelled. Cancelling
                    // leaves the INI file unchanged.
                    while (dialog.ShowDialog() == true)
                    {
                        // DirectoryInfo is built on a file path so that Name gives the file name
                        // and Parent walks up through the folders.
                        DirectoryInfo FSLabs = new DirectoryInfo(dialog.FileName);

                        // The comparison is exact and case-sensitive, so "PANEL.CFG" is rejected.
                        if (FSLabs.Name != "panel.cfg")
                        {
                            MessageBox.Show("This is not panel.cfg file. Try again.", "MinoTix", MessageBoxButton.OK, MessageBoxImage.Hand);
                            continue;
                        }

                        // Climbs from the file toward the root until a folder with exactly the
                        // expected name is found. For example,
                        // ...\X\SimObjects\Airplanes\Y\panel\panel.cfg checks panel.cfg, panel, Y,
                        // Airplanes, SimObjects, then X.
                        while (FSLabs.Parent != null)
                        {
                            if (FSLabs.Name == "FSLabs")
                            {
                                MessageBox.Show("Successfully located FSLabs parent directory:\n" + FSLabs.FullName, "MinoTix", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                MinoTixData.IniWriteValue("MinoTixData", "ADDONS", FSLabs.FullName);
                                File.AppendAllText(Variables.LogPath, "Manual path selected:" + FSLabs.FullName + "\n");
                                break;
                            }
                            else
                                FSLabs = FSLabs.Parent;
                        }
                        // A null Parent means the walk reached the root without a match. A match
                        // breaks out of the walk with Parent still set.
                        if (FSLabs.Parent == null)
                        {
                            MessageBox.Show("Could not find FSLabs parent directory for given path! Try again.", "MinoTix", MessageBoxButton.OK, MessageBoxImage.Hand);
                            continue;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The INI file must already exist, because it is never created here. Sets AIRBUS to 1,
        /// stores the name in upper case, then checks for the add-on folder or asks for it.
        /// </summary>
        public static bool Register(string lastName)
        {
            string MinoTixDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                               + @"\MinoTix2010\Versions\AirbusLabs\SavedData\MinoTixData.ini";
            if (File.Exists(MinoTixDataPath))
            {
                IniFile MinoTixData = new IniFile(MinoTixDataPath);
                MinoTixData.IniWriteValue("MinoTixData", "AIRBUS", "1");
                MinoTixData.IniWriteValue("MinoTixData", "LAST", lastName.ToUpper());
                AddonPath(MinoTixData);
                return true;
            }
            else
            {
                MessageBox.Show("Could not find MinoTix configuration file.");
                return true;
            }
        }

        /// <summary>
        /// Registration counts only when AIRBUS is "1" and LAST is not empty. Missing keys read as
        /// empty, so an unregistered file gives false.
        /// </summary>
        public static bool GetRegistration()
        {
            string MinoTixDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                                             + @"\MinoTix2010\Versions\AirbusLabs\SavedData\MinoTixData.ini";
            if (File.Exists(MinoTixDataPath))
            {
                IniFile MinoTixData = new IniFile(MinoTixDataPath);
                // Loading a saved ADDONS folder before AddonPath runs lets a folder chosen earlier
                // pass the check without another prompt.
                string addonsData = MinoTixData.IniReadValue("MinoTixData", "ADDONS");
                if (addonsData != "")
                    Variables.P3Daddons = addonsData;
                AddonPath(MinoTixData);
                if (MinoTixData.IniReadValue("MinoTixData", "AIRBUS") == "1" && MinoTixData.IniReadValue("MinoTixData", "LAST").Length > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true at the first listed panel.cfg that contains the briefing-panel marker text.
        /// Missing files are reported and skipped, and an empty folder list gives false.
        /// </summary>
        public static bool CheckLegacy()
        {
            foreach (string folder in MinoTixFolders)
            {
                // Paths are built under Variables.FSXpath, or under Variables.P3Daddons when isP3D
                // is set. Every panel.cfg method uses the same rule.
                string panelCFGpath = Variables.FSXpath + "\\SimObjects" + "\\Airplanes\\" + folder + "\\panel\\panel.cfg";

                if (Variables.isP3D)
                    panelCFGpath = Variables.P3Daddons + "\\SimObjects\\Airplanes" + "\\" + folder + "\\panel\\panel.cfg";

                if (!File.Exists(panelCFGpath))
                {
                    MessageBox.Show("File " + panelCFGpath + " does not exist.");
                    continue;
                }

                string entries = File.ReadAllText(panelCFGpath);

                //return true when we find that we are dealing with MinoTix3 model file 
                if (entries.IndexOf("MinoTix Briefing Panel") >= 0)
                    return true;
            }

            //didn't detect any legacy airbus setup
            return false;
        }

        /// <summary>
        /// True only when AIRBUS reads exactly "0". A missing file, a missing key or any other
        /// value gives false.
        /// </summary>
        public static bool VerifyDataIntegrity()
        {
            //check if this is new realization            
            string MinoTixDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                               + @"\MinoTix2010\Versions\AirbusLabs\SavedData\MinoTixData.ini";

            if (File.Exists(MinoTixDataPath))
            {
                IniFile MinoTixData = new IniFile(MinoTixDataPath);
                if (MinoTixData.IniReadValue("MinoTixData", "AIRBUS") == "0")
                    return true;
                else
                    return false;
            }
            else
                return false;

        }

        //verify that the DLL gauge is in the Gauges folder
        public static bool VerifyGaugePresent()
        {
            // Variables.p3dv4_above decides which gauge file name is looked for in the gauges
            // folder under Variables.FSXpath.
            if (Variables.p3dv4_above)
                return File.Exists(Path.Combine(Variables.FSXpath, "gauges\\MinoTixAirbusLabs64.gau"));
            else
                return File.Exists(Path.Combine(Variables.FSXpath, "gauges\\MinoTixAirbusLabs32.gau"));
        }      
               
        //search for the [Windows] entry and add MinoTix entry after the presence of [Window Titles] to the panel.cfg
        public static bool AddEntriesMinoTix()
        {
            // For each folder, inserts three window titles before the views header and appends the
            // embedded window sections, renumbered to follow the existing ones. Then it rewrites
            // panel.cfg.
            foreach (string folder in MinoTixFolders)
            {
                string panelCFGpath = Variables.FSXpath + "\\SimObjects" + "\\Airplanes\\" + folder + "\\panel\\panel.cfg";

                if (Variables.isP3D)
                    panelCFGpath = Variables.P3Daddons + "\\SimObjects\\Airplanes" + "\\" + folder + "\\panel\\panel.cfg";

                try
                {
                    File.AppendAllText(Variables.LogPath, folder + " panel.cfg path: " + panelCFGpath + "\n");
                }
                catch (Exception)
                {
                }

                if (!File.Exists(panelCFGpath))
                {
                    MessageBox.Show("File " + panelCFGpath + " does not exist.");
                    continue;
                }

                string entries = File.ReadAllText(panelCFGpath);
                List<string> listOfEntries = new List<string>(entries.Split('\n'));

                // index carries over between the two scans, so window lines are only read after
                // the titles header.
                int index = 0;
                int windowIndex = 0;
                //find [Window Title]
                while (index < listOfEntries.Count)
                {
                    //ignore comments
                    if (listOfEntries[index].ToLower().IndexOf("//") >= 0 && listOfEntries[index].ToLower().IndexOf("//") < 3)
                    {
                        // A line with "//" within its first three characters counts as a comment
                        // and is passed over in both scans.
                        index++;
                        continue;
                    }

                    // If the titles header never appears, index reaches Count, the second scan is
                    // skipped and the method returns false below.
                    if (listOfEntries[index].ToLower().IndexOf("[window titles]") >= 0)
                        break;
                    ++index;
                }

                //find [Views]
                while (index < listOfEntries.Count)
                {
                    //ignore comments
                    if (listOfEntries[index].ToLower().IndexOf("//") >= 0 && listOfEntries[index].ToLower().IndexOf("//") < 3)
                    {
                        index++;
                        continue;
                    }

                    // Reads the two characters after "window", so "window05=..." gives 5. A failed
                    // parse, such as on the "[Window Titles]" header itself, resets windowIndex to
                    // 0. It therefore ends as the number from the last line containing "window"
                    // before the views header.
                    if (listOfEntries[index].ToLower().IndexOf("window") >= 0)
                        int.TryParse(listOfEntries[index].Substring(6, 2), out windowIndex);

                    if (listOfEntries[index].ToLower().IndexOf("views") >= 0)
                        break;
                    ++index;
                }

                //add new lines after [Window Titles]
                if (index < listOfEntries.Count)
                {
                    // If windowIndex is 0, no titles are inserted, but the sections are still
                    // appended. All three inserts use the same index, so each lands above the one
                    // before: windowIndex 5 gives window06, window07 and window08 in order, just
                    // before the views line. A missing views line returns false, and folders
                    // already rewritten in this call stay rewritten.
                    if (windowIndex > 0)
                    {
                        listOfEntries.Insert(index, "window" + (windowIndex + 3).ToString("00") + "=MinoTix Panel Switcher");
                        listOfEntries.Insert(index, "window" + (windowIndex + 2).ToString("00") + "=MinoTix Secondary Panel");
                        listOfEntries.Insert(index, "window" + (windowIndex + 1).ToString("00") + "=MinoTix Main Panel");
                    }
                }
                else
                    return false;

                //clean-up existing list
                entries = "";

                // Rebuilds the text from trimmed lines joined by CRLF, which drops the '\r' left
                // by the split and any indentation.
                for (int ii = 0; ii < listOfEntries.Count; ii++)
                {
                    entries += listOfEntries[ii].Trim();
                    if (listOfEntries.Count - ii > 1)
                        entries += "\r\n";
                }

                // If the file did not end with a newline, a line break and a blank line are added.
                // Otherwise the text already ends with CRLF. Either way the appended block starts
                // on its own line.
                if (listOfEntries[listOfEntries.Count - 1].Trim() != "")
                {
                    entries += "\r\n";
                    entries += "\r\n";
                }

                //copy the proper entries based on simulator type
                int windowNumber = windowIndex;
                // Uses the embedded entries text, or its v4 variant when Variables.p3dv4_above is
                // set.
                string resource = Properties.Resources.entries;
                if (Variables.p3dv4_above)
                    resource = Properties.Resources.entries_v4;

                try
                {
                    File.AppendAllText(Variables.LogPath, "Used entries:\n");
                    File.AppendAllText(Variables.LogPath, resource + "\n");
                }
                catch (Exception)
                {
                }

                string[] resourceArray = resource.Split('\n');
                //adjust necessary window title indicies
                for (int jj = 0; jj < resourceArray.Length; jj++)
                {
                    // Each line containing "[window" is replaced whole by a header numbered on
                    // from windowIndex. With windowIndex 5 the sections become [Window06],
                    // [Window07] and so on, lining up with the inserted titles.
                    if (resourceArray[jj].ToLower().IndexOf("[window") >= 0)
                    {
                        windowNumber++;
                        resourceArray[jj] = "[Window" + windowNumber.ToString("00") + "]";
                    }
                }

                // Appended lines are trimmed and joined by CRLF, with no line break after the last
                // one.
                for (int ii = 0; ii < resourceArray.Length; ii++)
                {
                    entries += resourceArray[ii].Trim();
                    if (resourceArray.Length - ii > 1)
                        entries += "\r\n";
                }

                //write out entries
                File.WriteAllText(panelCFGpath, entries);
            }
            // Folders whose panel.cfg is missing are skipped and do not affect the result.
            return true;
        }

        /// <summary>
        /// Removes the marked block and every other line containing "minotix" in any case. An
        /// exception ends the whole run with false, after earlier folders have already been
        /// rewritten.
        /// </summary>
        public static bool RemoveEntriesMinoTix()
        {
            foreach (string folder in MinoTixFolders)
            {
                try
                {
                    string panelCFGpath = Variables.FSXpath + "\\SimObjects" + "\\Airplanes\\" + folder + "\\panel\\panel.cfg";

                    if (Variables.isP3D)
                        panelCFGpath = Variables.P3Daddons + "\\SimObjects\\Airplanes" + "\\" + folder + "\\panel\\panel.cfg";

                    if (!File.Exists(panelCFGpath))
                    {
                        MessageBox.Show("File " + panelCFGpath + " does not exist.");
                        continue;
                    }

                    string entries = File.ReadAllText(panelCFGpath);
                    List<string> listOfEntries = new List<string>(entries.Split('\n'));

                    //find the [MinoTix windows] section to delete
                    for (int ii = 0; ii < listOfEntries.Count; ii++)
                    {
                        // Searching backward from the last line pairs the first start marker with
                        // the last end marker, so everything between them is removed as one range.
                        if (listOfEntries[ii].ToLower().IndexOf("//minotix windows") >= 0)
                        {
                            for (int jj = listOfEntries.Count - 1; jj > ii; jj--)
                            {
                                if (listOfEntries[jj].ToLower().IndexOf("//minotix windows end") >= 0)
                                {
                                    // RemoveRange keeps the end-marker line itself; the next pass
                                    // deletes it because it contains the name.
                                    listOfEntries.RemoveRange(ii, (jj - ii));
                                    break;
                                }
                            }
                        }
                    }

                    //go for each line and remove entries that have MinoTix in them
                    int lineIndex = 0;
                    while (lineIndex < listOfEntries.Count)
                    {
                        // Removes any line containing the name in any case, including the inserted
                        // window titles and any unrelated line that mentions it.
                        if (listOfEntries[lineIndex].ToLower().IndexOf("minotix") >= 0)
                            listOfEntries.RemoveAt(lineIndex);
                        else
                            lineIndex++;
                    }

                    //clean-up existing entries
                    entries = "";

                    for (int ii = 0; ii < listOfEntries.Count; ii++)
                    {
                        entries += listOfEntries[ii].Trim();
                        if (listOfEntries.Count - ii > 1)
                            entries += "\r\n";
                    }

                    // The rewritten file has no trailing line break and no blank-line padding.
                    File.WriteAllText(panelCFGpath, entries);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error for " + folder + ":\n" + e.Message);
                    return false;
                }
            }

            return true;
        }

        //verify that resulting panel.cfg has proper entries added (new realisation)
        public static bool VerifyEntriesMinoTix()
        {
            // Each listed panel.cfg must hold a marked block of the expected span and exactly ten
            // lines containing the name. A missing file ends the check with false, where the add
            // and remove methods skip it.
            foreach (string folder in MinoTixFolders)
            {
                string panelCFGpath = Variables.FSXpath + "\\SimObjects" + "\\Airplanes\\" + folder + "\\panel\\panel.cfg";

                if (Variables.isP3D)
                    panelCFGpath = Variables.P3Daddons + "\\SimObjects\\Airplanes" + "\\" + folder + "\\panel\\panel.cfg";

                //if panel.cfg doesn't exist => stop and return false
                if (!File.Exists(panelCFGpath))
                {
                    MessageBox.Show("File " + panelCFGpath + " does not exist. Can't verify!");
                    return false;
                }

                string entries = File.ReadAllText(panelCFGpath);
                List<string> listOfEntries = new List<string>(entries.Split('\n'));

                //find the [MinoTix windows] section
                int ii;
                for (ii = 0; ii < listOfEntries.Count; ii++)
                {
                    if (listOfEntries[ii].ToLower().IndexOf("//minotix windows") >= 0 && listOfEntries[ii].ToLower().IndexOf("//minotix windows end") < 0)
                    {
                        int jj = listOfEntries.Count - 1;
                        while (jj > ii)
                        {
                            if (listOfEntries[jj].ToLower().IndexOf("//minotix windows end") >= 0)
                            {
                                // The end marker must come exactly 37 lines after the start
                                // marker, counted as the difference of their indices.
                                if (jj - ii != 37)
                                    return false;

                                break;
                            }
                            jj--;
                            // Running out of lines before finding an end marker after a start
                            // marker fails the check.
                            if (jj <= ii)
                                return false;
                        }
                    }
                }

                //count the number of MinoTix entries
                ii = 0;
                int numEntries = 0;
                for (ii = 0; ii < listOfEntries.Count; ii++)
                {
                    // Counts every line containing the name in any case, markers and window titles
                    // included.
                    if (listOfEntries[ii].ToLower().IndexOf("minotix") >= 0)
                        ++numEntries;
                }

                //exactly 10 entries expected in panel.cfg file
                if (numEntries != 10)
                    return false;
            }
            // An empty folder list passes with no checks.
            return true;
        }
    }
}
