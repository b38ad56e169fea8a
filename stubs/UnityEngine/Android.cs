// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper): a Java
// class is served by the stand-in class of the same simple name in stubs/Android (namespace
// AndroidPlugins); calls are dispatched by method name. Java answers come back as on a device,
// through UnitySendMessage, delivered on the next frame.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly Type type;
		internal readonly object target;

		public AndroidJavaObject(string className, params object[] args)
		{
			string simple = className.Substring(className.LastIndexOf('.') + 1);
			type = typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(t => t.Namespace == "AndroidPlugins" && t.Name == simple);
			if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
			if (!(this is AndroidJavaClass)) target = Activator.CreateInstance(type, Unwrap(args));
		}
		internal AndroidJavaObject(object target) { this.target = target; type = target.GetType(); }

		static object[] Unwrap(object[] args) { return args.Select(a => a is AndroidJavaObject j ? j.target : a).ToArray(); }
		static T As<T>(object v) { return v == null || v is T ? (T)v : (T)(object)new AndroidJavaObject(v); }

		object Invoke(string method, object[] args, bool isStatic)
		{
			args = Unwrap(args);
			MethodInfo m = type.GetMethods(BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + method);
			try { return m.Invoke(isStatic ? null : target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}
		public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }
		public T Call<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args, false)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, true); }
		public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args, true)); }
		public T GetStatic<T>(string fieldName)
		{
			MemberInfo mi = type.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static).First();
			return As<T>(mi is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)mi).GetValue(null));
		}
		/// <summary>
		/// The pointer is only a 1-based index into a list that keeps every pinned object alive.
		/// Unity returns a real JNI reference.
		/// </summary>
		public IntPtr GetRawObject() { return AndroidJNIHelper.Pin(target); }
		/// <summary>
		/// Does nothing here. Unity's Dispose releases the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNIHelper
	{
		static readonly System.Collections.Generic.List<object> pinned = new System.Collections.Generic.List<object>();
		internal static IntPtr Pin(object o) { pinned.Add(o); return new IntPtr(pinned.Count); }
		public static T ConvertFromJNIArray<T>(IntPtr array) { return (T)pinned[(int)array - 1]; }
	}
}
