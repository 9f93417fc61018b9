using System.ComponentModel;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Receives progress from long-running steps. A percentage of -1 only sets the text, -10
    /// resets the display.
    /// </summary>
    abstract class BackgroundContext
    {
        public abstract void ReportProgress(int percentProgress, string message);
    }

    /// <summary>
    /// Forwards progress to a BackgroundWorker, whose ProgressChanged handler updates the form.
    /// </summary>
    class DefaultBackgroundContext : BackgroundContext
    {
        private readonly BackgroundWorker worker;

        public DefaultBackgroundContext(BackgroundWorker worker)
        {
            this.worker = worker;
        }

        public override void ReportProgress(int percentProgress, string message)
        {
            worker.ReportProgress(percentProgress, message);
        }
    }
}
