using System.Windows.Controls;
using System.Xml;

namespace BelbeFen.UC.Control
{
    /// <summary>
    /// Muestra un documento XML como arbol.
    /// </summary>
    public class Viewer : TreeView
    {
        private XmlDocument documento;

        /// <summary>Documento que se muestra.</summary>
        public XmlDocument xmlDocument
        {
            get { return documento; }
            set
            {
                documento = value;
                Items.Clear();
                if (value != null && value.DocumentElement != null)
                    Items.Add(Nodo(value.DocumentElement));
            }
        }

        //Un elemento con sus atributos y sus hijos; el texto va junto al nombre
        private static TreeViewItem Nodo(XmlNode nodo)
        {
            TreeViewItem item = new TreeViewItem { Header = nodo.Name, IsExpanded = true };
            foreach (XmlAttribute atributo in nodo.Attributes)
                item.Items.Add(new TreeViewItem { Header = atributo.Name + " = " + atributo.Value });
            foreach (XmlNode hijo in nodo.ChildNodes)
            {
                if (hijo.NodeType == XmlNodeType.Element)
                    item.Items.Add(Nodo(hijo));
                else if (hijo.NodeType == XmlNodeType.Text || hijo.NodeType == XmlNodeType.CDATA)
                    item.Header = nodo.Name + ": " + hijo.Value;
            }
            return item;
        }
    }
}
