/*
 * Checks that HudManager.ConvertToTimer shows GunScriptMP.matchTime as zero-padded minutes and
 * whole seconds, e.g. 725.9 s as 12 : 05.
 */
using Xunit;

public class HudTests : Play
{
    [Fact]
    public void MatchTimerPadsMinutesAndSeconds()
    {
        GunScriptMP.matchTime = 725.9f;
        Assert.Equal("12 : 05", HudManager.ConvertToTimer());
        GunScriptMP.matchTime = 7.2f;
        Assert.Equal("00 : 07", HudManager.ConvertToTimer());
    }
}
