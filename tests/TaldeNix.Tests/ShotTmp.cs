using System.Linq;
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
            Dialogs.Answer<TaldeNix.Forms.FormPS>(f => {
                var t = new System.Windows.Forms.Timer { Interval = 1500 };
                t.Tick += (s, e) => { t.Stop();
                    System.Diagnostics.Process.Start("import", "-window root /tmp/ps/formps.png").WaitForExit(); f.Close(); };
                t.Start(); });
            using (Dialogs.Messages(new System.Collections.Generic.List<string>())) RevitHost.Host.Run("TaldeNix.rbPSForma", out _);
        }
    }
}
