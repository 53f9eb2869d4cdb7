// The scene files' part: the Lobby, Main and Dungeon scenes, every object their scripts reference,
// named and tagged as the code finds them, made in the order the scripts wake in. Screen layout,
// in pixels from the centre of the 720x1280 screen: stage one has the field above its 20-slot
// inventory; the drop stage (kept 2600 px to the right until it is entered) has its 15 slots at the
// top and the field below; popups sit in the middle, over both.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

/// <summary>
/// Builds the three scenes in code; each public builder is the one Program registers for its scene,
/// and the builders share the helpers below, which set script fields either directly or by
/// reflection on field names.
/// </summary>
static class Scenes
{
    /// <summary>The popups of the loaded scene; `show` lists the open ones.</summary>
    public static readonly List<GameObject> Panels = new List<GameObject>();

    /// <summary>
    /// Panel returns its argument unchanged, so it can wrap a builder call inline while recording
    /// the popup for Program.Screen.
    /// </summary>
    static GameObject Panel(GameObject go) { Panels.Add(go); return go; }

    static Transform Root()
    {
        // The list is cleared at the start of each build, so only the loaded scene's popups are
        // reported.
        Panels.Clear();
        var root = Go("UI Root", null);
        // A scale of 2/1280 turns pixel positions into world units; y = 640 px, the top edge of
        // the 1280 px screen, sits at world y = 1.
        root.transform.localScale = Vector3.one * (2f / 1280f);
        var cam = Go("Camera", root.transform);
        // Camera.main finds a camera by this tag, and Program converts every object position to
        // screen pixels through it.
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -10);
        Add<Camera>(cam);
        Add<UICamera>(cam);
        return root.transform;
    }

    static Cs_Audio Audio()
    {
        // The audio object sits at the scene root, outside the UI Root, with clips that carry only
        // their names.
        var go = Go("Cs_Audio", null);
        var audio = Add<Cs_Audio>(go);
        audio.audioSource = Add<AudioSource>(go);
        AudioClip Clip(string n) { return new AudioClip { name = n }; }
        audio.clipBuy = Clip("buy"); audio.clipCrush = Clip("crush"); audio.clipCrush_DS = Clip("crush_ds");
        audio.clipDrag = Clip("drag"); audio.clipGold = Clip("gold"); audio.clipGold_DS = Clip("gold_ds");
        audio.clipMerge = Clip("merge"); audio.clipOpen = Clip("open"); audio.clipPopup = Clip("popup");
        // The event's two clips go in this fixed order: the touch clip, then the die clip.
        audio.clipEvent_Touch = new[] { Clip("event_touch"), Clip("event_die") };
        return audio;
    }

    static Cs_Warning Warning(Transform root)
    {
        // The warning sits 300 px above centre and starts fully transparent; its fade and its grow
        // from 0.8 are disabled until a script plays them.
        var go = Go("Warning", root, 0, 300);
        Add<UISprite>(go).color = new Color(1, 1, 1, 0);
        var a = Add<TweenAlpha>(go); a.from = 0; a.to = 1; a.duration = 0.2f; a.enabled = false;
        var s = Add<TweenScale>(go); s.from = Vector3.one * 0.8f; s.to = Vector3.one; s.duration = 0.2f; s.enabled = false;
        var w = Add<Cs_Warning>(go);
        w.lbMessage = Label("lbMessage", go.transform);
        return w;
    }

    // ---------------------------------------------------------------- Lobby

    public static void LobbyScene()
    {
        var root = Root();
        // The title's collider covers the whole 720x1280 screen, so a tap anywhere on the lobby
        // lands on it.
        Box(Sprite("Title", root, 0, 0, "title").gameObject, 720, 1280);
        var lobby = Add<Cs_Lobby>(Go("Cs_Lobby", root));
        lobby.lbStartText = Label("lbStartText", root, 0, -400);
        lobby.lbVersionCode = Label("lbVersionCode", root, 280, -610);

        // The in-house banner is registered as a panel, so it reads as open while it is shown.
        var banner = Panel(Go("obj_inhouse", root, 0, 100));
        var inhouse = Add<Cs_Inhouse>(banner);
        inhouse.obj_inhouse = banner;
        inhouse.img_ko = Sprite("img_ko", banner.transform, 0, 0, "inhouse_banner_ko").gameObject;
        inhouse.btnLink = Button("btnLink", banner.transform, 0, -40, 500, 300).GetComponent<UIButton>();
        inhouse.btnClose = Button("btnClose", banner.transform, 230, 170, 80, 80).GetComponent<UIButton>();
        // Both banner buttons are built disabled, and their click handlers are the banner script's
        // own methods.
        inhouse.btnLink.enabled = inhouse.btnClose.enabled = false;
        inhouse.btnLink.onClick = inhouse.onClick_inhouse;
        inhouse.btnClose.onClick = inhouse.onClick_close;
    }

    // ---------------------------------------------------------------- Main

    public static void MainScene()
    {
        // These scripts sit at the scene root, outside the UI Root, and are created ahead of it.
        Add<Cs_DB>(Go("Cs_DB", null));
        Add<Cs_Connect>(Go("Cs_Connect", null));
        Audio();
        var inventory = Add<Cs_Inventory>(Go("Cs_Inventory", null));
        // The inventory lists start empty here and receive the 20 stage-one slots and the 15
        // stage-two slots further down.
        inventory.lstInven = new List<GameObject>();
        inventory.lstInven_Stage2 = new List<GameObject>();
        var root = Root();
        // This is the camera Root just made, found by its name; stage two receives it later as
        // MainCamera.
        var camera = GameObject.Find("Camera");

        // Stage one, the drag stage.
        var s1 = Go("goDragStage", root).transform;
        // The 700x720 field is centred 170 px above the screen centre, and only this touchable
        // field gets a collider tagged "Field".
        var field = Field("Field", s1, 0, 170, 700, 720, true);
        // The walls are tagged "Wall": the side walls at x = ±355 are the field's 350 px
        // half-width plus half the 10 px wall thickness, and the top wall at y = 530 is 170 + 360.
        foreach (var (n, x, y, w, h) in new[] { ("Wall_Left", -355f, 170f, 10f, 720f), ("Wall_Right", 355f, 170f, 10f, 720f), ("Wall_Top", 0f, 530f, 720f, 10f) })
            Box(Go(n, s1, x, y), w, h, "Wall");
        var hud1 = Hud(s1, 600);
        var buy1 = Button("Btn_BuyTop", s1, -200, -260, 240, 90);
        var sell1 = Button("Btn_Sell", s1, 250, -260, 140, 90);
        // With 5 slots to a line and rows 85 px tall, the 20 slots fill 4 rows.
        var grid1 = Grid("goPnInventory", s1, -300, -330, 85);
        for (int i = 0; i < 20; i++) inventory.lstInven.Add(Slot<Cs_TopSlot>("inven" + i, grid1));

        // Stage two, the drop stage, waits off screen.
        var s2 = Go("goDropStage", root, 2600, 0).transform;
        // The drop stage's field has no collider, so only stage one's field takes touches tagged
        // "Field".
        var field2 = Field("Field2", s2, 0, -290, 700, 660, false);
        var hud2 = Hud(s2, 600);
        var buy2 = Button("Btn_BuyTop2", s2, -200, 150, 240, 90);
        // This button has the same name as stage one's sell button, so Program's screen listing
        // tells the two apart by path.
        var sell2 = Button("Btn_Sell", s2, 250, 150, 140, 90);
        // The 15 drop-stage slots fill 3 rows of 5, each row 100 px tall, at the top of that
        // stage.
        var grid2 = Grid("goPnInventory2", s2, -300, 470, 100);
        for (int i = 0; i < 15; i++) inventory.lstInven_Stage2.Add(Slot<DS_TopSlot>("S2inv" + i, grid2));
        // The loading page starts 1200 px to the right, outside the 720 px wide screen.
        var loadingPage = Sprite("uiLoadingPage", root, 1200, 0, "Img_Drop_Stage");

        // Prefabs.
        var fly1 = Prefab("pfAuto"); Add<UISprite>(fly1);
        var fly2 = Prefab("pfAuto"); Add<UISprite>(fly2);
        // The one damage-number prefab is shared by the golden top and the event.
        var damage = Prefab("efDamage"); Add<UILabel>(damage);
        var target = Prefab("pfTarget"); Add<Cs_Target>(target);
        var pfTop1 = TopPrefab<Cs_Top>("pfTop", fly1, false, null);
        var pfGolden1 = TopPrefab<Cs_Top>("pfGolden", fly1, true, null);
        // The golden prefab carries Cs_GoldenTop alongside its Cs_Top, and the golden script gets
        // its own touch particles.
        var golden = Add<Cs_GoldenTop>(pfGolden1);
        golden.ptTouch = Particles("ptTouch", pfGolden1.transform);
        golden.efDamage = damage;
        // The drop effect is given only to the stage-two ordinary top, which links it through its
        // goDropEffect field.
        var dropEffect = Prefab("pfDropEffect"); Add<UISprite>(dropEffect).spriteName = "drop_effect"; Add<DS_DropEffect>(dropEffect);
        var pfTop2 = TopPrefab<DS_Top>("pfTop", fly2, false, dropEffect);
        var pfGolden2 = TopPrefab<DS_Top>("pfGolden", fly2, true, null);
        var pfEvent = Prefab("pfEvent");
        Sprite("Spr", pfEvent.transform, 0, 0, "event_Moving1");
        Add<PolygonCollider2D>(pfEvent);
        Add<Rigidbody2D>(pfEvent);
        // The event carries both particles and the damage prefab, and also gets the target prefab.
        var ev = Add<Cs_Event>(pfEvent);
        ev.ptTouch = Particles("ptTouch", pfEvent.transform);
        ev.efDamage = damage;
        ev.pfTarget = target;

        // Shared popups, over both stages.
        var black = Black("goPnBlack", root);
        var lvUp = Panel(Popup("goPnLvUp", root));
        var lbLvupGold = Label("lbLvupGold", lvUp.transform, 0, 100);
        // A cell height of 0 keeps the three level-up icons on one line, 150 px apart.
        var lvUpGrid = Grid("goPnLvUpGrid", lvUp.transform, -150, -50, 0);
        var uiLvupSlot = Sprite("uiLvupSlot", lvUpGrid.transform, 0, 0, "lvup_slot");
        var uiLvupLimit = Sprite("uiLvupLimit", lvUpGrid.transform, 0, 0, "lvup_limit");
        var uiLvupShop = Sprite("uiLvupShop", lvUpGrid.transform, 0, 0, "lvup_shop");
        var newTop = Panel(Popup("goPnNew", root));
        var uiNewTop = Sprite("uiNewTop", newTop.transform);
        // The _S2 sprites start disabled next to their stage-one twins; stage two's script is
        // handed these in place of the plain ones.
        var uiNewTop_S2 = Sprite("uiNewTop_S2", newTop.transform, 0, 0, "", false);
        var lbNewLv = Label("lbNewLv", newTop.transform, 0, -120);
        var chance = Panel(Popup("goPnChance", root));
        var gift = Panel(Popup("goPnGift", root));
        var quit = Panel(Popup("goPnQuit", root));
        var sell = Panel(Popup("goPnSell", root));
        var comeback = Panel(Popup("goPnComeback", root));
        var lbComebackGold = Label("lbComebackGold", comeback.transform, 0, 50);
        var lbComebackGift = Label("lbComebackGift", comeback.transform, 0, -50);
        var uiComebackGift = Sprite("uiComebackGift", comeback.transform, -100, -50);

        // Stage one's script and its own popups.
        var main = Add<Cs_Main>(Go("Cs_Main", null));
        // Stage one's script is bound to stage one's top bar.
        main.lbGold = hud1.gold; main.tfGold = hud1.goldIcon; main.lbDia = hud1.dia; main.lbLv = hud1.lv; main.lbExp = hud1.exp; main.goExp = hud1.expBar;
        // The field count starts at 0/3.
        main.lbField = Label("lbField", s1, 280, -160, "0/3");
        main.lbPrice = Label("lbPrice", buy1.transform, 30, 0);
        main.uiGetTop = Sprite("uiGetTop", buy1.transform, -80, 0);
        main.uiGetTop_BG = Sprite("uiGetTop_BG", buy1.transform, -80, 0);
        main.lbAutoTime = Label("lbAutoTime", s1, -280, 480);
        main.uiSell = SellIcon(sell1);
        main.uiTimer = Sprite("uiTimer", s1, 0, 545, "golden_timer");
        main.uiEvent = Sprite("uiEvent", s1, 200, 545, "event_icon");
        main.uiAuto = Sprite("uiAuto", s1, -280, 480, "icon_auto");
        main.lbLimitBonus = Label("lbLimitBonus", s1, 200, -160, "BONUS x1.5");
        // The limit bonus label is built with its text but starts disabled.
        main.lbLimitBonus.enabled = false;
        // Both stage gates start grey and disabled, each with its hint label passed out through
        // the out parameter.
        main.goBtnDG = LockedButton("Btn_Dungeon", s1, -280, 420, "Need 15th top", out main.lbDGInfo);
        main.goBtnDropStage = LockedButton("Btn_DropStage", s1, 280, 420, "Need Lv.24", out main.lbDropInfo);
        // The review slot starts inactive, so its button and particles are hidden with it.
        main.goReviewSolt = Go("goReviewSolt", s1, 0, 420, false);
        main.reviewBtn = Button("reviewBtn", main.goReviewSolt.transform, 0, 0);
        Particles("ptReview", main.goReviewSolt.transform);
        main.goPnInventory = grid1;
        main.tfField = field;
        // Stage one's event holder is a child of the field.
        main.tfEvent = Go("tfEvent", field).transform;
        main.goPnTuto0 = Panel(Popup("goPnTuto0", root));
        main.goPnTuto1 = Panel(Popup("goPnTuto1", root));
        main.goPnTuto2 = Panel(Popup("goPnTuto2", root));
        main.goPnAchievement = Panel(Popup("goPnAchievement", root));
        main.goPnLvUp = lvUp; main.goPnLvUpGrid = lvUpGrid; main.lbLvupGold = lbLvupGold;
        main.uiLvupSlot = uiLvupSlot; main.uiLvupLimit = uiLvupLimit; main.uiLvupShop = uiLvupShop;
        main.goPnNew = newTop; main.uiNewTop = uiNewTop; main.uiNewTop_S2 = uiNewTop_S2; main.lbNewLv = lbNewLv;
        main.goPnChance = chance;
        main.uiChance1 = Sprite("uiChance1", chance.transform, -100, 0); main.uiChance2 = Sprite("uiChance2", chance.transform, 100, 0);
        main.uiChance1_S2 = Sprite("uiChance1_S2", chance.transform, -100, 0, "", false); main.uiChance2_S2 = Sprite("uiChance2_S2", chance.transform, 100, 0, "", false);
        main.lbChance1 = Label("lbChance1", chance.transform, -100, -80); main.lbChance2 = Label("lbChance2", chance.transform, 100, -80);
        main.goPnGift = gift;
        main.uiGift0 = Sprite("uiGift0", gift.transform, -100, 0); main.uiGift2 = Sprite("uiGift2", gift.transform, 100, 0);
        main.uiGift0_S2 = Sprite("uiGift0_S2", gift.transform, -100, 0, "", false); main.uiGift2_S2 = Sprite("uiGift2_S2", gift.transform, 100, 0, "", false);
        main.lbGift0 = Label("lbGift0", gift.transform, -100, -80); main.lbGift2 = Label("lbGift2", gift.transform, 100, -80);
        main.lbGiftTime = Label("lbGiftTime", gift.transform, 0, 150);
        // The auto and shop panels open by scale tween; most other popups open by SetActive.
        main.goPnAuto = Panel(TweenPanel("goPnAuto", root));
        main.goPnQuit = quit; main.goPnSell = sell; main.goPnComeback = comeback;
        main.lbComebackGold = lbComebackGold; main.lbComebackGift = lbComebackGift; main.uiComebackGift = uiComebackGift;
        main.goPnShop = Panel(TweenPanel("goPnShop", root));
        main.goPnOption = Panel(Popup("goPnOption", root));
        main.goPnReview = Panel(TweenPanel("goPnReview", root));
        main.goPnBlack = black;
        main.goPnDataInfo = Panel(Popup("goPnDataInfo", root));
        main.pfGolden = pfGolden1; main.pfEvent = pfEvent; main.pfAuto = fly1;

        // Stage two's script: its own bar and field, the shared popups.
        var stage2 = Add<Cs_Stage2>(Go("Cs_Stage2", null));
        // Stage two has its own top bar, while its popups are the shared ones built above.
        stage2.lbGold = hud2.gold; stage2.tfGold = hud2.goldIcon; stage2.lbDia = hud2.dia; stage2.lbLv = hud2.lv; stage2.lbExp = hud2.exp; stage2.goExp = hud2.expBar;
        stage2.lbField = Label("lbField2", s2, 280, 60, "0/3");
        stage2.lbPrice = Label("lbPrice2", buy2.transform, 30, 0);
        stage2.uiGetTop = Sprite("uiGetTop2", buy2.transform, -80, 0);
        stage2.uiGetTop_BG = Sprite("uiGetTop_BG2", buy2.transform, -80, 0);
        stage2.lbAutoTime = Label("lbAutoTime2", s2, -280, 540);
        stage2.uiSell = SellIcon(sell2);
        stage2.uiTimer = Sprite("uiTimer2", s2, 0, 545, "golden_timer");
        stage2.uiEvent = Sprite("uiEvent2", s2, 200, 545, "event_icon");
        stage2.uiLoadingPage = loadingPage;
        stage2.goPnInventory = grid2;
        stage2.goPnAchievement = Panel(Popup("goPnAchievement2", root));
        stage2.goPnLvUp = lvUp; stage2.goPnLvUpGrid = lvUpGrid; stage2.lbLvupGold = lbLvupGold;
        stage2.uiLvupSlot = uiLvupSlot; stage2.uiLvupLimit = uiLvupLimit; stage2.uiLvupShop = uiLvupShop;
        // Stage two's fields point at the _S2 sprites, so its uiNewTop is uiNewTop_S2 and its
        // uiChance1 is uiChance1_S2, while the labels are shared with stage one.
        stage2.goPnNew = newTop; stage2.uiNewTop = uiNewTop_S2; stage2.lbNewLv = lbNewLv;
        stage2.goPnChance = chance; stage2.uiChance1 = main.uiChance1_S2; stage2.uiChance2 = main.uiChance2_S2;
        stage2.lbChance1 = main.lbChance1; stage2.lbChance2 = main.lbChance2;
        stage2.goPnGift = gift; stage2.uiGift0 = main.uiGift0_S2; stage2.uiGift2 = main.uiGift2_S2;
        stage2.lbGift0 = main.lbGift0; stage2.lbGift2 = main.lbGift2;
        stage2.goPnAuto = Panel(TweenPanel("goPnAuto2", root));
        stage2.goPnQuit = quit; stage2.goPnSell = sell; stage2.goPnComeback = comeback;
        stage2.lbComebackGold = lbComebackGold; stage2.lbComebackGift = lbComebackGift; stage2.uiComebackGift = uiComebackGift;
        stage2.goPnShop = Panel(TweenPanel("goPnShop2", root));
        stage2.goPnBlack = black;
        stage2.goPnLoading = loadingPage.gameObject;
        // Stage two gets both stage roots and, at the end of the scene, both cursors.
        stage2.goDragStage = s1.gameObject; stage2.goDropStage = s2.gameObject;
        stage2.goTuto = Panel(Popup("goTuto", root));
        stage2.pfGolden = pfGolden2; stage2.pfEvent = pfEvent; stage2.pfAuto = fly2; stage2.pfTop = pfTop2;
        stage2.tfField = field2; stage2.tfEvent = Go("tfEvent2", field2).transform;
        stage2.MainCamera = camera;

        // The shops.
        var shop = Add<Cs_Shop>(Go("Cs_Shop", null));
        // The stage-one shop uses sprites named top_1 to top_30, and the stage-two shop uses
        // s2top_1 to s2top_30.
        ShopPanel<Cs_ShopBtn>(shop, main.goPnShop, black, "top_");
        shop.lbSellGold = Label("lbSellGold", sell.transform, 0, -60);
        shop.lbSellExp = Label("lbSellExp", sell.transform, 0, -120);
        shop.uiSellTop = Sprite("uiSellTop", sell.transform, 0, 60);
        shop.uiSellTop_S2 = Sprite("uiSellTop_S2", sell.transform, 0, 60, "", false);
        // The front panel and its check mark, which starts disabled, are built once and shared by
        // both shops.
        shop.goPnFront = Panel(TweenPanel("goPnFront", root));
        shop.uiCheck = Sprite("uiCheck", shop.goPnFront.transform, -150, -250, "check", false);
        var shop2 = Add<DS_Shop>(Go("DS_Shop", null));
        ShopPanel<DS_ShopBtn>(shop2, stage2.goPnShop, black, "s2top_");
        // The stage-two shop shares the sell labels but shows its own stage-two sell sprite.
        shop2.lbSellGold = shop.lbSellGold; shop2.lbSellExp = shop.lbSellExp; shop2.uiSellTop = shop.uiSellTop_S2;
        shop2.goPnFront = shop.goPnFront; shop2.uiCheck = shop.uiCheck;

        // Achievements, one panel a stage.
        var achievement = Add<Cs_Achievement>(Go("Cs_Achievement", null));
        // Each stage's achievement panel places its new-mark on that stage's top bar.
        Achievements(achievement, main.goPnAchievement, hud1.bar);
        var achievement2 = Add<DS_Achievement>(Go("DS_Achievement", null));
        Achievements(achievement2, stage2.goPnAchievement, hud2.bar);

        // Services.
        var ad = Add<Cs_Ad>(Go("Cs_Ad", null));
        // The ad script's ids are set as fixed strings.
        ad.stId_And_App = "app-id"; ad.stId_And_Ban = "banner-id"; ad.stId_And_Int = "interstitial-id"; ad.stId_And_Rwd = "rewarded-id";
        Add<Cs_IAP>(Go("Cs_IAP", null));
        var menu = Add<Cs_Menu>(Go("Cs_Menu", null));
        // The menu's panel is the option popup.
        menu.goPnMenu = main.goPnOption;
        var login = Add<Cs_Login>(Go("Cs_Login", null));
        login.goSaveLoadInfo = Panel(TweenPanel("goSaveLoadInfo", root));
        login.goBlack = black;
        // The save/load bar starts inactive inside the save/load panel, with its label as a child.
        login.goSaveLoadBar = Go("goSaveLoadBar", login.goSaveLoadInfo.transform, 0, 0, false);
        Label("lbSaveLoadInfo", login.goSaveLoadBar.transform);

        // The dungeon entrance.
        var dungeon = Add<Cs_Dungeon>(Go("Cs_Dungeon", null));
        dungeon.goPnDungeon = Panel(TweenPanel("goPnDungeon", root));
        dungeon.goPnBlack = black;
        // The 8 preview sprites sit in 2 rows of 4, 160 px apart; i = 5 gives x = -80 and y = -10,
        // and every sprite starts with the sprite name "null".
        dungeon.lstTop = Enumerable.Range(0, 8).Select(i => Sprite("dgTop" + i, dungeon.goPnDungeon.transform, -240 + i % 4 * 160, 150 - i / 4 * 160, "null")).ToList();
        // Three objects share one spot on the panel.
        dungeon.goInactive = Go("goInactive", dungeon.goPnDungeon.transform, 240, -10);
        dungeon.goIconVideo = Go("goIconVideo", dungeon.goPnDungeon.transform, 240, -10);
        dungeon.goIconLock = Go("goIconLock", dungeon.goPnDungeon.transform, 240, -10);
        // The panel shows two ticket sprites.
        dungeon.goTicket = new[] { Sprite("goTicket0", dungeon.goPnDungeon.transform, -60, -200, "ticket"), Sprite("goTicket1", dungeon.goPnDungeon.transform, 60, -200, "ticket") };

        Add<Cs_EventTarget>(Go("Cs_EventTarget", null));

        // Auto mode, one a stage.
        AutoParts(Add<Cs_Auto>(Go("Cs_Auto", null)), s1, 520, main.goPnAuto, "", fly1, black);
        var auto2 = Add<DS_Auto>(Go("DS_Auto", null));
        AutoParts(auto2, s2, 540, stage2.goPnAuto, "2", fly2, black);
        // Only the stage-two auto panel has the diamond auto button.
        auto2.goBtnDiaAuto = Go("goBtnDiaAuto2", stage2.goPnAuto.transform, 100, -100);

        Warning(root);

        // The cursors, over everything; the drop stage's wakes when the stage is entered.
        var cursor = Go("Cursor", root);
        // The cursor's sprite starts disabled.
        Add<UISprite>(cursor).enabled = false;
        var c1 = Add<Cs_Cursor>(cursor);
        c1.pfTop = pfTop1; c1.tfField = field;
        // The drop-stage cursor starts inactive.
        var cursor2 = Go("Cursor2", root, 0, 0, false);
        Add<UISprite>(cursor2).enabled = false;
        var c2 = Add<DS_Cursor>(cursor2);
        c2.pfTop = pfTop2; c2.tfField = field2; c2.pfAuto = fly2;
        stage2.goDragCursor = cursor; stage2.goDropCursor = cursor2;
    }

    /// <summary>
    /// The field's transform is returned whether or not it got a collider.
    /// </summary>
    static Transform Field(string name, Transform parent, float x, float y, float w, float h, bool touchable)
    {
        var go = Go(name, parent, x, y);
        if (touchable) Box(go, w, h, "Field");
        return go.transform;
    }

    static GameObject Grid(string name, Transform parent, float x, float y, float cellHeight)
    {
        var go = Go(name, parent, x, y);
        var g = Add<UIGrid>(go);
        // Cells are 150 px wide, 5 to a line; the cell height is chosen per grid.
        g.cellWidth = 150; g.cellHeight = cellHeight; g.maxPerLine = 5;
        return go;
    }

    /// <summary>
    /// Bar holds the parts Hud builds, so that each stage script can take the ones it needs.
    /// </summary>
    class Bar { public UILabel gold, dia, lv, exp; public Transform goldIcon; public GameObject expBar, bar; }

    /// <summary>The bar along the top: gold (its icon moves left as the number grows), diamonds, level, experience.</summary>
    static Bar Hud(Transform stage, float y)
    {
        var bar = Go("Bar", stage, 0, y);
        var b = new Bar { bar = bar };
        // The gold label pulses, and its icon is a child of the label, so the icon moves with it.
        b.gold = Pulse(Label("lbGold", bar.transform, 120, 0));
        // The icon is placed 50 px to the left of the gold label.
        b.goldIcon = Sprite("icon_gold", b.gold.transform, -50, 0, "gold_64").transform;
        b.dia = Label("lbDia", bar.transform, 300, 0);
        b.lv = Label("lbLv", bar.transform, -300, 0);
        b.expBar = Sprite("goExp", bar.transform, -150, -40, "exp_bar").gameObject;
        b.exp = Label("lbExp", bar.transform, -150, -40);
        return b;
    }

    static UISprite SellIcon(GameObject button)
    {
        // The sell icon reuses the button's own sprite at half alpha; its ping-pong scale and
        // alpha tweens stay disabled until a script starts them.
        var s = button.GetComponent<UISprite>();
        s.spriteName = "icon_sale_64";
        s.color = new Color(1, 1, 1, 0.5f);
        var t = Add<TweenScale>(button); t.from = Vector3.one; t.to = Vector3.one * 1.2f; t.style = UITweener.Style.PingPong; t.duration = 0.5f; t.enabled = false;
        var a = Add<TweenAlpha>(button); a.from = 0.5f; a.to = 1f; a.style = UITweener.Style.PingPong; a.duration = 0.5f; a.enabled = false;
        return s;
    }

    /// <summary>A grey, switched-off button that a level or a top unlocks, with the hint label on it.</summary>
    static GameObject LockedButton(string name, Transform parent, float x, float y, string hint, out UILabel info)
    {
        var go = Button(name, parent, x, y, 120, 80);
        // The lock is shown as a grey tint plus a disabled UIButton; the collider stays in place.
        go.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
        go.GetComponent<UIButton>().enabled = false;
        // The hint label sits 50 px below the button and is named after it with the suffix _Info.
        info = Label(name + "_Info", go.transform, 0, -50, hint);
        return go;
    }

    static GameObject Slot<T>(string name, GameObject grid) where T : MonoBehaviour, new()
    {
        var go = Go(name, grid.transform);
        // Slots are 140x80 touch boxes tagged "Inventory".
        Box(go, 140, 80, "Inventory");
        var icon = Sprite("uiIcon", go.transform);
        // The icon starts fully transparent, with a disabled scale tween ready for its pop.
        icon.color = new Color(1, 1, 1, 0);
        var pop = Add<TweenScale>(icon.gameObject); pop.enabled = false;
        var parts = new Dictionary<string, UISprite> { ["uiIcon"] = icon };
        foreach (var n in new[] { "uiGiftIcon", "AnimIcon_Left", "AnimIcon_Right", "uiPower", "uiLock" })
            parts[n] = Sprite(n, go.transform, 0, 0, n == "uiLock" ? "icon_lock" : n == "uiPower" ? "power_bar" : "", false);
        Add<Animation>(parts["AnimIcon_Left"].gameObject);
        Add<Animation>(parts["AnimIcon_Right"].gameObject);
        var slot = Add<T>(go);
        // Each part is set on the public field of the same name; a type without that field makes
        // GetField return null, and the SetValue call then throws.
        foreach (var kv in parts) typeof(T).GetField(kv.Key).SetValue(slot, kv.Value);
        return go;
    }

    /// <summary>A top: Cs_Top, DS_Top or DG_Top with its sprite, labels, trail and particles, on a 2D
    /// body. A golden top also has the countdown label.</summary>
    static GameObject TopPrefab<T>(string name, GameObject fly, bool golden, GameObject dropEffect) where T : MonoBehaviour, new()
    {
        var go = Prefab(name);
        Add<PolygonCollider2D>(go);
        Add<Rigidbody2D>(go).drag = 1f;
        var top = Add<T>(go);
        // Unlike the other Set helpers, this one skips fields the top type does not declare, so
        // one builder serves Cs_Top, DS_Top and DG_Top.
        void Set(string field, object value) { typeof(T).GetField(field)?.SetValue(top, value); }
        Set("goThis", go);
        Set("pfAuto", fly);
        // Golden tops start with the top_golden sprite, and ordinary tops with none.
        Set("uiTop", Sprite("uiTop", go.transform, 0, 0, golden ? "top_golden" : ""));
        Set("uiEvent", Sprite("uiEvent", go.transform, 0, 40, "", false));
        Set("goTrail", Go("goTrail", go.transform));
        var combo = Pulse(Label("lbCombo", go.transform, 0, 70));
        // The combo label pulses but starts disabled.
        combo.enabled = false;
        Set("lbCombo", combo);
        // The gold payout label starts inactive, with its fade and rise tweens ready.
        Set("lbDropGold", RiseLabel("lbDropGold", go.transform, false));
        // Only golden tops get the countdown label.
        if (golden) Set("lbTimer", Label("lbTimer", go.transform, 0, -70));
        foreach (var p in new[] { "ptCrush", "pt11", "pt16", "pt21", "pt26" }) Set(p, Particles(p, go.transform));
        // The drop effect may be null; only the stage-two ordinary top receives one.
        Set("goDropEffect", dropEffect);
        return go;
    }

    /// <summary>A shop's panel with its two tabs: the tops (a sprite per level found, a button per level)
    /// and the diamond packs with their store prices.</summary>
    static void ShopPanel<TButton>(MonoBehaviour shop, GameObject panel, GameObject black, string topSprite) where TButton : MonoBehaviour, new()
    {
        // Every field set here must exist on the shop script's type.
        void Set(string field, object value) { shop.GetType().GetField(field).SetValue(shop, value); }
        var t = panel.transform;
        Set("goPnShop", panel);
        Set("goPnBlack", black);
        Set("Btn_Top", Sprite("Btn_Top", t, -150, 560, "tab_top"));
        // The second tab's sprite starts disabled.
        Set("Btn_Other", Sprite("Btn_Other", t, 150, 560, "tab_bell", false));
        Set("lbShopDia", Label("lbShopDia", t, 250, 500));
        Set("lbShopGold", Pulse(Label("lbShopGold", t, -250, 500)));
        // The tops tab starts active and the diamond tab inactive, and each is assigned under two
        // field names.
        var top = Go("PnTop", t);
        var other = Go("PnOther", t, 0, 0, false);
        Set("PnTop", top); Set("Scroll_View_Top", top);
        Set("PnOther", other); Set("Scroll_View_InApp", other);
        var free = Go("goFree", t, 0, 450, false);
        Label("lbFree", free.transform, 0, 0, "FREE top!");
        Set("goFree", free);
        // The 30 top sprites sit 10 to a row and are tinted black; i = 12 gives x = -168, y = 420
        // and the sprite name top_13.
        Set("Spr_Top", Enumerable.Range(0, 30).Select(i =>
        {
            var sp = Sprite("Spr_Top" + (i + 1), top.transform, -300 + i % 10 * 66, 470 - i / 10 * 50, topSprite + (i + 1));
            sp.color = new Color(0, 0, 0, 1);
            return sp;
        }).ToArray());
        // The 9 price labels form a 3x3 grid, 200 px apart.
        Set("lbInappPrice", Enumerable.Range(0, 9).Select(i => Label("lbInappPrice" + i, other.transform, -200 + i % 3 * 200, 300 - i / 3 * 200)).ToArray());
        // ToArray builds all 28 buttons now, because ShopButtons yields them lazily.
        Set("Btn_Buy_Top", ShopButtons<TButton>(top.transform).ToArray());
    }

    /// <summary>A stage's auto mode: the button with its timer, gauge and particles, and its panel's parts.</summary>
    static void AutoParts(MonoBehaviour auto, Transform stage, float y, GameObject panel, string suffix, GameObject fly, GameObject black)
    {
        void Set(string field, object value) { auto.GetType().GetField(field).SetValue(auto, value); }
        var button = Button("Btn_Auto" + suffix, stage, -280, y, 100, 80);
        Set("goBtnAuto", button);
        Set("lbAuto", Label("lbAuto" + suffix, button.transform, 0, -50));
        var gauge = Sprite("uiAutoGauge" + suffix, button.transform, 0, 0, "auto_gauge");
        // The auto gauge starts empty.
        gauge.fillAmount = 0;
        Set("uiAutoGauge", gauge);
        Set("ptTimer", Particles("ptTimer" + suffix, button.transform));
        Set("pfAuto", fly);
        Set("pnBlack", black);
        Set("goBtnAdAuto", Go("goBtnAdAuto" + suffix, panel.transform, -100, -100));
        // The panel's timer label starts at 00:00.
        Set("lbAutoPanel", Label("lbAutoPanel" + suffix, panel.transform, 0, 100, "00:00"));
        Set("lbDia_Auto", Label("lbDia_Auto" + suffix, panel.transform, 0, 200));
    }

    /// <summary>One button a level, named Btn_Buy_Top_ and the level (read from the 13th character on).</summary>
    static IEnumerable<T> ShopButtons<T>(Transform parent) where T : MonoBehaviour, new()
    {
        // The 28 buttons sit 4 to a row, 120 px apart; i = 5 gives Btn_Buy_Top_6 at x = -90, y =
        // 180, and the level follows the 12-character prefix.
        for (int i = 0; i < 28; i++)
        {
            var go = Button("Btn_Buy_Top_" + (i + 1), parent, -270 + i % 4 * 180, 300 - i / 4 * 120, 170, 110);
            var b = Add<T>(go);
            // Each button's type must declare sprType, lbCost and goInactive as public fields.
            typeof(T).GetField("sprType").SetValue(b, Sprite("sprType", go.transform, -70, 0));
            typeof(T).GetField("lbCost").SetValue(b, Label("lbCost", go.transform, 20, 0));
            typeof(T).GetField("goInactive").SetValue(b, Go("goInactive", go.transform));
            yield return b;
        }
    }

    /// <summary>Five goals a panel: a claim button, the step count, progress text, a bar and a bell each.</summary>
    static void Achievements(MonoBehaviour script, GameObject panel, GameObject bar)
    {
        void Set(string field, object value) { script.GetType().GetField(field).SetValue(script, value); }
        Set("goPnAchievement", panel);
        for (int i = 0; i < 5; i++)
        {
            // Goals go down the panel 150 px apart, from y = 300 to y = -300.
            float y = 300 - i * 150;
            var btn = Button("goBtnAchiv" + i, panel.transform, 250, y, 120, 80);
            // Claim buttons start disabled.
            btn.GetComponent<UIButton>().isEnabled = false;
            Set("goBtnAchiv" + i, btn);
            Set("lbAchiv" + i + "Lv", Label("lbAchiv" + i + "Lv", panel.transform, -280, y));
            Set("lbAchiv" + i, Label("lbAchiv" + i, panel.transform, 0, y + 30));
            Set("uiAchiv" + i, Sprite("uiAchiv" + i, panel.transform, 0, y - 20, "achiv_bar"));
            Set("uiAchiv_Bell" + i, Sprite("uiAchiv_Bell" + i, btn.transform, 0, 0, "inactive_bell"));
        }
        // The new-mark sits on the stage's top bar and starts inactive.
        Set("uinewMark", Go("uinewMark", bar.transform, 200, -40, false));
        // The panel also has a diamond label in its top-right corner.
        Set("Achv_lbDia", Label("Achv_lbDia", panel.transform, 250, 500));
    }

    // ---------------------------------------------------------------- Dungeon

    public static void DungeonScene()
    {
        Audio();
        var root = Root();
        // The dungeon field is touchable and tagged like stage one's.
        var field = Field("Field", root, 0, 170, 700, 720, true);
        var gm = Add<DG_Main>(Go("DG_Main", null));
        var bar = Hud(root, 600);
        // The dungeon binds only gold, its icon and diamonds, leaving the bar's level and
        // experience parts unassigned.
        gm.lbGold = bar.gold; gm.tfGold = bar.goldIcon; gm.lbDia = bar.dia;
        gm.lbField = Label("lbField", root, 280, -160);
        gm.lbTime = Label("lbTime", root, 0, 560);
        // The time label starts disabled.
        gm.lbTime.enabled = false;
        gm.tfField = field;
        var hp = Sprite("Boss_HP_Gauge", root, 0, 500, "hp_bar");
        // The health gauge has a disabled red-to-white colour flash tween ready for scripts to
        // play.
        var flash = Add<TweenColor>(hp.gameObject); flash.from = Color.red; flash.to = Color.white; flash.duration = 0.2f; flash.enabled = false;
        gm.Boss_Face = Sprite("Boss_Face", root, -300, 500);
        gm.uiEvent = Sprite("uiEvent", root, 300, 500, "event_icon");
        // Both buff icons start inactive.
        gm.goPower = Sprite("goPower", root, -200, -260, "buff_power").gameObject;
        gm.goPower.SetActive(false);
        gm.goGold = Sprite("goGold", root, 200, -260, "buff_gold").gameObject;
        gm.goGold.SetActive(false);
        gm.lbCombo = Pulse(Label("lbCombo", root, 0, 420));
        gm.lbCombo.enabled = false;

        var fly = Prefab("pfAuto"); Add<UISprite>(fly);
        gm.pfAuto = fly;
        var boss = Prefab("pfBoss");
        Add<UISprite>(boss);
        // The boss's body is a 160 px square polygon.
        Add<PolygonCollider2D>(boss).points = new[] { new Vector2(-80, -80), new Vector2(80, -80), new Vector2(80, 80), new Vector2(-80, 80) };
        Add<Rigidbody2D>(boss).drag = 1f;
        // The skill collider is a circle of radius 60 that starts disabled.
        var skill = Add<CircleCollider2D>(boss);
        skill.radius = 60; skill.enabled = false;
        var b = Add<DG_BossTop>(boss);
        b.Skill_1_Collider = skill;
        b.uiEvent = Sprite("uiEvent", boss.transform, 0, 100, "", false);
        b.ptSkill_1 = Particles("ptSkill_1", boss.transform);
        b.ptFire = Particles("ptFire", boss.transform);
        b.ptCrush = Particles("ptCrush", boss.transform);
        var damage = Prefab("efDamage");
        Add<UILabel>(damage);
        // The boss's damage numbers move and fade over 0.6 seconds.
        Add<TweenPosition>(damage).duration = 0.6f;
        var fade = Add<TweenAlpha>(damage); fade.from = 1f; fade.to = 0f; fade.duration = 0.6f;
        b.efDamage = damage;
        gm.pfBoss = boss;

        // The 8 dungeon slots fill 2 rows of 5 cells, each row 100 px tall.
        var grid = Grid("goPnInventory", root, -300, -380, 100);
        var inven = Add<DG_Inven>(Go("DG_Inven", null));
        inven.lstInven = new List<GameObject>();
        for (int i = 0; i < 8; i++)
        {
            var slot = Go("DGinv" + i, grid.transform);
            // Dungeon slots are 140x90 boxes tagged "Inventory" and carry only an icon and a power
            // bar.
            Box(slot, 140, 90, "Inventory");
            var s = Add<DG_TopSlot>(slot);
            s.uiIcon = Sprite("uiIcon", slot.transform);
            s.uiIcon.color = new Color(1, 1, 1, 0);
            s.uiPower = Sprite("uiPower", slot.transform, 0, -40, "power_bar", false);
            inven.lstInven.Add(slot);
        }
        var pfTop = TopPrefab<DG_Top>("pfTop", fly, false, null);

        gm.goPnBlack = Black("goPnBlack", root);
        // Both backdrop fields refer to the same object.
        gm.goBlack = gm.goPnBlack;
        // The start popup holds the TOUCH TO START label.
        gm.goPnTTS = Panel(Popup("goPnTTS", root));
        Label("lbStart", gm.goPnTTS.transform, 0, 0, "TOUCH TO START");
        gm.goPnResult = Panel(TweenPanel("goPnResult", root));
        gm.lbTotalGold = Label("lbTotalGold", gm.goPnResult.transform);
        // The tutorials are goTuto1 to goTuto5; goTuto is the first of them, and the combo
        // tutorial label sits inside the fifth.
        gm.tutoList = Enumerable.Range(1, 5).Select(i => Panel(Popup("goTuto" + i, root))).ToList();
        gm.goTuto = gm.tutoList[0];
        gm.lbTutoCombo = Pulse(Label("lbTutoCombo", gm.tutoList[4].transform));
        // The list of tops on the field starts empty.
        gm.lstTop = new List<GameObject>();

        Warning(root);
        var cursor = Go("Cursor", root);
        Add<UISprite>(cursor).enabled = false;
        var c = Add<DG_Cursor>(cursor);
        // The dungeon cursor is given the DG_Top prefab and the touchable field.
        c.pfTop = pfTop; c.tfField = field;
    }
}
