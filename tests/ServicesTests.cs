// Jobs 13-18 (auto mode, shops, buying diamonds, achievements, cloud save, ads), then their rules.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each fact builds its own player, so every test starts from a fresh temporary data folder; facts
/// that call Run twice on one player see in the later session what the earlier one saved.
/// </summary>
public class ServicesTests
{
    /// <summary>Level 30, tops 3-6, 100 diamonds; stage two level 25, tops 1-4. No notice or front offer.</summary>
    static Play Player(bool frontOffer = false)
    {
        var p = new Play();
        // Gold is seeded as a string and levels, counts and slots as ints, because Seed writes
        // that kind beside each value. Stage two's keys carry the s2 or S2inv prefix.
        p.Seed(("lv", 30), ("nt", 16), ("iv", 15), ("gt", 5), ("di", 100), ("gold", "500000000"),
            ("active_notice", "1.99.01"), ("vc", "1.99.01"), ("s2lv", 25), ("s2iv", 10), ("s2nt", 8), ("s2gold", "90000000"), ("s2tuto", 1),
            ("inven0", 3), ("inven1", 4), ("inven2", 5), ("inven3", 6), ("S2inv0", 1), ("S2inv1", 2), ("S2inv2", 3), ("S2inv3", 4));
        // Leaving the date pref out lets the front offer open on start; the shop test passes true
        // and then checks that the not-today button writes today's yyMMdd here.
        if (!frontOffer) p.Seed(("date", "991231"));
        return p;
    }

    /// <summary>
    /// Escaping makes the part match literally, so text such as "[GPGS] wrote" is not read as a
    /// character class. Matches do not overlap.
    /// </summary>
    static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    /// <summary>
    /// The waits give each scene change time to finish before the next command, so a test can
    /// append more commands and find Main again.
    /// </summary>
    static readonly string[] ToDungeonAndBack = { "call Cs_Dungeon.BtnPanel_Dungeon", "wait 0.3", "call Cs_Dungeon.Enter_Dungeon", "wait 1", "call DG_Main.Quit_DG", "wait 3" };

    [Fact]
    public void AutoByAdThrowsTopsAndResumesAfterADungeonRun()
    {
        using var p = Player();
        // The auto panel must be open before the ad is watched; after it closes, the three-second
        // wait lets auto throw a top before the dungeon trip.
        var o = p.Run(new[] { "tap Title", "wait 2", "call Cs_Auto.BtnPanel_Auto", "wait 0.3", "call Cs_Ad.Btn_Auto",
            "call Cs_Auto.BtnPanel_Auto_Close", "wait 3" }.Concat(ToDungeonAndBack).Append("show").ToArray());
        // The ad's 120 seconds show as 1:59 one tick later.
        Assert.Contains("lbAutoPanel: 00:00 -> 1:59", o);
        Assert.Contains("inven3: top_6 -> top_6 running", o);
        var s = Play.Screen(o);
        Assert.Equal(("Main", "top_6 running"), (s["scene"], s["inven3"]));  // back, throwing again
        // Only the prefix is checked, because the dungeon trip and waits use up a few seconds of
        // the saved time.
        Assert.StartsWith("1:5", s["lbAuto"]);                               // on the saved time
    }

