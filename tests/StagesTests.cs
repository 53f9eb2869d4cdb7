using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The drop stage, the dungeon panel and run, the back key, quit and reset.</summary>
public class StagesTests
{
    /// <summary>An advanced player (level 30, 15th top, 100 diamonds; drop stage level 25, s2nt 8, its tutorial done),
    /// with no notice or front offer; extra prefs override.</summary>
    static Play Player(int seed = 1, params (string, object)[] extra)
    {
        var play = new Play(seed);
        var prefs = new List<(string, object)> { ("lv", 30), ("iv", 15), ("fd", 4), ("gt", 5), ("nt", 16), ("di", 100), ("by", 10),
            ("active_notice", "1.99.01"), ("vc", "1.99.01"), ("gold", "500000000"), ("date", "991231"),
            ("s2lv", 25), ("s2iv", 10), ("s2nt", 8), ("s2gold", "90000000"), ("s2tuto", 1) };
        for (int i = 0; i < 20; i++) prefs.Add(("inven" + i, i < 15 ? i % 12 + 3 : 0));
        for (int i = 0; i < 15; i++) prefs.Add(("S2inv" + i, i < 10 ? i % 6 + 1 : 0));
        play.Seed(prefs.Concat(extra).ToArray());
        return play;
    }

    static string Binary(DateTime t) { return t.ToBinary().ToString(); }

    static readonly string[] ToDropStage = { "tap Title", "wait 1", "call Cs_Stage2.Btn_Move_Drop_Stage", "show uiLoadingPage", "wait 2.1" };

