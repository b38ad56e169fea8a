// Stand-in for the Unity player loop: the live objects, the lifecycle calls in Unity's order (Awake and
// OnEnable on creation, Start before the first Update, Update, coroutines, LateUpdate, end of frame,
// Destroy at the frame's end), coroutines, Invoke, SendMessage, Instantiate and the open-object rules
// (DESIGN.md). Time is simulated: each frame advances a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each frame runs queued main-thread tasks, advances both clocks by one fixed step, then calls
	/// Start, one FixedUpdate with one physics step, Update, due invokes, coroutines, LateUpdate,
	/// OnFrame listeners, end-of-frame coroutines, due destroys and a pending scene load. Unlike
	/// Unity, scene and prefab objects are open, so missing components and unassigned references
	/// are built when asked for.
	/// </summary>
	public static class Engine
	{
		public const float FrameStep = 0.02f;
		const int MaxWireDepth = 4;
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static readonly List<GameObject> Live = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static List<Behaviour> pendingAwake;
		static int loading;
		static bool endOfFramePhase;
		public static int FrameCount { get; private set; }
		static string root;
		/// <summary>The folder holding Scenes/, Resources/ and StreamingAssets/: found upwards from the program.</summary>
		public static string ProjectRoot
		{
			get
			{
				for (string d = AppContext.BaseDirectory; root == null && d != null; d = System.IO.Path.GetDirectoryName(d))
					if (System.IO.Directory.Exists(System.IO.Path.Combine(d, "Scenes"))) root = d;
				return root;
			}
			set { root = value; }
		}
		public static float UnscaledTime { get; private set; }
		public static float ScaledTime { get; private set; }
		/// <summary>Called once a frame after LateUpdate (stand-ins that pump queues register here).</summary>
		public static event Action OnFrame;

		class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

		#region Objects
		internal static void Register(GameObject go) { Live.Add(go); }

		internal static Transform TransformOf(Object o) { return o is GameObject g ? g.transform : ((Component)o).transform; }

		internal static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				return Live.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)
					.Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
			}
			return Live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal static IEnumerable<Object> FindObjectsOfType(Type type)
		{
			if (type == typeof(GameObject)) return Live.Where(g => g.activeInHierarchy).ToList();
			return Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => !c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabledFlag)).ToList();
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type.IsAbstract) throw new ArgumentException("Cannot add abstract component " + type.Name);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && go.components.All(x => !t.IsInstanceOfType(x))) AddComponent(go, t);
			if (go.open) Wire(c, go.wireDepth);
			if (c is Behaviour b)
			{
				if (loading > 0) pendingAwake.Add(b);
				else if (go.activeInHierarchy) Awaken(b);
			}
			return c;
		}

		/// <summary>The open-object rule: GetComponent on a scene or prefab object adds what a prefab would hold.</summary>
		internal static Component AddOpenComponent(GameObject go, Type type)
		{
			// Unity's GetComponent gives null for a missing component, but here one is added. An
			// interface still gives null, and an abstract type resolves to the class named like
			// the object without "(Clone)".
			if (type.IsInterface) return null;
			if (type.IsAbstract)
			{
				Type named = FindType(go.name.Replace("(Clone)", ""));
				if (named == null || !named.IsSubclassOf(type)) return null;
				type = named;
			}
			return AddComponent(go, type);
		}

		static void Awaken(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabledFlag && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.gameObject.activeInHierarchy || !b.awoken) return;
			if (b.enabledFlag) Awaken(b);
			else if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
		}

		/// <summary>Runs a change of active state or parent, then calls Awake/OnEnable/OnDisable where the
		/// hierarchy's activity changed.</summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			var before = Subtree(go).ToDictionary(g => g, g => g.activeInHierarchy);
			change();
			foreach (var pair in before)
			{
				bool now = pair.Key.activeInHierarchy;
				if (now == pair.Value) continue;
				foreach (Behaviour b in pair.Key.components.OfType<Behaviour>().ToList())
				{
					if (now) { if (loading > 0) pendingAwake.Add(b); else Awaken(b); }
					else
					{
						if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
						if (b is MonoBehaviour m) StopAllCoroutines(m);
					}
				}
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.children.ToList())
				foreach (GameObject g in Subtree(c.gameObject)) yield return g;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (Object.IsNull(obj)) return;
			destroys.Add((obj, ScaledTime + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				foreach (Transform c in go.transform.children.ToList()) DestroyNow(c.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				go.destroyed = true;
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				Live.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b && b.awoken)
			{
				if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
				Call(b, "OnDestroy");
			}
			if (c is MonoBehaviour m) { StopAllCoroutines(m); CancelInvoke(m, null); }
			c.destroyed = true;
		}
		#endregion

		#region Instantiate and the open-object rules
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			GameObject copy;
			BeginLoading();
			try
			{
				if (source.view != null) copy = source.view.Build(parent, true);
				else
				{
					var map = new Dictionary<object, object>();
					copy = Clone(source, map);
					foreach (var pair in map.ToList())
						if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
					if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
				}
				copy.name = source.name + "(Clone)";
			}
			finally { EndLoading(); }
			if (original is Component orig) return copy.components.First(c => c.GetType() == orig.GetType());
			return copy;
		}

		static GameObject Clone(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, open = src.open, wireDepth = src.wireDepth, viewRoot = src.viewRoot || src.isAsset };
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
				if (n is Behaviour nb) { nb.enabledFlag = ((Behaviour)c).enabledFlag; pendingAwake.Add(nb); }
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = Clone(child.gameObject, map);
				cg.transform.parentT = go.transform;
				go.transform.children.Add(cg.transform);
			}
			return go;
		}

		/// <summary>
		/// Copies every instance field, private and non-serialized ones too, and remaps references
		/// into the copied hierarchy; Unity's Instantiate copies serialized fields only, leaving
		/// the others at their initial values.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
				{
					if (f.Name == "go" || f.IsInitOnly && t.Assembly == typeof(Engine).Assembly && t != typeof(Transform)) continue;
					object v = f.GetValue(from);
					if (v is Events.UnityEventBase) continue; // a copy keeps its own event: listeners added at run time are not copied
					if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
					else if (v is IList list && !(v is Array) && f.FieldType.IsGenericType)
					{
						var nl = (IList)Activator.CreateInstance(v.GetType());
						foreach (object item in list) nl.Add(item != null && map.TryGetValue(item, out object m) ? m : item);
						v = nl;
					}
					else if (v is Array arr)
					{
						var na = (Array)arr.Clone();
						for (int i = 0; i < na.Length; i++) { object item = na.GetValue(i); if (item != null && map.TryGetValue(item, out object m)) na.SetValue(m, i); }
						v = na;
					}
					if (f.IsInitOnly && v is IList && f.GetValue(to) is IList target && !(v is Array)) { target.Clear(); foreach (object i in (IList)v) target.Add(i); continue; }
					if (f.IsInitOnly && !(t == typeof(Transform) || t == typeof(RectTransform))) continue;
					f.SetValue(to, v);
				}
		}

		internal static void BeginLoading() { if (loading++ == 0) pendingAwake = new List<Behaviour>(); }
		internal static void EndLoading()
		{
			if (--loading > 0) return;
			var list = pendingAwake;
			pendingAwake = null;
			foreach (Behaviour b in list) if (!b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
		}

		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		/// <summary>A component class by name: the game's own scripts first, then the stand-ins.</summary>
		public static Type FindType(string name)
		{
			if (typesByName.TryGetValue(name, out Type found)) return found;
			try { Assembly.Load("Assembly-CSharp"); } catch (System.IO.IOException) { }
			var asms = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1);
			found = asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
			return typesByName[name] = found;
		}

		internal static bool IsGameScript(Type t) { return t.Assembly.GetName().Name == "Assembly-CSharp"; }

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.Name.Contains("<"))
						yield return f;
		}

		/// <summary>Inspector wiring: what a scene or prefab would have set in the serialized fields.</summary>
		internal static void Wire(Component c, int depth)
		{
			bool game = IsGameScript(c.GetType());
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.IsDefined(typeof(HideInInspector), true)) continue;  // the inspector can't set it
				Type ft = f.FieldType == typeof(UI.Graphic) ? typeof(UI.Text) : f.FieldType;
				object v = f.GetValue(c);
				if (v != null && !(v is Object o && Object.IsNull(o))) continue;
				if (!game && !typeof(Component).IsAssignableFrom(ft) || ft.IsArray && ft.GetArrayRank() > 1) continue;
				if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				else if (ft == typeof(GameObject)) { if (depth < MaxWireDepth) f.SetValue(c, OpenChild(c.gameObject, f.Name, depth + 1)); }
				else if (ft == typeof(Transform) || ft == typeof(RectTransform)) { if (depth < MaxWireDepth) f.SetValue(c, OpenChild(c.gameObject, f.Name, depth + 1).transform); }
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					// A field typed as a game script takes an existing live instance, which Unity
					// never does without a scene reference. For a type with a static instance or
					// Instance member, any live one is taken; otherwise only one on a root marked
					// to survive scene loads.
					Component live = IsGameScript(ft) ? LiveSingleton(ft) : null;
					if (live != null) f.SetValue(c, live);
					else if (depth < MaxWireDepth && !ft.IsAbstract) f.SetValue(c, OpenChild(c.gameObject, f.Name, depth + 1).AddComponent(ft));
				}
				else if (ft == typeof(Sprite)) f.SetValue(c, Sprite.Blank(f.Name));
				else if (ft == typeof(Texture2D) || ft == typeof(Texture)) f.SetValue(c, new Texture2D(2, 2) { name = f.Name });
				else if (ft == typeof(AudioClip)) f.SetValue(c, AudioClip.Silent(f.Name, 1f));
				else if (ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		}

		/// <summary>The live object a field of a game script's type takes: a singleton's or an earlier scene's survivor (a persistent root).</summary>
		static Component LiveSingleton(Type t)
		{
			var comps = Live.Where(g => !g.isAsset).SelectMany(g => g.components).Where(x => !x.destroyed && t.IsInstanceOfType(x)).ToList();
			bool singleton = t.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy) != null
				|| t.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy) != null
				|| t.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy) != null;
			return comps.FirstOrDefault(x => singleton || x.gameObject.transform.parent == null && x.gameObject.dontDestroy);
		}

		internal static GameObject OpenChild(GameObject parent, string name, int depth)
		{
			var go = new GameObject(name, parent.isAsset) { open = true, wireDepth = depth };
			go.transform.parentT = parent.transform;
			parent.transform.children.Add(go.transform);
			return go;
		}
		#endregion

		#region Messages
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		static object Call(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return null;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
				return r;
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
		}

		internal static void SendMessage(GameObject go, string method, object value, SendMessageOptions options, bool broadcast)
		{
			bool received = false;
			foreach (GameObject g in broadcast ? Subtree(go).Where(x => x.activeInHierarchy).ToList() : new List<GameObject> { go })
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
					if (FindMethod(b.GetType(), method) != null) { received = true; Call(b, method, value); }
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + go.name);
		}
		#endregion

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, object routine)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToList())
				if (co == routine as Coroutine || co.stack.Contains(routine as IEnumerator) || routine is string s && co.method == s)
					Finish(co);
		}
		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner).ToList()) Finish(co);
		}
		static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

		/// <summary>Advances a coroutine until it waits on something that is not ready.</summary>
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.readyFrame = FrameCount + 1;
				co.eofFrame = endOfFramePhase ? FrameCount + 1 : FrameCount;
				if (y is WaitForSeconds ws) co.resumeAt = ScaledTime + ws.seconds;
				if (y is WaitForSecondsRealtime wr) co.resumeAt = UnscaledTime + wr.seconds;
				if (y is Coroutine inner && inner.done) continue;
				return;
			}
		}

		static bool Ready(Coroutine co, bool eof)
		{
			object y = co.wait;
			if (y is WaitForEndOfFrame) return eof && co.eofFrame <= FrameCount;
			if (eof) return false;
			if (y is WaitForSeconds) return ScaledTime >= co.resumeAt - 1e-5f;
			if (y is WaitForSecondsRealtime) return UnscaledTime >= co.resumeAt - 1e-5f;
			if (y is Coroutine inner) return inner.done;
			if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (y is AsyncOperation op) return op.isDone;
			return FrameCount >= co.readyFrame;
		}

		static void RunCoroutines(bool eof)
		{
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && coroutines.Contains(co) && Ready(co, eof)) Step(co);
		}

		internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, at = ScaledTime + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method) { return invokes.Any(i => i.target == target && i.method == method); }
		#endregion

		#region The frame
		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame() { OnMain(FrameBody); }

		/// <summary>Runs game code on the main thread's task scheduler: a task it continues (ContinueWith)
		/// runs on the main thread at the next frame's start, not on a pool thread racing the simulated clock.</summary>
		public static void OnMain(Action action)
		{
			if (TaskScheduler.Current == Main) { action(); return; }
			new Task(action).RunSynchronously(Main);
		}

		static readonly MainThreadScheduler Main = new MainThreadScheduler();
		sealed class MainThreadScheduler : TaskScheduler
		{
			readonly Queue<Task> queue = new Queue<Task>();
			internal System.Threading.Thread thread;
			protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
			protected override bool TryExecuteTaskInline(Task task, bool wasQueued) { return System.Threading.Thread.CurrentThread == thread && TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
			internal void RunQueued()
			{
				for (int n = 0; n < 1000; n++)
				{
					Task task;
					lock (queue) { if (queue.Count == 0) return; task = queue.Dequeue(); }
					TryExecuteTask(task);
				}
			}
			internal void Clear() { lock (queue) queue.Clear(); thread = System.Threading.Thread.CurrentThread; }
		}

		static void FrameBody()
		{
			Main.RunQueued();
			FrameCount++;
			UnscaledTime += FrameStep;
			Time.unscaledDeltaTime = FrameStep;
			Time.deltaTime = FrameStep * Time.timeScale;
			ScaledTime += Time.deltaTime;
			var behaviours = Active().ToList();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
				if (Runs(b)) { b.started = true; Call(b, "Start"); }
			behaviours = Active().Where(b => b.started).ToList();
			if (Time.timeScale > 0)
			{
				// FixedUpdate and the physics step run exactly once a frame with the frame step,
				// whereas Unity runs them zero or more times to keep a fixed rate. Both are
				// skipped while timeScale is zero.
				foreach (MonoBehaviour b in behaviours) if (Runs(b)) Call(b, "FixedUpdate");
				Physics2D.Step(FrameStep * Time.timeScale);
			}
			foreach (MonoBehaviour b in behaviours) if (Runs(b)) Call(b, "Update");
			foreach (InvokeEntry i in invokes.Where(x => x.at <= ScaledTime + 1e-5f).ToList())
			{
				if (i.repeat >= 0) i.at += Math.Max(i.repeat, FrameStep); else invokes.Remove(i);
				if (!i.target.destroyed && i.target.gameObject.activeInHierarchy) Call(i.target, i.method);
			}
			RunCoroutines(false);
			foreach (MonoBehaviour b in behaviours) if (Runs(b)) Call(b, "LateUpdate");
			OnFrame?.Invoke();
			endOfFramePhase = true;
			RunCoroutines(true);
			endOfFramePhase = false;
			foreach (var d in destroys.Where(d => d.at <= ScaledTime + 1e-5f).ToList()) { destroys.Remove(d); DestroyNow(d.obj); }
			Input.mouseDown = Input.mouseUp = false;
			SceneManagement.SceneManager.LoadPending();
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.gameObject.activeInHierarchy; }
		static IEnumerable<MonoBehaviour> Active()
		{
			return Live.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(Runs);
		}

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Forgets every object, coroutine and timer (a new player process).</summary>
		public static void Reset()
		{
			Main.Clear();
			// The previous run quits: its objects get OnDisable and OnDestroy (a timer of theirs stops).
			Live.Where(g => g.transform.parent == null).ToList().ForEach(DestroyNow);
			foreach (GameObject g in Live.ToList()) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
			Live.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			FrameCount = 0; UnscaledTime = ScaledTime = 0; Time.timeScale = 1;
			OnFrame = null;
			SceneManagement.SceneManager.Reset();
		}

		/// <summary>The objects of every live root, for the Player's screen.</summary>
		public static IEnumerable<GameObject> Roots { get { return Live.Where(g => g.transform.parent == null).ToList(); } }
		#endregion
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int readyFrame, eofFrame;
		internal float resumeAt;
		internal bool done;
		internal string method;
	}
}
