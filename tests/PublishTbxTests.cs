/*
 * Tests PublishService up to its licence check, which fails here because the licensing class
 * reports no licence. Also tests the GetCredentials form by clicking each of its buttons. On one
 * instance, error messages pile up across calls, each ending in a newline.
 */
using System;
using System.Windows.Forms;
using PublishTbx;
using Xunit;

namespace SOLTAZO.Tests
{
    public class PublishServiceTests
    {
        private const string LicenseRefused = "ArcGIS Server license not available!";

        [Fact]
        public void PublishStopsAtTheLicenseAndKeepsEveryMessage()
        {
            PublishService service = new PublishService();

            string first = service.PublishGPServiceFromMSI("localhost", "MyTool", "C:\\tbx\\My.tbx",
                "C:\\ags", "/ags", "user", "pwd", "sync", "2", "600");
            Assert.Equal(LicenseRefused + Environment.NewLine, first);

            string second = service.PublishGPServiceFromMSI("localhost", "MyTool", "C:\\tbx\\My.tbx",
                "C:\\ags", "/ags", "user", "pwd", "sync", "2", "600");
            // The second call returns the first text plus one more message, so messages from
            // earlier calls on the same instance are kept, not cleared.
            Assert.Equal(first + LicenseRefused + Environment.NewLine, second);
        }

        [Fact]
        public void RemoveStopsAtTheLicense()
        {
            PublishService service = new PublishService();
            service.RemoveGPService("localhost", "MyTool", true);
            Assert.Equal(LicenseRefused + Environment.NewLine, service.Errors);
        }

        [Fact]
        public void CreateLogsAnErrorBeforeTheLicenseCheck()
        {
            PublishService service = new PublishService();
            // With these null arguments, CreateGPService logs its error before any licence check.
            // The expected text uses the message of the exception that Replace throws on a null
            // string, so it follows the runtime's own wording.
            service.CreateGPService(null, "MyTool", "My.tbx", "C:\\ags", "/ags", null, null,
                "Synchronous", true, "600");
            string message = Record.Exception(() => ((string)null).Replace("\0", string.Empty)).Message;
            Assert.Equal("Error creating service! " + message + Environment.NewLine, service.Errors);
        }
    }

    public class GetCredentialsTests
    {
        private static GetCredentials ShowAndClick(string button, string host, string user, string password)
        {
            GetCredentials form = new GetCredentials();
            // Values are filled in the Shown handler because ShowDialog blocks until the form
            // closes. The click must close the form, or ShowDialog never returns.
            form.Shown += (sender, e) =>
            {
                // The Controls indexer looks up by control name. An unknown name gives null, and
                // the handler then throws.
                form.Controls["txtHost"].Text = host;
                form.Controls["txtUser"].Text = user;
                form.Controls["txtPwd"].Text = password;
                ((Button)form.Controls[button]).PerformClick();
            };
            form.ShowDialog();
            return form;
        }

        [Fact]
        public void ConnectGivesBackTheFilledValues()
        {
            GetCredentials form = ShowAndClick("btnConnect", "agshost", "DOMAIN\\admin", "secret");
            Assert.Equal("agshost", form.Host);
            Assert.Equal("DOMAIN\\admin", form.Username);
            Assert.Equal("secret", form.Password);
            Assert.False(form.Canceled);
            Assert.False(form.Bypassed);
        }

        [Fact]
        public void CancelAndBypassSetTheirFlags()
        {
            GetCredentials canceled = ShowAndClick("btnCancel", "agshost", "admin", "secret");
            Assert.True(canceled.Canceled);
            Assert.False(canceled.Bypassed);

            GetCredentials bypassed = ShowAndClick("btnBypass", "agshost", "admin", "secret");
            Assert.True(bypassed.Bypassed);
            Assert.False(bypassed.Canceled);
        }
    }
}
