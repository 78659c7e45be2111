using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TeachBoardEditor.ViewModel
{
	/// <summary>
	/// Carries messages from a view model to the windows that show it. A message reaches only the
	/// recipients whose DataContext is the sender, so a dialog's answer never reaches the main
	/// window and the reverse.
	/// </summary>
	public sealed class Messenger
	{
		private static readonly Messenger instance = new Messenger();

		private readonly List<Tuple<Type, FrameworkElement, Delegate>> registrations = new List<Tuple<Type, FrameworkElement, Delegate>>();

		public static Messenger Default { get { return instance; } }

		private Messenger() { }

		/// <summary>
		/// A window is forgotten once it has closed, so a view model used again later does not
		/// reach a closed window.
		/// </summary>
		public void Register<T>(FrameworkElement recipient, Action<T> action)
		{
			registrations.Add(Tuple.Create(typeof(T), recipient, (Delegate)action));

			if (recipient is Window window)
			{
				window.Closed += (s, e) => Unregister(window);
			}
		}

		public void Unregister(FrameworkElement recipient)
		{
			registrations.RemoveAll(r => r.Item2 == recipient);
		}

		public void Send<T>(object sender, T message)
		{
			// A copy is walked, because a recipient may close its window and unregister here.
			foreach (var r in registrations.ToList())
			{
				if (r.Item1 == typeof(T) && ReferenceEquals(r.Item2.DataContext, sender))
				{
					((Action<T>)r.Item3)(message);
				}
			}
		}
	}
}
