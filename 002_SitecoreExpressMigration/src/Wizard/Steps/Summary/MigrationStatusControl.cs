/*
 * Defines a templated WPF content control that shows a migration outcome, and the UI Automation
 * peer for it. The control stores the header brush, header text, post-step text flag and icon
 * source as dependency properties for its template to bind to. Its look comes from the default
 * style keyed to its own type. The peer exposes the template's header and footer text blocks, a
 * TextBlock content and the icon image as child peers, so automation clients can reach them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Sitecore.ExpressMigration.Common.Automation;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
  /// <summary>
  /// Part names the template is expected to supply. The automation peer looks up these same names
  /// and skips any that are missing.
  /// </summary>
  [TemplatePart(Name = "PART_HeaderText", Type = typeof(TextBlock))]
  [TemplatePart(Name = "PART_FooterText", Type = typeof(TextBlock))]
  [TemplatePart(Name = "PART_StatusIcon", Type = typeof(Image))]
  public class MigrationStatusControl : ContentControl
  {
    public static readonly DependencyProperty HeaderForegroundBrushProperty;
    public static readonly DependencyProperty HeaderMessageProperty;
    public static readonly DependencyProperty ShowPostStepTextProperty;
    public static readonly DependencyProperty StatusIconSourceProperty;

    public Brush HeaderForegroundBrush
    {
      get { return (Brush) GetValue(HeaderForegroundBrushProperty); }
      set { SetValue(HeaderForegroundBrushProperty, value); }
    }

    public string HeaderMessage
    {
      get { return (string) GetValue(HeaderMessageProperty); }
      set { SetValue(HeaderMessageProperty, value); }
    }

    public bool ShowPostStepText
    {
      get { return this.GetValueSafe<bool>(ShowPostStepTextProperty); }
      set { SetValue(ShowPostStepTextProperty, value); }
    }
    public ImageSource StatusIconSource
    {
      get { return (ImageSource) GetValue(StatusIconSourceProperty); }
      set { SetValue(StatusIconSourceProperty, value); }
    }

    /// <summary>
    /// Registers the four properties with null or false defaults. It also points DefaultStyleKey at
    /// this type, so the theme style for MigrationStatusControl supplies the template.
    /// </summary>
    static MigrationStatusControl()
    {
      HeaderForegroundBrushProperty = DependencyProperty.Register(nameof(HeaderForegroundBrush), typeof(Brush), typeof(MigrationStatusControl), new PropertyMetadata(default(Brush)));
      HeaderMessageProperty = DependencyProperty.Register(nameof(HeaderMessage), typeof(string), typeof(MigrationStatusControl), new PropertyMetadata(null));
      ShowPostStepTextProperty = DependencyProperty.Register(nameof(ShowPostStepText), typeof(bool), typeof(MigrationStatusControl), new PropertyMetadata(false));
      StatusIconSourceProperty = DependencyProperty.Register(nameof(StatusIconSource), typeof(ImageSource), typeof(MigrationStatusControl), new PropertyMetadata(null));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(MigrationStatusControl), new FrameworkPropertyMetadata(typeof(MigrationStatusControl)));
    }


    /// <summary>
    /// Returns the custom peer so automation sees the template parts as children instead of the
    /// default tree.
    /// </summary>
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new MigrationStatusControlAutomationPeer(this);
    }
  }

  public class MigrationStatusControlAutomationPeer : FrameworkElementAutomationPeer
  {
    public MigrationStatusControlAutomationPeer(MigrationStatusControl owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.Custom;
    }

    /// <summary>
    /// Builds children in a fixed order: header, content, footer, icon. It returns null when no
    /// template is applied or when none of the parts is found. For example, a template with only
    /// PART_StatusIcon and non-TextBlock content yields a list with one image peer.
    /// </summary>
    protected override List<AutomationPeer> GetChildrenCore()
    {
      // The cast to ContentControl is enough, because only Template and Content are used.
      var statusControl = (ContentControl) Owner;
      var template = statusControl.Template;
      if (template == null)
      {
        return null;
      }

      var headerText = template.FindName("PART_HeaderText", statusControl) as TextBlock;
      // Content counts only when it is itself a TextBlock; any other content is left out of the
      // children.
      var contentText = statusControl.Content as TextBlock;
      var footerText = template.FindName("PART_FooterText", statusControl) as TextBlock;
      var icon = template.FindName("PART_StatusIcon", statusControl) as Image;

      var result = new List<AutomationPeer>();

      if (headerText != null)
      {
        result.Add(new TemplateVisibleTextBlockAutomationPeer(headerText));
      }

      if (contentText != null)
      {
        result.Add(new TemplateVisibleTextBlockAutomationPeer(contentText));
      }

      if (footerText != null)
      {
        result.Add(new TemplateVisibleTextBlockAutomationPeer(footerText));
      }

      if (icon != null)
      {
        result.Add(new SourceReportingImageAutomationPeer(icon));
      }

      return result.Any() ? result : null;
    }

    /// <summary>
    /// Fixed name reported to automation clients as the control's class.
    /// </summary>
    protected override string GetClassNameCore()
    {
      return "MigrationStatusControl";
    }
  }
}
