using System.Windows.Forms;

namespace FenviVio
{
    /// <summary>
    /// Asks for a value in the units the control shows; the name entry dialog with no length limit.
    /// </summary>
    public class ValueEntryForm : NameEntryForm
    {
        internal TextBox tbxValue { get { return textBox; } }

        public ValueEntryForm() : base(32767)
        {
        }
    }
}
