// Progress: gift boxes, locking, levelling up, the golden top and the event creature, and the
// comeback (offline) reward from network time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class ProgressTests
{
    /// <summary>A level-5 player past the tutorial: tops 1, 2, 3 in 8 slots, 10,000 gold, 10 diamonds,
    /// the notice seen and the front offer set to "not today"; then the test's own prefs.</summary>
    static Play Player(int seed, params (string, object)[] prefs)
    {
        var play = new Play(seed);
        var p = new List<(string, object)> { ("lv", 5), ("xp", 0), ("iv", 8), ("fd", 4), ("gt", 2), ("nt", 4), ("di", 10), ("by", 5),
            ("active_notice", "1.99.01"), ("vc", "1.99.01"), ("gold", "10000"), ("date", "991231") };
        for (int i = 0; i < 20; i++) p.Add(("inven" + i, i < 3 ? i + 1 : 0));
        play.Seed(p.ToArray());
        play.Seed(prefs);
        return play;
    }

    /// <summary>The network time saved as if the game was left that many minutes ago.</summary>
    static (string, object) Away(double minutes) => ("time", (DateTime.Now - TimeSpan.FromMinutes(minutes)).ToBinary().ToString());

    static string After(string output, string command) => output.Substring(output.IndexOf("> " + command + "\n"));

    [Fact]
    public void GiftBoxComesEveryMinuteAndOpensATopOrTheGiftPanel()
    {
        // Seed 1: the first gift comes 50-59 s in; opening it rolls a top of level 1-4 (inGet 2).
        using (var play = Player(1))
        {
            var output = play.Run("tap Title", "wait 49", "wait 11", "tap inven3", "show");
            Assert.DoesNotContain("top_-1", After(output, "wait 49").Substring(0, After(output, "wait 49").IndexOf("> wait 11")));
            Assert.Contains("inven3: empty -> top_-1 locked wrapped", After(output, "wait 11"));
            Assert.Matches("^top_[1-4]$", Play.Screen(output)["inven3"]);
            Assert.Equal("1", play.Pref("ot"));
        }
        // Seed 3: with the 8th top known and inGet 5, the roll opens the gift panel; the ad gives
        // the offered top two levels up.
        using (var play = Player(3, ("nt", 8), ("gt", 5), ("inven3", -1), ("inven3lock", 1)))
        {
            var output = play.Run("tap Title", "tap inven3", "show", "call Cs_Ad.Btn_Gift", "show");
            var offer = int.Parse(Regex.Match(output, "lbGift0: (\\d+)").Groups[1].Value);
            Assert.Contains("goPnGift: open", output);
            Assert.Contains("lbGift2: " + (offer + 2), output);
            Assert.False(Play.Screen(output).ContainsKey("goPnGift"));
            Assert.Equal("top_" + (offer + 2), Play.Screen(output)["inven3"]);
            Assert.Equal((offer + 2).ToString(), play.Pref("inven3"));
        }
    }

    [Fact]
    public void LongPressLocksATopAndAnotherUnlocksIt()
    {
        // A long press sends no click: a wrapped gift stays wrapped; locking a running top calls it
        // back once, as OnTooltip itself does.
        using var play = Player(1, ("inven3", -1), ("inven3lock", 1));
        var output = play.Run("tap Title", "hold inven3 1.2", "drag inven2 Field", "wait 2", "hold inven2 1.2", "wait 1", "show");
        Assert.Contains("inven2: top_3 running -> top_3 locked running", output);
        Assert.Single(Regex.Matches(output, "go_inven2: \\(gone\\)"));
        Assert.Equal(("top_3 locked", "top_-1 locked wrapped"), (Play.Screen(output)["inven2"], Play.Screen(output)["inven3"]));
        Assert.Equal("1", play.Pref("inven2lock"));
        // The lock is kept; a locked top still launches, and unlocking it leaves it on the field.
        output = play.Run("tap Title", "drag inven2 Field", "wait 2", "hold inven2 1.2", "wait 1", "show");
        Assert.Contains("inven2: top_3 locked running -> top_3 running", output);
        Assert.Equal("top_3 running", Play.Screen(output)["inven2"]);
        Assert.Equal("0", play.Pref("inven2lock"));
    }

    [Fact]
    public void LevelUpPaysGrowsQueuesPopupsAndOffersTheReviewSlotAtTen()
    {
        // Level 9, one experience short: merging two level-4 tops (+8) reaches level 10 and the new
        // level-5 top, whose popup waits behind the level-up one.
        using var play = Player(1, ("lv", 9), ("xp", 80), ("inven0", 4), ("inven1", 4));
        var output = play.Run("tap Title", "drag inven0 inven1", "wait 0.6",
            "call Cs_Main.BtnClose_inList goPnLvUp", "call Cs_Main.BtnClose_inList goPnNew", "show goReviewSolt",
            "call Cs_Main.BtnReview_Slot", "wait 0.3", "call Cs_Main.BtnGo_Review", "wait 2", "show");
        var merge = After(output, "drag inven0 inven1");
        Assert.Contains("lbLv: 9 -> 10", merge);
        Assert.Contains("lbLvupGold: 223,990", merge);
        Assert.Contains("lbGold: 10,000 -> 233,990", merge);
        Assert.Contains("lbField: 0/4 -> 0/5", merge);
        Assert.Contains("inven8: empty", merge);
        Assert.DoesNotContain("goPnNew", merge.Substring(0, merge.IndexOf("> call")));
        Assert.Contains("goPnNew: open", After(output, "call Cs_Main.BtnClose_inList goPnLvUp"));
        Assert.Contains("goReviewSolt: shown", output);
        Assert.Contains("goPnReview: open", output);
        Assert.Contains("[Application] OpenURL https://play.google.com/store/apps/details?id=com.brivevik.mergetops", output);
        var screen = Play.Screen(output);
        Assert.Equal("empty", screen["inven9"]);
        Assert.False(screen.ContainsKey("goPnReview"));
        Assert.Equal("10", play.Pref("iv"));
        Assert.Equal("1", play.Pref("review"));
        Assert.Equal("5", play.Pref("fd"));
    }

    [Fact]
    public void GoldenTopAndEventCreatureAppearAfterTwentySecondsAndPayPerTap()
    {
        // A sixth tap, while the collider is off before the object goes, pays nothing.
        var taps = new[] { "tap X", "tap X", "tap X", "tap X", "tap X", "tap X" };
        // Seed 2 sends a golden top: taps pay 2% of gold, the fifth 10% and the level^4*5 payout.
        using (var play = Player(2))
        {
            var output = play.Run(new[] { "tap Title", "wait 19.9", "wait 10" }
                .Concat(taps).Select(c => c.Replace("X", "pfGolden(Clone)")).Append("wait 1").Append("show").ToArray());
            Assert.DoesNotContain("(Clone)", After(output, "wait 19.9").Substring(0, After(output, "wait 19.9").IndexOf("> wait 10")));
            Assert.Contains("pfGolden(Clone): on the field: top_golden", output);
            Assert.Contains("lbGold: 10,000 -> 10,200", output);
            Assert.Contains("lbGold: 10,824 -> 15,031", output);
            Assert.Equal("15,031", Play.Screen(output)["lbGold"]);
            Assert.False(Play.Screen(output).ContainsKey("pfGolden(Clone)"));
            Assert.Equal("1", play.Pref("gdt"));
        }
        // Seed 1 sends the event creature: level^4*5*1.5 a tap, the fifth 1.5 times that, then it dies.
        using (var play = Player(1))
        {
            var output = play.Run(new[] { "tap Title", "wait 29.9" }
                .Concat(taps).Select(c => c.Replace("X", "pfEvent(Clone)")).Append("wait 1").Append("show").ToArray());
            Assert.Contains("pfEvent(Clone): on the field", output);
            Assert.Contains("lbGold: 10,000 -> 14,687", output);
            Assert.Equal("35,779", Play.Screen(output)["lbGold"]);
            Assert.False(Play.Screen(output).ContainsKey("pfEvent(Clone)"));
        }
    }

    [Fact]
    public void ComebackIsTakenTripledForDiamondsOrDoubledByAnAd()
    {
        // 100 minutes away at level 5: 6,250 gold and gifts in the empty slots wait.
        foreach (var (button, gold, dia) in new[] { ("Cs_Main.BtnComeback", "16250", "10"),
            ("Cs_Main.BtnComeback_Dia", "28750", "5"), ("Cs_Ad.Btn_Comeback", "22500", "10") })
        {
            using var play = Player(1, Away(100.5));
            var output = play.Run("tap Title", "call " + button, "wait 0.3", "show");
            Assert.Contains("lbComebackGold: 6,250", output);
            Assert.Equal("top_-1 locked wrapped", Play.Screen(output)["inven7"]); // 5 gifts fill slots 3-7
            Assert.False(Play.Screen(output).ContainsKey("goPnComeback"));
            Assert.Equal(gold, play.Pref("gold"));
            Assert.Equal(dia, play.Pref("di"));
        }
        // Short of 5 diamonds: nothing paid, the shop opens on its diamond tab.
        using (var play = Player(1, Away(100.5), ("di", 4)))
        {
            var screen = Play.Screen(play.Run("tap Title", "call Cs_Main.BtnComeback_Dia", "wait 0.3", "show"));
            Assert.Equal("open", screen["goPnShop"]);
            Assert.Equal("₩1,000", screen["lbInappPrice0"]);
            Assert.False(screen.ContainsKey("goPnComeback"));
            Assert.Equal("10000", play.Pref("gold"));
            Assert.Equal("4", play.Pref("di"));
        }
    }

    [Fact]
    public void LevelUpGrowsTheFieldAtThreeAndEveryTenthLevelToEightAndTheInventoryByLevel()
    {
        // Merging two level-1 tops gives 2 experience, one short of the next level in each case.
        foreach (var (lv, xp, iv, fd, newIv, newFd) in new[] {
            (1, 0, 2, 3, "5", "3"),        // level 2: three slots, no field
            (2, 2, 5, 3, "5", "4"),        // level 3: the field, odd level no slot
            (59, 4010, 17, 8, "17", "8"),  // level 60: field already at its cap of 8, no slot
            (64, 4798, 17, 8, "18", "8") }) // level 65: one slot (every 15th level above 50)
        {
            using var play = Player(1, ("lv", lv), ("xp", xp), ("iv", iv), ("fd", fd), ("inven0", 1), ("inven1", 1));
            play.Run("tap Title", "drag inven0 inven1", "wait 0.6");
            Assert.Equal((lv + 1).ToString(), play.Pref("lv"));
            Assert.Equal(newIv, play.Pref("iv"));
            Assert.Equal(newFd, play.Pref("fd"));
        }
    }

    [Fact]
    public void ComebackPaysLevelToTheFifthByMinutesCapsAt360AndNeedsFiveMinutes()
    {
        // 20 slots, 17 empty: gifts come one per 10 minutes until the slots run out.
        foreach (var (minutes, gold, gifts) in new[] { (5.5, "312", "0"), (100.5, "6,250", "10"), (1000.0, "22,500", "17") })
        {
            using var play = Player(1, Away(minutes), ("iv", 20));
            var screen = Play.Screen(play.Run("tap Title", "show"));
            Assert.Equal("open", screen["goPnComeback"]);
            Assert.Equal(gold, screen["lbComebackGold"]);
            Assert.Equal(gifts, screen["lbComebackGift"]);
        }
        using (var play = Player(1, Away(4.5), ("iv", 20)))
        {
            var screen = Play.Screen(play.Run("tap Title", "show"));
            Assert.False(screen.ContainsKey("goPnComeback"));
            Assert.Equal("empty", screen["inven3"]);
        }
    }
}
