// Stand-in for the Unity engine's player loop: it holds the scene and runs one frame of 0.02 s
// each time the host asks, calling the behaviours' methods by name in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every live GameObject: the scene's and the host's inactive prefabs.
        /// </summary>
        public static List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// The builder of each scene, by the index that Application.LoadLevel takes.
        /// </summary>
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        public static bool quit;

        internal static int? nextLevel;

        internal static int frame;

        internal static List<GameObject> doomed = new List<GameObject>();

        internal static HashSet<GameObject> kept = new HashSet<GameObject>();

        internal static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        internal static List<Coroutine> coroutines = new List<Coroutine>();

        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => started.Add(b)))
            {
                Call(behaviour, "Start");
            }
            if (Time.timeScale > 0)
            {
                Call("FixedUpdate");
                foreach (Rigidbody body in objects.Where(o => o.activeInHierarchy).Select(o => o.rigidbody).Where(r => r && !r.isKinematic))
                {
                    if (body.useGravity)
                    {
                        body.velocity = body.velocity + new Vector3(0, -9.81f, 0) * 0.02f;
                    }
                    body.transform.position = body.transform.position + body.velocity * 0.02f;
                }
            }
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Call("Update");
            foreach (Coroutine coroutine in coroutines.ToArray().Where(c => c.Ready()))
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done || !c.owner);
            GUI.drawn.Clear();
            Call("OnGUI");
            doomed.ForEach(Remove);
            doomed.Clear();
            if (nextLevel != null)
            {
                Load(nextLevel.Value);
            }
            Input.NextFrame();
            frame++;
        }

        /// <summary>
        /// Removes every object that DontDestroyOnLoad does not keep and builds the scene.
        /// </summary>
        public static void Load(int level)
        {
            nextLevel = null;
            objects.Where(o => !kept.Contains(o)).ToList().ForEach(Remove);
            int first = objects.Count;
            scenes[level]();
            objects.Skip(first).ToList().ForEach(Awake);
        }

        /// <summary>
        /// The host's stand-in for a contact: the two objects meet and part.
        /// </summary>
        public static void Collide(GameObject a, GameObject b)
        {
            foreach (string message in new[] { "OnCollisionEnter", "OnCollisionExit" })
            {
                foreach ((GameObject self, GameObject other) in new[] { (a, b), (b, a) })
                {
                    self.components.OfType<MonoBehaviour>().ToList().ForEach(m => Call(m, message, new Collision(other)));
                }
            }
        }

        internal static void Awake(GameObject gameObject)
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "Awake"));
            }
        }

        internal static void Remove(GameObject gameObject)
        {
            objects.Remove(gameObject);
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Call(string message)
        {
            Behaviours().ForEach(b => Call(b, message));
        }

        /// <summary>
        /// Behaviour methods are found by name, as Unity does; one that returns IEnumerator runs as
        /// a coroutine, and an exception is logged while the frame goes on.
        /// </summary>
        static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, args.Select(a => a.GetType()).ToArray());
            if (method == null || !behaviour)
            {
                return;
            }
            try
            {
                if (method.Invoke(behaviour, args) is IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;

        internal bool done;

        IEnumerator routine;

        object waitFor;

        float until;

        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>
        /// After yield return null on the next frame, after WaitForSeconds once that much scaled
        /// time has passed, after a Coroutine once that one has ended.
        /// </summary>
        internal bool Ready()
        {
            if (this.done || !this.owner)
            {
                return false;
            }
            if (this.waitFor is Coroutine other)
            {
                return other.done;
            }
            return this.waitFor is WaitForSeconds ? Time.time >= this.until : Engine.frame > this.frame;
        }

        internal void Step()
        {
            try
            {
                this.done = !this.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                this.done = true;
            }
            this.waitFor = this.done ? null : this.routine.Current;
            this.frame = Engine.frame;
            if (this.waitFor is WaitForSeconds wait)
            {
                this.until = Time.time + wait.seconds;
            }
        }
    }
}
