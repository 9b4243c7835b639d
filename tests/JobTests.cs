/*
 * Each test drives the game through helpers it inherits from Play: load starts the game, and run
 * takes text steps such as "click play", "down item1", "swipe 200 900 500 900 0.15", "key Escape"
 * or "wait 1.1". The asserts then read the live objects through game, ui and mode, the saved
 * PlayerPrefs, and the state the engine classes keep. The waits put each assert after the step it
 * checks, such as 1.1 s after a screen change and 0.6 s after a page move. The culture and the
 * copied sound files are put back in finally blocks.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of the game, driven as the start drives it.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void startOpensSavedItemsLocksTheOthersAndTranslatesTheMenu()
    {
        // The UI culture is process-wide, so it is saved here and restored in finally even if load
        // throws.
        var culture = CultureInfo.CurrentUICulture;
        // Item 3 is marked as opened before load, so start has to read this key and hide that
        // item's lock.
        PlayerPrefs.SetInt("item3", 1);
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        try { load(); }
        finally { CultureInfo.CurrentUICulture = culture; }
        Assert.Same(game, Game.instance);
        // The locks of items 0, 1 and 3 are hidden and those of 2, 4 and 5 are shown. Item 3 opens
        // only through the key set above. The six entries also fix Scene.itemCount at 6.
        Assert.Equal(new[] { false, false, true, false, true, true }, Enumerable.Range(0, Scene.itemCount).Select(i => lockOf(i).activeSelf));
        // The label is read after the culture has been restored, so the translation must have been
        // applied during load.
        Assert.Equal("ИГРАТЬ", ui.playText.text);
        Assert.Null(find("banner"));
    }

    [Fact]
    public void menuLeadsToTheChoiceAndBackOpensLinksAndQuits()
    {
        run("click play");
        // Straight after the click, the choice screen is still fading in, so its alpha lies
        // strictly between 0 and 1.
        Assert.InRange(ui.chooseCanvasGroup.alpha, 0.01f, 0.99f);
        Assert.NotNull(find("click"));
        run("wait 1.1");
        Assert.False(ui.menuCanvasGroup.gameObject.activeSelf);
        run("click back2", "wait 1.1");
        Assert.True(ui.menuCanvasGroup.gameObject.activeSelf);
        Assert.False(ui.chooseCanvasGroup.gameObject.activeSelf);
        // output returns the text printed while the two clicks run, and each link button must
        // print an open line with its address.
        var opened = output(() => run("click moreGames", "click policy"));
        Assert.Contains("open https://example.com/games", opened);
        Assert.Contains("open https://example.com/policy", opened);
        // On the menu, Escape sets Player.quit. On the play screen it leaves that screen instead,
        // as the last test checks.
        run("key Escape");
        Assert.True(Player.quit);
    }

    [Fact]
    public void anOpenItemTurnsWhilePressedAndOpensItsSpinners()
    {
        // Holding item1 for half a second must turn both of its icons away from 0 on z.
        run("click play", "wait 1.1", "down item1", "wait 0.5");
        var icons = new[] { "icon", "icon (1)" }.Select(n => IxbeVel.findChildObj(ui.btnList[1].transform, n).transform).ToArray();
        Assert.All(icons, t => Assert.NotEqual(0, t.localEulerAngles.z));
        // Releasing brings both icons back to exactly 0. After 1.1 s the play screen shows item
        // 1's two spinners, and item 0's stays hidden.
        run("up item1", "wait 1.1");
        Assert.All(icons, t => Assert.Equal(0, t.localEulerAngles.z));
        Assert.True(ui.gameCanvasGroup.gameObject.activeSelf);
        Assert.True(mode.spinerList[1].gameObject.activeSelf);
        Assert.True(mode.spiner2List[1].gameObject.activeSelf);
        Assert.False(mode.spinerList[0].gameObject.activeSelf);

        // Here item0 is pressed only 0.2 s after play, well before the 1.1 s that the other tests
        // give the choice screen.
        run("click back", "wait 1.1", "click play", "wait 0.2", "click item0", "wait 1.1");
        Assert.False(ui.menuCanvasGroup.gameObject.activeSelf);
    }

    [Fact]
    public void aWatchedAdUnlocksALockedItem()
    {
        // Item 3 starts locked here, so pressing it raises the ad popup instead of opening the
        // item.
        run("click play", "wait 1.1", "click item3");
        Assert.True(game.rxPopup.gameObject.activeSelf);
        // Watching closes the popup, opens the item in memory, hides its lock and saves the key
        // that start reads in the first test.
        run("click watch");
        Assert.False(game.rxPopup.gameObject.activeSelf);
        Assert.True(game.openItemList[3]);
        Assert.False(lockOf(3).activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("item3"));
    }

    [Fact]
    public void holdingTheCheatButtonOpensEveryItem()
    {
        // The button is held for 5.1 s and never released, and every item must be open by then.
        run("down cheatBtn", "wait 5.1");
        Assert.All(game.openItemList, Assert.True);
    }

    [Fact]
    public void pageButtonsMoveOnePageAndStopAtBothEnds()
    {
        run("click play", "wait 1.1");
        var slider = ui.chooseCanvasGroup.GetComponentsInChildren<LevelPageAndDot>()[0];
        var dots = slider.dotsTrans.GetComponentsInChildren<UnityEngine.UI.Image>();
        Assert.False(slider.leftBtn.interactable);
        // With two dots there are two pages. The first right press moves one page width of 720 and
        // disables right. The second press is dropped, because Button ignores clicks while not
        // interactable, so the position stays at -720.
        run("click right", "wait 0.6", "click right", "wait 0.6");
        Assert.Equal(-720, slider.pagesRect.localPosition.x);
        Assert.Equal(new[] { "dot", "dotCurrent" }, dots.Select(d => d.sprite.name));
        Assert.False(slider.rightBtn.interactable);
        run("click left", "wait 0.6");
        Assert.Equal(0, slider.pagesRect.localPosition.x);
        Assert.True(slider.rightBtn.interactable);
    }

    [Fact]
    public void aSwipeSpinsTheSpinnerAndKeepsRecords()
    {
        openItem(0);
        run("click test");
        Assert.True(mode.spinerRigid.angularVelocity > 0);
        // A swipe from x 200 to x 500 at y 900, lasting 0.15 s, must reverse the spin that the
        // test button started.
        run("swipe 200 900 500 900 0.15", "wait 0.5");
        Assert.True(mode.spinerRigid.angularVelocity < 0);
        Assert.Equal(mode.speed.Value.ToString("F0"), mode.speedText.text);
        Assert.True(int.Parse(mode.rpmText.text) > 0);
        // Pitch follows speed: a speed of 400 gives 400 / 800 = 0.5, and the clamp keeps the pitch
        // between 0.1 and 3, so 3000 gives 3.
        Assert.Equal(Mathf.Clamp(mode.speed.Value / 800, 0.1f, 3), mode.spinerList[0].snd.pitch, 4);
        Assert.Equal(PlayerPrefs.GetFloat("speed").ToString("F0"), mode.speedRText.text);
        // The record stays strictly above the live speed, so it keeps a peak rather than the
        // current value. Note that the saved key is spelled rmp, as is recordRMP.
        Assert.True(mode.recordSpeed.Value > mode.speed.Value);
        Assert.Equal(mode.recordRMP.Value, PlayerPrefs.GetFloat("rmp"));
    }

    [Fact]
    public void lightAndSoundButtonsSwitchAndAreKept()
    {
        openItem(0);
        run("click light", "click sound");
        Assert.Equal("lightOff", mode.lightBtn.image.sprite.name);
        Assert.False(mode.spinerList[0].ledList[0].activeSelf);
        Assert.Equal("soundOff", mode.soundBtn.image.sprite.name);
        // The sound button silences only the spinner; the click sound keeps a volume of 1.
        Assert.Equal(0, mode.spinerList[0].snd.volume);
        Assert.Equal(1, find("click").GetComponent<AudioSource>().volume);
        // Both keys must be saved as 0. With the default of 1, a key that was never written would
        // make the sum 1 or 2.
        Assert.Equal(0, PlayerPrefs.GetInt("light", 1) + PlayerPrefs.GetInt("sound", 1));

        run("click back", "wait 1.1");
        // Once the play screen has been left, a change to the preference must no longer reach the
        // button, which keeps its off sprite.
        Preferences.lightEnabled.Value = true;
        Assert.Equal("lightOff", mode.lightBtn.image.sprite.name);
    }

    [Fact]
    public void fireFollowsTheSpin()
    {
        openItem(0);
        var trail = GameObject.FindGameObjectsWithTag("Trail")[0].GetComponent<TrailRenderer>();
        Assert.False(trail.enabled);
        run("click fire", "click test", "wait 0.2");
        var flame = GameObject.FindGameObjectsWithTag("Fire")[0].GetComponent<ParticleSystem>();
        var v = Mathf.Abs(mode.spinerRigid.angularVelocity);
        Assert.True(flame.isPlaying);
        Assert.True(trail.enabled);
        // The flame follows the absolute angular velocity v. At v = 500 the start speed is 5, the
        // emission is 50 (capped at 100 from v = 1000) and the hiss volume is 0.1.
        Assert.Equal(v / 100, flame.main.startSpeed.constantMax, 3);
        Assert.Equal(Mathf.Clamp(v / 10, 0, 100), flame.emission.rateOverTime.constantMax, 3);
        Assert.Equal(v / 5000, mode.fireHiss.volume, 4);
        Assert.False(mode.fireHiss.mute);
        // The shadow turns at twice the spinner's angle, wrapped into 0..360: a z of 200 gives
        // 400, which shows as 40.
        Assert.Equal(Mathf.Repeat(mode.spinerRigid.transform.localEulerAngles.z * 2, 360), find("shadow").transform.localEulerAngles.z, 2);
    }

    [Fact]
    public void leavingThePlayScreenStopsEverything()
    {
        openItem(0);
        run("click fire", "click test", "wait 0.2");
        var flame = GameObject.FindGameObjectsWithTag("Fire")[0].GetComponent<ParticleSystem>();
        // The hiss must be playing first, or the stop checks below would prove nothing.
        Assert.True(mode.fireHiss.isPlaying);
        run("click back", "wait 1.1");
        Assert.True(ui.menuCanvasGroup.gameObject.activeSelf);
        Assert.False(ui.gameCanvasGroup.gameObject.activeSelf);
        Assert.Equal(0, mode.spinerRigid.angularVelocity);
        Assert.Equal(0, mode.rmp.Value);
        Assert.False(flame.isPlaying);
        Assert.False(mode.fireHiss.isPlaying || mode.spinerList[0].snd.isPlaying);
        openItem(0);
        // On the play screen, Escape leaves that screen rather than quitting.
        run("key Escape", "wait 1.1");
        Assert.False(ui.gameCanvasGroup.gameObject.activeSelf);
    }

    [Fact]
    public void soundsPlayByNameInAtMostTenVoicesWithKeptMuteAndVolume()
    {
        // voices is a private static counter, so it is reached by reflection and reset to 0, which
        // keeps sounds from earlier tests out of the count.
        var voices = typeof(VSound).GetField("voices", BindingFlags.NonPublic | BindingFlags.Static);
        voices.SetValue(null, 0);
        // Twelve plays take at most ten voices, and 0.2 s later all of them are free again.
        for (var i = 0; i < 12; i++) VSound.Play("click");
        Assert.Equal(10, voices.GetValue(null));
        run("wait 0.2");
        Assert.Equal(0, voices.GetValue(null));
        VSound.mute = true;
        VSound.volume = 0.5f;
        Assert.True(find("click").GetComponent<AudioSource>().mute);
        // The mute and volume set above must survive a reload and then apply to the click of a new
        // tap.
        load();
        VSound.Tap();
        Assert.True(find("click").GetComponent<AudioSource>().mute);
        Assert.Equal(0.5f, find("click").GetComponent<AudioSource>().volume);

        // Resources is searched for upward from the test assembly's folder. If no folder up to the
        // root holds it, GetDirectoryName gives null and Path.Combine throws.
        var folder = Path.GetDirectoryName(typeof(Play).Assembly.Location);
        while (!Directory.Exists(Path.Combine(folder, "Resources"))) folder = Path.GetDirectoryName(folder);
        var click = Path.Combine(folder, "Resources", "sound", "click");
        // Two copies named click1 and click2 form a numbered set, which NewRandom returns in that
        // order and from which PlayRandom plays exactly one.
        File.Copy(click + ".wav", click + "1.wav");
        File.Copy(click + ".wav", click + "2.wav");
        try
        {
            var set = VSound.NewRandom("click");
            Assert.Equal(new[] { "click1", "click2" }, set.Select(s => s.name));
            VSound.PlayRandom(set);
            Assert.Single(set, s => s.GetComponent<AudioSource>().isPlaying);
        }
        finally
        {
            // The copies are deleted even when an assert fails, so later runs don't find a set.
            File.Delete(click + "1.wav");
            File.Delete(click + "2.wav");
        }
    }

    [Fact]
    public void shapedButtonsTakeOnlyOpaquePixels()
    {
        run("click play", "wait 1.1");
        var item = ui.btnList[3].gameObject;
        // Item 3's button must refuse a point 95 units right of and above its centre and take a
        // point at its centre.
        Assert.False(hits(item, item.transform.position.x + 95, item.transform.position.y + 95));
        Assert.True(hits(item, item.transform.position.x, item.transform.position.y));
    }

    [Fact]
    public void androidPreferencesAreReadByKey()
    {
        // The key is set on the activity before init, which must read it so that getPreferences
        // gives it back.
        com.unity3d.player.UnityPlayer.currentActivity.preferences["lang"] = "ru";
        var prefs = new GameObject("prefs").AddComponent<VSharedPreferences>();
        prefs.init();
        Assert.Equal("ru", prefs.getPreferences("lang"));
    }
}
