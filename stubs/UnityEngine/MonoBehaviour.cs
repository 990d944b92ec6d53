// Stand-in for UnityEngine.MonoBehaviour (Unity 4): coroutines (started directly or by method
// name), Invoke/InvokeRepeating, and the reflection lookup behind messages and lifecycle calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal bool onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Messages.FindMethod(GetType(), methodName, value, true);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)method.Invoke(this, Messages.Arguments(method, value));
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingFor;
		internal float resumeTime;
		internal int lastStepFrame, resumeFrame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string, bool), MethodInfo[]> cache = new Dictionary<(Type, string, bool), MethodInfo[]>();

		/// <summary>Looks the name up from the most derived class down; the first class declaring it
		/// wins. A one-parameter overload is preferred when a value is given.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value, bool coroutineOnly)
		{
			var key = (type, name, coroutineOnly);
			if (!cache.TryGetValue(key, out var pair))
			{
				pair = new MethodInfo[2];
				for (var t = type; t != null && t != typeof(MonoBehaviour) && pair[0] == null && pair[1] == null; t = t.BaseType)
				{
					foreach (var m in t.GetMethods(Flags))
					{
						if (m.Name != name) continue;
						if (coroutineOnly && !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
						int count = m.GetParameters().Length;
						if (count < 2 && pair[count] == null) pair[count] = m;
					}
				}
				cache[key] = pair;
			}
			return value != null ? pair[1] ?? pair[0] : pair[0] ?? pair[1];
		}

		internal static object[] Arguments(MethodInfo method, object value)
		{
			var parameters = method.GetParameters();
			if (parameters.Length == 0) return new object[0];
			var type = parameters[0].ParameterType;
			if (value == null) return new[] { type.IsValueType ? Activator.CreateInstance(type) : null };
			if (!type.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				value = Convert.ChangeType(value, type);
			return new[] { value };
		}

		/// <summary>Calls the method on one behaviour; a coroutine method is started as one.</summary>
		internal static bool Call(MonoBehaviour behaviour, string name, object value)
		{
			var method = FindMethod(behaviour.GetType(), name, value, false);
			if (method == null) return false;
			try
			{
				var result = method.Invoke(behaviour, Arguments(method, value));
				if (result is IEnumerator routine) Engine.StartCoroutine(behaviour, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static bool Deliver(GameObject go, string name, object value)
		{
			if (!go || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.isDestroyed)
					received |= Call(b, name, value);
			return received;
		}
	}
}
