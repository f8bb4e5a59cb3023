using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Utilities.UI.MultiUIThreadControls
{
	// extension methods for Dispatcher
	public static class DispatcherExtension
	{
		/// <summary>
		/// Runs the action only when called from a thread other than the object's owner. On the
		/// owning thread, or with a null object or dispatcher, the action is not run at all.
		/// </summary>
		public static void DispatchBeginInvoke(this DispatcherObject dispatcherObject, System.Action<object> action,params object[] objects)
		{
			if (dispatcherObject!=null &&  dispatcherObject.Dispatcher!=null && !dispatcherObject.Dispatcher.CheckAccess())
			{
				// BeginInvoke queues the action and returns without waiting. DispatchInvoke below
				// blocks until the action has run.
				dispatcherObject.Dispatcher.BeginInvoke(action, objects);
			}
		}

		public static void DispatchInvoke(this DispatcherObject dispatcherObject, System.Action<object> action, params object[] objects)
		{
			if (dispatcherObject != null && dispatcherObject.Dispatcher != null && !dispatcherObject.Dispatcher.CheckAccess())
			{
				dispatcherObject.Dispatcher.Invoke(action, objects);
			}
		}
	}

	// a wrapper for any type derived from Visual that allows the Visual
	// to be accessed from alien threads
	[ContentProperty("Child")]
	public class VisualWrapper<T> : FrameworkElement where T : Visual
	{
		// private storage for the wrapped visual object
		T _child;

		// the Child property - replaces the wrapped visual child
		public T Child
		{
			get
			{
				return _child;
			}

			set
			{
				// The old child is detached before the new one is attached, so the wrapped visual
				// never has two parents. Assigning null just clears it.
				if (_child != null)
				{
					RemoveVisualChild(_child);
				}
				_child = value;
				if (_child != null)
				{
					AddVisualChild(_child);
				}
			}
		}

		// renders this element
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
		}

		// returns the wrapped Visual as the only visual child
		protected override Visual GetVisualChild(int index)
		{
			// Index 0 is valid only while a child is set, matching VisualChildrenCount.
			if (_child != null && index == 0)
			{
				return _child;
			}
			else
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
		}

		// the number of visual children of this container
		protected override int VisualChildrenCount
		{
			get
			{
				return (_child != null) ? 1 : 0;
			}
		}
	}

	// a wrapper for Visual to create Visuals from alien threads that
	// are really just drawings, which don't have a default wrapper
	public class VisualWrapper : VisualWrapper<System.Windows.Media.Visual>
	{
	}

	

}
