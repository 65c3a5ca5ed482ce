// Plain stand-in for the Unity engine: objects, components, the frame loop, time and input.
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    /// <summary>
    /// Destroys at once, taking the component or object out of the lists immediately; Unity's
    /// Destroy takes effect only after the current frame's updates.
    /// </summary>
    public static void Destroy(Object o)
    {
        o.destroyed = true;
        if (o is Component c)
        {
            c.gameObject.components.Remove(c);
        }
        else if (o is GameObject g && GameObject.all.Remove(g))
        {
            g.components.ForEach(x => x.destroyed = true);
            g.transform.children.ForEach(t => Destroy(t.gameObject));
        }
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    bool active = true;

    public GameObject(string name)
    {
        this.name = name;
        all.Add(this);
        transform = AddComponent<Transform>();
    }

    public bool activeSelf => active;

    public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => active = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this, name = name };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject Find(string name) => all.Find(g => g.name == name && g.activeInHierarchy);

    internal void Send(string message, params object[] args) => components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send(message, args));
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position, localScale = new Vector3(1, 1, 1);
    internal readonly List<Transform> children = new();
    Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        // Positions here are world positions only, so moving a parent does not move its children,
        // unlike Unity; a new parent does not take the child out of the old parent's children.
        set { parentTransform = value; value.children.Add(this); }
    }

    public Transform GetChild(int index) => children[index];
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.timeSinceLevelLoad + time));

    public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName);

    internal void Send(string message, params object[] args) => GetType()
        .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
}

public class SerializeField : Attribute
{
}

public static class Engine
{
    public static readonly Dictionary<string, Action> scenes = new();
    internal static string scene;
    internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new();

    static void Each(string message, Func<MonoBehaviour, bool> due = null)
    {
        foreach (var b in GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
        {
            if (b && b.gameObject.activeInHierarchy && (due ?? (x => x.started))(b))
            {
                b.Send(message);
            }
        }
    }

    // One frame: Awake, Start, FixedUpdate, physics, Update, due Invokes, LateUpdate.
    public static void Step()
    {
        Time.frame++;
        Each("Awake", b => !b.awoken && (b.awoken = true));
        Each("Start", b => !b.started && (b.started = true));
        Each("FixedUpdate");
        Physics2D.Simulate();
        Each("Update");
        foreach (var i in invokes.Where(i => i.time <= Time.timeSinceLevelLoad + 0.001f).ToArray())
        {
            invokes.Remove(i);
            if (i.behaviour)
            {
                i.behaviour.Send(i.method);
            }
        }
        Each("LateUpdate");
        Input.EndFrame();
    }
}

public static class Time
{
    internal static int frame;
    public static float fixedDeltaTime => 0.02f;
    /// <summary>
    /// Every frame lasts exactly 0.02 s with one FixedUpdate, while Unity measures deltaTime from
    /// real frame time.
    /// </summary>
    public static float deltaTime => fixedDeltaTime;
    public static float timeSinceLevelLoad => frame * fixedDeltaTime;
}

public enum KeyCode { Escape = 27 }

public static class Input
{
    public static float horizontal;
    public static bool jump, escape;
    static bool jumpBefore, escapeBefore;

    internal static void EndFrame() => (jumpBefore, escapeBefore) = (jump, escape);

    public static float GetAxisRaw(string axisName) => axisName == "Horizontal" ? horizontal : 0;

    public static bool GetButton(string buttonName) => buttonName == "Jump" && jump;

    public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !jumpBefore;

    public static bool GetKeyUp(KeyCode key) => key == KeyCode.Escape && escapeBefore && !escape;
}

public static class Application
{
    public static bool quit;

    public static void Quit() => quit = true;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}
