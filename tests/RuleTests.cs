/*
 * Scripted swipes and presses drive an opened item's spinner, and its angular velocity is read
 * back. Popups, the cheat button and locks are checked through the item list and PlayerPrefs, and
 * shaped buttons are probed by raycast. Each test starts from cleared prefs and a new scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: swipes, brakes, records, ad results, the cheat and shaped buttons.
/// </summary>
public class RuleTests : Play
{
    /// <summary>
    /// Only the sign is checked: a rightward swipe above the centre spins negative and below it
    /// positive, so the centre lies between y 300 and 900, and between x 100 and 600.
    /// </summary>
    [Theory]
    [InlineData("swipe 200 900 500 900 0.15", -1)] // right, above the centre
    [InlineData("swipe 500 300 200 300 0.15", -1)] // left, below
    [InlineData("swipe 200 300 500 300 0.15", 1)] // right, below
    [InlineData("swipe 600 500 600 800 0.15", 1)] // up, right of the centre
    [InlineData("swipe 100 500 100 800 0.15", -1)] // up, left
    public void aSwipeTurnsTheWayItGoesAroundTheCentre(string swipe, int way)
    {
        openItem(0);
        run(swipe);
        Assert.Equal(way, System.Math.Sign(mode.spinerRigid.angularVelocity));
    }

    [Fact]
    public void aPushAlongAFastSpinIsWeakerThanACounterSwipe()
    {
        openItem(0);
        run("swipe 200 900 500 900 0.15");
        var first = mode.spinerRigid.angularVelocity;
        run("swipe 200 900 500 900 0.15");
        var along = mode.spinerRigid.angularVelocity - first;
        // With first negative the bounds run from 95% to 5% of it: for first = -400, the added
        // spin lies between -380 and -20.
        Assert.InRange(along, first * 0.95f, first * 0.05f);
        run("swipe 500 900 200 900 0.15");
        // The reverse swipe lands on the negated speed, rounded to whole units, rather than merely
        // slowing the spin.
        Assert.Equal(-first, mode.spinerRigid.angularVelocity, 0);
    }

    [Fact]
    public void aPressHeldStillBrakesAndALongDragNudges()
    {
        openItem(0);
        run("click test", "down touchPad 360 900", "wait 0.2");
        Assert.Equal(0, mode.spinerRigid.angularVelocity);
        run("up touchPad 360 900", "swipe 200 900 500 900 1");
        Assert.InRange(mode.spinerRigid.angularVelocity, -600, -1);
    }

    [Fact]
    public void twoSpinItemsTurnBoth()
    {
        openItem(1);
        run("swipe 200 900 500 900 0.15");
        Assert.True(mode.spinerRigid.angularVelocity < 0);
        Assert.True(mode.spinerRigid2.angularVelocity < 0);
    }

    [Fact]
    public void recordsAreKeptAcrossANewScene()
    {
        openItem(0);
        run("click test", "wait 0.5");
        var record = mode.speedRText.text;
        // load rebuilds the scene without clearing PlayerPrefs, so the record shown again must
        // come from storage.
        load();
        openItem(0);
        Assert.Equal(record, mode.speedRText.text);
    }

    [Fact]
    public void aClosedPopupLeavesTheItemLockedAndEscapeClosesIt()
    {
        run("click play", "wait 1.1", "click item3", "click close");
        Assert.False(game.rxPopup.gameObject.activeSelf);
        Assert.False(game.openItemList[3]);
        Assert.True(lockOf(3).activeSelf);
        run("click item3", "key Escape", "wait 1.1");
        Assert.False(game.rxPopup.gameObject.activeSelf);
        Assert.True(ui.menuCanvasGroup.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("item3"));
    }

    [Fact]
    public void releasingTheCheatEarlyCancelsItAndItStillWorksLater()
    {
        // The released two-second hold does not count towards the later one; a fresh 5.1-second
        // hold alone opens item 2.
        run("down cheatBtn", "wait 2", "up cheatBtn", "wait 4");
        Assert.False(game.openItemList[2]);
        run("down cheatBtn", "wait 5.1");
        Assert.True(game.openItemList[2]);
    }

    [Fact]
    public void aSlicedImageMapsItsBordersAndStretchesItsMiddle()
    {
        run("click play", "wait 1.1");
        var item = ui.btnList[0];
        var texture = new Texture2D(30, 30);
        for (var x = 0; x < 30; x++)
            for (var y = 0; y < 30; y++)
                texture.SetPixel(x, y, new Color(1, 1, 1, x == 25 && y == 5 || x == 17 && y == 15 ? 0 : 1));
        item.image.type = Image.Type.Sliced;
        item.image.sprite = new Sprite { texture = texture, textureRect = new Rect(0, 0, 30, 30), border = new Vector4(10, 10, 10, 10) };
        // The 200x200 item's lower-left corner.
        var x0 = item.transform.position.x - 100;
        var y0 = item.transform.position.y - 100;
        Assert.True(hits(item.gameObject, x0 + 100, y0 + 100));
        // Offset 195 lies in the right border, the last 10 of 200 units, mapping to texture x 25,
        // and y 5 maps to 5, a transparent pixel.
        Assert.False(hits(item.gameObject, x0 + 195, y0 + 5));
        // In the stretched middle, 10 + 140/180 × 10 gives x 17 and offset 100 gives y 15, the
        // other transparent pixel, while the centre maps to the opaque (15, 15).
        Assert.False(hits(item.gameObject, x0 + 150, y0 + 100));
    }

    [Fact]
    public void anUnreadableTextureLogsAndTheFilterRemovesItself()
    {
        run("click play", "wait 1.1");
        var item = ui.btnList[0].gameObject;
        item.GetComponent<Image>().sprite.texture.isReadable = false;
        var log = output(() => Assert.False(hits(item, item.transform.position.x, item.transform.position.y)));
        Assert.StartsWith("error: Mask texture not readable", log);
        Assert.Null(item.GetComponent<CustomShapeButton>());
        // With the filter gone, a point near the rect's corner hits on the rect alone.
        Assert.True(hits(item, item.transform.position.x + 95, item.transform.position.y + 95));
    }
}