    [Fact]
    public void DropStagePlaysThroughAndBack()
    {
        // Seed 5: the event drawn on arrival is the creature, 20-29 s later. Merging two 8s (s2nt 8)
        // always merges directly, with no chance panel.
        using var play = Player(5, ("S2inv0", 0), ("S2inv1", 0), ("S2inv5", 8), ("S2inv6", 8), ("s2xp", 790));
        var o = play.Run(ToDropStage.Concat(new[] {
            "call Cs_Stage2.BtnBuyTop", "call Cs_Stage2.BtnBuyTop", "pref s2gold",
            "tap S2inv2", "wait 0.25", "show pfDropEffect(Clone)",
            "drag S2inv5 S2inv6", "wait 1", "call Cs_Main.BtnClose_inList goPnLvUp", "call Cs_Main.BtnClose_inList goPnNew",
            "drag S2inv3 S2inv4", "drag S2inv7 Btn_Sell", "call Cs_Shop.BtnSellTop", "hold S2inv8 1.2", "tap S2inv5",
            "wait 30" }).Concat(Enumerable.Repeat("tap pfEvent(Clone)", 5)).Concat(new[] {
            "wait 25", "call Cs_Stage2.Btn_Move_Drag_Stage", "wait 2.1", "show" }).ToArray());
        Assert.Contains("uiLoadingPage: shown, at (1200, 0, 0), sprite Img_Drop_Stage", o);
        Assert.Contains("S2inv0: empty -> s2top_1", o);
        Assert.Contains("lbPrice2: 1,501 -> 1,651", o);
        Assert.Contains("s2gold: 89998499", o);                       // the first top free, the second 1,501
        Assert.Contains("go_S2inv2: on the field: s2top_3", o);      // a quick tap throws
        Assert.Contains("pfDropEffect(Clone): shown", o);
        Assert.Contains("lbLv: 25 -> 26", o);                          // merge: 790 + 2 x 8 exp
        Assert.Contains("S2inv6: s2top_8 -> s2top_9", o);
        Assert.Contains("lbNewLv: LV. 9", o);                          // queued behind the level-up panel
        Assert.Contains("S2inv3: s2top_4 -> s2top_5", o);              // swap
        Assert.Contains("lbSellGold: 2,625", o);
        Assert.Contains("S2inv8: s2top_3 -> s2top_3 locked", o);
        Assert.Contains("S2inv5: s2top_-1 locked wrapped -> s2top_", o);  // the new top's gift box opens
        Assert.Contains("[Audio] event_die", o);
        Assert.Contains("S2inv7: empty -> s2top_-1 locked wrapped", o);   // the periodic gift
        Assert.Equal("1", play.Pref("S2inv8lock"));
        Assert.Equal("9", play.Pref("s2nt"));
        var screen = Play.Screen(o);
        Assert.Equal("30", screen["lbLv"]);                            // back on stage one
        Assert.Equal("top_3", screen["inven0"]);

        // Away 100 minutes: stage one's comeback first, then the drop stage's on arrival, with a gift a free slot.
        using var away = Player(1, ("S2inv0", 0), ("S2inv1", 0), ("time", Binary(DateTime.Now.AddMinutes(-100))));
        o = away.Run(new[] { "tap Title", "wait 1", "call Cs_Main.BtnComeback" }.Concat(ToDropStage.Skip(2)).Concat(new[] { "call Cs_Main.BtnComeback" }).ToArray());
        Assert.Contains("lbComebackGold: 19.53 M", o);                 // 25^5 x 100 x 0.02
        Assert.Contains("lbComebackGift: 2", o);
        Assert.Contains("S2inv1: s2top_-1 locked wrapped", o);
        Assert.Contains("lbGold: 90 M -> 109.53 M", o);

        // Stage two's own auto gives its bonus: one level-2 top, drained with no hit, pays 16 x 3 x 1.3.
        using var auto = Player(1, Enumerable.Range(1, 9).Select(i => ("S2inv" + i, (object)0)).Append(("S2inv0", 2)).ToArray());
        o = auto.Run(ToDropStage.Concat(new[] { "call DS_Auto.BtnPanel_Auto", "wait 0.3", "call Cs_Ad.Btn_Auto_DS",
            "call DS_Auto.BtnPanel_Auto_Close", "wait 17.5" }).ToArray());
        Assert.Contains("lbDropGold: 62", o);

        // The buyable top advances past 60% of stage two's own next cost: 2,198 stays under 5,250 x 0.6.
        using var price = Player(1, ("S2inv0", 0), ("s2buyCount1", 4));
        Assert.Contains("lbPrice2: 1,998 -> 2,198", price.Run(ToDropStage.Append("call Cs_Stage2.BtnBuyTop").ToArray()));

        // A gift bought with diamonds, unwrapped by a cloud load, keeps its mark when dropped back on its own slot.
        using var gift = Player(1, ("S2inv9", 0));
        o = gift.Run(ToDropStage.Concat(new[] { "call DS_Shop.BtnPanel_Shop", "wait 0.3", "tap Btn_Buy_Top_6", "call DS_Shop.PnShop_Close",
            "call Cs_Login.Btn_Cloud_Save", "call Cs_Login._Test_SaveToCloud", "wait 1", "call Cs_Login._Test_LoadFromCloud", "wait 1",
            "call Cs_Login.Btn_Save_Cancel", "hold S2inv9 0.5", "show" }).ToArray());
        Assert.Equal("s2top_6 gift", Play.Screen(o)["S2inv9"]);

        // A top past the shop's buttons sells for half of stage two's own cost: 787,828 / 2 for a 6.
        using var sell = Player(1, ("S2inv0", 6));
        Assert.Contains("lbSellGold: 393,914", sell.Run(ToDropStage.Append("drag S2inv0 Btn_Sell").ToArray()));
    }

