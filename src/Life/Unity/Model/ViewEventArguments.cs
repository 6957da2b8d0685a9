using System;

namespace Life.Unity.Model
{
	/// <summary>
	/// An event raised by a window: the action, a string parameter and the objects it concerns.
	/// </summary>
	public class ViewEventArguments : EventArgs
	{
		public ViewEventArguments(ViewEventAction action) : this(action, string.Empty)
		{
		}

		public ViewEventArguments(ViewEventAction action, string parameter, object objectParameters = null)
		{
			this.Action = action;
			this.Parameter = parameter;
			this.ObjectParameters = objectParameters;
		}

		public ViewEventAction Action { get; private set; }

		public string Parameter { get; private set; }

		public object ObjectParameters { get; private set; }

		public ViewEventAction A() { return Action; }

		public string a() { return Parameter; }

		public object B() { return ObjectParameter; }

		/// <summary>
		/// The object parameter as the caller passed it, or null when there is none.
		/// </summary>
		public object ObjectParameter
		{
			get { return ObjectParameters; }
		}
	}
}
