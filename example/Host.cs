// The host's part, which Unity plays for the game: it builds the scene's objects as Unity would load them,
// steps frames, hands on typed input and prints what the screen shows. The scripts decide everything else.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    public const string Usage = "Type.Method [n] | drag ball I X Y | drag background X | swipe X | escape";
    public bool quit;
    /// <summary>
    /// The seven pages of the sliding menu panel, 1080 units apart; Screen turns longPanel's x back
    /// into an index into this array.
    /// </summary>
    readonly GameObject[] pages = new GameObject[7];
    readonly MenuItem[] items = new MenuItem[5];
    GameObject menuPanel, background;
    Transform canvas, longPanel;
    MainGame game;
    ISpace space;

    public Host()
    {
        // Application.Quit raises quitting, so this flag ends Run's loop at once and makes Do
        // report the end instead of the screen.
        Application.quitting += () => quit = true;
        // The builder runs before Engine counts new objects as scene roots, so only what hangs
        // under the four returned objects is loaded; the rest, such as the balls, vortices,
        // settings, gameOver, title and teach objects, stay as prefabs.
        Engine.Load(() =>
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.localPosition = new Vector3(0, 0, -10);
            game = camera.AddComponent<MainGame>();
            game.TheBalls = Enumerable.Range(1, 15).Select(i => new GameObject("ball " + i)).ToArray();
            game.TheVortices = Enumerable.Range(1, 7).Select(i => new GameObject("vortex " + i)).ToArray();
            // Sixteen sprites so that every index from 0 to 15 has one; index 0 is named none.
            game.TheBall2Ds = Enumerable.Range(0, 16).Select(i => new Sprite { name = i == 0 ? "none" : "ball " + i }).ToArray();
            game.wall = new GameObject("wall");
            // Kept for Screen, which prints the board only while this object is active; it starts
            // hidden.
            space = game.space = new GameObject("Space", typeof(MeshFilter), typeof(ISpace)).GetComponent<ISpace>();
            space.TheLine = new GameObject("line", typeof(MeshFilter));
            space.gameObject.SetActive(false);
            background = new GameObject("Background", typeof(Background));
            game.canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            canvas = game.canvas.transform;

            Menu menu = (menuPanel = game.menuPanel = Make("menuPanel", canvas.gameObject, typeof(Menu))).GetComponent<Menu>();
            longPanel = menu.longPanel = (RectTransform)Make("longPanel", menuPanel).transform;
            menu.longPanel.localPosition = new Vector3(3240, 0);
            // Page i sits at i*1080-3240 inside longPanel, so with longPanel at 3240 page 0 is at
            // world x 0, and moving longPanel to 2160 brings page 1 there.
            for (int i = 0; i < 7; i++) (pages[i] = Make("page " + i, menu.longPanel.gameObject)).transform.localPosition = new Vector3(i * 1080 - 3240, 0);
            Label(Make("playButton", pages[0]), "开始", "Play");
            Label(Make("settingsButton", pages[0]), "设置", "Settings");
            Label(Make("quitButton", pages[0]), "退出", "Quit");
            for (int k = 0; k < 5; k++)
            {
                MenuItem item = items[k] = pages[k + 1].AddComponent<MenuItem>();
                item.id = k;
                item.unlock_star = k * 10;
                // Fifteen level entries per chapter, which is why Do divides a level number by 15
                // to find its chapter's lock panel.
                item.entries = Enumerable.Range(1, 15).Select(i => Make("level " + i, pages[k + 1], typeof(Image)).GetComponent<Image>()).ToArray();
                item.lockPanel = Make("lockPanel", pages[k + 1], typeof(Image));
            }
            menu.items = items;
            menu.backButton = Make("backButton", game.menuPanel);
            menu.leftButton = Make("leftButton", game.menuPanel);
            menu.rightButton = Make("rightButton", game.menuPanel);
            menu.starDisplay = Make("starDisplay", game.menuPanel);
            menu.starText = Make("starText", menu.starDisplay, typeof(Text)).GetComponent<Text>();
            foreach (GameObject o in new[] { menu.backButton, menu.leftButton, menu.rightButton, menu.starDisplay }) o.SetActive(false);
            menu.settings = new GameObject("settings", typeof(RectTransform), typeof(Setting));
            Label(Make("languageButton", menu.settings), "语言 中文", "Language English");
            Label(Make("closeButton", menu.settings), "返回", "Back");

            game.gamePanel = Make("gamePanel", canvas.gameObject);
            game.moveText = Label(Make("moveText", game.gamePanel), "步数 {0}", "Moves {0}");
            game.scheduleText = Label(Make("scheduleText", game.gamePanel), "进度", "Progress");
            foreach (string name in new[] { "undoButton", "restartButton", "quitLevelButton" }) Make(name, game.gamePanel);
            game.gamePanel.SetActive(false);

            GameOver gameOver = (game.gameOver = new GameObject("gameOver", typeof(RectTransform), typeof(GameOver))).GetComponent<GameOver>();
            gameOver.star_3 = Make("star_3", game.gameOver, typeof(Image)).GetComponent<Image>();
            gameOver.star_3.color = new Color(1, 0.8f, 0);
            gameOver.moveText = Label(Make("moves", game.gameOver), "步数 {0}", "Moves {0}");
            gameOver.bestText = Label(Make("best", game.gameOver), "最佳 {0}", "Best {0}");
            gameOver.minimumText = Label(Make("minimum", game.gameOver), "最少 {0}", "Minimum {0}");
            foreach (string name in new[] { "menuButton", "replayButton", "nextButton" }) Make(name, game.gameOver);
            game.title = new GameObject("title", typeof(Text), typeof(FadeAway));
            Teach teach = (game.teach = new GameObject("teach", typeof(RectTransform), typeof(Teach))).GetComponent<Teach>();
            (teach.teachA = Label(Make("teachA", game.teach), "向上拖动这个球", "Drag this ball up").gameObject).SetActive(false);
            (teach.teachB = Label(Make("teachB", game.teach), "向下拖动那个球", "Drag that ball down").gameObject).SetActive(false);
            return new[] { camera, space.gameObject, background, canvas.gameObject };
        });
        // The first frames run Start and let anything that moves settle before the first Screen.
        Run();
    }

    /// <summary>
    /// RectTransform is always listed first, so the object gets one; parenting with
    /// worldPositionStays false leaves its local position as it is rather than converting it.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject o = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        o.transform.SetParent(parent.transform, false);
        return o;
    }
    /// <summary>
    /// Text is added before MultiLanguage because the label's Start writes into that Text; the
    /// label is returned so callers can keep it for Set.
    /// </summary>
    static MultiLanguage Label(GameObject o, string chinese, string english)
    {
        o.AddComponent<Text>();
        MultiLanguage label = o.AddComponent<MultiLanguage>();
        label.chinese = chinese;
        label.english = english;
        return label;
    }
    /// <summary>
    /// An object counts only while it still has a parent and is active through its ancestors; a
    /// destroyed lock panel is detached, so it fails the first test.
    /// </summary>
    static bool Live(GameObject o) => o.transform.parent != null && o.activeInHierarchy;

    // One line of input, then frames until nothing moves; answers with the screen.
    public string Do(string line)
    {
        // An empty line leaves w empty, and the exception from w[0] is caught below and answered
        // with the usage text.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (w[0] == "drag" && w[1] == "ball")
            {
                Ball ball = Object.FindObjectsOfType<Ball>().FirstOrDefault(b => b.id == int.Parse(w[2]));
                if (ball == null) return "no ball " + w[2] + " in view";
                // The axes are read by the OnMouseDrag call just below and stay set through the
                // first frame of Run, after which Engine.Step clears them.
                Mouse(float.Parse(w[3]), float.Parse(w[4]));
                // A disabled ball takes no drag, though frames still run afterward.
                if (ball.enabled) ball.SendMessage("OnMouseDrag");
            }
            else if (w[0] == "drag" && w[1] == "background")
            {
                Mouse(float.Parse(w[2]), 0);
                background.SendMessage("OnMouseDrag");
            }
            else if (w[0] == "swipe")
            {
                Menu menu = Object.FindObjectsOfType<Menu>().FirstOrDefault();
                if (menu == null) return "no menu in view";
                PointerEventData e = new PointerEventData { delta = new Vector2(float.Parse(w[1]), 0) };
                menu.OnDrag(e);
                menu.OnEndDrag(e);
            }
            else if (w[0] == "escape") Input.keyDown = KeyCode.Escape;
            else
            {
                string[] tm = w[0].Split('.');
                // The first behaviour in view whose class name matches, then its public method by
                // name; an overloaded name makes GetMethod throw, which the catch reports.
                MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == tm[0]);
                MethodInfo method = target?.GetType().GetMethod(tm[1]);
                if (method == null) return "no " + w[0] + " to press";
                // Every further word must be an integer: MainGame.Temp 17 passes one argument, 17;
                // a method with other parameter types makes Invoke throw, which is reported.
                object[] args = w.Skip(1).Select(a => (object)int.Parse(a)).ToArray();
                // Level 17 divides to chapter 1, so items[1]'s lock panel decides; while that
                // panel is live the call is refused before the script sees it.
                if (w[0] == "MainGame.Temp" && Live(items[(int)args[0] / 15].lockPanel)) return "that chapter is locked";
                method.Invoke(target, args);
            }
        }
        catch (Exception e)
        {
            // Invoke wraps a script's exception in TargetInvocationException, so the inner message
            // is the script's own; no frames run after a failed line.
            return "? " + (e.InnerException ?? e).Message + " (" + Usage + ")";
        }
        Run();
        return quit ? "Application.Quit: the game ends" : Screen();
    }
    static void Mouse(float x, float y)
    {
        Input.axes["Mouse X"] = x;
        Input.axes["Mouse Y"] = y;
    }
    void Run()
    {
        // At most 600 frames, ten seconds at 1/60 each; the first frame is never compared, so at
        // least two run, and the loop stops at the first frame that leaves Pose unchanged.
        for (int i = 0; i < 600 && !quit; i++)
        {
            string before = Pose();
            Engine.Step(1 / 60f);
            if (i > 0 && Pose() == before) break;
        }
    }
    /// <summary>
    /// Only ball positions and the menu panel's position count as movement, so fades or text
    /// changes alone do not keep frames running.
    /// </summary>
    string Pose() => string.Join(" ", Object.FindObjectsOfType<Ball>().Select(b => b.transform.position)) + longPanel.position;

    public string Screen()
    {
        StringBuilder s = new StringBuilder();
        // Inverse of the page layout: x 3240 gives page 0, 2160 gives 1, -3240 gives 6; rounding
        // absorbs a panel caught between pages.
        int page = (int)MathF.Round((3240 - longPanel.localPosition.x) / 1080);
        if (menuPanel.activeSelf)
        {
            s.Append("menu page " + page);
            if (page >= 1 && page <= 5)
            {
                MenuItem item = items[page - 1];
                // Each level's colour becomes a letter by its red value: above 0.9 W, above 0.5 G,
                // else D.
                s.Append(Live(item.lockPanel) ? " locked" : " levels " + string.Concat(item.entries.Select(e => e.color.r > 0.9f ? 'W' : e.color.r > 0.5f ? 'G' : 'D')));
            }
            s.AppendLine();
        }
        if (space.gameObject.activeSelf)
        {
            // Width is in the bits above the low 8 and height in the low 8: 0x0507 gives a 5x7
            // board.
            int xx = space.GetXX8YY() >> 8, yy = space.GetXX8YY() & 0xff;
            Ball[] balls = Object.FindObjectsOfType<Ball>();
            Vortex[] vortices = Object.FindObjectsOfType<Vortex>();
            Transform camera = Camera.main.transform;
            // The camera's forward in the ground plane: atan2 of x over z makes forward (0,0,1) 0
            // degrees and (1,0,0) 90.
            Vector3 forward = camera.rotation * new Vector3(0, 0, 1);
            // The board's kind is the runtime type name of ISpace's private field space, read by
            // reflection.
            string shape = typeof(ISpace).GetField("space", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(space).GetType().Name;
            s.AppendLine($"{shape} {xx}x{yy}, camera at {camera.position} facing {MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI:F0} degrees");
            // Rows run from the top, so row 0 is printed last.
            for (int y = yy - 1; y >= 0; y--)
            {
                s.Append($"{y,3} ");
                for (int x = 0; x < xx; x++)
                {
                    Ball ball = balls.FirstOrDefault(b => (int)b.xy[0] == x && (int)b.xy[1] == y);
                    // A ball shows its number as a hex digit (10 gives a), else state 16 shows #,
                    // else a vortex shows o, else the cell is a dot; cells are indexed x + y*xx.
                    s.Append(ball != null ? "0123456789abcdef"[ball.num] : game.state[x + y * xx] == 16 ? '#' : vortices.Any(v => v.pos == x + y * xx) ? 'o' : '.');
                }
                s.AppendLine();
            }
            s.AppendLine("balls " + string.Join(" ", balls.Select(b => $"{b.num}@({(int)b.xy[0]},{(int)b.xy[1]})")));
            // A vortex position is one cell index: with xx 5, pos 12 is (2,2).
            s.AppendLine("vortices " + string.Join(" ", vortices.Select(v => $"{v.num}@({v.pos % xx},{v.pos / xx})")));
        }
        List<string> shown = new List<string>();
        Show(canvas, page, shown);
        return s.Append(string.Join(" | ", shown)).ToString();
    }
    void Show(Transform t, int page, List<string> shown)
    {
        GameObject o = t.gameObject;
        // An inactive object hides its whole subtree, and of longPanel's children only the current
        // page is walked.
        if (!o.activeSelf || t.parent == longPanel && o != pages[page]) return;
        Text text = o.GetComponent<Text>();
        Image image = o.GetComponent<Image>();
        // Only the first matching description is kept per object: text, then a Button name, then a
        // sprite, then the star.
        if (text != null) shown.Add($"{o.name} \"{text.text}\"");
        else if (o.name.EndsWith("Button")) shown.Add(o.name);
        else if (image?.sprite != null) shown.Add("icon " + image.sprite.name);
        else if (o.name == "star_3") shown.Add("star_3 " + (image.color.b > 0.5f ? "white" : "gold"));
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), page, shown);
    }
}
