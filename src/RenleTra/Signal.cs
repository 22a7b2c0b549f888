using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Marks a method that a Signal may call; it takes the signal's sender type as its one parameter.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SignalAttribute : Attribute
	{
	}

	/// <summary>
	/// A list of [Signal] methods (set in the inspector) called with the sender when the signal is invoked.
	/// </summary>
	[Serializable]
	public class Signal
	{
		[Serializable]
		public class Receiver
		{
			public MonoBehaviour target;
			public string method;
		}

		public List<Receiver> receivers = new List<Receiver>();

		Type senderType;

		public Signal(Type senderType)
		{
			this.senderType = senderType;
		}

		public void Invoke(object sender)
		{
			foreach (var r in receivers)
			{
				MethodInfo m = r.target.GetType().GetMethod(r.method,
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { senderType }, null);
				if (m != null && m.IsDefined(typeof(SignalAttribute), true))
					m.Invoke(r.target, new[] { sender });
				else
					Debug.LogError("Signal method " + r.method + "(" + senderType.Name + ") not found on " + r.target.name);
			}
		}
	}
}
