using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Utilities.UI.Adorners
{
    /// <summary>Adorner that shows one element (such as a ListSortDecorator) over the adorned element.</summary>
    public class UIElementAdorner : Adorner
    {
        private readonly UIElement _child;

        public UIElementAdorner(UIElement adornedElement, UIElement child) : base(adornedElement)
        {
            _child = child;
            AddVisualChild(child);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