    [Fact]
    public void ShopsSellOnBothStagesAndTheFrontOfferTakesANotTodayMark()
    {
        using var p = Player(frontOffer: true);
        // Stop_Seeing is called before the close, so closing the front offer also leaves the
        // not-today mark.
        var o = p.Run("tap Title", "wait 1.5", "call Cs_Shop.Stop_Seeing", "call Cs_Shop.Btn_Close_Front", "wait 0.3");
        Assert.Contains("goPnFront: open", o);
        Assert.Equal(DateTime.Now.ToString("yyMMdd"), p.Pref("date"));
        // After 181 s both free offers are up: stage one's at level 16 - 4 = 12, stage two's at 8 - 4 = 4.
        o = p.Run("tap Title", "wait 181", "call Cs_Shop.BtnPanel_Shop", "wait 0.3", "tap Btn_Buy_Top_5", "tap Btn_Buy_Top_13",
            "tap Btn_Buy_Top_12", "wait 0.5", "call Cs_Shop.BtnPanel_Shop", "call Cs_Shop.Btn_Shop_Other", "wait 0.3", "call Cs_Shop.PnShop_Close",
            "wait 0.3", "call Cs_Stage2.Btn_Move_Drop_Stage", "wait 2.5", "call DS_Shop.BtnPanel_Shop", "wait 0.3", "tap Btn_Buy_Top_2",
            "tap Btn_Buy_Top_4", "show");
        Assert.DoesNotContain("goPnFront", o);
        Assert.Contains("lbFree: FREE top!", o);
        // The gold buy is found by the line after slevel=5; the amounts are in millions with a
        // decimal point, so they are compared as doubles, new below old.
        var gold = Regex.Match(o, @"slevel=5\n  lbGold: ([\d.]+) M -> ([\d.]+) M").Groups;  // the gold buy
        Assert.True(double.Parse(gold[2].Value) < double.Parse(gold[1].Value));
        // The diamond buy costs 25, and the pref checked at the end agrees.
        Assert.Contains("lbShopDia: 100 -> 75", o);
        Assert.Contains("top_12 wrapped gift", o);
        Assert.Contains("lbInappPrice8: ₩50,000", o);
        // Stage two's free offer and its gold buy together take 0.01 M off its 90 M.
        Assert.Contains("lbGold: 90 M -> 89.99 M", o);
        Assert.Contains("s2top_4 wrapped gift", o);
        Assert.Equal("75", p.Pref("di"));
    }

    [Fact]
    public void BuyingDiamondsReachesTheStoreWhichAnswersUnpaid()
    {
        using var p = Player();
        var o = p.Run("tap Title", "wait 1", "call Cs_Shop.BtnPanel_Shop", "call Cs_Shop.Btn_Shop_Other", "wait 0.3",
            "call Cs_Shop.Btn_Shop_Bell_1000", "wait 1", "show");
        // The purchase reaches the store with its product name and price, and the store answers
        // unpaid.
        Assert.Contains("[IAP] purchase requested: shop_bell_1000 ₩1,000", o);
        Assert.Contains("[IAP] purchase of shop_bell_1000 unpaid", o);
        Assert.DoesNotContain("IAP_SUC", o);
        // Unpaid means no diamonds: the shop label and the saved pref both stay at 100.
        Assert.Equal("100", Play.Screen(o)["lbShopDia"]);
        Assert.Equal("100", p.Pref("di"));
    }

    [Fact]
    public void AchievementPanelsOnBothStagesAndPlatformReports()
    {
        // This second Seed replaces the keys it names in the same prefs file and keeps the rest
        // from Player.
        using var p = Player();
        // Only the level goal is reached on each stage, so a level claim clears that stage's mark.
        p.Seed(("alv", 30), ("ant", 17), ("aby", 999), ("aot", 999), ("agdt", 999), ("by", 49),
            ("s2alv", 25), ("s2ant", 9), ("s2aby", 999), ("s2aot", 999), ("s2agdt", 999));
        // With by at 49, the one BtnBuyTop makes the 50th purchase, which triggers the BUY_50
        // report checked below.
        var o = p.Run("tap Title", "wait 2.5", "show uinewMark", "call Cs_Achievement.BtnAchievement", "call Cs_Achievement.BtnAchiv0",
            "call Cs_Achievement.Achv_Close goPnAchievement", "call Cs_Achievement.Btn_LeaderboardUI", "call Cs_Main.BtnBuyTop",
            "call Cs_Stage2.Btn_Move_Drop_Stage", "wait 2.5", "show uinewMark", "call DS_Achievement.BtnAchievement",
            "call DS_Achievement.BtnAchiv0", "call DS_Achievement.Achv_Close goPnAchievement2", "show uinewMark");
        Assert.Contains("lbAchiv0: 25 / 25 -> 25 / 26", o);
        // The mark shows on stage one, still shows on stage two, and is gone only once stage two's
        // level claim is made.
        Assert.Equal(new[] { "shown", "shown", "no active object" },
            Regex.Matches(o, "uinewMark: (shown|no active object)").Select(m => m.Groups[1].Value));
        Assert.Contains("[GPGS] score 518 on LEADERBOARD_ID_SCORE", o);  // tops 3+4+5+6 and 500 M gold
        Assert.Contains("[GPGS] achievement ACHIEVEMENT_ID_BUY_50 100%", o);
        // Two claims, one a stage, pay one diamond each (100 to 102) and raise each level target
        // by one.
        Assert.Equal(("102", "31", "26"), (p.Pref("di"), p.Pref("alv"), p.Pref("s2alv")));
    }

