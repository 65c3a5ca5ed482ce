/*
 * Builds a two-player level in code and plays it from text lines. Main loads the level. For each
 * line it reads, Play sets Input's static fields, steps that many frames and clears them, then
 * Status prints one summary line. Load has to run first, because it registers Build as the scene's
 * builder and has the scene manager run it. Behaviours added by Build get Awake and Start only on
 * the first stepped frame.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The engine's part: builds the level in code, steps frames from typed input lines, prints what the screen shows.
public static class Level
{
    public static void Main()
    {
        Load();
        // Ends at end of input or once a frame has quit; that last line prints "quit" instead of a
        // status.
        for (string line; !Application.quit && (line = Console.ReadLine()) != null;)
        {
            Play(line);
            Console.WriteLine(Application.quit ? "quit" : Status());
        }
    }

    public static void Load()
    {
        // Registered before loading because LoadScene looks the builder up by name; each load
        // first destroys every object, clears pending Invokes and resets the frame count to zero.
        Engine.scenes["Level"] = Build;
        SceneManager.LoadScene("Level");
    }

    // The words of a line are held together for N frames (a trailing number, 1 if none), then let go.
    public static void Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        // A trailing integer is the frame count and leaves the word list. "right jump 10" holds
        // right and jump for 10 frames, "3000" steps 3000 idle frames, an empty line steps one
        // frame, and 0 or a negative number steps none.
        int frames = int.TryParse(words.LastOrDefault(), out var n) && words.Remove(words[^1]) ? n : 1;
        // Any other word, even a number that is not last, rejects the whole line with nothing held
        // or stepped: "10 right" prints "unknown: 10".
        var unknown = string.Join(" ", words.Except(new[] { "left", "right", "jump", "esc", "restart" }));
        if (unknown != "")
        {
            Console.WriteLine("unknown: " + unknown);
            return;
        }
        if (words.Contains("restart"))
        {
            // Runs before this line's input and frames, so "restart 101" steps 101 frames after
            // the reset; with no manager it does nothing.
            GameManager.instance?.ResetGame();
        }
        // Right minus left, so pressing both gives 0. Keys stay held for every frame of the line.
        // Input records the previous frame's keys only at a frame's end, so jump held on the last
        // frame of one line and the first frame of the next is not a new press.
        Input.horizontal = (words.Contains("right") ? 1 : 0) - (words.Contains("left") ? 1 : 0);
        (Input.jump, Input.escape) = (words.Contains("jump"), words.Contains("esc"));
        for (int i = 0; i < frames && !Application.quit; i++)
        {
            Engine.Step();
        }
        (Input.horizontal, Input.jump, Input.escape) = (0, false, false);
    }

    public static string Status()
    {
        var gm = GameManager.instance;
        var s = $"t {Time.timeSinceLevelLoad:0.00} | {gm.TimerText.text}";
        foreach (var p in new[] { gm.RichGuy.GetComponent<PlayerControl>(), gm.PoorGuy.GetComponent<PlayerControl>() })
        {
            var t = p.transform;
            s += $" | {p.name} x {t.position.x:0.00} y {t.position.y:0.00} facing {Math.Sign(t.localScale.x)}"
                + $" movement {p.GetComponent<Animator>().GetFloat("movement")} finished {p.finished} coins {p.CointCountText.text}";
        }
        var offsets = GameObject.Find("Background").GetComponent<ParallaxBackground>().backgrounds.Select(r => $"{r.material.mainTextureOffset.x:0.000}");
        s += $" | camera x {Camera.main.transform.position.x:0.00} | background {string.Join(" ", offsets)}";
        foreach (var banner in new[] { gm.RichGuyMessage, gm.PoorGuyMessage }.Where(b => b.activeInHierarchy))
        {
            s += $" | {banner.name}: {banner.transform.GetChild(0).GetComponent<Text>().text}";
        }
        s += gm.GameOver.gameObject.activeInHierarchy ? " | GameOver: " + gm.GameOverMessage.text : "";
        return s + (gm.Won.gameObject.activeInHierarchy ? " | Won" : "");
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        var g = new GameObject(name);
        if (parent)
        {
            g.transform.parent = parent;
        }
        return g.AddComponent<T>();
    }

    static GameObject Box(string name, float x, float y, float width, float height, bool trigger = false)
    {
        var box = Add<BoxCollider2D>(name);
        (box.size, box.isTrigger, box.transform.position) = (new Vector2(width, height), trigger, new Vector3(x, y, 0));
        // Triggers are tagged with their own name, so coins carry "Coin" and the finish line
        // "FinishLine"; solid boxes stay "Untagged".
        box.gameObject.tag = trigger ? name : "Untagged";
        return box.gameObject;
    }

    static GameObject Player(string name, float x, float groundSpeed, float airSpeed, float maxSpeed, GameObject finishLine)
    {
        // A 1×1 box centred at y 0.5 starts on the floor's top at y 0; the physics then settles it
        // at 0.51, one contact gap above.
        var player = Box(name, x, 0.5f, 1, 1);
        player.AddComponent<Rigidbody2D>().drag = 1;
        var p = player.AddComponent<PlayerControl>();
        (p.jumpHeight, p.jumpCooldown, p.CoinsToCollect, p.rayLength) = (7, 0.5f, 2, 0.55f);
        (p.groundSpeed, p.airSpeed, p.maxSpeed) = (groundSpeed, airSpeed, maxSpeed);
        p.finishLine = finishLine.GetComponent<BoxCollider2D>();
        player.AddComponent<PlayerAnimation>().character = player.transform;
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        return player;
    }

    static void Build()
    {
        var hud = Add<Canvas>("HUD").transform;
        foreach (var name in new[] { "Timer", "RichGuyCoinCount", "PoorGuyCoinCount" })
        {
            Add<Text>(name, hud);
        }
        Add<Text>("Text", Add<CloseTimeout>("RichMessageBanner").transform);
        Add<Text>("Text", Add<CloseTimeout>("PoorMessageBanner").transform);
        Add<Text>("GameOverMessage", Add<Canvas>("GameOver").transform);
        Add<Canvas>("Won");
        Box("Floor", 40, -0.5f, 100, 1).layer = LayerMask.NameToLayer("Floor");
        Box("Wall", 34, 5, 1, 10);
        // Two coins lie on the floor at x 6 and 7.5. Two at y 2.2 have their bottoms at 1.95,
        // above a standing player's top at 1.01.
        foreach (var (x, y) in new[] { (6, 0.5f), (7.5f, 0.5f), (15, 2.2f), (23, 2.2f) })
        {
            Box("Coin", x, y, 0.5f, 0.5f, true);
        }
        var finishLine = Box("FinishLine", 30, 5, 1, 10, true);
        var rich = Player("RichGuy", 1, 30, 10, 6, finishLine);
        var poor = Player("PoorGuy", -1, 20, 6, 4, finishLine);
        var camera = Add<Camera>("Main Camera").gameObject;
        (camera.tag, camera.transform.position) = ("MainCamera", new Vector3(0, 2, -10));
        var follower = camera.AddComponent<Follower>();
        (follower.RichGuy, follower.PoorGuy, follower.moveRightSpeed, follower.smoothCam) = (rich, poor, 2, 2);
        var manager = Add<GameManager>("GameManager");
        (manager.RichGuy, manager.PoorGuy, manager.MainCameraObject) = (rich, poor, camera);
        manager.gameObject.AddComponent<AudioSource>();
        var background = Add<ParallaxBackground>("Background");
        background.backgrounds = new[] { Add<MeshRenderer>("Far", background.transform), Add<MeshRenderer>("Near", background.transform) };
        // speedModifiers is not public, so reflection sets it; its values pair with backgrounds by
        // index, Far 0.5 and Near 1.
        typeof(ParallaxBackground).GetField("speedModifiers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(background, new[] { 0.5f, 1f });
    }
}
