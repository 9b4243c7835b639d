/*
 * Drives the game from the console: it builds the scene, runs one frame and prints a status line,
 * then reads one command a line until input ends or Player.quit is set. Pointer commands find an
 * active object by name and send it PointerEventData through ExecuteEvents. The swipe command
 * drives the touch pad over several frames, key queues a key, and wait runs frames. Each command
 * ends with at least one frame and a fresh status line read from the scene's objects.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Starts the game: builds the scene, runs the player loop and takes one command a line from standard input,
/// printing a line read from the scene after each.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.build();
        // This first frame runs each active behaviour's Start before the first status line is
        // printed.
        Player.Frame();
        Console.WriteLine(status());
        string line;
        // Application.Quit sets Player.quit, which ends the loop before another line is read.
        while (!Player.quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "") continue;
            try
            {
                run(line);
                Console.WriteLine(status());
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Unknown commands, key names or objects, bad numbers and missing words end up
                // here, and the loop goes on; any other exception ends the program.
                Console.WriteLine("? " + e.Message + " (down|up|click NAME [X Y], swipe X1 Y1 X2 Y2 SECONDS, key Escape, wait SECONDS)");
            }
        }
    }

    /// <summary>Runs one command and at least one frame.</summary>
    public static void run(string line)
    {
        // Repeated spaces give no empty words, so w[0] is the command.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "down":
                send<IPointerDownHandler>(w, (h, e) => h.OnPointerDown(e));
                break;
            case "up":
                send<IPointerUpHandler>(w, (h, e) => h.OnPointerUp(e));
                break;
            case "click":
                send<IPointerDownHandler>(w, (h, e) => h.OnPointerDown(e));
                send<IPointerUpHandler>(w, (h, e) => h.OnPointerUp(e));
                send<IPointerClickHandler>(w, (h, e) => h.OnPointerClick(e));
                break;
            case "swipe":
                swipe(new Vector2(num(w[1]), num(w[2])), new Vector2(num(w[3]), num(w[4])), num(w[5]));
                break;
            case "key":
                // Input.GetKeyDown sees the key only in the frame run at the end of this method.
                Player.Press(Enum.Parse<KeyCode>(w[1]));
                break;
            case "wait":
                Player.Run(num(w[1]));
                // No extra frame is run, as Run already runs at least one.
                return;
            default:
                throw new FormatException("unknown command " + w[0]);
        }
        Player.Frame();
    }

    static float num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void send<T>(string[] w, Action<T, PointerEventData> handler)
    {
        var target = GameObject.Find(w[1]) ?? throw new ArgumentException("no active object " + w[1]);
        // Coordinates count only when both X and Y are given; otherwise the object's position is
        // used.
        var point = w.Length > 3 ? new Vector2(num(w[2]), num(w[3])) : (Vector2)target.transform.position;
        ExecuteEvents.Execute(target, new PointerEventData { position = point }, handler);
    }

    // Presses the touch pad at from, drags to to over the given seconds, a step a frame, and releases.
    static void swipe(Vector2 from, Vector2 to, float seconds)
    {
        var pad = GameObject.Find("touchPad") ?? throw new ArgumentException("the play screen is not shown");
        ExecuteEvents.Execute<IPointerDownHandler>(pad, new PointerEventData { position = from }, (h, e) => h.OnPointerDown(e));
        // 0.5 seconds at 1/60 a frame gives 30 frames; 0 seconds still gives 1.
        var frames = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
        var last = from;
        for (var i = 1; i <= frames; i++)
        {
            // A frame before each drag lets TouchPad's Update count the hold, so 30 frames report
            // 0.5 seconds.
            Player.Frame();
            // Eases out as a flick does, fast first, then slower.
            var u = (float)i / frames;
            // At u 0.5 the point is already three quarters of the way.
            var point = from + (to - from) * (u * (2 - u));
            ExecuteEvents.Execute<IDragHandler>(pad, new PointerEventData { position = point, delta = point - last }, (h, e) => h.OnDrag(e));
            last = point;
        }
        ExecuteEvents.Execute<IPointerUpHandler>(pad, new PointerEventData { position = to }, (h, e) => h.OnPointerUp(e));
    }

    /// <summary>The screens shown, popup, locks, page, texts, button sprites, LEDs and flames of the chosen item.</summary>
    public static string status()
    {
        var ui = Game.instance.ui;
        var mode = ui.gameCanvasGroup.GetComponent<GameMode>();
        var screens = new[] { ui.menuCanvasGroup, ui.chooseCanvasGroup, ui.gameCanvasGroup }.Where(c => c.gameObject.activeSelf).Select(c => c.name);
        // One letter a button, in btnList order: L while that button's iconLock child is active.
        var locks = string.Concat(ui.btnList.Select(b => IxbeVel.findChildObj(b.transform, "iconLock").activeSelf ? 'L' : '-'));
        var slider = ui.chooseCanvasGroup.GetComponentsInChildren<LevelPageAndDot>(true)[0];
        // The page is the index of the dot showing dotSpriteList[1], printed counting from 1; with
        // no such dot, FindIndex gives -1 and the page prints as 0.
        var page = Array.FindIndex(slider.dotsTrans.GetComponentsInChildren<Image>(true), d => d.sprite == slider.dotSpriteList[1]);
        var spinner = mode.spinerList[ui.chooseItem];
        var flame = spinner.GetComponentsInChildren<ParticleSystem>(true)[0];
        return $"{string.Join("+", screens)} | popup {(Game.instance.rxPopup.gameObject.activeSelf ? "on" : "off")} | locks {locks} | page {page + 1}"
            + $" | speed {mode.speedText.text} rev {mode.rpmText.text} records {mode.speedRText.text}/{mode.rpmRText.text}"
            + $" | {name(mode.soundBtn)} {name(mode.lightBtn)} {name(mode.fireButton)} | leds {(spinner.ledList[0].activeSelf ? "on" : "off")}"
            + $" | flames {(flame.isPlaying ? "on" : "off")} {flame.emission.rateOverTime.constantMax:F0}";
    }

    static string name(Button b) => b.image.sprite ? b.image.sprite.name : "-";
}
