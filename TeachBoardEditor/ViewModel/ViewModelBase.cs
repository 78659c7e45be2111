/*
 * Base for view models that raise PropertyChanged for several names in one call, plus message
 * types that carry a sender and, for window messages, a type, a context object and a nullable
 * result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Reflection;

namespace TeachBoardEditor.ViewModel
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises one event per name in the given order. An empty array, or having no subscribers,
		/// raises nothing.
		/// </summary>
		internal void RaisePropertyChanged(params string[] names)
		{
			if (this.PropertyChanged != null)
			{
				foreach (var name in names)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(name));
				}
			}
		}

		/// <summary>
		/// Compiled into calls only in DEBUG builds. It throws ArgumentException with the first
		/// name that matches no public property of the runtime type.
		/// </summary>
		[Conditional("DEBUG")]
		private void CheckPropertyName(params string[] names)
		{
			var type = this.GetType();
			var properties = type.GetProperties();

			foreach (var name in names)
			{
				if (properties.Where(p => p.Name == name).SingleOrDefault() == null)
					throw new ArgumentException(name);
			}
		}
	}

	public class VmMessage
	{
		public object Sender { get; protected set; }
		public VmMessage(object sender)
		{
			this.Sender = sender;
		}
	}
	public class WindowMessage : VmMessage
	{
		public WindowMessageType Type { get; set; }
		public object Context { get; set; }
		/// <summary>
		/// Nullable, so it can hold true, false or no value.
		/// </summary>
		public bool? Result { get; set; }

		public WindowMessage(object sender)
			: base(sender)
		{ }
	}
}