    [Fact]
    public void CloudSaveAndLoadWithLabelsAndSignOut()
    {
        using var p = Player();
        // Between the save and the load, BtnBuyTop fills inven4, so the load can be seen to undo
        // it; after SingOut both cloud calls are tried again.
        var o = p.Run("tap Title", "wait 2", "call Cs_Login.Btn_Cloud_Save", "wait 0.3", "call Cs_Login._Test_SaveToCloud", "wait 1.6", "wait 2.5",
            "call Cs_Main.BtnBuyTop", "call Cs_Login.Btn_Cloud_Save", "wait 0.3", "call Cs_Login._Test_LoadFromCloud",
            "wait 1.6", "show", "wait 2.5", "call Cs_Login.SingOut", "call Cs_Login.Btn_Cloud_Save", "wait 0.3", "call Cs_Login._Test_SaveToCloud", "wait 1.6",
            "wait 2.5", "call Cs_Login._Test_LoadFromCloud", "wait 1.6");
        Assert.Contains("lbSaveLoadInfo: Saving.", o);
        Assert.Contains("-> Saved!!", o);
        Assert.Contains("inven4: empty -> top_5", o);
        var s = Play.Screen(o);
        // The load brings back the record saved before the buy: inven4 empty and gold at 500 M.
        Assert.Equal(("Loaded!!", "empty", "500 M"), (s["lbSaveLoadInfo"], s["inven4"], s["lbGold"]));
        // Only the signed-in save reaches the platform; the save after signing out writes nothing.
        Assert.Equal(1, Count(o, "[GPGS] wrote"));
        var signedOut = o.Substring(o.IndexOf("SingOut"));  // signed out: both fail at once, no cloud call
        Assert.DoesNotContain("Saved!!", signedOut);
        Assert.Contains("lbSaveLoadInfo: Saving. -> Failed to save!!", signedOut);
        Assert.Contains("lbSaveLoadInfo: Loading. -> Failed to load!!", signedOut);
        Assert.DoesNotContain("open refused", signedOut);
    }

