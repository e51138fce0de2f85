/*
 * Tracks the progress, status and messages of one migration runner, identified by its runner key.
 * Workers raise counters through Interlocked calls, and the getters read them the same way. Status
 * changes are stored, raise StatusChanged and are logged. Each message is logged and also kept
 * with a timestamp in a collector that the constructor creates once from the factory. Analysis has
 * its own flag and counter, and SetAnalyzingStarted resets that counter before a new pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration.Status
{
	public class MigrationStatus : IMigrationStatus, IMigrationStatusTracker, IMigrationAnalyzingStatusTracker, IMigrationStatusWriter, IMigrationAnalyzingStatusWriter
	{
		public event EventHandler StatusChanged;

		public ulong AnalyzedCount
		{
			get
			{
				// The counter is stored as a long so Interlocked can work on it, and it is cast
				// back to ulong for callers.
				return (ulong)Interlocked.Read(ref analyzedCount);
			}
		}

		public ulong FailedUnitCount
		{
			get
			{
				return (ulong)Interlocked.Read(ref failedUnitCount);
			}
		}

		public bool IsAnalyzingInProgress
		{
			get
			{
				return isAnalyzingInProgress;
			}
		}

		public IReadOnlyList<string> Messages
		{
			get
			{
				return MessagesCollector.Messages;
			}
		}

		public ulong ProcessedUnitCount
		{
			get
			{
				return (ulong)Interlocked.Read(ref processedUnitCount);
			}
		}

		public string RunnerKey { get; }

		public MigrationRunnerStatus Status { get; private set; }

		public string StatusExplanation { get; private set; }

		public ulong TotalToProcessUnitCount { get; private set; }

		public ulong TotalUnitCount { get; private set; }

		private Sitecore.ExpressMigration.Core.Diagnostics.IExceptionFormatter ExceptionFormatter { get; }

		private IMigrationMessagesCollector MessagesCollector { get; }


		public MigrationStatus(string runnerKey, IMigrationMessagesCollectorFactory messagesCollectorFactory, Sitecore.ExpressMigration.Core.Diagnostics.IExceptionFormatter exceptionFormatter, Sitecore.ExpressMigration.Core.Diagnostics.ILogger logger)
		{
			Assert.ArgumentNotNullOrEmpty(runnerKey, "runnerKey");
			Assert.ArgumentNotNull(messagesCollectorFactory, "messagesCollectorFactory");
			Assert.ArgumentNotNull(exceptionFormatter, "exceptionFormatter");
			Assert.ArgumentNotNull(logger, "logger");
			this.RunnerKey = runnerKey;
			this.ExceptionFormatter = exceptionFormatter;
			this.MessagesCollector = messagesCollectorFactory.Create();
			this.logger = logger;

			// Every instance starts as Queued. This already raises StatusChanged and writes a log
			// line, but no handler can be attached before the constructor returns.
			SetStatus(MigrationRunnerStatus.Queued);
		}

		public void AddMessage(string message)
		{
			Assert.ArgumentNotNullOrEmpty(message, "message");
			logger.Info(string.Format("Migration runner message({0}):{1}{2}", RunnerKey, Environment.NewLine, message));
			DoAddMessage(message);
		}

		public void IncreaseAnalyzedCount(uint value)
		{
			Interlocked.Add(ref analyzedCount, value);
		}

		public void IncreaseFailedUnitCount(uint value, Exception exception)
		{
			// A failed unit also counts as processed, so ProcessedUnitCount includes failures. For
			// example, a value of 3 adds 3 to both counters.
			Interlocked.Add(ref failedUnitCount, value);
			Interlocked.Add(ref processedUnitCount, value);
			// With a null exception only the counters change, and nothing is logged or collected.
			if (exception != null)
			{
				logger.Error(string.Format("Migration runner error. Runner:{0}", RunnerKey), exception);
				DoAddMessage(ExceptionFormatter.ToShortReport(exception));
			}
		}

		public void IncreaseProcessedUnitCount(uint value)
		{
			Interlocked.Add(ref processedUnitCount, value);
		}

		public void SetAnalyzingFinished()
		{
			isAnalyzingInProgress = false;
		}

		public void SetAnalyzingStarted()
		{
			// Clearing the counter first makes each analysis pass count from zero.
			analyzedCount = 0L;
			isAnalyzingInProgress = true;
		}

		public void SetDisabled()
		{
			SetStatus(MigrationRunnerStatus.Disabled);
		}

		public void SetSkipped(string explanation)
		{
			Assert.ArgumentNotNullOrEmpty(explanation, "explanation");
			// The explanation is stored before the status change, so StatusChanged handlers can
			// already read it.
			StatusExplanation = explanation;
			SetStatus(MigrationRunnerStatus.Skipped);
			AddMessage(explanation);
		}

		public void SetStatus(MigrationRunnerStatus status)
		{
			Status = status;
			// Handlers run before the log line is written.
			TriggerStatusChanged();
			logger.Info(string.Format("Migration runner status was updated. Runner:{0}; Status:{1}", RunnerKey, status));
		}

		public void SetTotalToProcessUnitCount(ulong value)
		{
			TotalToProcessUnitCount = value;
			logger.Info(string.Format("Migration runner total to process count has been updated. Runner:{0}; Total to process count:{1}", RunnerKey, value));
		}

		public void SetTotalUnitCount(ulong value)
		{
			TotalUnitCount = value;
			logger.Info(string.Format("Migration runner total unit count has been updated. Runner:{0}; Total count:{1}", RunnerKey, value));
		}

		private void DoAddMessage(string message)
		{
			DateTime now = DateTime.Now;
			// The message is prefixed with the local time in the current culture's long time
			// pattern, for example "[14:05:09] text".
			MessagesCollector.Add(string.Format("[{0:T}] {1}", now, message));
		}

		private void TriggerStatusChanged()
		{
			// The null-conditional call skips raising the event when no handler is attached.
			this.StatusChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The counters are long rather than ulong because Interlocked.Add and Interlocked.Read
		/// take long.
		/// </summary>
		private long analyzedCount;

		private long failedUnitCount;

		private bool isAnalyzingInProgress;

		private long processedUnitCount;

		private readonly Sitecore.ExpressMigration.Core.Diagnostics.ILogger logger;
	}
}
