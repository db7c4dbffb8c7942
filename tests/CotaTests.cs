/*
 * Runs Form1's COTA page against a local FTP server that is started once for the test class.
 * FtpServer writes the camera folders, picks a free loopback port, starts the server process with
 * those folders as a writable root and waits until it accepts connections; Dispose kills it. Each
 * test fills the COTA settings through the page's text boxes, so the values reach the config
 * through the form's change handlers. It then calls the form's COTA methods and checks the camera
 * list, the trace text and the config.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DraroRio.Tests
{
    /// <summary>
    /// A real FTP server (Debian's python3-pyftpdlib) on this machine's loopback, serving two
    /// camera folders with config files, one folder without and one whose config can't be downloaded.
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        public readonly string m_strRoot = Ui.TempFolder();
        public readonly int m_iPort;
        private readonly Process m_Process;

        public FtpServer()
        {
            Ui.WriteConfig(Path.Combine(m_strRoot, "cam1", "RAPTOR.CFG"), "North gate");
            Ui.WriteConfig(Path.Combine(m_strRoot, "cam2", "Raptor.cfg"), "Barn door", 42);
            Directory.CreateDirectory(Path.Combine(m_strRoot, "empty"));
            // Listed as a name ending in " RAPTOR.CFG", so the scan asks for RAPTOR.CFG, which isn't there.
            Ui.WriteConfig(Path.Combine(m_strRoot, "backup", "old RAPTOR.CFG"), "Old copy");
            // Binding port 0 lets the system pick a free port, which is released again for the
            // server to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            m_iPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // -w gives the write access the upload test needs, and cam is the user the tests log
            // in with.
            m_Process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d {1} -u cam -P secret", m_iPort, m_strRoot))
                { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected and drained into an empty handler so the server never
            // blocks on a full pipe.
            m_Process.ErrorDataReceived += delegate { };
            m_Process.BeginErrorReadLine();
            // Polls every 100 ms until a TCP connect succeeds; after about 100 failed tries, some
            // ten seconds, the fixture fails.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", m_iPort).Close();
                    break;
                }
                catch (SocketException)
                {
                    Assert.True(i < 100, "the FTP server did not start");
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            m_Process.Kill();
            m_Process.WaitForExit();
        }
    }

    public class CotaTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer m_Server;

        public CotaTests(FtpServer server)
        {
            m_Server = server;
        }

        private void Connect(Form1 form, string strPw)
        {
            // Switches to the page that holds the camera list.
            Ui.All<TabControl>(form).Single().SelectedTab = (TabPage)form.m_lvCameras.Parent;
            // Answers yes to any discard question so downloads go ahead.
            form.m_AskUser = s => DialogResult.Yes;
            Ui.Setting<TextBox>(form, "m_CotaAddr").Text = "127.0.0.1:" + m_Server.m_iPort;
            Ui.Setting<TextBox>(form, "m_CotaUser").Text = "cam";
            // The password is passed in so a test can log in with a wrong one.
            Ui.Setting<TextBox>(form, "m_CotaPw").Text = strPw;
            form.CotaConnect();
        }

        private static void Select(Form1 form, string strFolder)
        {
            // Single fails the test unless exactly one row has that folder name.
            form.m_lvCameras.Items.Cast<ListViewItem>().Single(i => i.Text == strFolder).Selected = true;
        }

        [Fact]
        public void ConnectListsTheCameraFolders()
        {
            Ui.WithForm(form =>
            {
                Connect(form, "secret");
                string[] rows = form.m_lvCameras.Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems[0].Text + ": " + i.SubItems[1].Text).OrderBy(s => s).ToArray();
                Assert.Equal(new[] { "cam1: North gate", "cam2: Barn door" }, rows);
                Assert.Contains("Connected to config-update server", form.m_txtCotaTrace.Text);
                Assert.Contains("Not a Remote Camera directory", form.m_txtCotaTrace.Text);
            });
        }

        [Fact]
        public void DownloadBringsTheCameraConfigIntoTheEditor()
        {
            Ui.WithForm(form =>
            {
                Connect(form, "secret");
                Select(form, "cam2");
                form.CotaDownload();
                // cam2 was written with camera ID 42 and the description Barn door; the download
                // leaves the config clean.
                Assert.Equal(42, form.m_Config.m_iCameraID);
                Assert.Equal("Barn door", Ui.Setting<TextBox>(form, "m_CameraDescrip").Text);
                Assert.False(form.m_Config.IsDirty());
            });
        }

        [Fact]
        public void UploadWritesTheEditedConfigToTheCameraFolder()
        {
            Ui.WithForm(form =>
            {
                Connect(form, "secret");
                Select(form, "cam1");
                Ui.Setting<TextBox>(form, "m_CameraDescrip").Text = "South gate";
                form.CotaUpload();
                // Saving to the temp file before the upload clears the dirty flag.
                Assert.False(form.m_Config.IsDirty());
            });
            // Read straight from the server's folder on disk.
            Assert.Equal("South gate", Ui.ReadConfig(Path.Combine(m_Server.m_strRoot, "cam1", "RAPTOR.CFG")).m_CameraDescrip);
        }

        [Fact]
        public void ConnectErrorsGoToTheTrace()
        {
            Ui.WithForm(form =>
            {
                Connect(form, "wrong");
                Assert.Contains("FTP CONNECT ERROR", form.m_txtCotaTrace.Text);
                Assert.Contains("CONNECTION FAILED", form.m_txtCotaTrace.Text);
                Assert.Empty(form.m_lvCameras.Items);

                // An address with a URL scheme is refused before any connection.
                Ui.Setting<TextBox>(form, "m_CotaAddr").Text = "http://127.0.0.1/";
                form.CotaConnect();
                Assert.Contains("FTP ADDRESS: ILLEGAL SYNTAX", form.m_txtCotaTrace.Text);
            });
        }
    }
}
