// Stand-in for the Unity engine's built-in components: no physics engine, renderer, animation or audio device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Each frame moves its transform by velocity x deltaTime.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class CircleCollider2D : Collider2D { }

    /// <summary>The host makes one from the other object of a contact.</summary>
    public class Collision2D
    {
        public Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    /// <summary>Keeps the floats and triggers it is given.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly List<string> triggers = new List<string>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    /// <summary>A blank placeholder: a name and a length, no samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>The stand-in's speaker: Play writes one line to the console.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public void Play() => Console.WriteLine($"  sound: {clip.name} at volume {volume:0.###} from {transform.position}");
    }

    /// <summary>An orthographic camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        public static Camera main =>
            Engine.components.OfType<Camera>().FirstOrDefault(c => c && c.gameObject.activeSelf && c.tag == "MainCamera");

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3(offset.x / (2f * orthographicSize * aspect) + 0.5f, offset.y / (2f * orthographicSize) + 0.5f, offset.z);
        }
    }
}
