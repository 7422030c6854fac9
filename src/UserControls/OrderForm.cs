/*
 * A user control that creates a YAML deserializer and serializer, runs designer setup, and then
 * deserializes an empty string into a YamlDocument while discarding the result.
 */
using System.Windows.Forms;
using YamlDotNet.RepresentationModel;
using YamlDotNet.Serialization;

namespace QuaviRio.UserControls
{
    public partial class OrderForm : UserControl
    {
        private Deserializer deserializer;
        private YamlDotNet.Serialization.Serializer serializer;

        public OrderForm()
        {
            deserializer = new Deserializer();
            serializer = new YamlDotNet.Serialization.Serializer();
            InitializeComponent();
            deserializer.Deserialize<YamlDocument>(string.Empty);
        }
    }
}
