/*
 * Implements a WPF popup that places itself through a custom placement callback and keeps its
 * native window tied to an owner window. When it opens, it finds an owner window and makes that
 * window the owner of the popup's native window. It also hooks the popup's window messages to
 * raise LocationChanged, and listens for the owner moving or resizing so it can recompute the
 * popup's position. Closing undoes the hook and the owner subscriptions. When the popup is not
 * topmost, its z-order is changed after a short delay.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

using UI.Controls.Controls.ElementProperty;
using UI.Controls.Enum;

using Utilities.Win32;

namespace UI.Controls.Controls.IElement
{
	public class IPopup : Popup
	{
		/// <summary>
		/// Matches the Win32 WM_WINDOWPOSCHANGED message, sent after the popup window moves,
		/// resizes or changes z-order.
		/// </summary>
		private const int WM_WINDOWPOSCHANGED = 71;

		public static readonly DependencyProperty IPopupPlacementProperty = ElementPopupProperty.IPopupPlacementProperty.AddOwner(typeof(IPopup));
		public PlacementEnum IPopupPlacement
		{
			get => (PlacementEnum)GetValue(IPopupPlacementProperty);
			set => SetValue(IPopupPlacementProperty, value);
		}

		public static readonly DependencyProperty IContentPaddingProperty = ElementPopupProperty.IContentPaddingProperty.AddOwner(typeof(IPopup));
		public Thickness IContentPadding
		{
			get => (Thickness)GetValue(IContentPaddingProperty);
			set => SetValue(IContentPaddingProperty, value);
		}

		public static readonly DependencyProperty IsTopMostProperty = ElementPopupProperty.IsTopMostProperty.AddOwner(typeof(IPopup), new PropertyMetadata(true, OnTopMostChanged));
		public bool IsTopMost
		{
			get => (bool)GetValue(IsTopMostProperty);
			set => SetValue(IsTopMostProperty, value);
		}

		private static void OnTopMostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IPopup popup = (IPopup)d;

			if (!popup.IsTopMost)
			{
				popup.UpdateWindow((bool)e.NewValue);
			}
		}

		public IPopup()
		{
			this.Placement = PlacementMode.Custom;
			this.CustomPopupPlacementCallback += CallBackPlacement;
		}

		/// <summary>
		/// Always returns a single candidate, so WPF has no alternative position to fall back to.
		/// The point comes from the chosen placement, the content padding and the flow direction.
		/// </summary>
		private CustomPopupPlacement[] CallBackPlacement(Size popupSize, Size targetSize, Point offset)
		{
			CustomPopupPlacement[] placements = new CustomPopupPlacement[1];

			Point point = PlacementTool.GetPopupPoint(popupSize, targetSize, IPopupPlacement, IContentPadding, FlowDirection);

			placements[0] = new CustomPopupPlacement(point, PopupPrimaryAxis.None);

			return placements;
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (!IsTopMost)
			{
				UpdateWindow(IsTopMost);
			}
			// The owner is looked up from PlacementTarget, then Parent, then TemplatedParent, and
			// finally the application's main window.
			Window owner = null;
			if (PlacementTarget != null)
				owner = Window.GetWindow(PlacementTarget);
			if (owner == null && Parent != null)
				owner = Window.GetWindow(Parent);
			if (owner == null && TemplatedParent != null)
				owner = Window.GetWindow(TemplatedParent);
			if (owner == null)
				owner = Application.Current.MainWindow;

			if (owner != null)
			{
				PresentationSource source = PresentationSource.FromDependencyObject(Child);
				// Without a presentation source the popup has no native window yet, so there is
				// nothing to hook or re-own.
				if (source == null)
					return;

				IntPtr ownerHandle = IntPtr.Zero;
				if (owner is CustomWindow borderless)
				{
					ownerHandle = borderless.Handle;
				}
				else
				{
					ownerHandle = new WindowInteropHelper(owner).Handle;
				}

				var rootVisual = source.RootVisual;
				var hwndSource = (HwndSource)source;
				var popupHwnd = hwndSource.Handle;
				hwndSource.AddHook(PopupHwndHook);

				// -8 is GWL_HWNDPARENT, which makes the owner window the native owner of the popup
				// window.
				NativeSharedMethods.SetWindowLong(popupHwnd, -8, ownerHandle);
				owner.LocationChanged += W_LocationChanged;
				owner.SizeChanged += W_LocationChanged;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// The hook is removed here so a popup that is reopened does not stack a second hook on
			// the same window.
			if (Child != null)
			{
				var source = PresentationSource.FromDependencyObject(Child) as HwndSource;
				source?.RemoveHook(PopupHwndHook);
			}

			// Repeats the owner lookup from OnOpened so the handlers added there can be
			// unsubscribed.
			Window owner = null;
			if (PlacementTarget != null)
				owner = Window.GetWindow(PlacementTarget);
			if (owner == null && Parent != null)
				owner = Window.GetWindow(Parent);
			if (owner == null && TemplatedParent != null)
				owner = Window.GetWindow(TemplatedParent);
			if (owner == null)
				owner = Application.Current.MainWindow;

			if (owner != null)
			{
				owner.LocationChanged -= W_LocationChanged;
			}

			if (owner != null)
			{
				owner.SizeChanged -= W_LocationChanged;
			}
		}

		private IntPtr PopupHwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_WINDOWPOSCHANGED)
			{
				LocationChanged?.Invoke(this, EventArgs.Empty);
			}

			// Leaves handled unset, so the message still goes through normal processing.
			return IntPtr.Zero;
		}

		public void UpdatePosition()
		{
			if (!IsOpen)
				return;

			// Calls Popup's non-public UpdatePosition through reflection, which makes WPF run the
			// placement callback again.
			var methodInfo = typeof(Popup).GetMethod("UpdatePosition",
				BindingFlags.NonPublic | BindingFlags.Instance);
			methodInfo.Invoke(this, null);
		}

		private void W_LocationChanged(object sender, EventArgs e)
		{
			if (!IsOpen)
				return;

			var top = (sender as Window).Top;

			var methodInfo = typeof(Popup).GetMethod("UpdatePosition",
				BindingFlags.NonPublic | BindingFlags.Instance);
			methodInfo.Invoke(this, null);
		}

		public event EventHandler LocationChanged;

		/// <summary>
		/// Async void, so callers do not wait for it to finish. It waits 200 ms on a pool thread,
		/// then does the window work on the UI thread through the Dispatcher.
		/// </summary>
		private async void UpdateWindow(bool isTopMost)
		{
			await Task.Run(async () =>
			{
				await Task.Delay(200);
				Dispatcher.Invoke(() =>
				{
					var source = PresentationSource.FromDependencyObject(Child);
					if (source == null)
						return;

					var rootVisual = source.RootVisual;
					var hwndSource = (HwndSource)source;
					var popupHwnd = hwndSource.Handle;
					Native.RECT rect = default;

					if (NativeSharedMethods.GetWindowRect(popupHwnd, ref rect))
					{
						// -1 is HWND_TOPMOST and -2 is HWND_NOTOPMOST. SWP_NOSIZE ignores the
						// width and height, and the current left and top are passed back, so only
						// the z-order changes.
						NativeSharedMethods.SetWindowPos(popupHwnd, (IntPtr)(isTopMost ? -1 : -2), rect.Left, rect.Top, (int)this.Width, (int)this.Height, SWPFlags.SWP_NOSIZE);
					}
				});
			});
		}
	}
}
