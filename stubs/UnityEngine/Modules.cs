// Stand-in for the Unity engine (not the engine itself): UI widgets, audio mixer, video player,
// events, scene management and the Input System's actions, as plain holders of what is set.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.black;
        public FontStyle fontStyle;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    /// <summary>
    /// Keeps the values of the parameters the host exposed.
    /// </summary>
    public class AudioMixer : Object
    {
        Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string parameter in exposedParameters)
            {
                exposed[parameter] = 0f;
            }
        }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
            {
                return false;
            }
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return exposed.TryGetValue(name, out value);
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>
    /// Shows nothing: isPlaying is true from Play until length seconds of game time have passed.
    /// With playOnAwake it plays by itself once it is enabled on an active object.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public double length;
        public bool playOnAwake = true;
        bool playing;
        float playStart;

        void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        public bool isPlaying { get { return playing && Time.time < playStart + length; } }

        public void Play()
        {
            playing = true;
            playStart = Time.time;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }

        public bool IsValid()
        {
            return buildIndex >= 0 && buildIndex == EngineHost.activeScene;
        }
    }

    /// <summary>
    /// Scenes are the builders the host registered by build index. A load destroys every object
    /// not kept by DontDestroyOnLoad and runs the builder at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineHost.QueueLoad(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return EngineHost.QueueLoad(sceneBuildIndex);
        }

        /// <summary>
        /// Only a loaded scene is valid.
        /// </summary>
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            Scene scene = new Scene();
            scene.buildIndex = buildIndex == EngineHost.activeScene ? buildIndex : -1;
            return scene;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                throw new System.ArgumentException("SceneManager.SetActiveScene failed; invalid scene");
            }
            return true;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Legacy input: reads the buttons and axes the host sets by name; mouse button n is "Mouse"n.
    /// </summary>
    public static class Input
    {
        public static bool GetMouseButtonDown(int button)
        {
            return EngineHost.Pressed("Mouse" + button);
        }

        public static float GetAxis(string axisName)
        {
            return EngineHost.Value(axisName).x;
        }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Reads the value or press the host set under the action's name; a disabled action reads
    /// nothing.
    /// </summary>
    public class InputAction
    {
        public string name { get; private set; }
        public bool enabled { get; private set; }

        public InputAction(string name)
        {
            this.name = name;
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        /// <summary>
        /// True in the frame after a press only.
        /// </summary>
        public bool triggered { get { return enabled && EngineHost.Pressed(name); } }

        public T ReadValue<T>() where T : struct
        {
            if (!enabled)
            {
                return default(T);
            }
            Vector2 value = EngineHost.Value(name);
            if (typeof(T) == typeof(Vector2))
            {
                return (T)(object)value;
            }
            return (T)(object)value.x;
        }
    }
}
