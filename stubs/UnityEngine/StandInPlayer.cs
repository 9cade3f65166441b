// Stand-in for Unity's player loop: StandInPlayer.Step runs one frame (Start, Update, coroutines, LateUpdate, FixedUpdate, OnGUI, destroys, time).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StandInPlayer
    {
        public static float frameTime = 1f / 30f;
        // The project's script execution order: behaviours of this type run before the others.
        public static System.Type runsFirst;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        // Callbacks that an outside service (the store) sends on a later frame.
        internal static readonly Queue<System.Action> nextFrame = new Queue<System.Action>();

        internal static void ScheduleDestroy(Object obj)
        {
            if (!pendingDestroy.Exists(x => ReferenceEquals(x, obj))) pendingDestroy.Add(obj);
        }

        static bool Runs(MonoBehaviour mb) { return mb && mb.onState; }

        // One frame.
        public static void Step()
        {
            for (int n = nextFrame.Count; n > 0; n--) nextFrame.Dequeue()();
            var snapshot = behaviours.ToArray();
            foreach (var mb in snapshot)
            {
                if (!Runs(mb) || mb.started) continue;
                mb.started = true;
                var r = Messages.Call(mb, "Start");
                if (r is System.Collections.IEnumerator e && Runs(mb)) Coroutines.Start(mb, e);
            }
            foreach (var mb in snapshot) if (mb.started && Runs(mb)) Messages.Call(mb, "Update");
            Coroutines.RunFrame(false);
            foreach (var mb in snapshot) if (mb.started && Runs(mb)) Messages.Call(mb, "LateUpdate");
            // FixedUpdate runs exactly once per frame, after LateUpdate. Unity runs it on its
            // fixed timestep, zero or more times, before Update.
            foreach (var mb in snapshot) if (mb.started && Runs(mb)) Messages.Call(mb, "FixedUpdate");
            foreach (var mb in snapshot) if (mb.started && Runs(mb)) Messages.Call(mb, "OnGUI");
            Coroutines.RunFrame(true);
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) o.DestroyNow();
            }
            Input.EndFrame();
            Time.Advance();
        }

        // Destroys every object and clears coroutines, input, time and the store's pay switch (test isolation).
        public static void Reset()
        {
            foreach (var g in sceneObjects.ToArray()) if (g && g.transform.parent == null) g.DestroyNow();
            foreach (var g in sceneObjects.ToArray()) g.DestroyNow();
            sceneObjects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            nextFrame.Clear();
            Coroutines.Clear();
            Input.Clear();
            GUI.StandInPress(null);
            Time.Reset();
            Purchasing.StandInStore.payNextPurchase = false;
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static float scale = 1f;

        public static float timeScale { get { return scale; } set { scale = value; } }
        /// <summary>
        /// This is the fixed frameTime times the time scale, not a measured frame time as in Unity.
        /// </summary>
        public static float deltaTime { get { return StandInPlayer.frameTime * scale; } }
        public static float unscaledDeltaTime { get { return StandInPlayer.frameTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            time += deltaTime;
            unscaledTime += StandInPlayer.frameTime;
            frameCount++;
        }
        internal static void Reset()
        {
            time = 0f; unscaledTime = 0f; frameCount = 0; scale = 1f;
        }
    }
}
