/*
 * Runs a scripted session of shows, a half-second wait and a tap on Title, then checks the version
 * label, the start prompt both shown and gone, and that the parsed screen reports scene Main.
 */
using Xunit;

public class TitleTests
{
    [Fact]
    public void TitleShowsVersionBlinksAndATapOpensMain()
    {
        using var play = new Play();
        var output = play.Run("show", "wait 0.5", "show", "tap Title", "show");
        Assert.Contains("lbVersionCode: ver 1.99.01", output);
        Assert.Contains("lbStartText: TAP TO START", output);
        Assert.Contains("lbStartText: (gone)", output);
        Assert.Equal("Main", Play.Screen(output)["scene"]);
    }
}
