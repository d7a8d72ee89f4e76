/*
 * Shows an XML document in the vide child control, accepting either XML text or an XmlDocument
 * that is already built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCMostrarDocumento.xaml
    /// </summary>
    public partial class UCMostrarDocumento : UserControl
    {
        public UCMostrarDocumento()
        {
            InitializeComponent();
        }

        public void CargarXML(string xml)
        {
           
        }

        /// <summary>
        /// Parses the text first; malformed XML is reported through ManejoExcepciones, and the
        /// viewer keeps its previous document.
        /// </summary>
        public void SetXml(string xml)
        {
            try
            {
                XmlDocument p = new XmlDocument();
                p.LoadXml(xml);
                vide.xmlDocument = p;
            }
            catch (Exception ex) { Clases.ManejoExcepciones.ManejoExcepcion(ex); }
        }

        /// <summary>
        /// Hands the document over without parsing, and any exception raised by the viewer is
        /// swallowed silently.
        /// </summary>
        public void SetXml(XmlDocument doc)
        {
            try {
                vide.xmlDocument = doc;
            }
            catch (Exception) { }
        }
    }
}
