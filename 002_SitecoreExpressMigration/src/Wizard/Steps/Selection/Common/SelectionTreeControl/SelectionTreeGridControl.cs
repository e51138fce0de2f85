/*
 * A WPF items control that is its own horizontal scroll provider for a name column, through
 * IScrollInfo. The scroll extent is the widest child name width reported to NotifyAboutNameWidth,
 * and the viewport is the ActualWidth of a header border, bound once the control has loaded. Every
 * non-empty scroll command goes through SetHorizontalOffset, which clamps the value into
 * ForcedNameOffset, and that value is read back as HorizontalOffset. When the header width or the
 * maximum name width changes, RefreshScrollInfo re-clamps the offset and asks the ScrollOwner to
 * re-read these values. Vertical members do nothing or return zero.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Sitecore.ExpressMigration.Common.Automation;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Automation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
  public class SelectionTreeGridControl : ItemsControl, ISelectionTreeNameWidthReceiver, IScrollInfo
  {
    #region Dependency properties

    /// <summary>
    /// Bound in OnLoaded to the header border's ActualWidth and read as ViewportWidth; until then
    /// it keeps its default of 0.
    /// </summary>
    protected static readonly DependencyProperty CurrentItemNameColumnWidthProperty =
      DependencyProperty.Register("CurrentItemNameColumnWidth", typeof(double), typeof(SelectionTreeGridControl),
        new PropertyMetadata(0.0, OnCurrentItemNameColumnWidthChanged));

    /// <summary>
    /// Holds the current horizontal scroll position, which is what HorizontalOffset returns.
    /// </summary>
    public static readonly DependencyProperty ForcedNameOffsetProperty =
      DependencyProperty.Register(nameof(ForcedNameOffset), typeof(double), typeof(SelectionTreeGridControl),
        new PropertyMetadata(0.0));

    public static readonly DependencyProperty ItemPathColumnTitleProperty =
      DependencyProperty.Register(nameof(ItemPathColumnTitle), typeof(string), typeof(SelectionTreeGridControl),
        new PropertyMetadata(null));

    public static readonly DependencyProperty ItemSelectionColumnTitleProperty =
      DependencyProperty.Register(nameof(ItemSelectionColumnTitle), typeof(string), typeof(SelectionTreeGridControl),
        new PropertyMetadata(null));

    #endregion Dependency properties

    #region Constructors

    public SelectionTreeGridControl()
    {
      Loaded += OnLoaded;
    }

    #endregion Constructors

    #region Properties

    public bool CanHorizontallyScroll
    {
      get
      {
        return true;
      }
      set
      {
        // The getter is fixed at true, so the only value a caller may set is true.
        Assert.IsTrue(value, "Horizontal scrolling should be active.");
      }
    }

    public bool CanVerticallyScroll
    {
      get
      {
        return false;
      }
      set
      {
        Assert.IsTrue(!value, "Vertical scrolling is not supported by control.");
      }
    }


    public double ExtentHeight
    {
      get
      {
        return 0.0;
      }
    }

    /// <summary>
    /// The scrollable range is ExtentWidth minus ViewportWidth, so the widest reported name decides
    /// how far the column can scroll.
    /// </summary>
    public double ExtentWidth
    {
      get
      {
        return MaxChildNameWidth;
      }
    }

    public double ForcedNameOffset
    {
      get
      {
        return this.GetValueSafe<double>(ForcedNameOffsetProperty);
      }
      set
      {
        SetValue(ForcedNameOffsetProperty, value);
      }
    }

    public double HorizontalOffset
    {
      get
      {
        return ForcedNameOffset;
      }
    }

    public string ItemPathColumnTitle
    {
      get
      {
        return (string)GetValue(ItemPathColumnTitleProperty);
      }
      set
      {
        SetValue(ItemPathColumnTitleProperty, value);
      }
    }

    public string ItemSelectionColumnTitle
    {
      get
      {
        return (string)GetValue(ItemSelectionColumnTitleProperty);
      }
      set
      {
        SetValue(ItemSelectionColumnTitleProperty, value);
      }
    }

    public ScrollViewer ScrollOwner { get; set; }

    public double VerticalOffset
    {
      get
      {
        return 0.0;
      }
    }

    public double ViewportHeight
    {
      get
      {
        return 0.0;
      }
    }

    public double ViewportWidth
    {
      get
      {
        return this.GetValueSafe<double>(CurrentItemNameColumnWidthProperty);
      }
    }

    /// <summary>
    /// Only grows through NotifyAboutNameWidth and drops back to 0 when a tree collapses.
    /// </summary>
    protected double MaxChildNameWidth { get; set; }

    #endregion Properties

    #region Fields

    /// <summary>
    /// One wheel notch moves 48, which is three line steps of 16.
    /// </summary>
    protected readonly double MouseWheelDelta = 48.0;

    protected readonly double ScrollLineDelta = 16.0;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Fires when the bound header width changes, so a resized column re-clamps the offset against
    /// the new viewport.
    /// </summary>
    protected static void OnCurrentItemNameColumnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((SelectionTreeGridControl)d).RefreshScrollInfo();
    }

    public void LineDown()
    {
    }

    public void LineLeft()
    {
      SetHorizontalOffset(HorizontalOffset - ScrollLineDelta);
    }

    public void LineRight()
    {
      SetHorizontalOffset(HorizontalOffset + ScrollLineDelta);
    }

    public void LineUp()
    {
    }

    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
      return rectangle;
    }

    /// <summary>
    /// Vertical scrolling is not supported, so the vertical wheel moves the column sideways: down
    /// scrolls right and up scrolls left.
    /// </summary>
    public void MouseWheelDown()
    {
      SetHorizontalOffset(HorizontalOffset + MouseWheelDelta);
      DoInvalidateScrollInfo();
    }

    public void MouseWheelLeft()
    {
      SetHorizontalOffset(HorizontalOffset - MouseWheelDelta);
      ScrollOwner?.InvalidateScrollInfo();
    }

    public void MouseWheelRight()
    {
      SetHorizontalOffset(HorizontalOffset + MouseWheelDelta);
      DoInvalidateScrollInfo();
    }

    public void MouseWheelUp()
    {
      SetHorizontalOffset(HorizontalOffset - MouseWheelDelta);
      DoInvalidateScrollInfo();
    }

    /// <summary>
    /// Tree structure calls notification when child item
    /// name width is greater than passed one.
    /// Tree control should notify about this value to not
    /// let fields names overlap column.
    /// </summary>
    public void NotifyAboutNameWidth(double width)
    {
      // Widths that are equal to or smaller than the current maximum are ignored. For example,
      // with a maximum of 120, a report of 150 sets it to 150 and refreshes, and a later report of
      // 130 changes nothing.
      if ((width - MaxChildNameWidth) > Double.Epsilon)
      {
        MaxChildNameWidth = width;
        RefreshScrollInfo();
      }
    }

    /// <summary>
    /// We should update max. children names width
    /// when parent tree is collapsed and expanded for calculation
    /// width limit update when root item is collapsed and children stays
    /// expanded
    /// </summary>
    public void NotifyTreeExpandCollapse(bool isCollapse)
    {
      // Expanding keeps the current maximum. Collapsing resets it to 0 and invalidates measure, so
      // the maximum is rebuilt only from widths reported after that.
      if (!isCollapse)
      {
        return;
      }
      MaxChildNameWidth = 0.0;
      InvalidateMeasure();
    }

    public void PageDown()
    {
    }

    public void PageLeft()
    {
      // A page step is one viewport width.
      SetHorizontalOffset(HorizontalOffset - ViewportWidth);
    }

    public void PageRight()
    {
      SetHorizontalOffset(HorizontalOffset + ViewportWidth);
    }

    public void PageUp()
    {
    }

    public void SetHorizontalOffset(double offset)
    {
      double viewportWidth = ViewportWidth;
      double extentWidth = ExtentWidth;
      // For example, an extent of 300 and a viewport of 200 give a limit of 100. A request for 150
      // becomes 100, and a request for -20 becomes 0. When the extent fits in the viewport, the
      // limit is 0 and the offset is forced to 0.
      double scrollLimit = Math.Max(extentWidth - viewportWidth, 0.0);

      double calculatedOffset;
      if (Math.Abs(scrollLimit) < Double.Epsilon ||
        offset < 0.0)
      {
        calculatedOffset = 0.0;
      }
      else if (offset > scrollLimit)
      {
        calculatedOffset = scrollLimit;
      }
      else
      {
        calculatedOffset = offset;
      }

      // Writing only on a real change avoids setting the property with the value it already holds.
      if (Math.Abs(ForcedNameOffset - calculatedOffset) > Double.Epsilon)
      {
        ForcedNameOffset = calculatedOffset;
      }
    }

    public void SetVerticalOffset(double offset)
    {
    }

    protected virtual void DoInvalidateScrollInfo()
    {
      ScrollOwner?.InvalidateScrollInfo();
    }

    /// <summary>
    /// Each item that is not already a wrapper control is placed in a new wrapper control.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new SelectionTreeGridItemWrapperControl();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is SelectionTreeGridItemWrapperControl;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new SelectionTreeGridAutomationPeer(this);
    }

    protected virtual void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Finds the header border by name inside the control's visual tree, which is only reliable
      // after the control has loaded.
      var columnHeader = TreeHelper.FindChildByName<Border>(this, "PART_ItemPathColumnHeaderWrapper");
      var binding = new Binding("ActualWidth")
      {
        Source = columnHeader
      };
      SetBinding(CurrentItemNameColumnWidthProperty, binding);
    }

    protected virtual void RefreshScrollInfo()
    {
      // Re-applies the current offset so it is clamped against the new extent and viewport. For
      // example, an offset of 100 drops to 40 when the limit shrinks to 40.
      SetHorizontalOffset(HorizontalOffset);
      DoInvalidateScrollInfo();
    }

    #endregion Methods
  }
}
