/*
 * Lets a user pick a received XML electronic document, work out whether it is a credit note, an
 * invoice or a ticket, show its main data, and send a confirmation with a chosen action. Loading a
 * file tries the three deserializers in that order and keeps the first match in its own field,
 * with the other two left null, along with an XmlDocument copy of the text for viewing.
 * CargarInformacion fills or clears the labels from whichever object matched. Sending reads the
 * combo value, passes the loaded object to the business logic, then clears the fields and labels
 * so that the next send needs a new file.
 */
using Comun;
using Entidades;
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace BelbeFen.UC
{
    /// <summary>
    /// this class use to confirm received electronic documents
    /// </summary>
    public partial class UCConfirmarXML : UserControl
    {
        DatosSesion datosSesion;
        /// <summary>
        /// After a file load, at most one of these three holds a document. btnEnviar_Click and
        /// tbVerXML_MouseLeftButtonUp read them to decide what to send or show, and a successful
        /// send resets all three to null.
        /// </summary>
        FacturaElectronica facturaElectronica;
        TiqueteElectronico tiqueteElectronico;
        NotaCreditoElectronica notaCreditoElectronica;

        /// <summary>
        /// Holds the loaded file's full text as an XmlDocument and is read only by the XML viewer.
        /// It is replaced by an empty document whenever a deserializer fails or no type matches.
        /// </summary>
        XmlDocument parsed;
        public UCConfirmarXML(DatosSesion datosSesion)
        {
            // InitializeComponent must run first because it creates cbAccion, which
            // CargarComboAccion fills.
            InitializeComponent();
            this.datosSesion = datosSesion;
            CargarComboAccion();
        }

        /// <summary>
        /// this function use to load combobox with action options
        /// </summary>
        protected void CargarComboAccion()
        {
            // Each item is built from a value and a label. The combo shows the Descripcion
            // property and returns the Valor property as SelectedValue, which btnEnviar_Click
            // turns into a string. The order of the Add calls sets the display order.
            List<Utilitaria<string>> listaAccion = new List<Utilitaria<string>>();
            listaAccion.Add(new Utilitaria<string>("2", "Acepatado parcial"));
            listaAccion.Add(new Utilitaria<string>("1", "Aceptado"));
            listaAccion.Add(new Utilitaria<string>("3", " Rechazado"));
            cbAccion.ItemsSource = listaAccion;
            cbAccion.DisplayMemberPath = "Descripcion";
            cbAccion.SelectedValuePath = "Valor";
        }

        /// <summary>
        /// this function use to load information of the document
        /// </summary>
        private void CargarInformacion(dynamic comprobante)
        {
            // Any exception in this block is swallowed, such as a member missing on the dynamic
            // object. Labels set before the failing line keep their new text, and the rest keep
            // their old text.
            try
            {
                if (comprobante != null)
                {
                    btnEnviar.IsEnabled = true;
                    lblClave.Content = comprobante.Clave;
                    lblConsecutivo.Content = comprobante.NumeroConsecutivo;
                    lblEmisor.Content = comprobante.Emisor.NombreComercial;
                    lblReceptor.Content = comprobante.Receptor.NombreComercial;
                    lblFecha.Content = comprobante.FechaEmision;
                    // Takes the two characters at zero-based positions 4 and 5 of the sale
                    // condition's text. For the text "abcd01" that gives "01" and the label reads
                    // Contado, while any other pair reads Crédito. Text shorter than six
                    // characters makes Substring throw, and the empty catch absorbs it.
                    string codigo = comprobante.CondicionVenta.ToString().Substring(4, 2);
                    if (codigo == "01")
                        lblCodicionVenta.Content = "Contado";
                    else
                        lblCodicionVenta.Content = "Crédito";
                    // Amounts are shown as the currency code, a space, then the amount.
                    lblTotal.Content = comprobante.CodigoMoneda + " " + comprobante.ResumenFactura.TotalComprobante;
                    lblImpuesto.Content = comprobante.CodigoMoneda + " " + comprobante.ResumenFactura.TotalImpuesto;
                }
                else
                {
                    // This branch also clears the file path label, which the filled branch leaves
                    // as the caller set it. It does not change btnEnviar.
                    lblXML.Content = "";
                    lblClave.Content = "";
                    lblConsecutivo.Content = "";
                    lblEmisor.Content = "";
                    lblReceptor.Content = "";
                    lblFecha.Content = "";
                    lblCodicionVenta.Content = "";
                    lblTotal.Content = "";
                    lblImpuesto.Content = "";
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// this function use to upload xml file
        /// </summary>
        private void btnCargarArchivo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "XML files (*.xml) | *.xml;";
                if (dlg.ShowDialog() == true)
                {
                    lblXML.Content = dlg.FileName;
                    // The file is read once into a string, so each deserializer can get a new
                    // reader over the same text.
                    string filecontent = File.ReadAllText(dlg.FileName);
                    StringReader sReader = new StringReader(filecontent);
                    // The new file replaces the document loaded before, so none of the three
                    // fields keeps an earlier one.
                    facturaElectronica = null;
                    tiqueteElectronico = null;
                    // CargarXMLNotaCredito sets its field on both success and failure, so that
                    // field needs no separate reset above.
                    CargarXMLNotaCredito(sReader);
                    if (notaCreditoElectronica != null)
                    {
                        CargarInformacion(notaCreditoElectronica);
                    }
                    else
                    {
                        // A new reader is needed because the failed attempt has already read from
                        // the previous one.
                        sReader = new StringReader(filecontent);
                        CargarXMLFactura(sReader);
                        if (facturaElectronica != null)
                        {
                            CargarInformacion(facturaElectronica);
                        }
                        else
                        {
                            sReader = new StringReader(filecontent);
                            CargarXMLTiqueteElectronico(sReader);
                            if (tiqueteElectronico != null)
                            {
                                CargarInformacion(tiqueteElectronico);
                            }
                            else
                            {
                                // When no type matches, the viewer copy is emptied and send is
                                // disabled. This undoes the IsEnabled = true that each loader sets
                                // before it tries.
                                parsed = new XmlDocument();
                                btnEnviar.IsEnabled = false;
                                System.Windows.MessageBox.Show("Documento no valido, favor seleccionar una factura valida para confirmar.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                        }
                    }
                    // Reached only after a match. If LoadXml throws, the handler reports it but
                    // the matched field stays set, so a send is still possible.
                    parsed = new XmlDocument();
                    parsed.LoadXml(filecontent);
                }
            }
            catch (Exception ex)
            {
                // Errors from reading or parsing the file go to the shared handler instead of
                // reaching WPF.
                ManejoExcepciones.ManejoExcepcion(ex);
            }

        }

        /// <summary>
        /// this function use to upload invoice Xml file
        /// </summary>
        private void CargarXMLFactura(StringReader sReader)
        {
            // All three loaders follow the same pattern. Send is enabled before deserializing. On
            // failure the field becomes null and parsed becomes an empty document, and
            // btnCargarArchivo_Click then tries the next type.
            XmlSerializer serializer = new XmlSerializer(typeof(FacturaElectronica));
            try
            {
                btnEnviar.IsEnabled = true;
                facturaElectronica = (FacturaElectronica)serializer.Deserialize(sReader);
            }
            catch (Exception)
            {
                facturaElectronica = null;
                parsed = new XmlDocument();
            }
        }

        /// <summary>
        /// this function use to upload credit note Xml file 
        /// </summary>
        private void CargarXMLNotaCredito(StringReader sReader)
        {
            // Tried first by btnCargarArchivo_Click, so a file that fits this type is never tried
            // as an invoice or ticket.
            XmlSerializer serializer = new XmlSerializer(typeof(NotaCreditoElectronica));
            try
            {
                btnEnviar.IsEnabled = true;
                notaCreditoElectronica = (NotaCreditoElectronica)serializer.Deserialize(sReader);
            }
            catch (Exception )
            {
                notaCreditoElectronica = null;
                parsed = new XmlDocument();
            }
        }

        /// <summary>
        /// this function use to upload electronic tiket
        /// </summary>
        private void CargarXMLTiqueteElectronico(StringReader sReader)
        {
            // Tried last; if it also fails, btnCargarArchivo_Click disables send and shows the
            // invalid-document message.
            XmlSerializer serializer = new XmlSerializer(typeof(TiqueteElectronico));
            try
            {
                btnEnviar.IsEnabled = true;
                tiqueteElectronico = (TiqueteElectronico)serializer.Deserialize(sReader);
            }
            catch (Exception)
            {
                tiqueteElectronico = null;
                parsed = new XmlDocument();
            }
        }

        /// <summary>
        /// this function use to convert XML file
        /// </summary>
        public dynamic ConvertXml(List<Type> listaTipos, StringReader archivoXml)
        {
            // Tries each type in list order and returns the first object that deserializes. It
            // returns null when the list is empty or no type fits. Each type reads the text from
            // the start, since a failed attempt has already read from the reader.
            dynamic retorno = null;
            // The whole reader is read here, so the caller's reader is at its end afterwards.
            string texto = archivoXml.ReadToEnd();
            foreach (var tipo in listaTipos)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(tipo);
                    retorno = serializer.Deserialize(new StringReader(texto));
                    break;
                }
                catch
                {
                    retorno = null;
                    continue;
                }
            }
            return retorno;
        }

        /// <summary>
        /// this function use to send the confirmation of the document
        /// </summary>
        private void btnEnviar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The checks run in this order: an action is chosen, a document is loaded, and
                // there is an internet connection. Each failure shows a message and returns before
                // anything is sent.
                if (cbAccion.SelectedItem == null)
                {
                    System.Windows.MessageBox.Show("Tiene que seleccionar la acción.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (facturaElectronica == null && notaCreditoElectronica == null && tiqueteElectronico == null)
                {
                    System.Windows.MessageBox.Show("Tiene que un archivo valido.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (!Utilidades.HayConeccionInternet())
                {
                    System.Windows.MessageBox.Show("En este momento no hay conexión a internet, para confirmar un comprobante es necesario la conexión a internet, favor intentar cuando la conexión se restablezca.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // After a load only one field is normally set. The checks still go invoice, then
                // credit note, then ticket, so the first non-null field is the one sent. Appending
                // "" turns the selected value into a string.
                if (facturaElectronica != null)
                {
                    var comprobanteElectronicoLogicaNegocio = new ComprobanteElectronicoLogicaNegocio();
                    comprobanteElectronicoLogicaNegocio.HaciendaCRI_EnviarComprobanteElectronicoReceptor(facturaElectronica, cbAccion.SelectedValue + "", 1);
                }
                else if (notaCreditoElectronica!= null)
                {
                    var comprobanteElectronicoLogicaNegocio = new ComprobanteElectronicoLogicaNegocio();
                    comprobanteElectronicoLogicaNegocio.HaciendaCRI_EnviarComprobanteElectronicoReceptor(notaCreditoElectronica, cbAccion.SelectedValue + "", 1);
                }
                else if (tiqueteElectronico != null)
                {
                    var comprobanteElectronicoLogicaNegocio = new ComprobanteElectronicoLogicaNegocio();
                    comprobanteElectronicoLogicaNegocio.HaciendaCRI_EnviarComprobanteElectronicoReceptor(tiqueteElectronico, cbAccion.SelectedValue + "", 1);
                }
                // Shown after the call returns. If the call throws, the handler runs and the
                // fields stay set, so the same document can be sent again.
                System.Windows.MessageBox.Show("El comprobante se ha registrado con exito.", "Mensaje de información", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // The three fields are reset, so the document just sent is not sent again.
                facturaElectronica = null;
                notaCreditoElectronica = null;
                tiqueteElectronico = null;
                // Clears the action and the labels. btnEnviar stays enabled, but the null check
                // above blocks a send until a new file is loaded.
                cbAccion.SelectedItem = null;
                CargarInformacion(null);
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// this function use to show the XML file 
        /// </summary>
        private void tbVerXML_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Only a loaded invoice opens the viewer; with a credit note or ticket loaded,
                // clicking does nothing.
                if (facturaElectronica != null)
                {
                    System.Windows.Window wdocumento = new System.Windows.Window();
                    ScrollViewer scrollViewer = new ScrollViewer();
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    StackPanel st = new StackPanel();
                    st.HorizontalAlignment = HorizontalAlignment.Left;
                    st.VerticalAlignment = VerticalAlignment.Top;
                    // The viewer control is given parsed, the XmlDocument built from the file
                    // text, not the deserialized object.
                    UCMostrarDocumento uc = new UCMostrarDocumento();
                    uc.SetXml(parsed);
                    st.Children.Add(uc);
                    scrollViewer.Content = st;
                    wdocumento.Height = 555;
                    wdocumento.Width = 585;
                    wdocumento.Content = scrollViewer;
                    wdocumento.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    wdocumento.Title = "XML del comprobante";
                    // ShowDialog blocks until the viewer window is closed.
                    wdocumento.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
