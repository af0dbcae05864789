using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// A label of fixed size whose text wraps over several lines.
    /// </summary>
    public class LabelMultiLine : Label
    {
        public LabelMultiLine()
        {
            AutoSize = false;
        }
    }
}
