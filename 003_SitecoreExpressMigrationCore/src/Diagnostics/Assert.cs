/*
 * Guard helpers that throw when a condition, null check or empty check fails. Argument* methods
 * raise ArgumentException, ArgumentOutOfRangeException or ArgumentNullException naming the bad
 * parameter, while IsTrue and IsNotNull* raise InvalidOperationException for broken state. Most
 * methods first check their own name and message parameters through ArgumentNotNullOrEmpty or
 * ArgumentNotNull, so an empty name or message fails before the real check. Overloads that take a
 * formatter call it only on failure, so building the message costs nothing when the check passes.
 * The Debug* methods are marked Conditional("DEBUG"), so calls to them, arguments included, are
 * dropped from callers compiled without that symbol.
 */
using System;
using System.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
  public static class Assert
  {
    [DebuggerStepThrough]
    public static void ArgumentCondition(bool argumentCondition, string argumentName, string message)
    {
      // Both guards run before the condition is tested, so a null or empty name or message throws
      // ArgumentNullException even when the condition holds.
      ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
      ArgumentNotNullOrEmpty(message, nameof(message));

      if (!argumentCondition)
      {
        throw new ArgumentException(message, argumentName);
      }
    }

    [DebuggerStepThrough]
    public static void ArgumentCondition<T>(bool argumentCondition, string argumentName, Func<T, string> messageFormatter, T messageArg)
    {
      ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
      ArgumentNotNull(messageFormatter, nameof(messageFormatter));

      if (!argumentCondition)
      {
        // The formatter runs only on this path; for example, formatter x => "bad id " + x with
        // messageArg 5 gives the message "bad id 5".
        throw new ArgumentException(messageFormatter(messageArg), argumentName);
      }
    }

    [DebuggerStepThrough]
    public static void ArgumentInRange<TArg, TMsgArg>(bool argumentCondition, TArg value, string argumentName, Func<TMsgArg, string> messageFormatter, TMsgArg messageArg)
    {
      ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
      ArgumentNotNull(messageFormatter, nameof(messageFormatter));

      if (!argumentCondition)
      {
        // value becomes the exception's ActualValue and is reported next to the formatted message.
        throw new ArgumentOutOfRangeException(argumentName, value, messageFormatter(messageArg));
      }
    }

    [DebuggerStepThrough]
    public static void ArgumentInRange<TArg>(bool argumentCondition, TArg value, string argumentName, string message)
    {
      ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));
      ArgumentNotNullOrEmpty(message, nameof(message));

      if (!argumentCondition)
      {
        throw new ArgumentOutOfRangeException(argumentName, value, message);
      }
    }

    [DebuggerStepThrough]
    public static void ArgumentNotNull(object argumentValue, string argumentName)
    {
      // ArgumentNotNullOrEmpty never calls back into this method, so the two guards checking each
      // other cannot recurse.
      ArgumentNotNullOrEmpty(argumentName, nameof(argumentName));

      if (argumentValue == null)
      {
        throw new ArgumentNullException(argumentName);
      }
    }

    [DebuggerStepThrough]
    public static void ArgumentNotNullOrEmpty(string argumentValue, string argumentName)
    {
      // The name is checked first, so a missing name is reported against argumentName itself
      // instead of producing an exception with no parameter name.
      if (string.IsNullOrEmpty(argumentName))
      {
        throw new ArgumentNullException(nameof(argumentName));
      }

      // An empty string fails the same way as null, with ArgumentNullException and not
      // ArgumentException.
      if (string.IsNullOrEmpty(argumentValue))
      {
        throw new ArgumentNullException(argumentName);
      }
    }

    [DebuggerStepThrough]
    [Conditional("DEBUG")]
    public static void DebugIsNotNull<T>(T objectValue, string message) where T : class
    {
      // Only null is rejected here, so an empty message is accepted, unlike DebugIsTrue, which
      // requires a non-empty one.
      ArgumentNotNull(message, nameof(message));
      IsNotNull(objectValue, message);
    }

    [DebuggerStepThrough]
    [Conditional("DEBUG")]
    public static void DebugIsNotNullOrEmpty(string objectValue, string message)
    {
      ArgumentNotNull(message, nameof(message));
      IsNotNullOrEmpty(objectValue, message);
    }

    [DebuggerStepThrough]
    [Conditional("DEBUG")]
    public static void DebugIsTrue(bool assertionCondition, string message)
    {
      ArgumentNotNullOrEmpty(message, nameof(message));
      IsTrue(assertionCondition, message);
    }

    [DebuggerStepThrough]
    public static void IsNotNull<T>(T objectValue, string message) where T : class
    {
      ArgumentNotNull(message, nameof(message));

      if (objectValue == null)
      {
        throw new InvalidOperationException(message);
      }
    }

    [DebuggerStepThrough]
    public static void IsNotNull<TTarget, TContext>(TTarget objectValue, Func<TContext, string> messageFormatter, TContext context) where TTarget : class
    {
      ArgumentNotNull(messageFormatter, nameof(messageFormatter));

      if (objectValue == null)
      {
        throw new InvalidOperationException(messageFormatter(context));
      }
    }

    [DebuggerStepThrough]
    public static void IsNotNullOrEmpty(string stringValue, string message)
    {
      ArgumentNotNullOrEmpty(message, nameof(message));

      if (string.IsNullOrEmpty(stringValue))
      {
        throw new InvalidOperationException(message);
      }
    }

    [DebuggerStepThrough]
    public static void IsNotNullOrEmpty<T>(string stringValue, Func<T, string> messageFormatter, T context)
    {
      ArgumentNotNull(messageFormatter, nameof(messageFormatter));

      if (string.IsNullOrEmpty(stringValue))
      {
        throw new InvalidOperationException(messageFormatter(context));
      }
    }

    [DebuggerStepThrough]
    public static void IsTrue(bool assertionCondition, string message)
    {
      ArgumentNotNullOrEmpty(message, nameof(message));

      if (!assertionCondition)
      {
        throw new InvalidOperationException(message);
      }
    }

    [DebuggerStepThrough]
    public static void IsTrue<T>(bool assertionCondition) where T : Exception, new()
    {
      if (!assertionCondition)
      {
        // T is built with its parameterless constructor, so the thrown exception carries only that
        // type's default message.
        throw new T();
      }
    }

    [DebuggerStepThrough]
    public static void IsTrue<T>(bool assertionCondition, Func<T, string> messageFormatter, T value)
    {
      ArgumentNotNull(messageFormatter, nameof(messageFormatter));

      if (!assertionCondition)
      {
        throw new InvalidOperationException(messageFormatter(value));
      }
    }

    [DebuggerStepThrough]
    public static void PipelineArgsMemberIsNotNull(object argumentValue, string argumentName)
    {
      // Unlike the other guards, argumentName is not checked here, and the message is fixed; the
      // name goes only into ParamName.
      if (argumentValue == null)
      {
        throw new ArgumentNullException(argumentName, "Pipeline argument property should not be null.");
      }
    }

    [DebuggerStepThrough]
    public static void PipelineArgsMemberIsNotNullOrEmpty(string argumentValue, string argumentName)
    {
      // Empty is rejected as well as null, and the failure is an InvalidOperationException with
      // the member name appended to a fixed message, not an ArgumentNullException.
      if (string.IsNullOrEmpty(argumentValue))
      {
        throw new InvalidOperationException("Pipeline argument property should not be null or empty: " + argumentName);
      }
    }
  }
}
