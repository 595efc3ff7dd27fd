// Stand-in for the Unity engine's player loop: the host side that plays frames, runs coroutines and
// destroys objects, and fills serialized fields as a scene file would.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const double Tolerance = 1e-5;

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double time;
        }

        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, double time)> doomed = new List<(Object, double)>();
        static double now;
        static int frame;

        /// <summary>Plays one frame: Start, Update, rigidbodies, coroutines, then due Destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            ++frame;
            foreach (var behaviour in Live().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Live()) Call(behaviour, "Update");
            // Bodies move only by their velocity, once per frame after Update, with no gravity or
            // contacts. Unity's physics runs on its own fixed step and resolves collisions.
            foreach (var body in components.OfType<Rigidbody2D>().Where(b => b && b.gameObject.activeSelf).ToList())
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            foreach (var routine in routines.ToList())
                if (routines.Contains(routine) && frame >= routine.frame && now >= routine.time - Tolerance) Resume(routine);
            foreach (var due in doomed.Where(d => now >= d.time - Tolerance).ToList())
            {
                doomed.Remove(due);
                Remove(due.target);
            }
        }

        /// <summary>Fills a serialized field, as a scene file would.</summary>
        public static void Set(object target, string field, object value) => target.GetType().GetField(field, Members).SetValue(target, value);

        /// <summary>Reads a serialized field, as the inspector shows it.</summary>
        public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Members).GetValue(target);

        /// <summary>Empties the scene.</summary>
        public static void Clear()
        {
            foreach (var component in components.ToList()) Remove(component.gameObject);
            routines.Clear();
            doomed.Clear();
        }

        static List<MonoBehaviour> Live() =>
            components.OfType<MonoBehaviour>().Where(b => b && b.enabled && b.gameObject.activeSelf).ToList();

        internal static void Call(Component target, string message, object argument = null)
        {
            var method = target.GetType().GetMethod(message, Members);
            method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour && !component.awake)
            {
                component.awake = true;
                Call(component, "Awake");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Resume(routine);
            return new Coroutine();
        }

        internal static void StopAllCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => ReferenceEquals(r.owner, owner));

        static void Resume(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            // null and WaitForEndOfFrame wait for the next frame; WaitForSeconds for that much time too.
            routine.frame = frame + 1;
            // In Unity, WaitForEndOfFrame resumes later in the same frame, not in the next one.
            routine.time = routine.body.Current is WaitForSeconds wait ? now + wait.seconds : 0;
        }

        internal static void Destroy(Object target, float delay) => doomed.Add((target, now + delay));

        /// <summary>
        /// Unlike Unity, removal sends no OnDisable or OnDestroy message.
        /// </summary>
        static void Remove(Object target)
        {
            if (target.destroyed) return;
            target.destroyed = true;
            if (target is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (var child in gameObject.transform.children.ToList()) Remove(child.gameObject);
                foreach (var component in gameObject.components.ToList()) Remove(component);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                components.Remove(component);
                if (component is MonoBehaviour behaviour) StopAllCoroutines(behaviour);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public sealed class Coroutine { }

    public sealed class WaitForEndOfFrame { }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
