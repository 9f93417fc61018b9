/*
 * Runs the update on a background worker and shows its progress: the worker starts once the form
 * is first shown, reports status texts and percentages, and on completion the form records success
 * or failure in DialogResult and closes itself. All updating happens in Updater inside DoWork; the
 * form only relays progress and results on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    public partial class UpdateForm : Form
    {
        public UpdateForm()
        {
            InitializeComponent();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!DesignMode)
            {
                BringToFront();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!DesignMode)
            {
                BringToFront();

                Version version = Program.GetVersion();
                string text = String.Format("Version {0}.{1}", version.Major, version.Minor);
                lblVersion.Text = text;

                // A mode not listed keeps the title set in the designer.
                switch (CommandLine.Instance.UpdateModus)
                {
                    case UpdateModus.Client:
                    case UpdateModus.Server:
                        Text = "V6-Update wird durchgeführt ...";
                        break;

                    case UpdateModus.ListLabel:
                        Text = "LL-Update wird durchgeführt ...";
                        break;

                    case UpdateModus.Elster:
                        Text = "Elster-Update wird durchgeführt ...";
                        break;

                    case UpdateModus.CwService:
                        Text = "cwService wird installiert ...";
                        break;

                    case UpdateModus.VsRedistributables:
                        Text = "Die 'Visual-Studio Redistributables 2017' werden heruntergeladen ..";
                        break;
                }

                bwUpdate.RunWorkerAsync();
            }
        }

        private void bwUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            DefaultBackgroundContext bw = new DefaultBackgroundContext(sender as BackgroundWorker);
            Updater updater = new Updater();
            // An exception from Update is not caught here; BackgroundWorker passes it to
            // RunWorkerCompleted as e.Error.
            updater.Update(bw);
            e.Result = "Update erfolgreich.";
        }

        private void bwUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // -10 clears bar and status text; other values of 0 or below leave the bar as it is
            // and only update the text. Values above 100 would make ProgressBar throw, as its
            // maximum stays at the default 100.
            if (e.ProgressPercentage == -10)
            {
                progressBar.Value = 0;
                lblInfo.ResetText();
                return;
            }

            int value = e.ProgressPercentage;
            if (value > 0)
            {
                progressBar.Value = value;
            }

            string text = e.UserState as string;
            if (text != null)
            {
                lblInfo.Text = text;
            }
        }

        private void bwUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Program.ProcessException(e.Error);
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // <history>17.11.2010 Bestätigung auf 100% setzen</history>
                progressBar.Value = 100;

                string resultText = e.Result as string;
                if (resultText != null)
                {
                    lblInfo.Text = resultText;
				    Trace.WriteLine(resultText);
			    }

                DialogResult = DialogResult.OK;
            }
            // Needed because the form runs under Application.Run rather than ShowDialog, where
            // setting DialogResult alone would not close it.
            Close();
        }
    }
}