    [Fact]
    public void DungeonPanelNeedsTheFifteenthTopShowsTheStrongestAndTakesATicketOrBells()
    {
        using var early = Player(1, ("nt", 14));
        Assert.DoesNotContain("goPnDungeon: open", early.Run("tap Title", "call Cs_Dungeon.BtnPanel_Dungeon"));

        using var play = Player(1, ("di", 2), ("dgticket", 1), ("sysString", Binary(DateTime.Now)));
        var o = play.Run("tap Title", "call Cs_Dungeon.BtnPanel_Dungeon", "wait 0.3",
            "show dgTop0", "show dgTop6", "show dgTop7", "show goTicket1",
            "call Cs_Dungeon.Enter_Dungeon_Bell", "wait 0.5", "call Cs_Ad.Btn_IncreseSlot", "show dgTop7",
            "call Cs_Dungeon.Enter_Dungeon", "wait 0.5", "show");
        Assert.Contains("goPnDungeon: open", o);
        Assert.Contains("dgTop0: shown, at (-240, 150, 0), sprite top_14 ", o);
        Assert.Contains("dgTop6: shown, at (80, -10, 0), sprite top_8 ", o);
        Assert.Contains("dgTop7: shown, at (240, -10, 0), sprite null disabled", o);
        Assert.Contains("sprite ticket fill 1 alpha 1 greyed", o);     // one ticket left
        Assert.Contains("lbMessage: Not enough Golden bell!", o);
        Assert.Contains("dgTop7: shown, at (240, -10, 0), sprite top_7 ", o);  // the ad opens the 8th slot
        var screen = Play.Screen(o);
        Assert.Equal("Dungeon", screen["scene"]);
        Assert.Equal("top_7", screen["DGinv7"]);
        Assert.Equal("0", play.Pref("dgticket"));

        play.Seed(("di", 10));
        o = play.Run("tap Title", "call Cs_Dungeon.BtnPanel_Dungeon", "call Cs_Dungeon.Enter_Dungeon", "call Cs_Dungeon.Enter_Dungeon_Bell", "wait 0.5", "show");
        Assert.Contains("lbMessage: Not enough ticket!", o);
        Assert.Equal("Dungeon", Play.Screen(o)["scene"]);
        Assert.Equal("7", play.Pref("di"));
        Assert.Equal("0", play.Pref("dgticket"));
    }

    [Fact]
    public void DungeonRunTutorialBossesBuffsClockAndGoldBackInMain()
    {
        // Seed 3 fixes where the bosses land; eight volleys dropped onto the boss beat the first one.
        using var play = Player(3);
        var cmds = new List<string> { "tap Title", "call Cs_Dungeon.BtnPanel_Dungeon", "call Cs_Dungeon.Enter_Dungeon", "wait 0.5",
            "call DG_Main.Btn_Buff_Power", "call DG_Main.Tuto2", "call DG_Main.Btn_Buff_Gold", "call DG_Main.Tuto4", "call DG_Main.Tuto5",
            "wait 10", "call DG_Main.TTS", "wait 0.5",
            "call DG_Main.Btn_Buff_Power", "call DG_Main.Btn_Buff_Power", "call DG_Main.Btn_Buff_Gold" };
        for (int v = 0; v < 8; v++)
        {
            // The first volley throws five: the fifth hit's combo attack throws the other two.
            cmds.AddRange(Enumerable.Range(0, v == 0 ? 5 : 7).Select(i => "drag DGinv" + i + " pfBoss(Clone)"));
            cmds.Add("wait 3.5");
        }
        cmds.AddRange(new[] { "show Boss_Face", "wait 60", "show", "call DG_Main.Quit_DG", "wait 0.5" });
        var o = play.Run(cmds.ToArray());
        Assert.Contains("goTuto1: open", o);
        Assert.Contains("goTuto5: open", o);
        Assert.Contains("goPnTTS: open", o);
        Assert.Equal("1", play.Pref("dungeon"));
        Assert.Contains("lbTime: 59", o);
        Assert.Contains("lbDia: 100 -> 95", o);                        // the tutorial's buffs were free
        Assert.Contains("lbMessage: Already using skill!", o);
        Assert.Contains("lbDia: 95 -> 90", o);
        Assert.Contains("efDamage(Clone): 28", o);                     // a level-14 top, power doubled
        Assert.Contains("lbGold: 0 -> 3.24 M", o);                     // 30^4 x 2 a hit, gold doubled
        var firstVolley = o.Substring(0, o.IndexOf("> drag DGinv5"));
        Assert.Contains("lbCombo: 4 COMBO -> 5 COMBO", firstVolley);
        Assert.Contains("DGinv6: top_8 -> top_8 running", firstVolley);
        Assert.Contains("sprite Boss_Top_2", o);
        Assert.Contains("goPnResult: open", o);
        Assert.Contains("scene: Dungeon -> Main", o);
        Assert.Equal("0", Play.Screen(o)["lbTime"]);
        Assert.Equal("90", play.Pref("di"));
        Assert.True(long.Parse(play.Pref("gold")) > 500000000);        // the run's gold paid in

        // The boss's first skill is over within 11 s; its skill collider is off again, so a throw hits once.
        using var later = Player(3, ("dungeon", 1));
        o = later.Run("tap Title", "call Cs_Dungeon.BtnPanel_Dungeon", "call Cs_Dungeon.Enter_Dungeon", "wait 0.5",
            "call DG_Main.TTS", "wait 12", "drag DGinv0 pfBoss(Clone)", "wait 1");
        Assert.Contains("lbGold: 0 -> 1.62 M", o);                     // one hit of 30^4 x 2
    }

