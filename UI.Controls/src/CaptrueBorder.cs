/*
 * Draws an adjustable frame around a region and reports where that region sits inside its parent.
 * On Loaded the border fills itself with a Grid of HitTestPanel children: thin strips along the
 * four edges and round handles at the corners and edge midpoints. Mouse moves pick the
 * SizeChangeType of the panel under the pointer and set a matching resize cursor, and
 * GetRelativeStartP later uses that stored type to find the anchor point. Every Margin change is
 * observed through a property descriptor. While the associated Element reports stretching, the
 * margin is snapped toward the parent's edges; it is then cached and raised as a Rectangle through
 * PositionChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace UI.Controls
{
    public class CaptrueBorder : Border
    {
        /// <summary>
        /// Grid holding every HitTestPanel; it is created and made the border's Child in the Loaded
        /// handler, so it is null before then.
        /// </summary>
        private Grid _operatoinPanel;
        private System.ComponentModel.DependencyPropertyDescriptor prop;
        private Dictionary<SizeChangeType, HitTestPanel> _hitListPanel;
        /// <summary>
        /// Type of the handle last seen under the pointer while the left button was up; None means
        /// no handle, which shows the move cursor.
        /// </summary>
        private SizeChangeType _sizeChangeType;

        /// <summary>
        /// Thickness of the edge drag strips.
        /// </summary>
        private double _zoomBorderThickness = 4;
        /// <summary>
        /// Diameter of the round handles; their corner radius and negative margin are derived from
        /// it.
        /// </summary>
        private double _zoomHitTestPanelWidth = 16;
        private double _rotateHitTestPanelWidth = 20;
        /// <summary>
        /// Last margin seen by the change handler; a Top of -1 marks that nothing is cached yet, so
        /// the first change only records and reports.
        /// </summary>
        private Thickness _cachMargin = new Thickness(-1);
        private UIElement _parent;
        private Element _current;
        /// <summary>
        /// Margin distance at or below which a side that has just moved outward is snapped flush to
        /// the parent's edge.
        /// </summary>
        private double _magnetThreshold=30;
        /// <summary>
        /// Only stores references and prepares the Margin descriptor; panels are built and change
        /// tracking starts in the Loaded handler.
        /// </summary>
        public CaptrueBorder(UIElement uiParent, Element current)
        {
            _parent = uiParent;
            _current = current;
            this.Loaded += CaptrueBorder_Loaded;
            prop = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(CaptrueBorder.MarginProperty, typeof(CaptrueBorder));
        }

        /// <summary>
        /// Subscribes to Margin changes, then builds the grid of handles and installs it as Child,
        /// replacing any previous content.
        /// </summary>
        private void CaptrueBorder_Loaded(object sender, RoutedEventArgs e)
        {
            prop.AddValueChanged(this, OnMyDependencyPropertyChanged);
            _operatoinPanel = new Grid();
            InitZoom();
            Child = _operatoinPanel;
        }

        /// <summary>
        /// Both branches report left and top margins plus the parent's ActualWidth and ActualHeight
        /// minus the opposite margins, truncated to int; margins 10,20,30,40 in an 800x600 parent
        /// give (10, 20, 760, 540). Parent must be a FrameworkElement.
        /// </summary>
        private void OnMyDependencyPropertyChanged(object sender, EventArgs e)
        {
            // First change: there is no earlier margin to compare with, so no snapping is tried.
            if (this._cachMargin.Top == -1)
            {
                this._cachMargin = this.Margin;
                this.PositionChangedEvent?.Invoke(new System.Drawing.Rectangle((int)_cachMargin.Left, (int)_cachMargin.Top, (int)((this.Parent as FrameworkElement).ActualWidth - _cachMargin.Left - _cachMargin.Right), (int)((this.Parent as FrameworkElement).ActualHeight - _cachMargin.Top - _cachMargin.Bottom)));
            }
            else {

                // Snapping happens only while the Element says it is stretching; plain moves are
                // reported as they are.
                if (_current.IsStretching)
                {
                    // A delta is negative when that side's margin shrank, that is, when the border
                    // grew toward that edge of the parent.
                    var new_Left = this.Margin.Left - _cachMargin.Left;
                    var new_Top = this.Margin.Top - _cachMargin.Top;
                    var new_Right = this.Margin.Right - _cachMargin.Right;
                    var new_Bottom = this.Margin.Bottom - _cachMargin.Bottom;
                    int isChange=0;
                    // Example: cached Left 50, new Left 20 gives delta -30, and 20 is within 30,
                    // so Left becomes 0; a new Left of 40 would stay 40. Sides that grew or stayed
                    // keep their current value.
                    if (new_Left < 0)
                    {
                        new_Left = this.Margin.Left<= _magnetThreshold ?0: this.Margin.Left;
                        isChange = 1;
                    }
                    else {
                        new_Left = this.Margin.Left;
                    }
                    if (new_Top < 0)
                    {
                        new_Top = this.Margin.Top <= _magnetThreshold ? 0 : this.Margin.Top;
                        isChange = 1;
                    }
                    else {
                        new_Top = this.Margin.Top;
                    }
                    if (new_Right <0)
                    {
                        new_Right = this.Margin.Right <= _magnetThreshold ? 0 : this.Margin.Right;
                        isChange = 1;
                    }
                    else
                    {
                        new_Right = this.Margin.Right;
                    }
                    if (new_Bottom < 0)
                    {
                        new_Bottom = this.Margin.Bottom <= _magnetThreshold ? 0 : this.Margin.Bottom;
                        isChange = 1;
                    }
                    else
                    {
                        new_Bottom = this.Margin.Bottom;
                    }
                    // Margin is reassigned only if some side shrank; the assignment raises the
                    // descriptor handler again, re-entering this method with the snapped values.
                    if(isChange!=0)
                    this.Margin = new Thickness(new_Left, new_Top, new_Right, new_Bottom);
                }
                // The cache is updated after snapping so the next change is compared with the
                // value just reported.
                this._cachMargin = this.Margin;


                // Unlike the first report, width and height are clamped at 0 when the opposing
                // margins exceed the parent's size.
                this.PositionChangedEvent?.Invoke(new System.Drawing.Rectangle((int)_cachMargin.Left, (int)_cachMargin.Top, (int)Math.Max(0, (this.Parent as FrameworkElement).ActualWidth - _cachMargin.Left - _cachMargin.Right), (int)Math.Max(0, (this.Parent as FrameworkElement).ActualHeight - _cachMargin.Top - _cachMargin.Bottom)));


            }

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the left button is held, the stored type and the cursor are frozen, so a drag
            // keeps the handle it began on even if the pointer leaves it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            var p = e.GetPosition(this);
            // Round handles are added after the strips, so where they overlap the handle is the
            // visual that gets hit; anything else, including the interior, leaves None.
            var v = VisualTreeHelper.HitTest(this, p)?.VisualHit;
            _sizeChangeType = SizeChangeType.None;
            if (v is HitTestPanel)
            {
                _sizeChangeType = (v as HitTestPanel).ChangeType;
            }
            SetCurrsor();
        }
        /// <summary>
        /// Opposite corners share a diagonal cursor; None and any type not listed, such as the
        /// rotate types, fall to the move cursor.
        /// </summary>
        private void SetCurrsor()
        {
            switch (_sizeChangeType)
            {
                case SizeChangeType.Left:
                case SizeChangeType.Right:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case SizeChangeType.Top:
                case SizeChangeType.Bottom:
                    this.Cursor = Cursors.SizeNS;
                    break;
                case SizeChangeType.TopLeft:
                case SizeChangeType.BottomRight:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case SizeChangeType.TopRight:
                case SizeChangeType.BottomLeft:
                    this.Cursor = Cursors.SizeNESW;
                    break;
                default:
                    this.Cursor = Cursors.SizeAll;
                    break;
            }
        }
        /// <summary>
        /// Strips are added first and round handles last, so the handles draw over the strips at
        /// the corners and edge midpoints.
        /// </summary>
        private void InitZoom()
        {
            _hitListPanel = new Dictionary<SizeChangeType, HitTestPanel>();
            CreateDragHitTestPanel(SizeChangeType.Left);
            CreateDragHitTestPanel(SizeChangeType.Top);
            CreateDragHitTestPanel(SizeChangeType.Right);
            CreateDragHitTestPanel(SizeChangeType.Bottom);
            CreateZoomHitTestPanel(SizeChangeType.TopLeft);
            CreateZoomHitTestPanel(SizeChangeType.TopRight);
            CreateZoomHitTestPanel(SizeChangeType.BottomLeft);
            CreateZoomHitTestPanel(SizeChangeType.BottomRight);



            // These reuse the edge types, so the midpoint handle yields the same SizeChangeType as
            // the strip under it.
            CreateZoomHitTestPanel(SizeChangeType.Left);
            CreateZoomHitTestPanel(SizeChangeType.Top);
            CreateZoomHitTestPanel(SizeChangeType.Right);
            CreateZoomHitTestPanel(SizeChangeType.Bottom);
        }

        /// <summary>
        /// HitTestPanel sets its alignment from the type; for edge types the other axis stays
        /// Stretch, and with a fixed 16x16 size that centres the handle along the edge.
        /// </summary>
        private void CreateZoomHitTestPanel(SizeChangeType changeType)
        {
            HitTestPanel border = new HitTestPanel(changeType);
            border.Background = Brushes.White;
            // The brush is read once, when Loaded runs; later BorderBrush changes do not reach
            // existing handles.
            border.BorderBrush = this.BorderBrush;
            border.BorderThickness = new Thickness(2);
            border.Width = _zoomHitTestPanelWidth;
            border.Height = _zoomHitTestPanelWidth;
            border.CornerRadius = new CornerRadius(_zoomHitTestPanelWidth / 2);
            // -16/2 + 1 = -7 on every side, so the handle overhangs the edge with its centre 1
            // unit inside it.
            border.Margin = new Thickness(-_zoomHitTestPanelWidth / 2 +1);
            _operatoinPanel.Children.Add(border);
        }
        /// <summary>
        /// Only one dimension is fixed, so the strip stretches along its whole edge; corner types
        /// reach the default branch and get no fixed size. InitZoom passes only edge types.
        /// </summary>
        private void CreateDragHitTestPanel(SizeChangeType changeType)
        {
            HitTestPanel border = new HitTestPanel(changeType);
            border.Background = this.BorderBrush;
            switch (changeType)
            {
                case SizeChangeType.Left:
                case SizeChangeType.Right:
                    border.Width = _zoomBorderThickness;
                    break;
                case SizeChangeType.Top:
                case SizeChangeType.Bottom:
                    border.Height = _zoomBorderThickness;
                    break;
                default:
                    break;
            }
            _operatoinPanel.Children.Add(border);
        }


        /// <summary>
        /// Carries left, top, width and height in the parent's coordinates as integers.
        /// </summary>
        public delegate void PositionChangedHandle(System.Drawing.Rectangle rect);

        public event PositionChangedHandle PositionChangedEvent;

        /// <summary>
        /// Returns the point that stays fixed while the current handle is dragged, translated into
        /// _parent's coordinates. For a 200x100 border and TopRight the local point is (0,100), the
        /// bottom-left corner. None and unlisted types keep the default (0,0), the top-left corner.
        /// </summary>
        public Point GetRelativeStartP()
        {
            Point point = new Point();
            switch (_sizeChangeType)
            {
                case SizeChangeType.Left:
                case SizeChangeType.Top:
                case SizeChangeType.TopLeft:
                    point = new Point(this.ActualWidth, this.ActualHeight);
                    break;
                case SizeChangeType.TopRight:
                    point = new Point(0, this.ActualHeight);
                    break;
                case SizeChangeType.Right:
                case SizeChangeType.Bottom:
                case SizeChangeType.BottomRight:
                    point = new Point(0, 0);
                    break;
                case SizeChangeType.BottomLeft:
                    point = new Point(this.ActualWidth, 0);
                    break;
                default:
                    break;
            }
            return this.TranslatePoint(point, _parent);
        }
    }

  
    /// <summary>
    /// Element that a hit test maps to a SizeChangeType; it places itself inside its parent
    /// according to that type.
    /// </summary>
    public class HitTestPanel : Border
    {
        public SizeChangeType ChangeType { get; private set; }
        public HitTestPanel(SizeChangeType changeType)
        {
            ChangeType = changeType;
            // Rotate corners share the alignment of the matching resize corner; edge types set one
            // axis only, leaving the other at Stretch.
            switch (changeType)
            {
                case SizeChangeType.TopLeft:
                case SizeChangeType.TopLeftRotate:
                    this.VerticalAlignment = VerticalAlignment.Top;
                    this.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case SizeChangeType.TopRight:
                case SizeChangeType.TopRightRotete:
                    this.VerticalAlignment = VerticalAlignment.Top;
                    this.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case SizeChangeType.BottomLeft:
                case SizeChangeType.BottomLeftRotate:
                    this.VerticalAlignment = VerticalAlignment.Bottom;
                    this.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case SizeChangeType.BottomRight:
                case SizeChangeType.BottomRightRotate:
                    this.VerticalAlignment = VerticalAlignment.Bottom;
                    this.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case SizeChangeType.Left:
                    this.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case SizeChangeType.Right:
                    this.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case SizeChangeType.Top:
                    this.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case SizeChangeType.Bottom:
                    this.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                default:
                    break;
            }
        
        }
        /// <summary>
        /// Changes only the reported type; the constructor's alignment is not recomputed, so the
        /// panel stays where it is.
        /// </summary>
        public void UpdateChangeType(SizeChangeType sizeChangeType) {
             ChangeType = sizeChangeType;
        }



    }

}
