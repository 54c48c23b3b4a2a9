// Stand-in for the Unity engine (not the engine itself): physics bodies, colliders, renderers,
// cameras, sound and particles as plain data holders. Rigidbody moves by its velocities; there is
// no collision detection, drawing or sound output.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        /// <summary>
        /// Radians per second around each world axis.
        /// </summary>
        public Vector3 angularVelocity;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity = velocity + Change(force, mode);
        }

        /// <summary>
        /// A torque in local axes; the body's inertia is taken as its mass.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity = angularVelocity + Change(transform.rotation * torque, mode);
        }

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return amount / mass;
                case ForceMode.VelocityChange:
                    return amount;
                default:
                    return amount * Time.fixedDeltaTime / mass;
            }
        }

        internal void Step(float deltaTime)
        {
            transform.position = transform.position + velocity * deltaTime;
            float speed = angularVelocity.magnitude;
            if (speed > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * deltaTime / Mathf.Deg2Rad, angularVelocity) * transform.rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>
    /// What one side of a host-raised contact is told about the other.
    /// </summary>
    public class Collision
    {
        public GameObject gameObject { get; private set; }
        public Collider collider { get; private set; }
        public Rigidbody rigidbody { get; private set; }
        public Transform transform { get { return gameObject.transform; } }

        public Collision(GameObject other)
        {
            gameObject = other;
            collider = other.GetComponent<Collider>();
            rigidbody = other.GetComponent<Rigidbody>();
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material ownMaterial;

        public Material material
        {
            get
            {
                if (ownMaterial == null)
                {
                    ownMaterial = new Material();
                }
                return ownMaterial;
            }
            set { ownMaterial = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] newPositions)
        {
            positions = (Vector3[])newPositions.Clone();
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class Camera : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// A silent clip of lengthSamples at frequency samples per second.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    /// <summary>
    /// Plays nothing aloud: isPlaying is true from Play until the clip's length has passed in game
    /// time, or until Stop; a looping source plays until Stop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool playing;
        float playStart;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time < playStart + clip.length); }
        }

        public void Play()
        {
            playing = true;
            playStart = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class ParticleSystem : Component
    {
        float startSpeedValue = 5f;

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>
        /// A view on the system: what is set on it is set on the system.
        /// </summary>
        public struct MainModule
        {
            ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float startSpeed
            {
                get { return system.startSpeedValue; }
                set { system.startSpeedValue = value; }
            }
        }
    }

    public class StateMachineBehaviour : Object
    {
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum KeyCode
    {
        None
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Output(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            EngineHost.Output("Warning: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Output("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            EngineHost.Output("Exception: " + exception);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            EngineHost.Output("OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.Output("Quit");
            EngineHost.quitRequested = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