    [Fact]
    public void BackKeyClosesPopupsOrOpensQuitAndQuitSavesTheTimeAfterAReset()
    {
        using var play = Player();
        var o = play.Run("tap Title", "wait 1", "key escape", "wait 1", "key escape", "call Cs_Shop.BtnPanel_Shop", "wait 1",
            "key escape", "wait 0.5", "show", "call Cs_Main.Reset", "pref lv", "pref time");
        Assert.Contains("> key escape\n  goPnQuit: open", o);
        Assert.Contains("> key escape\n  goPnQuit: (gone)", o);
        Assert.Contains("goPnShop: (gone)", o);
        Assert.False(Play.Screen(o).ContainsKey("goPnShop"));
        Assert.Contains("lv: (none)", o);
        Assert.Contains("time: (none)", o);
        Assert.Null(play.Pref("lv"));
        Assert.NotNull(play.Pref("time"));                             // written by the quit

        // On either stage a level-up queued before a new top: the back key closes both and empties
        // the queue, so the next pair shows again with the reward grid and buying works after.
        using var queued = Player(1, ("xp", 2270), ("nt", 14), ("inven0", 14), ("inven1", 14), ("inven2", 15), ("inven3", 0),
            ("s2xp", 1650), ("S2inv0", 8), ("S2inv1", 8), ("S2inv2", 9), ("S2inv3", 0));
        var pair = new[] { "wait 1", "key escape", "wait 1", "drag X1 X2", "wait 1", "show goPnLvUpGrid",
            "call Cs_Main.BtnClose_inList goPnLvUp", "call Cs_Main.BtnClose_inList goPnNew" };
        o = queued.Run(new[] { "tap Title", "wait 1", "drag inven0 inven1" }.Concat(pair.Select(c => c.Replace("X", "inven")))
            .Concat(new[] { "call Cs_Main.BtnBuyTop", "call Cs_Stage2.Btn_Move_Drop_Stage", "wait 2.1", "drag S2inv0 S2inv1" })
            .Concat(pair.Select(c => c.Replace("X", "S2inv"))).Concat(new[] { "call Cs_Stage2.BtnBuyTop", "show" }).ToArray());
        Assert.Equal(2, o.Split("goPnLvUpGrid: shown").Length - 1);
        Assert.Contains("inven3: empty -> top_", o);
        Assert.Contains("S2inv3: empty -> s2top_1", o);
        Assert.DoesNotContain("goPnLvUp", Play.Screen(o).Keys);
    }

    [Fact]
    public void DungeonTicketsGoBackToTwoOnANewDateAndStayOnTheSameDay()
    {
        // Saved a second before midnight: a new day by the date, though less than 24 hours ago.
        using var play = Player(1, ("dgticket", 1), ("sysString", Binary(DateTime.Today.AddSeconds(-1))));
        var o = play.Run("tap Title", "call Cs_Dungeon.BtnPanel_Dungeon", "pref dgticket", "show goTicket1");
        Assert.Contains("dgticket: 2", o);                             // set to two, not one plus two
        Assert.Contains("goTicket1: shown, at (60, -200, 0), sprite ticket fill 1 alpha 1\n", o);

        play.Seed(("dgticket", 1));
        o = play.Run("tap Title", "call Cs_Dungeon.BtnPanel_Dungeon", "pref dgticket");
        Assert.Contains("dgticket: 1", o);                             // the same day keeps what is left
    }
}
