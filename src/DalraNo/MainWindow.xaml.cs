/*
 * Drives the main window of a configuration tool that adds or removes entries in aircraft
 * panel.cfg files for three groups of aircraft folders. At startup the constructor resets the log,
 * finds out which simulator is installed, reads the local version and picks the first visible tab
 * from the registration state. When online, it also starts two background workers that fetch the
 * IP and the remote version. RefreshToggle and btnToggleMinoTix_Click share the static MinoTix
 * state: Init is given one group's folders, and then Verify/Add/Remove act on it. The tri-state
 * fields set by RefreshToggle choose the hover colours of the toggle buttons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Ini;

namespace DalraNo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Per-group toggle state: -1 means no refresh has set it yet, 0 means the entries were not
        /// verified and 1 means they were. Only RefreshToggle writes these. The hover handlers read
        /// them to choose which colour to animate toward.
        /// </summary>
        private int MinoTixA319Enabled = -1;
        private int MinoTixA320Enabled = -1;
        private int MinoTixA321Enabled = -1;
        /// <summary>
        /// Local version parsed from VersionCheck\version.txt. It stays 0.0 when that file is
        /// absent, and getCurrVersionDone compares the remote version against it.
        /// </summary>
        private double version;

        /// <summary>
        /// Each startup step has its own try block, so one failing step shows a message and the
        /// rest still run. InitializeComponent must come before the last block, because that block
        /// uses the named controls simVersion, lblTitle, tabsCont and lblIP.
        /// </summary>
        public MainWindow()
        {
            

            // Deleting and then appending starts a fresh log on each launch. Any error here is
            // swallowed, so a log that can't be written never stops startup.
            try
            {
                if ( System.IO.File.Exists( Variables.LogPath ) )
                {
                    System.IO.File.Delete( Variables.LogPath );
                }
                System.IO.File.AppendAllText( Variables.LogPath, "Start of log\n" );
            }
            catch ( Exception )
            {
            }

            //re-init MinoTix entries
            try
            {
                // Called with no arguments before any UI exists. A failure only shows a message
                // box, and startup goes on.
                MinoTix.Init();
            }
            catch ( Exception ex )
            {
                MessageBox.Show( "MinoTix Init Error:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
            }

            try
            {
                //Check if FSX/FSX:SE/P3D installation is located
                if ( !File.Exists( Variables.FSXpath + "\\fsx.exe" ) && !File.Exists( Variables.FSXpath + "\\Prepar3D.exe" ) )
                {
                    // The warning does not stop startup. The detection block below then matches
                    // neither executable, so isP3D keeps its prior value and simVersion keeps its
                    // markup content.
                    MessageBox.Show( "FSX/FSX:SE/P3D path not located properly.\n\nPlease launch MinoTix Manager from Main_Simulator_Folder\\MinoTix2010\\Versions\\AirbusLabs", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning );
                    System.IO.File.AppendAllText( Variables.LogPath, "FSX/FSX:SE/P3D path not located properly.\n\nPlease launch MinoTix Manager from Main_Simulator_Folder\\MinoTix2010\\Versions\\AirbusLabs\n" );
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show( "Path check error:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
            }

            //Initialize the rest of the UI
            try
            {
                // If this throws, the named controls may be null. The exceptions that follow then
                // end up in the "Interface error" handler at the end of the constructor.
                InitializeComponent();
            }
            catch ( Exception ex )
            {
                MessageBox.Show( "Init Error:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
            }

            //Fix WebBrowser
            try
            {
                // Any failure is ignored, so the embedded browser may simply keep its default
                // behaviour.
                WebBrowserHelper.FixBrowserVersion();
            }
            catch ( Exception )
            {
            }

            try
            {
                //Check for P3D
                if ( File.Exists( Variables.FSXpath + "\\Prepar3D.exe" ) )
                {
                    System.IO.File.AppendAllText( Variables.LogPath, "P3D found\n" );
                    Variables.isP3D = true;
                    // The file text is compared exactly, with no Trim. Content "5" sets
                    // p3dv4_above to true, but "5" followed by a line break falls to the default
                    // branch and sets it to false.
                    if ( File.Exists( Variables.StartupPath + "\\VersionCheck\\p3d.dat" ) )
                    {
                        Variables.p3dVersion = File.ReadAllText( Variables.StartupPath + "\\VersionCheck\\p3d.dat" );
                        System.IO.File.AppendAllText( Variables.LogPath, "p3d.dat found with: " + Variables.p3dVersion + "\n" );
                        simVersion.Content = "Prepar3D v" + Variables.p3dVersion;
                        switch ( Variables.p3dVersion )
                        {
                            case "6":
                                Variables.p3dv4_above = true;
                                break;
                            case "5":
                                Variables.p3dv4_above = true;
                                break;
                            case "4":
                                Variables.p3dv4_above = true;
                                break;
                            default:
                                Variables.p3dv4_above = false;
                                break;
                        }
						
                        // FindAddonsPath runs only for version 4 or later. In that case
                        // RefreshToggle and the toggle handler build aircraft paths from
                        // Variables.P3Daddons instead of FSXpath, because isP3D is true.
                        if ( Variables.p3dv4_above ) MinoTix.FindAddonsPath();
                    }
                    else
                    {
                        // With no p3d.dat the version is assumed to be "4". The switch below
                        // therefore always takes the true branch and FindAddonsPath always runs on
                        // this path.
                        Variables.p3dVersion = "4";
                        System.IO.File.AppendAllText( Variables.LogPath, "NO p3d.dat found, version fallback: " + Variables.p3dVersion + "\n" );
                        simVersion.Content = "Prepar3D v" + Variables.p3dVersion;

                        switch ( Variables.p3dVersion )
                        {
                            case "6":
                            case "5":
                            case "4":
                                Variables.p3dv4_above = true;
                                break;
                            default:
                                Variables.p3dv4_above = false;
                                break;
                        }
                        if ( Variables.p3dv4_above ) MinoTix.FindAddonsPath();
                    }
                }
                //Check for FSX
                else if ( File.Exists( Variables.FSXpath + "\\fsx.exe" ) )
                {
                    System.IO.File.AppendAllText( Variables.LogPath, "FSX found\n" );
                    Variables.isP3D = false;
                    // The presence of steam_api.dll in the simulator folder is the only thing that
                    // tells the two labels apart. isP3D is set to false, so aircraft paths use
                    // FSXpath.
                    if ( File.Exists( Variables.FSXpath + "\\steam_api.dll" ) ) simVersion.Content = "Steam FSX";
                    else simVersion.Content = "Microsoft FSX";
                }
                if ( File.Exists( Variables.StartupPath + "\\VersionCheck\\version.txt" ) )
                {
                    // The trimmed file text is parsed into a double, and double.ToString then
                    // builds the title. The shape of the title therefore depends on what
                    // ParseVersionString returns.
                    version = Helpers.ParseVersionString( File.ReadAllText( Variables.StartupPath + "\\VersionCheck\\version.txt" ).Trim() );
                    lblTitle.Content = "MinoTix - FSLabs Airbus v" + version.ToString();
                }
                //Hide the tab headers
                Style _tabItemStyle = new Style();
                // Collapsing every TabItem hides the headers, so the user can't switch tabs. Only
                // code changes SelectedIndex: 0 is the activation form, 1 the thank-you page
                // reached after Register, and 2 the page that btnAfterActivationRoger_Click leads
                // to.
                _tabItemStyle.Setters.Add( new Setter( UIElement.VisibilityProperty, Visibility.Collapsed ) );
                tabsCont.ItemContainerStyle = _tabItemStyle;
                //Check registration
                if ( MinoTix.GetRegistration() ) tabsCont.SelectedIndex = 2;
                else tabsCont.SelectedIndex = 0;
                //Keep the tabs hidden until they fade in
                tabsCont.Visibility = Visibility.Hidden;
                // The tabs stay hidden and transparent until a fade-in. When online, getIPDone
                // starts that fade. When offline, the else branch below starts it after a 1 second
                // delay.
                tabsCont.Opacity = 0;
                simVersion.Opacity = 0;
                lblIP.Content = "";
                // The two workers run at the same time and in no fixed order. Their completion
                // handlers touch controls, which relies on the workers being started here on the
                // UI thread so that completion returns to it.
                if ( Online.CheckForInternetConnection() )
                {
                    //get the user's IP Address
                    BackgroundWorker bw = new BackgroundWorker { WorkerSupportsCancellation = true };
                    bw.DoWork += new DoWorkEventHandler( getIPDoWork );
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler( getIPDone );
                    bw.RunWorkerAsync();
                    //check for updates
                    BackgroundWorker chk4update = new BackgroundWorker { WorkerSupportsCancellation = true };
                    chk4update.DoWork += new DoWorkEventHandler( getCurrVersionDoWork );
                    chk4update.RunWorkerCompleted += new RunWorkerCompletedEventHandler( getCurrVersionDone );
                    chk4update.RunWorkerAsync();
                }
                else
                {
                    // A single animation instance drives both elements: it waits 1 second, then
                    // fades from 0 to 1 over 2 seconds.
                    DoubleAnimation fadeIn = new DoubleAnimation( 0, 1, new Duration( TimeSpan.FromSeconds( 2.0 ) ) ) { BeginTime = TimeSpan.FromSeconds( 1.0 ) };
                    tabsCont.Visibility = Visibility.Visible;
                    tabsCont.BeginAnimation( OpacityProperty, fadeIn );
                    simVersion.BeginAnimation( OpacityProperty, fadeIn );
                }
                // Toggle buttons also call RefreshToggle from their Loaded handler, so the refresh
                // can run more than once during startup.
                RefreshToggle(); //Refresh toggle button text
            }
            catch ( Exception ex )
            {
                MessageBox.Show( "Interface error:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
            }
        }
        /// <summary>
        /// Runs on the worker thread and only stores the fetched text in Online.IP, without
        /// touching any control.
        /// </summary>
        public void getIPDoWork( object sender, DoWorkEventArgs e )
        {
            Online.IP = Online.Get( "http://www.crewvendor.example/cart/get_ip/get_ip.php" );
        }
        /// <summary>
        /// Runs whether or not the fetch succeeded, since e.Error is not checked. This keeps the
        /// tabs from staying hidden when the request fails.
        /// </summary>
        public void getIPDone( object sender, RunWorkerCompletedEventArgs e )
        {
            DoubleAnimation fadeIn = new DoubleAnimation( 0, 1, new Duration( TimeSpan.FromSeconds( 2.0 ) ) );
            tabsCont.Visibility = Visibility.Visible;
            tabsCont.BeginAnimation( OpacityProperty, fadeIn );
            simVersion.BeginAnimation( OpacityProperty, fadeIn );
            lblIP.BeginAnimation( OpacityProperty, fadeIn );
            // An empty result leaves the label blank, so the fade animations below show nothing.
            if ( Online.IP != string.Empty )
            {

                lblIP.Content = "Your IP address has been logged: " + Online.IP;
            }
            else
            {
                lblIP.Content = "";
            }
            // The fade-out starts on the same Opacity property with a 10 second BeginTime, then
            // runs for 2 seconds.
            DoubleAnimation fadeOut = new DoubleAnimation( 1, 0, new Duration( TimeSpan.FromSeconds( 2.0 ) ) ) { BeginTime = TimeSpan.FromSeconds( 10.0 ) };
            lblIP.BeginAnimation( OpacityProperty, fadeOut );
        }
        public void getCurrVersionDoWork( object sender, DoWorkEventArgs e )
        {
            // Runs on the worker thread. The downloaded text goes straight to ParseVersionString,
            // and the result is stored for getCurrVersionDone to read.
            Online.CurrentVersion = Helpers.ParseVersionString( Online.Get( "https://www.crewvendor.example/minotix_ver/airbus_labs_code.txt" ) );
        }
        public void getCurrVersionDone( object sender, RunWorkerCompletedEventArgs e )
        {
            // A prompt appears only when the remote version is non-zero and strictly greater. For
            // example, a local 1.5 against a remote 1.6 prompts, while a remote 0 (no usable data)
            // never does. When version.txt was missing, version is 0, so any non-zero remote value
            // prompts.
            if ( Online.CurrentVersion > version && Online.CurrentVersion != 0 )
            {
                string messageBoxText = "An important software update is available for your version of MinoTix FSLabs Airbus.\n\nDo you want to visit the update page?";
                string caption = "Update available";
                MessageBoxButton button = MessageBoxButton.YesNo;
                MessageBoxImage icon = MessageBoxImage.Exclamation;
                if ( MessageBox.Show( messageBoxText, caption, button, icon ) == MessageBoxResult.Yes )
                {
                    OpenURL( "http://www.crewvendor.example/cart/pages/Flight-Sim-Labs-Airbus.html" );
                }
            }
        }

        #region InputValidation

        #region GotFocus
        private void textBox_GotFocus( object sender, RoutedEventArgs e )
        {

            TextBox txtBox = sender as TextBox;
            // The From values match the brushes that textBox_LostFocus assigns, so every focus
            // animation starts from the resting colours. Both animations take 0.2 seconds.
            ColorAnimation ca0 = new ColorAnimation( (Color)ColorConverter.ConvertFromString( "#7FFFFFFF" ), (Color)ColorConverter.ConvertFromString( "#BF093B79" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            ColorAnimation ca1 = new ColorAnimation( (Color)ColorConverter.ConvertFromString( "#FF000000" ), (Color)ColorConverter.ConvertFromString( "#FFFFFFFF" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            Storyboard.SetTarget( ca0, txtBox );
            Storyboard.SetTarget( ca1, txtBox );
            Storyboard.SetTargetProperty( ca0, new PropertyPath( "Background.Color" ) );
            Storyboard.SetTargetProperty( ca1, new PropertyPath( "Foreground.Color" ) );
            Storyboard stb = new Storyboard();
            stb.Children.Add( ca0 );
            stb.Children.Add( ca1 );
            stb.Begin();
        }
        #endregion
        #region LostFocus
        /// <summary>
        /// Sets new frozen brushes at once instead of animating back. Replacing the brush objects
        /// also drops whatever the focus storyboard left on the old brushes.
        /// </summary>
        private void textBox_LostFocus( object sender, RoutedEventArgs e )
        {
            TextBox txtBox = sender as TextBox;
            BrushConverter brushConverter = new BrushConverter();
            Brush brush;
            brush = (Brush)brushConverter.ConvertFrom( "#7FFFFFFF" );
            brush.Freeze();
            txtBox.Background = brush;
            brush = (Brush)brushConverter.ConvertFrom( "#FF000000" );
            brush.Freeze();
            txtBox.Foreground = brush;
        }
        #endregion
        //
        // Validation Functions
        //
        #region Validation

        private bool isOnlyLetters( string input )
        {
            // Returns true for any non-empty string, because no per-character check follows. An
            // empty name is the only input this rejects.
            if ( input.Length == 0 )
                return false;
            return true;
        }

        /// <summary>
        /// Returns false for an empty string or for any character that Char.IsDigit rejects.
        /// Char.IsDigit also accepts decimal digits outside ASCII.
        /// </summary>
        private bool isOnlyDigits( string input )
        {
            if ( input.Length == 0 )
                return false;
            foreach ( char c in input )
            {
                if ( !System.Char.IsDigit( c ) )
                    return false;
            }
            return true;
        }

        //
        //UI
        //
        private void btnSubmitActivation_Click( object sender, RoutedEventArgs e )
        {
            // The checks run in order: names, then email, then order number. Only the first
            // failure shows its message, and Register runs only when all three pass.
            if ( isOnlyLetters( txtFirstName.Text ) && isOnlyLetters( txtLastName.Text ) )
            {
                if ( txtEmail.Text.IndexOf( "@" ) >= 1 && ( ( txtEmail.Text.LastIndexOf( "." ) >= 3 ) && ( txtEmail.Text.LastIndexOf( "." ) > txtEmail.Text.IndexOf( "@" ) ) ) )
                {
                    if ( txtOrderNum.Text.Length > 0 )
                    {
                        // Register receives only the last name; the order number is checked for
                        // length but not passed on. When Register returns false, no message is
                        // shown and the tab does not change.
                        if ( MinoTix.Register( txtLastName.Text ) )
                        {
                            lblThankYou.Content = "Thank you Captain " + txtLastName.Text + " for your purchase!";

                            //show thank you panel
                            tabsCont.SelectedIndex = 1;
                        }
                    }
                    else
                    {
                        MessageBox.Show( "Invalid order number" );
                    }
                }
                else
                {
                    MessageBox.Show( "Invalid email address" );
                }
            }
            else
            {
                MessageBox.Show( "Invalid name" );
            }
        }

        private void btnAfterActivationRoger_Click( object sender, RoutedEventArgs e )
        {
            // Moves to the page at index 2 and refreshes, so the toggle labels show the current
            // panel.cfg state.
            tabsCont.SelectedIndex = 2;
            RefreshToggle();
        }
        #region TopButtons
        private void btnBuyNow_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "https://www.crewvendor.example/" );
        }
        private void btnExit_Click( object sender, RoutedEventArgs e )
        {
            this.Close();
        }
        #endregion
        #region ConfigButtons

        /// <summary>
        /// Checks the three aircraft groups in turn. For each, it builds a panel.cfg path per
        /// candidate folder (under P3Daddons when isP3D, otherwise under FSXpath) and keeps the
        /// folders whose file exists. It then calls Init with them and asks VerifyEntriesMinoTix to
        /// set the group's flag and button label. A group with no usable folders hides its button.
        /// Every checked path and count is collected in deb and written to debug.txt.
        /// </summary>
        private void RefreshToggle()
        {
            List<string> MinoTixFSLabs = new List<string>();
            List<string> candidateFolders = new List<string>();

            int cnt = 0;
            string deb = "";

            // This first group requires every listed folder to exist (cnt must equal the list
            // size), and Init gets the full list. The other two groups accept any non-empty subset
            // and pass only the folders found.
            MinoTixFSLabs.Add( "FSLabs A319 CFM" );
            MinoTixFSLabs.Add( "FSLabs A319 IAE" );

            foreach ( string folder in MinoTixFSLabs )
            {
                string path = Variables.FSXpath + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                if ( Variables.isP3D ) path = Variables.P3Daddons + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                deb += path + "\n";
                if ( File.Exists( path ) )
                {
                    cnt++;
                }
            }
            deb += "FSLabs A319:\t" + cnt.ToString() + "\n\n";

            // Example: if only one of the two folders has a panel.cfg, cnt is 1 against a count of
            // 2, so the button is hidden and MinoTixA319Enabled is left as it was.
            if ( cnt == MinoTixFSLabs.Count )
            {
                MinoTix.Init( MinoTixFSLabs );

                // Init must come before Verify for each group, because Verify checks whatever
                // folder set the last Init supplied.
                if( MinoTix.VerifyEntriesMinoTix() == true )
                {
                    MinoTixA319Enabled = 1;
                    // The label lives inside the button's control template and is looked up by
                    // name. If it isn't found, only the flag changes.
                    Label btnLabel = (Label)btnToggleMinoTixA319X.Template.FindName( "lblBtnContent", btnToggleMinoTixA319X );
                    if ( btnLabel != null )
                    {
                        btnLabel.Content = "MinoTix A319X is enabled. Click to disable!";
                        // The enabled and disabled background colours used here are the same two
                        // values the hover handlers swap between.
                        btnLabel.Background = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( "#AA24DE2C" ) );
                    }
                }
                else
                {
                    MinoTixA319Enabled = 0;
                    Label btnLabel = (Label)btnToggleMinoTixA319X.Template.FindName( "lblBtnContent", btnToggleMinoTixA319X );
                    if ( btnLabel != null )
                    {
                        btnLabel.Content = "MinoTix A319X is disabled. Click to enable!";
                        btnLabel.Background = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( "#AADE2424" ) );
                    }
                }
            }
            else
            {
                // Hiding the button does not reset MinoTixA319Enabled, so a value from an earlier
                // refresh stays.
                btnToggleMinoTixA319X.Visibility = Visibility.Hidden;
            }

            // New lists so the A320 group starts empty; the A319 list was already handed to Init.
            MinoTixFSLabs = new List<string>();
            candidateFolders = new List<string>();

            candidateFolders.Add( "FSLabs A320 CFM" );
            candidateFolders.Add( "FSLabs A320 IAE" );
            candidateFolders.Add( "FSLabs A320-SL CFM" );
            candidateFolders.Add( "FSLabs A320-SL IAE" );

            cnt = 0;
            foreach ( string folder in candidateFolders )
            {
                string path = Variables.FSXpath + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                if ( Variables.isP3D ) path = Variables.P3Daddons + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                deb += path + "\n";
                if ( File.Exists( path ) )
                {
                    MinoTixFSLabs.Add( folder );
                    cnt++;
                }
            }
            // Logs the count of folders found, which matches cnt for this group.
            deb += "FSLabs A320:\t" + MinoTixFSLabs.Count.ToString() + "\n\n";

            // Any single installed folder is enough. For example, finding only "FSLabs A320-SL
            // IAE" gives Init a list of one.
            if ( MinoTixFSLabs.Count > 0 )
            {
                MinoTix.Init( MinoTixFSLabs );

                if( MinoTix.VerifyEntriesMinoTix() == true )
                {
                    MinoTixA320Enabled = 1;
                    Label btnLabel = (Label)btnToggleMinoTixA320X.Template.FindName( "lblBtnContent", btnToggleMinoTixA320X );
                    if ( btnLabel != null )
                    {
                        btnLabel.Content = "MinoTix A320X is enabled. Click to disable!";
                        btnLabel.Background = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( "#AA24DE2C" ) );
                    }
                }
                else
                {
                    MinoTixA320Enabled = 0;
                    Label btnLabel = (Label)btnToggleMinoTixA320X.Template.FindName( "lblBtnContent", btnToggleMinoTixA320X );
                    if ( btnLabel != null )
                    {
                        btnLabel.Content = "MinoTix A320X is disabled. Click to enable!";
                        btnLabel.Background = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( "#AADE2424" ) );
                    }
                }
            }
            else
            {
                btnToggleMinoTixA320X.Visibility = Visibility.Hidden;
            }

            MinoTixFSLabs = new List<string>();
            candidateFolders = new List<string>();

            candidateFolders.Add( "FSLabs A321 CFM" );
            candidateFolders.Add( "FSLabs A321 IAE" );
            candidateFolders.Add( "FSLabs A321-SL CFM" );
            candidateFolders.Add( "FSLabs A321-SL IAE" );

            cnt = 0;
            foreach ( string folder in candidateFolders )
            {
                string path = Variables.FSXpath + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                if ( Variables.isP3D ) path = Variables.P3Daddons + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                deb += path + "\n";
                if ( File.Exists( path ) )
                {
                    MinoTixFSLabs.Add( folder );
                    cnt++;
                }
            }
            deb += "FSLabs A321:\t" + MinoTixFSLabs.Count.ToString() + "\n\n";

            // Same rule as the A320 group. After this block, the last Init call leaves the MinoTix
            // state on the A321 folder list.
            if ( MinoTixFSLabs.Count > 0 )
            {
                MinoTix.Init( MinoTixFSLabs );
                if( MinoTix.VerifyEntriesMinoTix() == true )
                {
                    MinoTixA321Enabled = 1;
                    Label btnLabel = (Label)btnToggleMinoTixA321X.Template.FindName( "lblBtnContent", btnToggleMinoTixA321X );
                    if ( btnLabel != null )
                    {
                        btnLabel.Content = "MinoTix A321X is enabled. Click to disable!";
                        btnLabel.Background = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( "#AA24DE2C" ) );
                    }
                }
                else
                {
                    MinoTixA321Enabled = 0;
                    Label btnLabel = (Label)btnToggleMinoTixA321X.Template.FindName( "lblBtnContent", btnToggleMinoTixA321X );
                    if ( btnLabel != null )
                    {
                        btnLabel.Content = "MinoTix A321X is disabled. Click to enable!";
                        btnLabel.Background = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( "#AADE2424" ) );
                    }
                }
            }
            else
            {
                btnToggleMinoTixA321X.Visibility = Visibility.Hidden;
            }

            try
            {
                // Overwrites debug.txt on every refresh with this call's paths and counts. A write
                // failure is ignored so the refresh itself still completes.
                System.IO.File.WriteAllText( Variables.StartupPath + "\\debug.txt", deb );
            }
            catch ( Exception )
            {
            }
        }
        /// <summary>
        /// The group is chosen from the clicked button's Name. Any other name leaves the candidate
        /// list empty, so Init receives an empty list.
        /// </summary>
        private void btnToggleMinoTix_Click( object sender, RoutedEventArgs e )
        {
            // Its return value is not used, so this check never stops the toggle.
            MinoTix.VerifyGaugePresent();

            List<string> MinoTixFSLabs = new List<string>();
            List<string> candidateFolders = new List<string>();
            string buttonName = ( (Button)sender ).Name;
            switch ( buttonName )
            {
                case "btnToggleMinoTixA319X":

                    candidateFolders.Add( "FSLabs A319 CFM" );
                    candidateFolders.Add( "FSLabs A319 IAE" );
                    break;
                case "btnToggleMinoTixA320X":
                    candidateFolders.Add( "FSLabs A320 CFM" );
                    candidateFolders.Add( "FSLabs A320 IAE" );
                    candidateFolders.Add( "FSLabs A320-SL CFM" );
                    candidateFolders.Add( "FSLabs A320-SL IAE" );
                    break;
                case "btnToggleMinoTixA321X":
                    candidateFolders.Add( "FSLabs A321 CFM" );
                    candidateFolders.Add( "FSLabs A321 IAE" );
                    candidateFolders.Add( "FSLabs A321-SL CFM" );
                    candidateFolders.Add( "FSLabs A321-SL IAE" );
                    break;
            }

            foreach ( string folder in candidateFolders )
            {
                string path = Variables.FSXpath + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                if ( Variables.isP3D ) path = Variables.P3Daddons + "\\SimObjects\\Airplanes\\" + folder + "\\panel\\panel.cfg";
                if ( File.Exists( path ) ) MinoTixFSLabs.Add( folder );
            }
            // Only the folders that exist are passed. Unlike RefreshToggle, the A319 group here
            // accepts a partial set.
            MinoTix.Init( MinoTixFSLabs);

            // When CheckLegacy returns true, nothing is changed and RefreshToggle does not run, so
            // labels and flags keep their old values.
            if ( MinoTix.CheckLegacy() == false )
            {
                if ( MinoTix.VerifyEntriesMinoTix() == true )
                {
                    // Verify runs again after removal because the removal can fail silently.
                    // Entries still present trigger the warning below.
                    MinoTix.RemoveEntriesMinoTix(); //"Disable"
                    if ( MinoTix.VerifyEntriesMinoTix() == true )
                    {
                        MessageBox.Show( "The MinoTix window and gauge entries were not removed from the panel.cfg file. This is most likely due to Windows write permission issues. Please disable User Account Control (UAC) fully and run this Config Manager as Admin. Please consult the MinoTix Support forum for additional assistance.", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning );
                    }
                }
                else
                {
                    // Scans every running process for two name fragments, using case-sensitive
                    // matching. It warns at most once because of the break, and enabling continues
                    // either way.
                    foreach ( System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcesses() )
                    {

                        if ( proc.ProcessName.IndexOf( "ss2svc" ) >= 0 || proc.ProcessName.IndexOf( "ss2uilauncher" ) >= 0 )
                        {
                            MessageBox.Show( "Caution: Asus Sonic Studio has been detected. This software may render MinoTix's speech recognition system inop.\nPlease visit the MinoTix Support Forum for assistance.", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning );
                            break;
                        }
                    }

                    MinoTix.RemoveEntriesMinoTix(); //"Fix" repeated install problems, bad entries
                    MinoTix.AddEntriesMinoTix(); //"Enable"
                    // Verifying after the remove-then-add pair checks the combined result. A write
                    // that failed leaves the entries absent and brings up the warning.
                    if ( MinoTix.VerifyEntriesMinoTix() == false )
                    {
                        MessageBox.Show( "The required MinoTix window and gauge entries were not added to the panel.cfg file. This is most likely due to Windows write permission issues. Please disable User Account Control (UAC) fully and run this Config Manager as Admin. Please consult the MinoTix Support forum for additional assistance.", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning );
                    }
                }
                // Re-reads all three groups from disk, which updates every flag and label and
                // re-runs Init for each group in turn.
                RefreshToggle();
            }
            else
            {
                MessageBox.Show( "The old, legacy version of MinoTix was detected in your panel.cfg file. Please re-install the aircraft to restore your panel.cfg file to its original condition.\n\nAfter you have done that, try again to enable MinoTix", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning );
            }
        }

        /// <summary>
        /// Previews the click's outcome: an enabled button animates toward the disabled colour, and
        /// a disabled one toward the enabled colour. State -1 also goes toward the disabled colour.
        /// Each animation starts from the label's current SolidColorBrush colour and takes 0.2
        /// seconds.
        /// </summary>
        private void ToggleButton_MouseEnter( object sender, MouseEventArgs e )
        {
            Button context = (Button)sender;
            Label label = (Label)context.Template.FindName( "lblBtnContent", context );
            Storyboard storyboard = new Storyboard();
            ColorAnimation tmp = null;
            int test = -1;
            switch( context.Name )
            {
                case "btnToggleMinoTixA319X":
                    test = MinoTixA319Enabled;
                    break;
                case "btnToggleMinoTixA320X":
                    test = MinoTixA320Enabled;
                    break;
                case "btnToggleMinoTixA321X":
                    test = MinoTixA321Enabled;
                    break;
            }
            if( test == 1 )
            {
                tmp = new ColorAnimation( ( (SolidColorBrush)label.Background ).Color, (Color)ColorConverter.ConvertFromString( "#AADE2424" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            }
            else if( test == 0 )
            {
                tmp = new ColorAnimation( ( (SolidColorBrush)label.Background ).Color, (Color)ColorConverter.ConvertFromString( "#AA24DE2C" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            }
            else
            {
                tmp = new ColorAnimation( ( (SolidColorBrush)label.Background ).Color, (Color)ColorConverter.ConvertFromString( "#AADE2424" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            }
            if ( label != null && tmp != null )
            {
                Storyboard.SetTarget( tmp, label );
                Storyboard.SetTargetProperty( tmp, new PropertyPath( "Background.Color" ) );
                storyboard.Children.Add( tmp );
            }
            storyboard.Begin();
        }
        /// <summary>
        /// Returns the label to the colour of its stored state. State -1 uses the neutral colour
        /// that the text boxes use at rest.
        /// </summary>
        private void ToggleButton_MouseLeave( object sender, MouseEventArgs e )
        {
            Button context = (Button)sender;
            Label label = (Label)context.Template.FindName( "lblBtnContent", context );
            Storyboard storyboard = new Storyboard();
            ColorAnimation tmp = null;
            int test = -1;
            switch ( context.Name )
            {
                case "btnToggleMinoTixA319X":
                    test = MinoTixA319Enabled;
                    break;
                case "btnToggleMinoTixA320X":
                    test = MinoTixA320Enabled;
                    break;
                case "btnToggleMinoTixA321X":
                    test = MinoTixA321Enabled;
                    break;
            }
            if( test == 1 )
            {
                tmp = new ColorAnimation( ( (SolidColorBrush)label.Background ).Color, (Color)ColorConverter.ConvertFromString( "#AA24DE2C" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            }
            else if( test == 0 )
            {
                tmp = new ColorAnimation( ( (SolidColorBrush)label.Background ).Color, (Color)ColorConverter.ConvertFromString( "#AADE2424" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            }
            else
            {
                tmp = new ColorAnimation( ( (SolidColorBrush)label.Background ).Color, (Color)ColorConverter.ConvertFromString( "#7FFFFFFF" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            }
            if ( label != null && tmp != null )
            {
                Storyboard.SetTarget( tmp, label );
                Storyboard.SetTargetProperty( tmp, new PropertyPath( "Background.Color" ) );
                storyboard.Children.Add( tmp );
            }
            storyboard.Begin();
        }

        /// <summary>
        /// Animates the template label's foreground and background together over 0.2 seconds, using
        /// fixed From values. Button_MouseLeave runs the same two animations in reverse, so leaving
        /// mid-animation jumps to the leave animation's starting colours.
        /// </summary>
        private void Button_MouseEnter( object sender, MouseEventArgs e )
        {
            Button context = (Button)sender;
            DependencyObject tmp = (DependencyObject)context.Template.FindName( "lblBtnContent", context );
            Storyboard storyboard = new Storyboard();
            
            ColorAnimation ca0 = new ColorAnimation( (Color)ColorConverter.ConvertFromString( "#FF093B79" ), (Color)ColorConverter.ConvertFromString( "#FFFFFFFF" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            ColorAnimation ca1 = new ColorAnimation( (Color)ColorConverter.ConvertFromString( "#7FFFFFFF" ), (Color)ColorConverter.ConvertFromString( "#BF295C9D" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );

            if ( tmp != null )
            {
                Storyboard.SetTarget( ca0, tmp );
                Storyboard.SetTargetProperty( ca0, new PropertyPath( "Foreground.Color" ) );
                storyboard.Children.Add( ca0 );

                Storyboard.SetTarget( ca1, tmp );
                Storyboard.SetTargetProperty( ca1, new PropertyPath( "Background.Color" ) );
                storyboard.Children.Add( ca1 );
            }
            storyboard.Begin();
        }
        private void Button_MouseLeave( object sender, MouseEventArgs e )
        {

            Button context = (Button)sender;
            DependencyObject tmp = (DependencyObject)context.Template.FindName( "lblBtnContent", context );
            Storyboard storyboard = new Storyboard();

            ColorAnimation ca0 = new ColorAnimation( (Color)ColorConverter.ConvertFromString( "#FFFFFFFF" ), (Color)ColorConverter.ConvertFromString( "#FF093B79" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );
            ColorAnimation ca1 = new ColorAnimation( (Color)ColorConverter.ConvertFromString( "#BF295C9D" ), (Color)ColorConverter.ConvertFromString( "#7FFFFFFF" ), new Duration( TimeSpan.FromSeconds( 200 / 1000d ) ) );

            if ( tmp != null )
            {
                Storyboard.SetTarget( ca0, tmp );
                Storyboard.SetTargetProperty( ca0, new PropertyPath( "Foreground.Color" ) );
                storyboard.Children.Add( ca0 );

                Storyboard.SetTarget( ca1, tmp );
                Storyboard.SetTargetProperty( ca1, new PropertyPath( "Background.Color" ) );
                storyboard.Children.Add( ca1 );
            }
            storyboard.Begin();
        }
        /// <summary>
        /// Scales the template label from 1.0 to 1.1 over 0.1 seconds. The property path needs the
        /// label's RenderTransform to be a TransformGroup whose first child is a ScaleTransform, or
        /// the storyboard cannot resolve the target.
        /// </summary>
        private void TopButton_MouseEnter( object sender, MouseEventArgs e )
        {
            Button context = (Button)sender;
            DependencyObject tmp = (DependencyObject)context.Template.FindName( "lblBtnContent", context );
            Storyboard storyboard = new Storyboard();

            DoubleAnimation da0 = new DoubleAnimation( 1.0, 1.1, new Duration( TimeSpan.FromSeconds( 0.1 ) ) );
            DoubleAnimation da1 = new DoubleAnimation( 1.0, 1.1, new Duration( TimeSpan.FromSeconds( 0.1 ) ) );

            if ( tmp != null )
            {
                Storyboard.SetTarget( da0, tmp );
                Storyboard.SetTarget( da1, tmp );
                Storyboard.SetTargetProperty( da0, new PropertyPath( "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)" ) );
                Storyboard.SetTargetProperty( da1, new PropertyPath( "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)" ) );
                storyboard.Children.Add( da0 );
                storyboard.Children.Add( da1 );
            }
            storyboard.Begin();
        }
        private void TopButton_MouseLeave( object sender, MouseEventArgs e )
        {
            Button context = (Button)sender;
            DependencyObject tmp = (DependencyObject)context.Template.FindName( "lblBtnContent", context );
            Storyboard storyboard = new Storyboard();

            // Mirrors TopButton_MouseEnter by going from 1.1 back to 1.0, with the same fixed From
            // value.
            DoubleAnimation da0 = new DoubleAnimation( 1.1, 1.0, new Duration( TimeSpan.FromSeconds( 0.1 ) ) );
            DoubleAnimation da1 = new DoubleAnimation( 1.1, 1.0, new Duration( TimeSpan.FromSeconds( 0.1 ) ) );

            if ( tmp != null )
            {
                Storyboard.SetTarget( da0, tmp );
                Storyboard.SetTarget( da1, tmp );
                Storyboard.SetTargetProperty( da0, new PropertyPath( "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)" ) );
                Storyboard.SetTargetProperty( da1, new PropertyPath( "(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)" ) );
                storyboard.Children.Add( da0 );
                storyboard.Children.Add( da1 );
            }
            storyboard.Begin();
        }
        private void btnLogs_Click( object sender, RoutedEventArgs e )
        {
            // Both logs are read from the roaming application data folder. A missing file shows a
            // placeholder text instead of raising an error.
            string FilePath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\MinoTix2010\\Versions\\AirbusLabs\\CVR\\MinoTixCVR.log";
            if ( File.Exists( FilePath ) )
            {
                txtLog1.Text = File.ReadAllText( FilePath );
            }
            else
            {
                txtLog1.Text = "File MinoTixCVR.log not found";
            }

            FilePath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\MinoTix2010\\Speech Engine Log\\MinoTixSpeechEngine.log";
            if ( File.Exists( FilePath ) )
            {
                txtLog2.Text = File.ReadAllText( FilePath );
            }
            else
            {
                txtLog2.Text = "File MinoTixSpeechEngine.log not found";
            }
            // The panel is shown even when both files are missing, so the placeholders are
            // visible.
            logPanel.Visibility = Visibility.Visible;
        }

        private void OpenURL( string target )
        {
            // Passes the target straight to Process.Start to open it with its associated handler.
            // Exceptions are not caught here, so they reach the calling click handler.
            Process.Start( target );
        }
        private void btnOPSManual_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "http://support.crewvendor.example/help/manuals/#pageid=fslabs_airbus" );
        }

        private void btnNewsletter_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "http://www.crewvendor.example/cart/pages/Newsletter.html" );
        }

        private void btnSocial_Click( object sender, RoutedEventArgs e )
        {
            // The panel opens only when the ini file exists. The two IDs are read from keys
            // Reserved1 and Reserved2 in section MinoTixData, the same keys btnSaveSocial_Click
            // writes.
            string FilePath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\MinoTix2010\\General\\MinoTixGeneral.ini";
            if ( File.Exists( FilePath ) )
            {
                IniFile ini = new IniFile( FilePath );

                txtFacebookID.Text = ini.IniReadValue( "MinoTixData", "Reserved1" );
                txtTwitterID.Text = ini.IniReadValue( "MinoTixData", "Reserved2" );

                socialPanel.Visibility = Visibility.Visible;
            }
            else
            {
                MessageBox.Show( "Could not find MinoTix configuration file." );
                return;
            }
        }

        private void btnUpdatePage_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "http://www.crewvendor.example/cart/pages/Flight-Sim-Labs-Airbus.html" );
        }

        private void btnSupportForum_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "https://www.avsim.com/forums/forum/860-minotix-flight-sim-labs-airbus/" );
        }
        private void btnMap_Click( object sender, RoutedEventArgs e )
        {
            // Loads the page inside the embedded webFrame rather than an external browser, which
            // is why the constructor calls FixBrowserVersion.
            webFrame.Source = new Uri( "http://tracker.crewvendor.example:8080/SimpleTracker/map.do", UriKind.Absolute );

            webPanel.Visibility = Visibility.Visible;
        }

        private void btnTwitter_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "https://twitter.com/MinoTix" );
        }

        private void btnFacebook_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "https://www.facebook.com/minotix/" );
        }

        private void btnWeb_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "https://www.crewvendor.example/" );
        }

        private void btnCloseWeb_Click( object sender, RoutedEventArgs e )
        {
            webPanel.Visibility = Visibility.Hidden;
        }

        private void btnCloseLog_Click( object sender, RoutedEventArgs e )
        {
            logPanel.Visibility = Visibility.Hidden;
        }

        private void btnCloseSystemCheck_Click( object sender, RoutedEventArgs e )
        {
            systemCheckPanel.Visibility = Visibility.Hidden;
        }

        private void btnCloseSocial_Click( object sender, RoutedEventArgs e )
        {
            socialPanel.Visibility = Visibility.Hidden;
        }

        private void btnCloseAbout_Click( object sender, RoutedEventArgs e )
        {
            aboutPanel.Visibility = Visibility.Hidden;
        }

        private void btnReportPiracy_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "http://www.crewvendor.example/cart/pages/Report-Piracy.html" );
        }

        private void btnToggleMinoTix_Loaded( object sender, RoutedEventArgs e )
        {
            // Every Loaded event handled here runs the full three-group refresh. The template
            // labels looked up in RefreshToggle are only available once the buttons have loaded.
            RefreshToggle();
        }

        private void btnAbout_Click( object sender, RoutedEventArgs e )
        {
            aboutPanel.Visibility = Visibility.Visible;
        }
        #endregion
        #region SocialButtons
        private void btnSocialStep1_Click( object sender, RoutedEventArgs e )
        {
            OpenURL( "http://social.crewvendor.example/" );
        }
        #endregion
        #region SocialSave
        /// <summary>
        /// Writes both text boxes back to the same ini keys that btnSocial_Click reads. No file is
        /// created: if the ini is missing, only a message is shown.
        /// </summary>
        private void btnSaveSocial_Click( object sender, RoutedEventArgs e )
        {
            string FilePath = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\MinoTix2010\\General\\MinoTixGeneral.ini";
            if ( File.Exists( FilePath ) )
            {

                IniFile ini = new IniFile( FilePath );
                ini.IniWriteValue( "MinoTixData", "Reserved1", txtFacebookID.Text );
                ini.IniWriteValue( "MinoTixData", "Reserved2", txtTwitterID.Text );

                // The confirmation label is made fully opaque, then fades out over 2 seconds after
                // a 2 second delay. Setting Opacity first makes a repeated save show the label
                // again.
                DoubleAnimation fadeOut = new DoubleAnimation( 1, 0, new Duration( TimeSpan.FromSeconds( 2.0 ) ) ) { BeginTime = TimeSpan.FromSeconds( 2.0 ) };
                lblSocialSettingsSaved.Visibility = Visibility.Visible;
                lblSocialSettingsSaved.Opacity = 1;
                lblSocialSettingsSaved.BeginAnimation( OpacityProperty, fadeOut );
            }
            else
            {
                MessageBox.Show( "Could not find MinoTix configuration file." );
                return;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
