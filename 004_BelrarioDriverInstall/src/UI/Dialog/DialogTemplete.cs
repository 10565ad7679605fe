using System.Drawing;
using System.Windows.Forms;

namespace Belrario.DriverInstall.UI.Dialog
{
    /// <summary>
    /// The frame of the program's dialogs: a title line over the dialog's own controls.
    /// </summary>
    public class DialogTemplete : Form
    {
        public enum FormStyle
        {
            Default,
            DN
        }

        private Label _title = new Label();

        public DialogTemplete()
        {
            _title.Location = new Point(16, 20);
            _title.AutoSize = true;
            _title.Font = new Font(Font.FontFamily, 12, FontStyle.Bold);
            Controls.Add(_title);
        }

        public FormStyle ProductStyle { get; set; }

        public string Title
        {
            get { return _title.Text; }
            set { _title.Text = value; Text = value; }
        }

        /// <summary>
        /// Whether the user may close the dialog from its title bar.
        /// </summary>
        public bool CanClose
        {
            get { return ControlBox; }
            set { ControlBox = value; }
        }
    }
}
