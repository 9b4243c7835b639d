/*
 * Builds the whole scene in code and fills the public fields that the scripts read. A canvas holds
 * menu, choose, play and top screens and a popup, with Game, UI, LevelPageAndDot, GameMode and
 * RxPopup tied to their objects and buttons tied to UI methods. The canvas stays inactive while it
 * is filled. The choose, play and top screens and the popup are hidden before the canvas is
 * switched on last, so only Game, UI and the menu's behaviours wake, with every field already set.
 * Six items sit on two pages of three. A new call first clears the scene built before.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the Unity scene holds it: objects, components and the scripts' public fields,
/// laid out in screen points on a 720x1280 screen. Sprites are blank placeholders with names.
/// </summary>
public static class Scene
{
    public const int itemCount = 6;

    public static Game build()
    {
        Player.NewScene();
        var canvas = node("Canvas", null, 0, 0, 720, 1280);
        // Everything wakes together when the scene is done, as on load.
        canvas.SetActive(false);
        // Adding components to the inactive canvas wakes nothing, so Game.Awake runs only when the
        // canvas is switched on, after ui and openItemList are set.
        var game = node("Game", canvas).AddComponent<Game>();
        var ui = game.gameObject.AddComponent<UI>();
        game.ui = ui;
        // Items 0 and 1 start open; Game.Awake also opens each item saved in PlayerPrefs under
        // item and its index with the value 1.
        game.openItemList = new List<bool> { true, true, false, false, false, false };
        ui.urlMoreGames = "https://example.com/games";
        ui.urlPolicy = "https://example.com/policy";
        // Items 1 and 4 get a second icon on their button and a second spinner on the play screen.
        ui.twoSpinL = new List<int> { 1, 4 };

        var menu = screen("menu", canvas);
        ui.menuCanvasGroup = menu.GetComponent<CanvasGroup>();
        ui.playText = text("playText", button("play", menu, 360, 640, ui.btnPlay).gameObject, "PLAY");
        ui.moreGamesText = text("moreGamesText", button("moreGames", menu, 360, 480, ui.btnMoreGames).gameObject, "MORE GAMES");
        ui.policyText = text("policyText", button("policy", menu, 360, 320, ui.btnPolicy).gameObject, "Privacy Policy");
        node("cheatBtn", menu, 360, 1000, 200, 200).AddComponent<Image>().sprite = sprite("gameIcon");
        node("banner", menu, 360, 50, 720, 100).AddComponent<AdsBannerDestroy>();

        var choose = screen("choose", canvas);
        ui.chooseCanvasGroup = choose.GetComponent<CanvasGroup>();
        button("back2", choose, 100, 1200, ui.btnBack2);
        var slider = node("slider", choose, 360, 640, 720, 600).AddComponent<LevelPageAndDot>();
        slider.countPage = 2;
        slider.pagesRect = (RectTransform)node("pages", slider.gameObject).transform;
        slider.dotsTrans = node("dots", slider.gameObject, 0, -350).transform;
        slider.dotSpriteList = new List<Sprite> { sprite("dot"), sprite("dotCurrent") };
        slider.leftBtn = button("left", choose, 60, 640);
        slider.rightBtn = button("right", choose, 660, 640);
        // The disc is the only sprite here with pixels, and all six item buttons share it.
        var disc = sprite("item", discTexture());
        for (var p = 0; p < slider.countPage; p++)
        {
            var page = node("page" + p, slider.pagesRect.gameObject);
            // The two dots sit at x -20 and 20, and both start with the plain sprite
            // dotSpriteList[0].
            node("dot" + p, slider.dotsTrans.gameObject, p * 40 - 20, 0, 30, 30).AddComponent<Image>().sprite = slider.dotSpriteList[0];
            for (var k = 0; k < 3; k++)
            {
                // Items are numbered across pages: page 1, slot 2 is item 5, and the slots sit at
                // x -220, 0 and 220.
                var i = p * 3 + k;
                var item = button("item" + i, page, k * 220 - 220, 0, null, 200);
                item.image.sprite = disc;
                item.gameObject.AddComponent<CustomShapeButton>();
                node("icon", item.gameObject).AddComponent<Image>().sprite = sprite("spinner" + i);
                if (ui.twoSpinL.Contains(i)) node("icon (1)", item.gameObject, 40, 40).AddComponent<Image>().sprite = sprite("spinner" + i + "b");
                node("iconLock", item.gameObject).AddComponent<Image>().sprite = sprite("lock");
                // btnList is in item order, and the lock letters of the status line follow that
                // order.
                ui.btnList.Add(item);
            }
        }

        var play = screen("game", canvas);
        ui.gameCanvasGroup = play.GetComponent<CanvasGroup>();
        // GameMode sits on the play screen's own object, where status finds it through
        // gameCanvasGroup.
        var mode = play.AddComponent<GameMode>();
        mode.game = game;
        mode.speedText = text("speed", play);
        mode.rpmText = text("rpm", play);
        mode.speedRText = text("speedRecord", play);
        mode.rpmRText = text("rpmRecord", play);
        mode.soundBtn = button("sound", play, 100, 100);
        mode.lightBtn = button("light", play, 250, 100);
        mode.fireButton = button("fire", play, 400, 100);
        button("back", play, 100, 1200, ui.btnBack);
        button("test", play, 620, 100, mode.testBtn);
        foreach (var n in new[] { "soundOff", "soundOn", "lightOff", "lightOn", "fireOff", "fireOn" }) mode.btnSpriteList.Add(sprite(n));
        // The touch pad covers the whole screen under the name that Program.swipe looks up.
        mode.touchPad = node("touchPad", play, 360, 640, 720, 1280).AddComponent<TouchPad>();
        for (var i = 0; i < itemCount; i++)
        {
            mode.spinerList.Add(spinner("spinner" + i, play, 640, "Fire"));
            // Single items get null, so spiner2List keeps the indexes of spinerList.
            mode.spiner2List.Add(ui.twoSpinL.Contains(i) ? spinner("spinner" + i + "b", play, 340, "Fire2") : null);
        }
        node("shadow", play).tag = "Spinner";
        mode.fireHiss = node("hiss", play).AddComponent<AudioSource>();
        // 44100 samples at 44100 Hz in one channel make a one-second clip.
        mode.fireHiss.clip = AudioClip.Create("hiss", 44100, 1, 44100, false);
        mode.fireHiss.loop = true;

        ui.topCanvasGroup = screen("top", canvas).GetComponent<CanvasGroup>();
        var popup = node("popup", canvas, 360, 640, 600, 400);
        // The popup is hidden from the start, so RxPopup wakes only when the popup is first shown.
        popup.SetActive(false);
        game.rxPopup = popup.AddComponent<RxPopup>();
        game.rxPopup.watchBtn = button("watch", popup, 200, 0);
        game.rxPopup.closeBtn = button("close", popup, -200, 0);

        choose.SetActive(false);
        // Behaviours under these screens get Awake only when each screen is first shown.
        play.SetActive(false);
        ui.topCanvasGroup.gameObject.SetActive(false);
        canvas.SetActive(true);
        return game;
    }

    static GameObject node(string name, GameObject parent, float x = 0, float y = 0, float width = 100, float height = 100)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent ? parent.transform : null);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return g;
    }

    static GameObject screen(string name, GameObject canvas)
    {
        var g = node(name, canvas, 0, 0, 720, 1280);
        g.AddComponent<CanvasGroup>();
        return g;
    }

    // A button as the scene's OnClick would wire it.
    static Button button(string name, GameObject parent, float x, float y, UnityAction onClick = null, float size = 120)
    {
        var g = node(name, parent, x, y, size, size);
        g.AddComponent<Image>().sprite = sprite(name);
        var b = g.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static Text text(string name, GameObject parent, string value = "0")
    {
        var t = node(name, parent).AddComponent<Text>();
        t.text = value;
        return t;
    }

    // A spinner, its LEDs, flame and trail, with a looped sound.
    static Spiner spinner(string name, GameObject parent, float y, string fireTag)
    {
        var g = node(name, parent, 360, y, 300, 300);
        if (fireTag == "Fire2") g.tag = "Double";
        var s = g.AddComponent<Spiner>();
        s.rigid = g.AddComponent<Rigidbody2D>();
        // With inertia 0.2, an impulse torque of 1 adds 1 / 0.2 × 57.3 ≈ 286 degrees a second. A
        // drag of 0.5 keeps 1 / (1 + 0.5 / 60) ≈ 0.992 of the speed each frame.
        s.rigid.inertia = 0.2f;
        s.rigid.angularDrag = 0.5f;
        s.snd = g.AddComponent<AudioSource>();
        s.snd.clip = AudioClip.Create("spin", 44100, 1, 44100, false);
        s.snd.loop = true;
        s.ledList.Add(node("led", g, -100));
        s.ledList.Add(node("led", g, 100));
        var flame = node("flame", g);
        // The flame takes the fire tag, Fire or Fire2, so the two flames of a pair can be told
        // apart; the second spinner's own object is tagged Double.
        flame.tag = fireTag;
        flame.AddComponent<ParticleSystem>();
        var trail = node("trail", g);
        trail.tag = "Trail";
        trail.AddComponent<TrailRenderer>();
        // Spinners start hidden; status still reaches their flames because it includes inactive
        // children.
        g.SetActive(false);
        return s;
    }

    static Sprite sprite(string name, Texture2D texture = null) =>
        new Sprite { name = name, texture = texture, textureRect = texture ? new Rect(0, 0, texture.width, texture.height) : default };

    // An opaque disc in a clear 64x64 square.
    static Texture2D discTexture()
    {
        var t = new Texture2D(64, 64) { name = "item" };
        for (var x = 0; x < 64; x++)
            for (var y = 0; y < 64; y++)
                t.SetPixel(x, y, new Color(1, 1, 1, (x - 31.5f) * (x - 31.5f) + (y - 31.5f) * (y - 31.5f) <= 32 * 32 ? 1 : 0));
        return t;
    }
}
