// Stands in for the MMC 3.0 managed API (Microsoft.ManagementConsole.Advanced): the console's
// dialog service. Dialogs show modally unless ConsoleHost.ShowDialogHandler answers them.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
    public class Console
    {
        internal View CurrentView;

        internal Console() { }

        public DialogResult ShowDialog(Form form) => ConsoleHost.ShowDialogHandler?.Invoke(form) ?? form.ShowDialog();

        public DialogResult ShowDialog(MessageBoxParameters parameters) => ConsoleHost.ShowDialogHandler?.Invoke(parameters)
            ?? MessageBox.Show(parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
    }

    public class MessageBoxParameters
    {
        public string Caption { get; set; }
        public string Text { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxIcon Icon { get; set; }
    }
}
