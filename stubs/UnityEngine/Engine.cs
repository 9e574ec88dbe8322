// Stands in for the Unity engine's frame loop, coroutines and input; it is not the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { A, C, D, W, X, LeftControl, Mouse0 }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        /// <summary>Only "Horizontal" is set up: -1, 0 or 1 from A and D.</summary>
        public static float GetAxisRaw(string axisName) =>
            axisName == "Horizontal" ? (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0) : 0;
    }

    /// <summary>
    /// The engine's part of the stand-in: the scene and the frame loop. A frame and a fixed step are both
    /// Time.deltaTime long; the scripts' message methods are called by name.
    /// </summary>
    public static class Engine
    {
        class Routine
        {
            public IEnumerator steps;
            public float until;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();

        /// <summary>Empties the scene and starts the clock, the keys and the contacts anew.</summary>
        public static void NewScene()
        {
            objects.Clear();
            routines.Clear();
            Physics2D.contacts.Clear();
            Input.held.Clear();
            Input.heldBefore.Clear();
            Time.time = 0;
        }

        /// <summary>Runs one frame with the given keys held.</summary>
        public static void Frame(params KeyCode[] keys)
        {
            Input.heldBefore = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            SendToStarted("FixedUpdate");
            Physics2D.Step();
            Resume(r => r.steps.Current is WaitForFixedUpdate);
            SendToStarted("Update");
            Resume(r => r.steps.Current is WaitForSeconds && Time.time >= r.until);
            SendToStarted("LateUpdate");
            Time.time += Time.deltaTime;
        }

        /// <summary>Calls OnDrawGizmos on every behaviour, as the editor does, into Gizmos.drawn.</summary>
        public static void DrawGizmos()
        {
            Gizmos.drawn.Clear();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                Send(behaviour, "OnDrawGizmos");
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] arguments) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, arguments);

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started))
            {
                Send(behaviour, message);
            }
        }

        internal static void Run(IEnumerator steps) => Advance(new Routine { steps = steps });

        static void Advance(Routine routine)
        {
            routines.Remove(routine);
            if (routine.steps.MoveNext())
            {
                routine.until = Time.time + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
                routines.Add(routine);
            }
        }

        static void Resume(Func<Routine, bool> ready)
        {
            foreach (Routine routine in routines.Where(ready).ToList())
            {
                Advance(routine);
            }
        }
    }
}
