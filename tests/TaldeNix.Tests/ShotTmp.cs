using Xunit;
namespace TaldeNix.Tests
{
    [Collection("host")]
    public class ShotTmp
    {
        readonly HostFixture fx; public ShotTmp(HostFixture fx) { this.fx = fx; fx.Open("ps.json"); }
        [Fact]
        public void Shot()
        {
            Dialogs.Answer<TaldeNix.Forms.FormPS>(f => { f.WindowState = System.Windows.Forms.FormWindowState.Normal; f.Refresh(); System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(500); System.Windows.Forms.Application.DoEvents();
                System.Diagnostics.Process.Start("import", "-window root /tmp/ps/formps.png").WaitForExit(); f.Close(); });
            using (Dialogs.Messages(new System.Collections.Generic.List<string>())) RevitHost.Host.Run("TaldeNix.rbPSForma", out _);
        }
    }
}
