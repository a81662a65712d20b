/*
 * Tests SerialComm's link on its own: connecting through a MountLink and disconnecting, connecting
 * to a port where nothing listens, and showing the failed-connect dialog once across two attempts.
 * SerialComm's state is static and shared, so each test leaves it disconnected for the next.
 */
namespace MeadeDriver.Tests
{
    using System;
    using System.Windows.Forms;
    using ASCOM.UniversalMeade;
    using Xunit;

    public class ConnectTests
    {
        [Fact]
        public void ConnectsOnTheMountsPortAndDisconnects()
        {
            using (var link = new MountLink())
            {
                Assert.True(SerialComm.IsConnected());
                // The port number is passed without the "COM" prefix that MountLink used to
                // connect.
                Assert.True(SerialComm.matches(link.Port.ToString()));
                SerialComm.connect(false);
                Assert.False(SerialComm.IsConnected());
            }
        }

        [Fact]
        public void PortWithNoMountStaysDisconnected()
        {
            // FreePort gives a port whose listener has just been stopped, so nothing accepts the
            // connection.
            SerialComm.port(MountLink.FreePort().ToString());
            SerialComm.connect(true);
            Assert.False(SerialComm.IsConnected());
            // Any call made while disconnected throws a plain Exception whose message is checked
            // word for word.
            Assert.Equal("Not connected", Assert.Throws<Exception>(() => SerialComm.CommandString(":GR#")).Message);
        }

        /// <summary>
        /// Needs a display (xvfb-run): the dialog is closed from a timer running in its modal loop.
        /// </summary>
        [Fact]
        public void FailedConnectShowsTheDialogOnce()
        {
            SerialComm.port("COM" + MountLink.FreePort());
            // The flag asks for the next failure to be shown, and the assertion below allows one
            // dialog over two connect calls.
            SerialComm.mShowNextConnectException = true;
            int dialogs = 0;
            // A Windows Forms timer ticks only while a message loop runs, here the dialog's modal
            // loop, so connect stays blocked until a tick closes the dialog.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    dialogs++;
                    form.Close();
                    // Closes one form per tick and counts it.
                    break;
                }
            };
            timer.Start();
            SerialComm.connect(true);
            SerialComm.connect(true);
            timer.Stop();
            Assert.False(SerialComm.IsConnected());
            Assert.Equal(1, dialogs);
        }
    }
}
