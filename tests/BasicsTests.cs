using System.Collections.Generic;
using Xunit;

// Jobs 2-7 (banner, start of Main, tutorial, buying, dragging, launching) and the rules they rest on.
public class BasicsTests
{
    // A player past the tutorial (inven0 saved), no update notice, the front offer marked "not today".
    static Play Returning(int seed, params (string, object)[] prefs)
    {
        var play = new Play(seed);
        play.Seed(("active_notice", "1.99.01"), ("vc", "1.99.01"), ("date", "991231"), ("inven0", 1));
        play.Seed(prefs);
        return play;
    }

    // Opens Main, lets its first second pass, then the commands.
    static string InMain(Play play, params string[] commands)
    {
        var all = new List<string> { "tap Title", "wait 1.2" };
        all.AddRange(commands);
        return play.Run(all.ToArray());
    }

    static Dictionary<string, string> Before(string output, string command) { return Play.Screen(output.Substring(0, output.IndexOf(command))); }

    static long Gold(Dictionary<string, string> screen) { return long.Parse(screen["lbGold"].Replace(",", "")); }

    [Fact]
    public void InhouseBannerHidesKoreanImageWakesButtonsAfterADelayLinksAndCloses()
    {
        using var korean = new Play { Lang = "ko_KR.UTF-8" };
        Assert.Contains("img_ko: shown", korean.Run("show img_ko"));

        // An English system hides the Korean image. Any press also reaches Cs_Lobby, which loads Main
        // at once, so the buttons are pressed as their onClick does.
        using var play = new Play();
        var output = play.Run("show img_ko", "wait 0.6", "show btnLink", "wait 0.3", "show btnLink",
            "call Cs_Inhouse.onClick_inhouse", "call Cs_Inhouse.onClick_close", "wait 0.1", "show");
        Assert.Contains("img_ko: no active object", output);
        Assert.Contains("button off", output);
        Assert.Contains("button live", output);
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.brivevik.buzzstep", output);
        Assert.Contains("[Firebase] event btn_title_inhouse_banner_buzzstep", output);
        Assert.Equal("Main", Play.Screen(output)["scene"]);
    }

    [Fact]
    public void MainStartsWithTutorialAndFreeTopThenLoadsMigratesAndReportsAchievements()
    {
        using var first = new Play();
        var output = first.Run("tap Title", "show");
        var screen = Play.Screen(output);
        Assert.Contains("[GPGS] signed in", output);
        Assert.Equal("open", screen["goPnTuto0"]);
        Assert.Equal("open", screen["goPnDataInfo"]);
        Assert.Equal("top_1", screen["inven0"]);
        Assert.Equal("empty", screen["inven1"]);
        Assert.False(screen.ContainsKey("inven2"));
        Assert.Equal("2,000", screen["lbGold"]);
        Assert.Equal("0 / 1", screen["lbExp"]);
        Assert.Equal("GET TOP!", screen["lbPrice"]);
        Assert.Equal("1.99.01", first.Pref("active_notice"));

        // An older notice marks an update; gold and field are kept, 15 slots at level 45 grow to 17
        // (only the migration from 1.46.01 on runs).
        using var back = Returning(1, ("active_notice", "1.98.0"), ("lv", 45), ("iv", 15), ("fd", 4), ("gold", "123456"), ("nt", 10), ("inven14", 9));
        output = back.Run("tap Title", "show");
        screen = Play.Screen(output);
        Assert.Contains("achievement ACHIEVEMENT_ID_LEVEL_10 100%", output);
        Assert.Contains("achievement ACHIEVEMENT_ID_NEW_TOP_10 100%", output);
        Assert.Contains("[Firebase] event version_update svalue=1.99.01", output);
        Assert.Equal("open", screen["goPnDataInfo"]);
        Assert.Equal("top_9", screen["inven14"]);
        Assert.Equal("empty", screen["inven16"]);
        Assert.Equal("123,456", screen["lbGold"]);
        Assert.Equal(("17", "4"), (back.Pref("iv"), back.Pref("fd")));

        // A save from 1.30.00 (gold an int under "gd") keeps its gold; at level 45 its field grows to 8.
        using var old = Returning(1, ("vc", "1.30.00"), ("gd", 50000), ("lv", 45), ("fd", 4));
        Assert.Equal("50,000", Play.Screen(old.Run("tap Title", "show"))["lbGold"]);
        Assert.Equal(("50000", "8", "1.99.01"), (old.Pref("gold"), old.Pref("fd"), old.Pref("vc")));
    }

