using System.Globalization;
using System.Windows.Forms;

namespace QuaviRio.UserControls
{
    /// <summary>
    /// A binding that writes back on every change, like the settings page's other bindings, and
    /// formats and parses with the invariant culture when asked, so a stored number reads the
    /// same in every UI language.
    /// </summary>
    public class MyBinding : Binding
    {
        public MyBinding(string propertyName, object dataSource, string dataMember, bool formattingEnabled, bool invariantCulture)
            : base(propertyName, dataSource, dataMember, formattingEnabled, DataSourceUpdateMode.OnPropertyChanged)
        {
            if (invariantCulture)
                FormatInfo = CultureInfo.InvariantCulture;
        }
    }
}