    [Fact]
    public void AdsBannerInterstitialAndRewardedPay()
    {
        using var p = new Play(3);  // seed 3: the first interstitial falls on the 33rd launch
        p.Seed(("lv", 3), ("nt", 4), ("iv", 5), ("gold", "2000"), ("inven0", 4), ("inven1", 4), ("inven2", 2),
            ("active_notice", "1.99.01"), ("date", "991231"), ("time", DateTime.Now.AddMinutes(-60.5).ToBinary().ToString()));
        // Each launch drags inven2 to the field and taps it, fifty times in all.
        var launches = Enumerable.Range(0, 50).SelectMany(i => new[] { "drag inven2 Field", "tap inven2", "wait 0.5" });
        var o = p.Run(new[] { "tap Title", "call Cs_Ad.Btn_Comeback" }.Concat(launches)
            .Concat(new[] { "drag inven1 inven0", "wait 4.9", "wait 0.2" }).ToArray());
        Assert.Contains("[AdMob] banner shown", o.Substring(0, o.IndexOf("> call")));
        // 2,000 + 291 × 2 = 2,582.
        Assert.Contains("lbGold: 2,000 -> 2,582", o);  // the comeback's 291 gold, doubled by the ad
        // The interstitial may fall anywhere from the 30th to the 49th shot.
        Assert.InRange(Count(o.Substring(0, o.IndexOf("interstitial shown")), "act_shoot\n"), 30, 49);
        Assert.Equal(1, Count(o, "interstitial shown"));
        var merge = o.Substring(o.IndexOf("> drag inven1 inven0"));  // a new top 5: an achievement
        // The lookahead forbids any "banner shown" between the hide and "> wait 0.2", so the
        // banner comes back only after that wait.
        Assert.Matches("NEW_TOP_5 100%\n.*banner hidden(?s:(?!banner shown).)*> wait 0.2\n.*banner shown", merge);
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void CloudRecordRestoresBothStagesButOlderThan19901OnlyStageOne()
    {
        // Stage two's gold never changed is saved as its own default, 4,000.
        using (var fresh = new Play())
        {
            fresh.Run("tap Title", "wait 2", "call Cs_Login.Btn_Cloud_Save", "call Cs_Login._Test_SaveToCloud", "wait 1");
            // The record is colon-separated; field 87, counting from zero, holds stage two's gold.
            Assert.Equal("4000", File.ReadAllText(Path.Combine(fresh.Data, "savedgames", "save_data.data")).Split(':')[87]);
        }
        using var p = Player();
        p.Run("tap Title", "wait 2", "call Cs_Login.Btn_Cloud_Save", "call Cs_Login._Test_SaveToCloud", "wait 1");
        // The record starts with its version number, 19901.
        Assert.StartsWith("19901:", File.ReadAllText(Path.Combine(p.Data, "savedgames", "save_data.data")));
        // These local changes are overwritten by the load, which proves it restored both stages.
        p.Seed(("lv", 2), ("di", 7), ("inven0", 0), ("s2lv", 3), ("s2gold", "5"), ("S2inv0", 0), ("s2nt", 2));
        p.Run("tap Title", "wait 2", "call Cs_Login._Test_LoadFromCloud", "wait 1");
        // Select(p.Pref) reads each key in turn from the prefs file, in the same order as the
        // expected values.
        Assert.Equal(new[] { "30", "100", "3", "25", "90000000", "1", "8" },
            new[] { "lv", "di", "inven0", "s2lv", "s2gold", "S2inv0", "s2nt" }.Select(p.Pref));
        // A record of version 1.98.0: stage one's 86 fields only (level 12, 777 gold, 9 diamonds, a top 6).
        var old = "19800:12:777:9:0:3:1:6:5:0:1:1:20:20:10:0:0:6".Split(':').Concat(Enumerable.Repeat("0", 68)).ToArray();
        // The old record replaces the saved file, so the next load reads it.
        File.WriteAllText(Path.Combine(p.Data, "savedgames", "save_data.data"), string.Join(":", old));
        Assert.Equal("12", Play.Screen(p.Run("tap Title", "wait 2", "call Cs_Login._Test_LoadFromCloud", "wait 1", "show"))["lbLv"]);
        // Stage one comes from the old record; stage two keeps what the earlier load restored.
        Assert.Equal(new[] { "12", "777", "9", "6", "25", "90000000" },
            new[] { "lv", "gold", "di", "inven0", "s2lv", "s2gold" }.Select(p.Pref));
    }

    [Fact]
    public void AchievementFillsCountInTheStepAndClaimsRaiseTheTarget()
    {
        using var p = Player();
        // 45 purchases against a target of 40 (one claim made): 25 of 20 in this step. Level 30 of 29.
        p.Seed(("by", 10), ("buyCount1", 35), ("aby", 40), ("alv", 29), ("gdt", 10));
        // The show commands run in the same order as the expected list below, so each value lines
        // up with one panel item.
        var o = p.Run("tap Title", "wait 2", "call Cs_Achievement.BtnAchievement", "show uiAchiv2", "show goBtnAchiv2",
            "show uiAchiv3", "show goBtnAchiv3", "show goBtnAchiv4", "call Cs_Achievement.BtnAchiv2", "show uiAchiv2", "show goBtnAchiv2",
            "call Cs_Achievement.BtnAchiv0", "show goBtnAchiv0", "call Cs_Achievement.BtnAchiv0", "show goBtnAchiv0");
        // Each match fills only one of the two groups, so joining them yields either the fill or
        // the button state.
        Assert.Equal(new[] { "fill 1", "button live", "fill 0", "button off", "button live", // 25 of 20; none opened; 10 golden of 10
            "fill 0.25", "button off", "button live", "button off" },                          // 5 of 20 after the claim; level 30 of 30, of 31
            Regex.Matches(o, @"\n(?:ui\w+: .*?(fill [\d.]+)|goBtn\w+: .*?(button \w+))").Select(m => m.Groups[1].Value + m.Groups[2].Value));
        // A claim raises the purchase target by one step of 20, from 40 to 60.
        Assert.Contains("lbAchiv2: 45 / 40 -> 45 / 60", o);
        // Three claims in all (one purchase, two level) pay one diamond each: 100 to 103.
        Assert.Equal(("103", "60", "31"), (p.Pref("di"), p.Pref("aby"), p.Pref("alv")));
    }

    [Fact]
    public void AutoTimeCapsAt241ByAdAndPast480ClosesThePanel()
    {
        using var p = Player();
        // Three ads and then three diamond buys, with waits between, so the tick after each batch
        // shows in the labels.
        var o = p.Run("tap Title", "wait 2", "call Cs_Stage2.Btn_Move_Drop_Stage", "wait 2.5", "call DS_Auto.BtnPanel_Auto", "wait 0.3",
            "call Cs_Ad.Btn_Auto_DS", "call Cs_Ad.Btn_Auto_DS", "call Cs_Ad.Btn_Auto_DS", "wait 1",
            "call DS_Auto.BtnAct_Auto_Dia", "call DS_Auto.BtnAct_Auto_Dia", "wait 1", "call DS_Auto.BtnAct_Auto_Dia", "wait 1",
            "show Btn_Auto2", "call DS_Auto.BtnPanel_Auto", "wait 0.5", "show");
        Assert.Contains("lbAutoPanel2: 1:59 -> 4:00", o);   // 119 + 120 + 120 capped at 241, one tick later
        Assert.Contains("lbAutoPanel2: 4:00 -> 7:59", o);   // two diamond buys reach 480: the panel stays
        var third = o.LastIndexOf("> call DS_Auto.BtnAct_Auto_Dia");
        // Up to the third diamond buy the panel has not been removed.
        Assert.DoesNotContain("goPnAuto2: (gone)", o.Substring(0, third));
        Assert.Contains("lbAuto2: 7:59 -> 9:58", o);        // 479 + 120 passes 480: closed, button greyed
        Assert.Contains("goPnAuto2: (gone)", o.Substring(third));
        Assert.Matches("Btn_Auto2: shown.* greyed, button off, collider off", o);
        Assert.False(Play.Screen(o).ContainsKey("goPnAuto2"));  // and it does not reopen
        // The three diamond buys spend 9 diamonds in all, leaving 91.
        Assert.Equal("91", p.Pref("di"));

        // A diamond buy at exactly 480 adds its time too: 480 + 120 = 600, one tick later 9:59.
        o = p.Run("tap Title", "wait 2", "call Cs_Stage2.Btn_Move_Drop_Stage", "wait 2.5", "call DS_Auto.BtnPanel_Auto", "wait 0.3",
            "call Cs_Ad.Btn_Auto_DS", "call Cs_Ad.Btn_Auto_DS", "call Cs_Ad.Btn_Auto_DS", "wait 1",
            "call DS_Auto.BtnAct_Auto_Dia", "call DS_Auto.BtnAct_Auto_Dia", "call DS_Auto.BtnAct_Auto_Dia", "wait 1");
        // The same player's second session starts again from 4:00 after three ads, so the third
        // diamond buy lands on exactly 480.
        Assert.Contains("lbAuto2: 4:00 -> 9:59", o);
    }

    [Fact]
    public void DiamondPackAfterADungeonRunStillUnpaidNothingGranted()
    {
        using var p = Player();
        // The dungeon trip comes first, so the purchase is made only after two scene changes.
        var o = p.Run(new[] { "tap Title", "wait 2" }.Concat(ToDungeonAndBack).Concat(new[] { "call Cs_Stage2.Btn_Move_Drop_Stage", "wait 2.5",
            "call DS_Shop.BtnPanel_Shop", "call DS_Shop.Btn_Shop_Other", "call Cs_Shop.Btn_Shop_Bell_50000", "wait 1", "show" }).ToArray());
        // Exactly one "store ready" line over the whole session.
        Assert.Equal(1, Count(o, "[IAP] store ready"));  // the store kept across scenes, not started again
        Assert.Contains("[IAP] purchase requested: shop_bell_50000 ₩50,000", o);
        Assert.Contains("[IAP] purchase of shop_bell_50000 unpaid", o);
        Assert.Equal("100", Play.Screen(o)["lbShopDia"]);
        // As in the stage-one case, an unpaid answer leaves both the label and the pref at 100.
        Assert.Equal("100", p.Pref("di"));
    }
}