    [Fact]
    public void TutorialEndsAfterFirstLaunchBuyAndMergeAndStaysDone()
    {
        using var play = new Play();
        var output = play.Run("tap Title", "call Cs_Main.BtnPanel_Close goPnDataInfo", "wait 1.2",
            "call Cs_Shop.Btn_Close_Front", "wait 0.3", "drag inven0 Btn_Sell", "show uiIcon", "drag inven0 Field", "call Cs_Main.BtnBuyTop",
            "drag inven1 inven0", "wait 1", "show");
        Assert.Contains("uiIcon: shown, at (0, 0, 0), sprite top_1 fill 1 alpha 1", output); // not sold, back in its slot
        Assert.Contains("goPnTuto0: (gone)", output);
        Assert.Contains("goPnTuto1: open", output);
        Assert.Contains("goPnTuto1: (gone)", output);
        Assert.Contains("goPnTuto2: open", output);
        Assert.Contains("goPnTuto2: (gone)", output);
        Assert.Equal("top_2", Play.Screen(output)["inven0"]);
        Assert.DoesNotContain("goPnTuto0", Play.Screen(play.Run("tap Title", "show")).Keys);
    }

    [Fact]
    public void BuyingPaysThePriceRaisesItAndAdvancesTheBuyableLevel()
    {
        // Level 1 bought 7 times: 910 x 1.1^7 = 1,773, then 1,950; the 9th buy passes 60% of level 2's
        // 3,500 with 6 tops found, so the shop moves to level 2.
        using var play = Returning(1, ("gold", "10000"), ("iv", 4), ("nt", 6), ("by", 1), ("buyCount1", 7));
        var output = InMain(play, "show lbPrice", "call Cs_Main.BtnBuyTop", "call Cs_Main.BtnBuyTop", "show uiGetTop", "show");
        var screen = Play.Screen(output);
        Assert.Contains("label '1,773'", output);
        Assert.Contains("lbPrice: 1,773 -> 1,950", output);
        Assert.Contains("lbGold: 10,000 -> 8,227", output);
        Assert.Equal("6,277", screen["lbGold"]);
        Assert.Equal("3,500", screen["lbPrice"]);
        Assert.Equal("top_1", screen["inven1"]);
        Assert.Equal("top_1", screen["inven2"]);
        Assert.Contains("sprite top_2", output);
        Assert.Equal("2", play.Pref("gt"));
        Assert.Equal("9", play.Pref("buyCount1"));
    }

