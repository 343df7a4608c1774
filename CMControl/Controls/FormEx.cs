/*
 * Form whose constructor applies the designer's fixed, centered, taskbar-hidden dialog settings.
 */
using System.Windows.Forms;

namespace CMControl.Controls
{
    public partial class FormEx : Form
    {
        public FormEx()
        {
            InitializeComponent();
        }
    }
}
