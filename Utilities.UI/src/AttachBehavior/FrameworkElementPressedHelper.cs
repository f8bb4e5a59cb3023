/*
 * Tracks whether the left mouse button is held over a FrameworkElement and exposes that as the
 * attached IsPressed property, which styles or triggers can read. Setting EnablePressedTracking to
 * true on an element registers class handlers for that element's runtime type, so from then on the
 * handlers run for every instance of that type. A type list keeps each type from being registered
 * twice. The handlers set IsPressed true on left-button down, or on entering with the button held,
 * and set it false on button up or on leaving.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;

namespace Utilities.UI.AttachBehavior;

[PublicAPI]
public static class FrameworkElementPressedHelper
{
	#region Fields/Consts

	/// <summary>
	/// Runtime types that already have the class handlers registered. It is checked before
	/// registering, so each type gets its handlers once.
	/// </summary>
	private static readonly List<Type> WhiteElementList = new();

	#endregion //Fields/Consts

	#region DependencyProperty

	/// <summary>
	/// Defaults to false. Its change callback does the per-type registration, and the field is
	/// assigned in the static constructor below.
	/// </summary>
	public static readonly DependencyProperty EnablePressedTrackingProperty;

	/// <summary>
	/// Written by the mouse handlers. Its change callback only writes a trace line.
	/// </summary>
	public static readonly DependencyProperty IsPressedProperty;

	#endregion //DependencyProperty

	#region Methods

	private static void OnPressChanged(DependencyObject d,
		DependencyPropertyChangedEventArgs e)
	{
		Trace.WriteLine($"Helper pressed Changed:<{e.NewValue}>");
	}

	public static void SetEnablePressedTracking(DependencyObject obj, bool value)
	{
		obj.SetValue(EnablePressedTrackingProperty, value);
	}

	public static bool GetEnablePressedTracking(DependencyObject obj)
	{
		return (bool)obj.GetValue(EnablePressedTrackingProperty);
	}

	public static void SetIsPressed(DependencyObject obj, bool value)
	{
		obj.SetValue(IsPressedProperty, value);
	}

	public static bool GetIsPressed(DependencyObject obj)
	{
		// Uses a pattern match rather than a cast, so a missing or non-bool value reads as false.
		return obj.GetValue(IsPressedProperty) is true;
	}

	#endregion //Methods

	#region Ctors

	/// <summary>
	/// Registers both attached properties. The WhiteElementList initializer has already run,
	/// because static field initializers run before this body.
	/// </summary>
	static FrameworkElementPressedHelper()
	{
		EnablePressedTrackingProperty = DependencyProperty.RegisterAttached(
			"EnablePressedTracking", typeof(bool), typeof(FrameworkElementPressedHelper),
			new PropertyMetadata(false, OnEnablePressedTrackingChanged));

		IsPressedProperty = DependencyProperty.RegisterAttached("IsPressed",
			typeof(bool), typeof(FrameworkElementPressedHelper),
			new PropertyMetadata(false, OnPressChanged));
	}

	#endregion //Ctors

	private static void OnEnablePressedTrackingChanged(DependencyObject d,
		DependencyPropertyChangedEventArgs e)
	{
		if (d is FrameworkElement fe)
		{
			var elementType = fe.GetType();

			// Registration is by type, so enabling tracking on one Button registers handlers that
			// fire for all Buttons.
			if (e.NewValue is true)
			{
				if (!WhiteElementList.Contains(elementType))
				{
					// Tunneling preview events are used for the left button, so the state is set
					// even when the element or a child marks the bubbling button event handled.
					EventManager.RegisterClassHandler(elementType,
						UIElement.PreviewMouseLeftButtonDownEvent,
						new MouseButtonEventHandler(OnMouseDown));
					EventManager.RegisterClassHandler(elementType,
						UIElement.PreviewMouseLeftButtonUpEvent,
						new MouseButtonEventHandler(OnMouseUp));
					EventManager.RegisterClassHandler(elementType, UIElement.MouseLeaveEvent,
						new MouseEventHandler(OnMouseLeave));
					EventManager.RegisterClassHandler(elementType, UIElement.MouseEnterEvent,
						new MouseEventHandler(OnMouseEnter));

					WhiteElementList.Add(elementType);
				}
			}
			else
			{
				// Turning tracking off only drops the type from the list. EventManager has no call
				// that removes a class handler.
				if (WhiteElementList.Contains(elementType))
				{
					WhiteElementList.Remove(elementType);
				}
			}
		}
	}

	private static void OnMouseEnter(object sender, MouseEventArgs e)
	{
		// Covers dragging back onto the element with the button still held, so it shows as pressed
		// again.
		if (sender is FrameworkElement fe && e.LeftButton == MouseButtonState.Pressed)
		{
			SetIsPressed(fe, true);
		}
	}

	private static void OnMouseDown(object sender, MouseButtonEventArgs e)
	{
		if (sender is FrameworkElement fe)
		{
			SetIsPressed(fe, true);
		}
	}

	private static void OnMouseUp(object sender, MouseButtonEventArgs e)
	{
		if (sender is FrameworkElement fe)
		{
			SetIsPressed(fe, false);
		}
	}

	private static void OnMouseLeave(object sender, MouseEventArgs e)
	{
		if (sender is FrameworkElement fe)
		{
			SetIsPressed(fe, false);
		}
	}
}
