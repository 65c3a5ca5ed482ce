// Plain stand-in for the Unity engine: camera, canvas and text, sound, animator, renderer and scene loading.
namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize = 5, aspect = 16f / 9;

        public static Camera main => GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault();
    }

    public class Canvas : Component
    {
    }

    public class AudioSource : Component
    {
        public int playCount;

        public void Play()
        {
            playCount++;
            Console.WriteLine("sound: " + name);
        }
    }

    public class Animator : Component
    {
        readonly Dictionary<string, float> floats = new();
        public readonly List<string> triggers = new();

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.GetValueOrDefault(name);

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Console.WriteLine(this.name + " trigger: " + name);
        }
    }

    public class Material
    {
        public Vector2 mainTextureOffset;
    }

    public class MeshRenderer : Component
    {
        public Material material = new();
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.scene };

        // Destroys the current scene's objects, then builds the named one anew with the builder the host registered.
        public static void LoadScene(string sceneName)
        {
            // Loads at once, within the calling frame; Unity's LoadScene finishes loading in the
            // next frame.
            GameObject.all.ToList().ForEach(Object.Destroy);
            Engine.invokes.Clear();
            Time.frame = 0;
            Engine.scene = sceneName;
            Engine.scenes[sceneName]();
        }
    }
}
