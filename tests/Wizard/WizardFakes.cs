/*
 * Minimal collaborators for building a wizard in tests: an interaction that accepts every
 * confirmation and turns error popups into exceptions, a finalizer that counts its calls, a logger
 * that discards everything, and a translations reader over a given dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  /// <summary>
  /// What a wizard is built with besides its steps, for configurations the tests build. Steps
  /// themselves can't be made under Mono: IWizardStepBasic.View is a WPF type.
  /// </summary>
  public static class WizardFakes
  {
    public class Interaction : IUserInteraction
    {
      /// <summary>
      /// Every confirmation is answered true, never false or null.
      /// </summary>
      public bool? Confirm(string title, string message) => true;

      /// <summary>
      /// Throwing here makes any error the wizard would show the user fail the test, carrying the
      /// popup's message.
      /// </summary>
      public void ShowErrorPopup(string title, string message, bool userCanDisableWizard) => throw new InvalidOperationException(message);
    }

    public class Finalizer : IWizardFinalizer
    {
      public int Finalizations { get; private set; }

      public Task FinalizeAsync()
      {
        // Each call adds one. WizardStartTests reads this count through the singleton Finalizer
        // that the configuration provides.
        this.Finalizations++;
        return Task.FromResult(0);
      }
    }

    public class Logger : ILogger
    {
      public string LogFilePath => null;

      public void Debug(string message) { }

      public void Error(string message) { }

      public void Error(string message, Exception exception) { }

      public void Info(string message) { }

      public void Warn(string message) { }

      public void Warn(string message, Exception exception) { }
    }

    public class Translations : ITranslationsReader
    {
      private readonly IDictionary<string, string> translations;

      public Translations(IDictionary<string, string> translations)
      {
        this.translations = translations;
      }

      /// <summary>
      /// Returns the same dictionary it was given, so later changes to that dictionary show
      /// through.
      /// </summary>
      public IDictionary<string, string> GetTranslations() => this.translations;
    }
  }
}
