// The start: plays the engine's and the scene's part. Builds the menu scene and the minigame
// prefabs from the game's classes, turns typed commands into clicks, key presses and frames,
// and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helpers that both Main and the tests use: Menu builds the scene, Wait advances time, and
/// Screen reports the state afterwards.
/// </summary>
public static class Scene {
    // The minigames that level buttons 1 to 5 open.
    public static readonly string[] levels = { "LavaPratos1", "LimpaChao1", "LavaPratos2", "LimpaChao2", "LavaPratos3" };
    /// <summary>
    /// Menu sets this and Screen reads it, so Screen must only be called after Menu.
    /// </summary>
    static FlickerColor flicker;

    /// <summary>
    /// The RectTransform added here replaces the default Transform, so the node's transform is a
    /// RectTransform, which the cast in Rect relies on. The position is set from x and y, and a
    /// node built inactive hides all its children through activeInHierarchy.
    /// </summary>
    static GameObject Node(string name, GameObject parent, float x = 0, float y = 0, bool active = true) {
        var g = new GameObject(name);
        var t = g.AddComponent<RectTransform>();
        t.parent = parent?.transform;
        t.position = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static RectTransform Rect(string name, GameObject parent, float x, float y) => (RectTransform)Node(name, parent, x, y).transform;

    // The menu scene with its GameManager; registers the six minigame prefabs.
    public static StageMenuManager Menu() {
        new GameObject("GameManager").AddComponent<GameManager>();
        var root = Node("Menu", null);
        var menu = root.AddComponent<StageMenuManager>();
        // Button i sits at x = i. The menu's own scripts decide which buttons stay active; the
        // tests see only one button active at the start.
        menu.levels = levels.Select((l, i) => Node("Level" + (i + 1), root, i).AddComponent<Button>()).ToArray();
        // Six demon images, all built hidden. Screen reports the first active one by its index.
        menu.demons = Enumerable.Range(0, 6).Select(i => Node("Demon" + i, root, 0, 0, false).AddComponent<Image>()).ToArray();
        var pentagram = Node("Pentagram", root, 0, 0, false);
        // Spins at 30 degrees a second about z: fifty frames of 0.02 s give 30 degrees.
        pentagram.AddComponent<Rotating>().AxisPower = Vector3.forward * 30;
        menu.pentagram = (RectTransform)pentagram.transform;
        menu.fade = Node("Fade", root, 0, 0, false).AddComponent<Image>();
        var title = Node("Title", root);
        title.AddComponent<Image>();
        flicker = title.AddComponent<FlickerColor>();
        flicker.one = Color.red;
        flicker.two = Color.white;
        for (int n = 1; n <= 3; n++) {
            // The copy is needed because the lambdas capture the variable, and a for loop shares
            // one n across its iterations. Without the copy, every builder would see n = 4 once
            // the loop ends.
            int level = n;
            // Each load later calls the builder again, so every minigame starts as a fresh set of
            // objects.
            Resources.Register("LavaPratos" + n, () => LavaPratos(level));
            Resources.Register("LimpaChao" + n, () => LimpaChao(level));
        }
        return menu;
    }

    // A higher number means more dirt.
    static GameObject LavaPratos(int n) {
        var g = Node("LavaPratos" + n, null);
        var game = g.AddComponent<LavaPratosMinigame>();
        // Levels 1, 2 and 3 give 4, 6 and 8.
        game.maxSujo = 2 + 2 * n;
        // The sponge starts at Pos1's point (-2,0), and Pos2 is at (2,0).
        game.esponja = Rect("Esponja", g, -2, 0);
        game.pos1 = Rect("Pos1", g, -2, 0);
        game.pos2 = Rect("Pos2", g, 2, 0);
        // Ten dirt rects in a row at y = 1, from x = -5 to x = 4.
        game.sujeiras = Enumerable.Range(0, 10).Select(i => Rect("Sujeira" + i, g, i - 5, 1)).ToArray();
        return g;
    }

    // Six dirt spots on a ring around the mop.
    static GameObject LimpaChao(int n) {
        var g = Node("LimpaChao" + n, null);
        var game = g.AddComponent<LimpaChaoMinigame>();
        // LimpaChao1 gives 2 and LimpaChao2 gives 3. The minigame squares this with the six spots:
        // the tests see 3 tagged spots for LimpaChao2, and 99 cut to 6.
        game.sujos = n + 1;
        var mop = Node("Rodo", g);
        // The mop needs both of these: Engine.Move moves every Rigidbody2D, but it reports
        // contacts only for a body that also has a Collider2D.
        mop.AddComponent<Rigidbody2D>();
        mop.AddComponent<Collider2D>();
        game.rc = mop.AddComponent<RigidChar>();
        for (int i = 0; i < 6; i++) {
            // The spots lie at radius 4, about 60 degrees apart. Spot 0 is at (4,0), and spot 1 is
            // at about (1.99,3.47).
            var spot = Node("Sujo" + i, g, 4 * MathF.Cos(i * 1.05f), 4 * MathF.Sin(i * 1.05f));
            spot.tag = "sujo";
            // Being triggers, the spots reach the mop's scripts as OnTriggerEnter2D, not
            // OnCollisionEnter2D. The "sujo" tag lets FindGameObjectsWithTag count them.
            spot.AddComponent<Collider2D>().isTrigger = true;
        }
        return g;
    }

    // Runs frames of 1/50 s for the given time, one at least.
    public static void Wait(float seconds) {
        // Time is rounded to whole frames: 1.4 s gives 70 frames. Zero or a negative time still
        // gives 1 frame.
        for (int i = Math.Max(1, (int)MathF.Round(seconds * 50)); i > 0; i--)
            Engine.Frame(0.02f);
    }

    /// <summary>
    /// At most two decimals, with a dot whatever the locale: 0.333 prints as 0.33 and 2 as 2.
    /// </summary>
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    static string V(Vector3 v) => "(" + F(v.x) + "," + F(v.y) + ")";
    static string C(Color c) => "(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")";
    /// <summary>
    /// Uses activeInHierarchy, so a child of a hidden object also reads as hidden.
    /// </summary>
    static string Shown(Component c, string what) => c.gameObject.activeInHierarchy ? what : "hidden";