    [Fact]
    public void DragMovesSwapsCancelsMergesAndSells()
    {
        // Seed 2: the merge of the two 3s (below 6 found - 2) draws the chance panel.
        using var play = Returning(2, ("lv", 5), ("nt", 5), ("iv", 8),
            ("inven0", 5), ("inven1", 5), ("inven2", 3), ("inven3", 3), ("inven4", 4));
        var output = InMain(play, "drag inven4 inven5", "drag inven5 inven2", "drag inven2 Wall_Left",
            "drag inven0 inven1", "wait 0.6", "show uiNewTop", "call Cs_Main.BtnClose_inList goPnNew",
            "drag inven5 inven3", "call Cs_Main.BtnPanel_Close goPnChance", "wait 0.6",
            "drag inven2 Btn_Sell", "call Cs_Shop.BtnSellTop", "show");
        var screen = Play.Screen(output);
        Assert.Contains("inven5: empty -> top_4", output);
        Assert.Contains("inven2: top_3 -> top_4", output);
        Assert.Contains("inven5: top_4 -> top_3", output);
        Assert.Contains("goPnNew: open", output);
        Assert.Contains("lbNewLv: LV. 6", output);
        Assert.Contains("sprite top_6", output);
        Assert.Contains("inven0: top_5 -> top_-1 locked wrapped", output);
        Assert.Contains("inven1: top_5 -> top_6", output);
        Assert.Contains("goPnChance: open", output);
        Assert.Contains("inven3: top_3 -> top_4", output);
        Assert.Contains("goPnSell: open", output);
        Assert.Equal("empty", screen["inven2"]);
        Assert.Equal("22 / 25", screen["lbExp"]); // 10 and 6 for the merges, 6 for the sale
        Assert.Equal("23,437", screen["lbGold"]);

        // A shop gift, unwrapped by a cloud load, keeps its mark when dropped back on its own slot.
        using var gift = Returning(1, ("lv", 30), ("nt", 16), ("iv", 15), ("di", 100), ("gold", "500000000"));
        output = InMain(gift, "call Cs_Shop.BtnPanel_Shop", "wait 0.3", "tap Btn_Buy_Top_14", "call Cs_Shop.PnShop_Close",
            "call Cs_Login.Btn_Cloud_Save", "call Cs_Login._Test_SaveToCloud", "wait 1", "call Cs_Login._Test_LoadFromCloud", "wait 1",
            "call Cs_Login.Btn_Save_Cancel", "hold inven1 0.5", "show");
        Assert.Equal("top_14 gift", Play.Screen(output)["inven1"]);
    }

    [Fact]
    public void LaunchedTopsEarnCollideReturnWithPayoutAndRespectTheFieldLimit()
    {
        using var play = Returning(1, ("lv", 5), ("nt", 6), ("fd", 2), ("iv", 4), ("inven0", 5), ("inven1", 5), ("inven2", 5));
        var output = InMain(play, "drag inven0 Field", "drag inven1 Field", "drag inven2 Field", "wait 1.5", "show",
            "tap inven0", "wait 1", "show", "wait 17", "show");
        var full = Before(output, "> tap inven0");
        Assert.Equal("top_5 running", full["inven0"]);
        Assert.Equal("top_5", full["inven2"]); // refused: the field holds 2
        Assert.Equal("2/2", full["lbField"]);
        Assert.Equal("BONUS x1.5", full["lbLimitBonus"]);
        Assert.Equal("x 1.1", full["goDragStage/Field/go_inven0/lbCombo"]);
        Assert.NotEqual("2,000", full["lbGold"]);
        var called = Before(output, "> wait 17");
        Assert.Contains("lbDropGold: ", output);
        Assert.Equal("top_5", called["inven0"]);
        Assert.False(called.ContainsKey("lbLimitBonus"));
        // Left alone, the other top (20 s of power less 3 for the hit) comes back paying 5^4 x 3 x 1.1 =
        // 2,062 on top of its ticks (about 735).
        var end = Play.Screen(output);
        Assert.Equal("top_5", end["inven1"]);
        Assert.True(Gold(end) - Gold(called) > 1800);
    }

    [Fact]
    public void PricesStartFreeThenFromTheBaseAndStopAt1e18()
    {
        using var free = Returning(1);
        var output = InMain(free, "call Cs_Main.BtnBuyTop", "show");
        Assert.Contains("lbPrice: GET TOP! -> 1,001", output);
        Assert.Equal("2,000", Play.Screen(output)["lbGold"]);
        Assert.Equal("top_1", Play.Screen(output)["inven1"]);

        // Bought before, none of level 1 yet: the plain base price.
        using var bought = Returning(1, ("by", 1));
        Assert.Equal("910", Play.Screen(InMain(bought, "show"))["lbPrice"]);

        // Level 29 costs 1.71e18 and more after a buy; both are shown as the 1e18 cap.
        using var cap = Returning(1, ("gt", 29), ("gold", "1000000000000000000"));
        output = InMain(cap, "show lbPrice", "call Cs_Main.BtnBuyTop", "show");
        Assert.Contains("label '1000 aa'", output);
        Assert.Equal("0", Play.Screen(output)["lbGold"]);
        Assert.Equal("1000 aa", Play.Screen(output)["lbPrice"]);
    }

