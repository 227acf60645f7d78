/*
 * Tests cover version-string parsing, fetching a served version text over a local HTTP listener,
 * the bitness-dependent gauge lookup and the line layout of the two entries resources. Tests that
 * change the shared static settings Variables.FSXpath and Variables.p3dv4_above restore them in
 * finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DalraNo;
using Xunit;

namespace DalraNo.Tests
{
    public class DalraNoTests
    {
        [Fact]
        public void ParseVersionString_TakesTheFirstTwoPartsOfAVersion()
        {
            Assert.Equal( 4.5, Helpers.ParseVersionString( "P3D v4.5.12.14796" ) );
            // A string holding two separate numbers gives 0.0, not either number.
            Assert.Equal( 0.0, Helpers.ParseVersionString( "build 1.2 of 3.4" ) );
            Assert.Equal( 0.0, Helpers.ParseVersionString( "" ) );
        }

        [Fact]
        public void UpdateCheck_ReadsTheServedVersion_AndGivesEmptyWhenTheServerIsGone()
        {
            // Binding to port 0 lets the system pick a free port; it is stopped at once so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            int port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/airbus_labs_code.txt";

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
            listener.Start();
            // The server thread answers exactly one request, so the second Online.Get below finds
            // nothing listening.
            Thread server = new Thread( () =>
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes( "MinoTix FSLabs Airbus v1.7.2\n" );
                context.Response.OutputStream.Write( body, 0, body.Length );
                context.Response.Close();
            } );
            server.Start();

            string text = Online.Get( url );
            // Joining first lets the response finish before the listener is stopped.
            server.Join();
            listener.Stop();

            Assert.Equal( "MinoTix FSLabs Airbus v1.7.2\n", text );
            // "v1.7.2" keeps its first two parts and parses to 1.7.
            Assert.Equal( 1.7, Helpers.ParseVersionString( text ) );
            // With the listener stopped the request fails, and Online.Get catches the exception
            // and returns an empty string.
            Assert.Equal( string.Empty, Online.Get( url ) );
        }

        [Fact]
        public void VerifyGaugePresent_LooksForTheGaugeOfTheSimulatorsBitness()
        {
            string saved = Variables.FSXpath;
            string sim = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
            Directory.CreateDirectory( Path.Combine( sim, "gauges" ) );
            try
            {
                Variables.FSXpath = sim;
                // Only the 32-bit gauge exists at first, so the result depends on p3dv4_above
                // alone.
                File.WriteAllText( Path.Combine( sim, "gauges", "MinoTixAirbusLabs32.gau" ), "" );

                Variables.p3dv4_above = false;
                Assert.True( MinoTix.VerifyGaugePresent() );
                Variables.p3dv4_above = true;
                // With p3dv4_above true only the 64-bit gauge counts, so the 32-bit file is not
                // enough.
                Assert.False( MinoTix.VerifyGaugePresent() );

                File.WriteAllText( Path.Combine( sim, "gauges", "MinoTixAirbusLabs64.gau" ), "" );
                Assert.True( MinoTix.VerifyGaugePresent() );
            }
            finally
            {
                Variables.p3dv4_above = false;
                Variables.FSXpath = saved;
                Directory.Delete( sim, true );
            }
        }

        [Fact]
        public void Entries_KeepTheLayoutThatVerifyEntriesMinoTixChecks()
        {
            foreach ( string resource in new[] { Properties.Resources.entries, Properties.Resources.entries_v4 } )
            {
                string[] lines = resource.Split( '\n' );
                // 37 lines from start marker to end marker, the end marker on the last line
                Assert.Equal( 38, lines.Length );
                Assert.Equal( "//MinoTix windows", lines[ 0 ].Trim() );
                // The last line is compared untrimmed, so the resource must end without a newline
                // or '\r'; a trailing newline would also make 39 lines.
                Assert.Equal( "//MinoTix windows end", lines[ 37 ] );
                // with the three inserted window titles this makes the ten that are counted
                Assert.Equal( 7, lines.Count( l => l.ToLower().IndexOf( "minotix" ) >= 0 ) );
                Assert.Equal( 3, lines.Count( l => l.ToLower().IndexOf( "[window" ) >= 0 ) );
            }
            Assert.Contains( "=MinoTixAirbusLabs32!", Properties.Resources.entries );
            Assert.DoesNotContain( "MinoTixAirbusLabs64", Properties.Resources.entries );
            // The v4 resource must be exactly the base text with every 32-bit gauge name swapped
            // to 64, so edits must go into both.
            Assert.Equal( Properties.Resources.entries.Replace( "MinoTixAirbusLabs32", "MinoTixAirbusLabs64" ), Properties.Resources.entries_v4 );
        }
    }
}