    // One line of what the screen shows.
    public static string Screen(StageMenuManager menu) {
        GameManager gm = GameManager.Get;
        // The query is lazy, so Count and Any each rerun it. "locked" appears if any shown button
        // is not interactable.
        var buttons = menu.levels.Where(b => b.gameObject.activeInHierarchy);
        Image demon = menu.demons.FirstOrDefault(d => d.gameObject.activeInHierarchy);
        string s = "t=" + F(Time.time) + " level=" + gm.currentLevel + " devilLives=" + gm.devilLives
            + " menu=" + Shown(menu, "shown") + " buttons=" + buttons.Count() + (buttons.Any(b => !b.interactable) ? " locked" : "")
            + " demon=" + (demon == null ? "none" : Array.IndexOf(menu.demons, demon) + C(demon.color)
                + " scale=" + F(demon.transform.localScale.x) + " rot=" + F(demon.transform.rotation.eulerAngles.z))
            + " pentagram=" + Shown(menu.pentagram, "shown scale=" + F(menu.pentagram.localScale.x) + " rot=" + F(menu.pentagram.rotation.eulerAngles.z))
            + " fade=" + Shown(menu.fade, C(menu.fade.color)) + " title=" + Shown(flicker, C(flicker.im.color));
        // The test uses Object's ==, so a destroyed minigame also counts as null here.
        IMiniGame game = gm.currentMinigame;
        if (game == null)
            return s;
        s += " | " + game.gameObject.name + " " + game.state + " time=" + F(game.timeLeft);
        // Only these two kinds are registered, so anything that is not LavaPratos is cast to
        // LimpaChao.
        if (game is LavaPratosMinigame p)
            return s + " dirt=" + p.sujeiras.Count(d => d.gameObject.activeSelf) + " sponge=" + V(p.esponja.position);
        var l = (LimpaChaoMinigame)game;
        // Spots the minigame has destroyed compare equal to null and are left out.
        return s + " dirt=" + l.sujos + " mop=" + V(l.rc.transform.position) + " spots=" + string.Join(" ", l.sujeira.Where(d => d != null).Select(d => V(d.position)));
    }
}

public static class Program {
    public static void Main() {
        StageMenuManager menu = Scene.Menu();
        // One frame, so Start has run before the first line is printed.
        Scene.Wait(0);
        Console.WriteLine(Scene.Screen(menu));
        for (string line; (line = Console.ReadLine()) != null;) {
            // Repeated spaces give no empty words, and a blank line prints nothing.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length > 0)
                Console.WriteLine(Run(menu, w));
        }
    }

    /// <summary>
    /// A missing word gives null, which TryParse rejects. The invariant culture means "0.5" parses
    /// everywhere.
    /// </summary>
    static bool Number(string[] w, int i, out float f) => float.TryParse(w.ElementAtOrDefault(i), NumberStyles.Float, CultureInfo.InvariantCulture, out f);

    // Carries out one command and its frames, and says what the screen shows, or what was wrong.
    static string Run(StageMenuManager menu, string[] w) {
        // b is assigned only by the axis branch, through out.
        float a = 0, b;
        string note = "";
        if (w[0] == "click") {
            // Rejects fractions such as 1.5, as well as anything outside 1 to 5.
            if (!Number(w, 1, out a) || a % 1 != 0 || a < 1 || a > menu.levels.Length)
                return "bad number: click takes a level button from 1 to " + menu.levels.Length;
            Button button = menu.levels[(int)a - 1];
            // A hidden or locked button still lets the command run one frame, with the note placed
            // before the screen line.
            if (!button.gameObject.activeInHierarchy || !button.interactable)
                note = "button " + a + " is hidden or locked, nothing happens: ";
            else
                GameManager.Get.LoadMinigame(Scene.levels[(int)a - 1]);
        }
        else if (w[0] == "right" || w[0] == "left")
            Input.Press(w[0] == "right" ? KeyCode.RightArrow : KeyCode.LeftArrow);
        else if (w[0] == "axis") {
            if (!Number(w, 1, out a) || !Number(w, 2, out b))
                return "bad number: axis takes X and Y";
            // Axis values stay set through later commands until another axis command changes them.
            Input.SetAxis("Horizontal", a);
            Input.SetAxis("Vertical", b);
        }
        else if (w[0] != "wait")
            return "unknown command: " + w[0] + " (click N, right, left, axis X Y, wait S)";
        else if (!Number(w, 1, out a) || a < 0)
            return "bad number: wait takes seconds";
        // Every accepted command runs at least one frame. Only wait runs longer, at S × 50 frames.
        Scene.Wait(w[0] == "wait" ? a : 0);
        return note + Scene.Screen(menu);
    }
}
