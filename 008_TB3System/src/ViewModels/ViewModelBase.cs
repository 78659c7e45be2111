using System;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;

namespace TB3_System.ViewModels
{
	/// <summary>
	/// The same base class as the editor's TeachBoardEditor.ViewModel.ViewModelBase.
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises one event per name, in the order given. With no subscribers or no names, nothing
		/// is raised.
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
		/// Conditional("DEBUG") drops calls to this from other builds. It throws when a name
		/// matches no public property of the runtime type.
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
}