    [Fact]
    public void GoldLabelsSwitchUnitOnlyAboveEachThousandfold()
    {
        var cases = new[] { ("0", "0"), ("1000000", "1,000,000"), ("1000001", "1 M"), ("1500000", "1.5 M"), ("1000000000", "1000 M"),
            ("2500000000", "2.5 B"), ("1000000000000", "1000 B"), ("1000000000000000", "1000 T"), ("3000000000000000", "3 aa") };
        foreach (var (gold, label) in cases)
        {
            using var play = Returning(1, ("gold", gold));
            Assert.Equal(label, Play.Screen(play.Run("tap Title", "show"))["lbGold"]);
        }
    }

    [Fact]
    public void ExperienceTableChangesAtLevel21AndAMergeGivesOneLevelAtMost()
    {
        // A merge of two level-n tops gives 2n experience.
        using var at20 = Returning(1, ("lv", 20), ("xp", 398), ("inven1", 1));
        var output = InMain(at20, "show lbExp", "drag inven1 inven0", "show");
        Assert.Contains("label '398 / 400'", output);
        Assert.Equal("0 / 588", Play.Screen(output)["lbExp"]);
        Assert.Equal("21", Play.Screen(output)["lbLv"]);

        // 10 experience at level 1 (1 needed, then 4): one level, the surplus kept.
        using var at1 = Returning(1, ("nt", 6), ("inven0", 5), ("inven1", 5));
        output = InMain(at1, "drag inven1 inven0", "show");
        Assert.Equal("2", Play.Screen(output)["lbLv"]);
        Assert.Equal("9 / 4", Play.Screen(output)["lbExp"]);
        Assert.Equal("84", Play.Screen(output)["lbLvupGold"]);

        using var at99 = Returning(1, ("lv", 99), ("xp", 11087), ("inven1", 1));
        output = InMain(at99, "show lbExp", "drag inven1 inven0", "show");
        Assert.Contains("label '11087 / 11088'", output);
        Assert.Equal("100", Play.Screen(output)["lbLv"]);
        Assert.Equal("0 / 0", Play.Screen(output)["lbExp"]);
    }

    [Fact]
    public void SellPriceOfAShopLevelIsHalfItsShopPriceAndLevel30IsNotForSale()
    {
        // 16 tops found: level 10 has a shop button, bought twice: 78,815,638 x 1.21 / 2. Experience
        // is 1 + 2 + ... + 9. (Higher levels take the table: see the drag test.)
        using var play = Returning(1, ("nt", 16), ("iv", 3), ("buyCount10", 2), ("inven0", 10), ("inven1", 30));
        var output = InMain(play, "drag inven0 Btn_Sell", "call Cs_Main.BtnPanel_Close goPnSell", "drag inven1 Btn_Sell", "show");
        Assert.Contains("lbSellGold: 47.68 M", output);
        Assert.Contains("lbSellExp: 45 Exp", output);
        Assert.False(Play.Screen(output).ContainsKey("goPnSell"));
        Assert.Equal("top_10", Play.Screen(output)["inven0"]);
    }

    [Fact]
    public void BuyWarnsFullBeforeShortAndBuysNothing()
    {
        using var play = Returning(1, ("inven1", 1), ("gold", "100"), ("by", 1));
        var output = InMain(play, "call Cs_Main.BtnBuyTop", "show");
        Assert.Equal("No more space!", Play.Screen(output)["lbMessage"]);

        output = InMain(play, "drag inven1 Btn_Sell", "call Cs_Shop.BtnSellTop", "wait 1", "call Cs_Main.BtnBuyTop", "show");
        var screen = Play.Screen(output);
        Assert.Equal("Not enough Gold!", screen["lbMessage"]);
        Assert.Equal("empty", screen["inven1"]);
        Assert.Equal("555", screen["lbGold"]); // 100 and half of 910 for the sale, nothing spent
        Assert.Equal("910", screen["lbPrice"]);
    }
}
