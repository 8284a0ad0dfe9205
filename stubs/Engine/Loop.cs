// Stand-in for the Unity engine's player loop (UnityEngine): the live objects, their messages, coroutines,
// Invoke, Time and the yield instructions. PlayerLoopRunner is the host's handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)World.Clock.Elapsed.TotalSeconds; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public float waitTime { get; set; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Complete is never called in this stub, whereas Unity calls a
        /// handler added to an already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal int waitFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Push(root);
        }
    }

    /// <summary>Calls the scripts' messages by name, whatever their access, as the engine does.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo found))
                    return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                cache[(type, name)] = found;
                return found;
            }
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

        internal static object Call(object target, string name, object arg = null)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
                return null;
            var parameters = method.GetParameters();
            object[] args = parameters.Length == 0 ? null : new[] { arg };
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && method.ReturnType == typeof(IEnumerator) && target is MonoBehaviour behaviour && IsLifecycle(name))
                    behaviour.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static bool IsLifecycle(string name) { return name == "Start" || name.StartsWith("On"); }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> Running = new List<Coroutine>();

        /// <summary>
        /// A null routine gives null here, whereas Unity's StartCoroutine throws on a null routine.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            var coroutine = new Coroutine(owner, routine);
            Running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in Running.Where(c => c.owner == owner && c.root == routine))
                c.done = true;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null)
                coroutine.done = true;
        }

        /// <summary>
        /// This stops every running coroutine of the owner whose routine came from the named
        /// method, however it was started; Unity's StopCoroutine with a name stops only coroutines
        /// that were started by that name.
        /// </summary>
        internal static void StopNamed(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in Running.Where(c => c.owner == owner && c.root.GetType().Name.Contains("<" + methodName + ">")))
                c.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running.Where(c => ReferenceEquals(c.owner, owner)))
                c.done = true;
        }

        /// <summary>Runs the coroutine up to its next yield and notes what it waits for.</summary>
        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = current;
                c.waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                    c.waitUntil = Time.time + seconds.seconds;
                return;
            }
        }

        internal enum Phase { Fixed, Update, EndOfFrame }

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine c in Running.ToList())
            {
                if (c.done || c.owner == null || !c.owner.gameObject.activeInHierarchy)
                    continue;
                if (Ready(c, phase))
                    Advance(c);
            }
            Running.RemoveAll(c => c.done || ReferenceEquals(c.owner, null) || c.owner.destroyed);
        }

        private static bool Ready(Coroutine c, Phase phase)
        {
            object wait = c.wait;
            if (wait is WaitForEndOfFrame)
                return phase == Phase.EndOfFrame;
            if (wait is WaitForFixedUpdate)
                return phase == Phase.Fixed;
            if (phase != Phase.Update)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= c.waitUntil;
            if (wait is CustomYieldInstruction custom)
                return !custom.keepWaiting;
            if (wait is AsyncOperation operation)
                return operation.isDone;
            if (wait is Coroutine other)
                return other.done;
            return Time.frameCount > c.waitFrame;
        }
    }

    internal static class Invokes
    {
        private class Entry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
            internal float repeat;
            internal bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            entries.Add(new Entry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries.Where(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method)))
                e.cancelled = true;
            entries.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return entries.Any(e => !e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in entries.ToList())
            {
                if (e.cancelled || Time.time < e.due)
                    continue;
                if (e.owner == null)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.repeat < 0)
                    e.cancelled = true;
                else
                    e.due += Math.Max(e.repeat, 0.0001f);
                if (e.owner.isActiveAndEnabled || e.repeat < 0)
                    Messages.Call(e.owner, e.method);
            }
            entries.RemoveAll(e => e.cancelled);
        }
    }

    /// <summary>The live objects: registration, activation messages, destruction, cloning and placeholders.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly Stopwatch Clock = Stopwatch.StartNew();
        internal static float LevelLoadTime;
        private static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();

        /// <summary>Answers of outside services (the store) that come on the next frame, before Update.</summary>
        internal static readonly List<Action> NextFrame = new List<Action>();

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static IEnumerable<MonoBehaviour> Behaviours(GameObject root)
        {
            return root.transform.SelfAndDescendants().SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Awake and OnEnable for a component that just came into an active object.</summary>
        internal static void Added(Component component)
        {
            GameObject go = component.gameObject;
            if (component is MonoBehaviour behaviour && go.activeInHierarchy && go.IsInScene)
                Wake(behaviour);
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Messages.Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                Messages.Call(behaviour, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (MonoBehaviour behaviour in Behaviours(go))
            {
                if (nowActive && behaviour.gameObject.activeInHierarchy)
                    Wake(behaviour);
                else if (!nowActive && behaviour.awoken)
                {
                    Coroutines.StopAll(behaviour);
                    if (behaviour.enabled)
                        Messages.Call(behaviour, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool value)
        {
            if (!(behaviour is MonoBehaviour mono))
                return;
            if (value)
                Wake(mono);
            else if (mono.awoken)
                Messages.Call(mono, "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void RunDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.due <= Time.time);
            foreach (var d in due)
            {
                if (d.obj)
                    DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    GameObject g = t.gameObject;
                    foreach (Component c in g.components.ToList())
                        DestroyComponent(c, g.activeInHierarchy);
                    g.destroyed = true;
                    Objects.Remove(g);
                }
                go.transform.parent = null;
            }
            else if (obj is Component component)
            {
                // Unity logs an error when a Transform is destroyed; this stub returns silently
                // and leaves the object as it is.
                if (component is Transform)
                    return;
                DestroyComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.components.Remove(component);
            }
            else
                obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour behaviour && behaviour.awoken)
            {
                Coroutines.StopAll(behaviour);
                Invokes.Cancel(behaviour, null);
                if (active && behaviour.enabled)
                    Messages.Call(behaviour, "OnDisable");
                Messages.Call(behaviour, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            var matches = Objects.Where(g => !g.destroyed && g.IsInScene && g.name == parts[0]
                && (parts.Length == 1 || name.StartsWith("/") == false || g.transform.parent == null)).ToList();
            foreach (GameObject g in matches)
            {
                Transform t = parts.Length == 1 ? g.transform : g.transform.FindExisting(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            // A name that some object carries, even an inactive one or one whose path part is
            // missing, still gives null, as in Unity; only a name that no object in the scene
            // carries gets a placeholder, where Unity would give null.
            if (matches.Count > 0 || CallerMakesItFromAPrefab(name))
                return null;
            // Nothing of that name: the scene would have held it, so an empty placeholder stands in.
            GameObject root = NewPlaceholder(parts[0], null);
            return parts.Length == 1 ? root : PlaceholderChild(root.transform, parts[1]).gameObject;
        }

        /// <summary>
        /// A script that looks a name up and itself makes that object from the prefab of that name
        /// (Resources.Load of the same literal) finds nothing: the scene did not hold it.
        /// </summary>
        private static bool CallerMakesItFromAPrefab(string name)
        {
            MethodBase caller = new StackTrace().GetFrames().Select(f => f.GetMethod())
                .FirstOrDefault(m => m != null && m.DeclaringType != null && m.DeclaringType.Assembly != typeof(World).Assembly);
            byte[] il = caller?.GetMethodBody()?.GetILAsByteArray();
            if (il == null)
                return false;
            for (int i = 0; i + 10 <= il.Length; i++)
            {
                // ldstr <name> directly followed by call Resources.Load...
                if (il[i] != 0x72 || il[i + 5] != 0x28)
                    continue;
                try
                {
                    if (caller.Module.ResolveString(BitConverter.ToInt32(il, i + 1)) != name)
                        continue;
                    MethodBase called = caller.Module.ResolveMethod(BitConverter.ToInt32(il, i + 6), caller.DeclaringType.GetGenericArguments(), null);
                    if (called.DeclaringType == typeof(Resources) && called.Name == "Load")
                        return true;
                }
                catch (ArgumentException)
                {
                }
            }
            return false;
        }

        internal static Transform PlaceholderChild(Transform parent, string path)
        {
            Transform current = parent;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                // A name is one object: a root placeholder that an earlier lookup made moves under the parent.
                Transform next = current.FindExisting(part) ?? Objects.FirstOrDefault(g => g.isPlaceholder && !g.destroyed && g.IsInScene && g.transform.parent == null && g.transform != current.root && g.name == part)?.transform;
                next?.SetParent(current, false);
                current = next ?? NewPlaceholder(part, current).transform;
            }
            return current;
        }

        internal static GameObject NewPlaceholder(string name, Transform parent)
        {
            var go = new GameObject(name) { isPlaceholder = true, tag = name == "Main Camera" ? "MainCamera" : "Untagged" };
            // A RectTransform serves both: UI objects have one, and it is a Transform for the rest.
            go.AddComponentInternal(typeof(RectTransform));
            if (parent != null)
            {
                go.isPrefab = false;
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>GetComponent: on a placeholder a missing component is added, as the scene would have held it.</summary>
        internal static Component Resolve(GameObject go, Type type, bool inChildren)
        {
            Component found = go.components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
            if (found != null || inChildren && !go.isPlaceholder)
                return found;
            if (!go.isPlaceholder || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
                return null;
            return go.AddComponent(type, true);
        }

        /// <summary>Null inspector fields of engine object types get placeholders, as a scene's references would.</summary>
        internal static void FillInspectorFields(Component component)
        {
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(World).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)) || field.GetValue(component) != null)
                        continue;
                    object value = Placeholder(field.FieldType, field.Name, component.transform);
                    if (value != null)
                        field.SetValue(component, value);
                }
            }
        }

        private static object Placeholder(Type type, string name, Transform owner)
        {
            // As the engine's serialization does: arrays, lists and [Serializable] classes are never null.
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                || !typeof(Object).IsAssignableFrom(type) && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            if (type == typeof(GameObject))
                return NewPlaceholder(name, owner);
            // A scene's reference to one of the game's scripts is an existing object, else nothing; a camera is the main camera.
            if (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(World).Assembly)
                return Object.FindObjectOfType(type);
            if (type == typeof(Camera))
                return Camera.main;
            if (typeof(Component).IsAssignableFrom(type))
                return type.IsAbstract ? null : NewPlaceholder(name, owner).GetComponent(type);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            return null;
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is Component component)
            {
                var copy = (GameObject)Clone(component.gameObject, parent, position, rotation);
                int index = component.gameObject.components.IndexOf(component);
                return copy.components[index];
            }
            if (!(original is GameObject source))
            {
                // An asset's copy here shares every reference-type field, such as arrays and
                // lists, with the original, while Unity's Instantiate copies the serialized data
                // so that the clone owns its own.
                Object asset = (Object)CloneMembers(original);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null)
                clone.transform.SetParent(parent, false);
            if (position.HasValue)
                clone.transform.position = position.Value;
            if (rotation.HasValue)
                clone.transform.rotation = rotation.Value;
            foreach (Object copy in map.Values.OfType<Component>())
                Remap(copy, map);
            if (clone.activeInHierarchy)
                ActiveChanged(clone, true);
            return clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name)
            {
                activeSelfValue = source.activeSelfValue,
                isPlaceholder = source.isPlaceholder,
                tag = source.tag,
                layer = source.layer
            };
            map[source] = copy;
            Transform t = source.transform;
            if (!(t.GetType() == typeof(Transform)))
                copy.AddComponentInternal(t.GetType());
            map[t] = copy.transform;
            copy.transform.localPosition = t.localPosition;
            copy.transform.localRotation = t.localRotation;
            copy.transform.localScale = t.localScale;
            if (t is RectTransform rect)
                ((RectTransform)copy.transform).CopyRectFrom(rect);
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                // The copy keeps non-serialized fields too, and it shares lists and other
                // reference fields with the source, because only engine-object references and
                // arrays of them are redirected in Remap; Unity's Instantiate copies serialized
                // fields alone, so there non-serialized fields start at their initial values and
                // lists belong to the clone.
                var cc = (Component)CloneMembers(c);
                cc.owner = copy;
                if (cc is MonoBehaviour mb)
                {
                    mb.awoken = false;
                    mb.started = false;
                }
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in t)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static object CloneMembers(Object original)
        {
            var copy = (Object)memberwiseClone.Invoke(original, null);
            copy.NewIdentity();
            return copy;
        }

        /// <summary>
        /// Lists of engine objects are left pointing at the source tree's objects in this stub,
        /// whereas Unity redirects references inside lists to the copies just as it does for
        /// arrays.
        /// </summary>
        private static void Remap(Object copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        field.SetValue(copy, mapped);
                    else if (value is Object[] array && field.FieldType.IsArray)
                    {
                        var newArray = (Object[])array.Clone();
                        for (int i = 0; i < newArray.Length; i++)
                        {
                            if (newArray[i] != null && map.TryGetValue(newArray[i], out Object m))
                                newArray[i] = m;
                        }
                        field.SetValue(copy, newArray);
                    }
                }
            }
        }

        /// <summary>One frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, destruction.</summary>
        internal static void Frame(float unscaledDelta)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = unscaledDelta;
            Time.deltaTime = Math.Min(unscaledDelta, Time.maximumDeltaTime) * Time.timeScale;
            Time.unscaledTime += unscaledDelta;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Live().Where(b => !b.started).ToList())
            {
                if (!b.isActiveAndEnabled || b.destroyed)
                    continue;
                b.started = true;
                Messages.Call(b, "Start");
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Physics.Step(Time.fixedDeltaTime);
                Send("FixedUpdate");
                Coroutines.Resume(Coroutines.Phase.Fixed);
                Time.deltaTime = frameDelta;
            }
            List<Action> answers = NextFrame.ToList();
            NextFrame.Clear();
            foreach (Action answer in answers)
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            Send("Update");
            Invokes.Run();
            Coroutines.Resume(Coroutines.Phase.Update);
            Send("LateUpdate");
            Camera.RenderAll();
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            RunDestroyQueue();
            UnityEngine.SceneManagement.SceneManager.RunPendingLoad();
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return Objects.Where(g => !g.destroyed && g.IsInScene && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed && b.awoken);
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour b in Live().ToList())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed && Messages.Has(b, message))
                    Messages.Call(b, message);
            }
        }
    }

    /// <summary>The host's handle on the player loop: frames at real-time pace.</summary>
    public static class PlayerLoopRunner
    {
        public static float TargetFrameTime = 1f / 60f;
        private static double lastFrame = -1;

        public static void RunFrame()
        {
            double now = World.Clock.Elapsed.TotalSeconds;
            if (lastFrame >= 0 && now - lastFrame < TargetFrameTime)
            {
                Thread.Sleep(TimeSpan.FromSeconds(TargetFrameTime - (now - lastFrame)));
                now = World.Clock.Elapsed.TotalSeconds;
            }
            float delta = lastFrame < 0 ? TargetFrameTime : (float)(now - lastFrame);
            lastFrame = now;
            World.Frame(delta);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                RunFrame();
        }

        /// <summary>Runs frames until the condition holds or the time is up; true when it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = World.Clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (World.Clock.Elapsed.TotalSeconds > end)
                    return false;
                RunFrame();
            }
            return true;
        }

        /// <summary>Runs a coroutine on a host object until it ends; true when it ended in time.</summary>
        public static bool RunCoroutine(IEnumerator routine, float timeoutSeconds)
        {
            var runner = new GameObject("CoroutineRunner").AddComponent<CoroutineHost>();
            Coroutine coroutine = runner.StartCoroutine(routine);
            bool ended = RunUntil(() => coroutine.done, timeoutSeconds);
            Object.Destroy(runner.gameObject);
            return ended;
        }

        private class CoroutineHost : MonoBehaviour { }

        /// <summary>Down and held for the next frame, up the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.pendingDown.Add(key);
            Input.pendingUp.Add(key);
        }

        public static void HoldKey(KeyCode key) { Input.pendingDown.Add(key); }

        public static void ReleaseKey(KeyCode key) { Input.pendingUp.Add(key); }

        /// <summary>Adds a script to the named object as dragging it into the scene does: its empty inspector fields get placeholders.</summary>
        public static Component AddScript(string objectName, Type script)
        {
            // A path makes the object under the existing first one, as dragging it into that object does.
            string[] parts = objectName.Split(new[] { '/' }, 2);
            GameObject go = parts.Length == 1 ? GameObject.Find(objectName) : GameObject.Find(parts[0])?.transform.Find(parts[1]).gameObject;
            if (go == null)
                return null;
            return go.AddComponent(script, true);
        }
    }
}
