/*
 * Raises a bubbling ValueCommit event from a Slider when its value settles. This happens once at
 * the end of a thumb drag, and on every ValueChanged outside a drag, such as from the keyboard or
 * a click on the track. Class handlers for the thumb drag events run for every Slider. A drag in
 * progress is recorded as an entry in SliderValues keyed by the slider's hash code, and while that
 * entry exists ValueChanged is ignored for that slider. Adding a handler also subscribes the
 * slider's ValueChanged, which feeds the outside-a-drag case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Utilities.UI.AttachBehavior;

public class SlidValueCommitBehavior
{
	public static readonly RoutedEvent CleanEvent;
	public static readonly RoutedEvent ValueCommitEvent;

	#region Fields

	/// <summary>
	/// Created in the static constructor. The static drag handlers forward their calls to it.
	/// </summary>
	private static SlidValueCommitBehavior _instance;

	#endregion Fields

	#region Constructors

	static SlidValueCommitBehavior()
	{
		// The event carries RoutedPropertyChangedEventArgs of double and bubbles, so a parent can
		// listen for commits from any slider below it.
		ValueCommitEvent = EventManager.RegisterRoutedEvent("ValueCommit",
			RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>),
			typeof(SlidValueCommitBehavior));

		//Creates the instance, so that the static methods have something to use
		_instance = new SlidValueCommitBehavior();

		//Register class handlers for the drag started, ended, and delta events
		EventManager.RegisterClassHandler(typeof(Slider), Thumb.DragStartedEvent,
			new DragStartedEventHandler(OnThumbDragStarted));
		EventManager.RegisterClassHandler(typeof(Slider), Thumb.DragDeltaEvent,
			new DragDeltaEventHandler(OnThumbDragDelta));
		EventManager.RegisterClassHandler(typeof(Slider), Thumb.DragCompletedEvent,
			new DragCompletedEventHandler(OnThumbDragComplete));
	}

	#endregion

	#region Methods

	/// <summary>
	/// Attaches the plain RoutedEventHandler to ValueCommitEvent and subscribes the slider's
	/// ValueChanged through RegisterEvent.
	/// </summary>
	public static void AddCleanHandler(DependencyObject dependencyObject,
		RoutedEventHandler handler)
	{
		if (dependencyObject is Slider uiElement)
		{
			if (_instance == null) _instance = new SlidValueCommitBehavior();
			_instance.RegisterEvent(uiElement);
			uiElement.AddHandler(ValueCommitEvent, handler);
		}
	}

	public static void AddValueCommitHandler(DependencyObject dependencyObject,
		RoutedPropertyChangedEventHandler<double> handler)
	{
		if (dependencyObject is Slider uiElement)
		{
			if (_instance == null) _instance = new SlidValueCommitBehavior();
			_instance.RegisterEvent(uiElement);
			uiElement.AddHandler(ValueCommitEvent, handler);
		}
	}

	public static void RemoveValueCommitHandler(DependencyObject dependencyObject,
		RoutedPropertyChangedEventHandler<double> handler)
	{
		if (dependencyObject is Slider uiElement)
		{
			// Unsubscribes ValueChanged once and removes this handler.
			_instance.UnRegisterEvent(uiElement);
			uiElement.RemoveHandler(ValueCommitEvent, handler);
		}
	}

	private void RegisterEvent(Slider uiElement)
	{
		uiElement.ValueChanged += UiElement_ValueChanged;
	}

	private static void OnThumbDragComplete(object sender, DragCompletedEventArgs e)
	{
		_instance?.OnThumbDragComplete1(sender, e);
	}

	private static void OnThumbDragStarted(object sender, DragStartedEventArgs e)
	{
		_instance?.OnThumbDragStarted1(sender, e);
	}

	private static void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
	{
		_instance?.OnThumbDragDelta1(sender, e);
	}

	private void OnThumbDragDelta1(object sender, DragDeltaEventArgs e)
	{
		// Only whether the key exists is read elsewhere. The stored change and offset are never
		// used.
		SliderValues[sender.GetHashCode()] = e.HorizontalChange;
	}

	private void OnThumbDragStarted1(object sender, DragStartedEventArgs e)
	{
		SliderValues[sender.GetHashCode()] = e.HorizontalOffset;
	}

	private void OnThumbDragComplete1(object sender, DragCompletedEventArgs e)
	{
		// Removing the key lets later ValueChanged events raise commits again. The commit is
		// raised with 0 as the old value and the slider's current Value as the new one.
		SliderValues.Remove(sender.GetHashCode());
		var args = new RoutedPropertyChangedEventArgs<double>(0,
			(sender as Slider).Value, ValueCommitEvent);
		(sender as UIElement)?.RaiseEvent(args);
	}

	private void UiElement_ValueChanged(object sender,
		RoutedPropertyChangedEventArgs<double> e)
	{
		// During a drag the key exists and changes are held back. Otherwise each change, for
		// example a keyboard step from 4 to 5, is raised at once as a commit with old value 4 and
		// new value 5.
		if (!SliderValues.ContainsKey(sender.GetHashCode()))
			(sender as UIElement).RaiseEvent(
				new RoutedPropertyChangedEventArgs<double>(e.OldValue, e.NewValue,
					ValueCommitEvent));
	}

	private void UnRegisterEvent(Slider uiElement)
	{
		uiElement.ValueChanged -= UiElement_ValueChanged;
	}

	#endregion Methods

	#region Fields

	/// <summary>
	/// Keyed by the sender's hash code. An entry exists from DragStarted until DragCompleted.
	/// </summary>
	private Dictionary<int, double>
		SliderValues = new();

	#endregion Fields
}
