/*
 * Hosts one visual child and shows a horizontally scrolled window onto it. MeasureOverride lets
 * the child size itself at unlimited width, reports that full width to NameWidthReceiver, and asks
 * for no more than the available width. Setting HorizontallScrollOffset caches the value and
 * triggers a new arrange. ArrangeOverride then shifts the child left by that offset, and
 * GetLayoutClip cuts away everything outside the control's slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
  public class SelectionTreeScrollableWrapperControl : ContentControl
  {
    public static readonly DependencyProperty NameWidthReceiverProperty =
      DependencyProperty.Register(nameof(NameWidthReceiver), typeof(ISelectionTreeNameWidthReceiver),
        typeof(SelectionTreeScrollableWrapperControl));

    public static readonly DependencyProperty HorizontallScrollOffsetProperty =
      DependencyProperty.Register(nameof(HorizontallScrollOffset), typeof(double),
        typeof(SelectionTreeScrollableWrapperControl),
        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnHorizontalOffsetChanged));

    public double HorizontallScrollOffset
    {
      get => this.GetValueSafe<double>(HorizontallScrollOffsetProperty);
      set => SetValue(HorizontallScrollOffsetProperty, value);
    }

    public ISelectionTreeNameWidthReceiver NameWidthReceiver
    {
      get => (ISelectionTreeNameWidthReceiver) GetValue(NameWidthReceiverProperty);
      set => SetValue(NameWidthReceiverProperty, value);
    }

    protected double HorizontalOffsetInternal { get; set; }

    static SelectionTreeScrollableWrapperControl()
    {
      // The wrapper itself is not a focus stop.
      FocusableProperty.OverrideMetadata(typeof(SelectionTreeScrollableWrapperControl),
        new FrameworkPropertyMetadata(false));
    }

    protected static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = (SelectionTreeScrollableWrapperControl) d;
      // Cached in a plain property for arrangement; AffectsArrange on the dependency property
      // already schedules the new arrange pass.
      control.HorizontalOffsetInternal = (double) e.NewValue;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
      var childrenCount = VisualChildrenCount;

      if (childrenCount > 0)
      {
        var child = (UIElement) GetVisualChild(0);
        if (child != null)
        {
          // Limit width to not exceed available width
          var nameWidth = Math.Min(child.DesiredSize.Width, DesiredSize.Width) + HorizontalOffsetInternal;

          // Build base for arrangement replacing width by determined width
          var arrangementBase = new Rect(-HorizontalOffsetInternal, 0, nameWidth, arrangeBounds.Height);

          // Example: the child wants 300, the control was measured at 200, and the offset is 50.
          // The child gets x = -50 and width 250, so its columns 50 to 250 fill the visible 0 to
          // 200.
          child.Arrange(arrangementBase);
        }
      }

      // The control takes the full bounds it is offered, whatever the child's size.
      return arrangeBounds;
    }

    protected override Geometry GetLayoutClip(Size layoutSlotSize)
    {
      // Clipping to the layout slot hides the part of the child shifted to negative x or past the
      // right edge.
      return new RectangleGeometry(new Rect(layoutSlotSize));
    }

    protected override Size MeasureOverride(Size constraint)
    {
      var childrenCount = VisualChildrenCount;

      if (childrenCount > 0)
      {
        var child = (UIElement) GetVisualChild(0);
        if (child != null)
        {
          // Measure child in infinity as wide as it would take
          var pseudoConstraint = new Size(double.PositiveInfinity, constraint.Height);

          child.Measure(pseudoConstraint);

          // Limit own view to not exceed parent constraint
          var childDesiredSize = child.DesiredSize;

          // The receiver gets the child's unclamped width, before it is limited to the constraint.
          NameWidthReceiver?.NotifyAboutNameWidth(childDesiredSize.Width);

          var finalWidth = Math.Min(constraint.Width, childDesiredSize.Width);

          return new Size(finalWidth, childDesiredSize.Height);
        }
      }

      // Without a visual child, the control takes no space.
      return new Size(0, 0);
    }
  }
}
