/*
 * Settings panel that shows numbered parameters from the data layer in its controls and writes
 * each change back as soon as the user makes it. The constructor registers the control in the
 * shared session and loads every stored parameter into text boxes and yes/no option pairs by ID.
 * Each Checked or LostFocus handler then builds a Parametro with a fixed ID and value and passes
 * it to GuardarParametro. GuardarParametro updates the row if it exists or inserts it otherwise.
 * There is no batch save, so cancelling only closes the host window.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using LogicaNegocios;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCParametros.xaml
    /// </summary>
    public partial class UCParametros : UserControl
    {
        /// <summary>
        /// Shared session state; the constructor stores this control in it as the current control.
        /// </summary>
        private DatosSesion datosSesion;
        private List<Usuario> listaUsuario;
        private Usuario usuario;
        private bool modificoDatos;
        private bool tomarEncuentaCambios;
        /// <summary>
        /// Host window passed in by the caller, closed by the cancel button.
        /// </summary>
        private Window window;

        public UCParametros(DatosSesion datosSesion, Window window)
        {
            // Must run first, because it creates the named controls that the load step below
            // fills.
            InitializeComponent();
            this.datosSesion = datosSesion;
            // Marks this panel as the session's current control before any data is loaded.
            this.datosSesion.ControlAcual = this;
            // Makes bindings in the XAML resolve against this instance.
            this.DataContext = this;
            this.window = window;
            CargarInformacionParametros();
        }

        /// <summary>
        /// Reads all stored parameters and routes each one to its control by ID. Unknown IDs are
        /// skipped, and when an ID repeats, a text field keeps the last value read.
        /// </summary>
        protected void CargarInformacionParametros()
        {
            // A single try wraps the whole loop, so an exception on any row ends loading and the
            // parameters after it stay unloaded.
            try
            {
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                List<Parametro> lista = parametroLogicaNegocio.ObtenerTodos();
                foreach (Parametro parametro in lista)
                {
                    // Reading .Value on an ID that has no value throws, and the catch below
                    // handles it.
                    switch (parametro.IdParametro.Value)
                    {
                        case 2:
                            this.txtNombreImpresora.Text = parametro.Valor;
                            break;

                        case 1:
                            this.txtNumeroLocal.Text = parametro.Valor;
                            break;

                        case 3:
                            // Toggle parameters compare against the exact string "1". A value of
                            // "1" checks the yes control, while "0", null, empty or any other text
                            // such as "true" checks the no control; every toggle case below uses
                            // the same rule.
                            if (parametro.Valor == "1")
                            {
                                this.cbEnviaFacturaSI.IsChecked = true;
                            }
                            else
                            {
                                this.cbEnviaFacturaNo.IsChecked = true;
                            }
                            break;

                        case 4:
                            if (parametro.Valor == "1")
                            {
                                this.cbCortaTiqueteSI.IsChecked = true;
                            }
                            else
                            {
                                this.cbCortaTiqueteNo.IsChecked = true;
                            }
                            break;

                        case 5:
                            this.txtCantidadSaltos.Text = parametro.Valor;
                            break;

                        case 6:
                            this.txtResolucionHacienda.Text = parametro.Valor;
                            break;

                        case 7:
                            this.txtMensajeFinalTiquete.Text = parametro.Valor;
                            break;

                        case 8:
                            if (parametro.Valor == "1")
                            {
                                this.cbImprimeTiqueteSI.IsChecked = true;
                            }
                            else
                            {
                                this.cbImprimeTiqueteNo.IsChecked = true;
                            }
                            break;

                        case 9:
                            if (parametro.Valor == "1")
                            {
                                this.cbSeparaMismoItemSI.IsChecked = true;
                            }
                            else
                            {
                                this.cbSeparaMismoItemNo.IsChecked = true;
                            }
                            break;

                        case 10:
                            if (parametro.Valor == "1")
                            {
                                this.cbMostrarTotalIVISI.IsChecked = true;
                            }
                            else
                            {
                                this.cbMostrarTotalIVINO.IsChecked = true;
                            }
                            break;

                        case 11:
                            if (parametro.Valor == "1")
                            {
                                // Same rule as the other toggles: "1" selects cbImpresora58, and
                                // anything else selects cbImpresora76.
                                this.cbImpresora58.IsChecked = true;
                            }
                            else
                            {
                                this.cbImpresora76.IsChecked = true;
                            }
                            break;

                        case 12:
                            if (parametro.Valor == "1")
                            {
                                this.cbHostoCorreoMIRILIX.IsChecked = true;
                            }
                            else
                            {
                                this.cbHostoCorreoDRATATIA.IsChecked = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures go to the shared handler and are not rethrown, so the panel still opens
                // with whatever was loaded before the error.
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Persists one parameter as an upsert. It checks existence first, then either updates only
        /// the Valor column of the row with that ID or inserts the whole object.
        /// </summary>
        private void GuardarParametro(Parametro parametro)
        {
            try
            {
                ParametroLogicaNegocio pNegocio = new ParametroLogicaNegocio();
                UtilidadesLogicaNegocios util = new UtilidadesLogicaNegocios();
                if (pNegocio.Existe(parametro))
                {
                    // The update clause is built as SQL text, so single quotes are doubled and a
                    // null value becomes an empty string. For example, ID 6 with value a'b gives
                    // the fragments Valor= 'a''b' and IdParametro = 6.
                    util.ActualizarCampo("Parametro", "Valor= '" + (parametro.Valor ?? "").Replace("'", "''") + "'", "IdParametro = " + parametro.IdParametro);
                }
                else
                {
                    // The insert path passes the object unchanged, so a null Valor is not turned
                    // into an empty string here.
                    pNegocio.Insertar(parametro);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported but swallowed, so the calling handler cannot tell a failed
                // save from a successful one.
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Each yes/no handler pair writes "1" or "0" under one fixed ID, the same strings the load
        /// step reads back. A save runs every time the control becomes checked.
        /// </summary>
        private void cbEnviaFacturaSI_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 3;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        private void cbEnviaFacturaNo_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 3;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }

        /// <summary>
        /// Saves only text that parses as a 32-bit integer.
        /// </summary>
        private void txtNumeroLocal_LostFocus(object sender, RoutedEventArgs e)
        {
            int numero;

            // Default parsing accepts surrounding spaces and a leading sign, so " 07" is saved as
            // "7" while the box still shows " 07". Empty text, letters, or a value above
            // 2147483647 fail.
            bool result = Int32.TryParse(this.txtNumeroLocal.Text, out numero);
            if (result)
            {
                Parametro parametro = new Parametro();
                parametro.IdParametro = 1;
                parametro.Valor = numero.ToString();
                this.GuardarParametro(parametro);
            }
            else
            {
                // On invalid input nothing is saved and the text stays as typed, so the stored
                // value and the box can differ until a valid entry is made.
                MessageBox.Show("Valor no valido.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void cbCortaTiqueteSI_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 4;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        private void cbCortaTiqueteNo_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 4;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }

        /// <summary>
        /// Uses the same parse-and-save rule as txtNumeroLocal, under ID 5.
        /// </summary>
        private void txtCantidadSaltos_LostFocus(object sender, RoutedEventArgs e)
        {
            int numero;

            bool result = Int32.TryParse(this.txtCantidadSaltos.Text, out numero);
            if (result)
            {
                Parametro parametro = new Parametro();
                parametro.IdParametro = 5;
                parametro.Valor = numero.ToString();
                this.GuardarParametro(parametro);
            }
            else
            {
                MessageBox.Show("Valor no valido.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Free-text fields are saved verbatim, including empty text, on every focus loss, even
        /// when unchanged.
        /// </summary>
        private void txtNombreImpresora_LostFocus(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 2;
            parametro.Valor = this.txtNombreImpresora.Text;
            this.GuardarParametro(parametro);
        }

        /// <summary>
        /// Edits are already saved by the individual handlers, so closing here does not undo them.
        /// </summary>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.window.Close();
        }

        /// <summary>
        /// Saved verbatim under ID 6, the same way as txtNombreImpresora.
        /// </summary>
        private void txtResolucionHacienda_LostFocus(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 6;
            parametro.Valor = this.txtResolucionHacienda.Text;
            this.GuardarParametro(parametro);
        }

        /// <summary>
        /// Saved verbatim under ID 7; the load step puts this value back into the same box.
        /// </summary>
        private void txtMensajeFinalTiquete_LostFocus(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 7;
            parametro.Valor = this.txtMensajeFinalTiquete.Text;
            this.GuardarParametro(parametro);
        }

        private void cbImprimeTiqueteSI_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 8;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        private void cbImprimeTiqueteNo_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 8;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }

        private void cbSeparaMismoItemSI_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 9;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        private void cbSeparaMismoItemNo_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 9;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }

        private void cbMostrarTotalIVISI_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 10;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        private void cbMostrarTotalIVINO_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 10;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }

        /// <summary>
        /// ID 11 pairs cbImpresora58 ("1") with cbImpresora76 ("0"), matching the load rule.
        /// </summary>
        private void cbImpresora58_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 11;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        private void cbImpresora76_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 11;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }

        private void cbHostoCorreoMIRILIX_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 12;
            parametro.Valor = "1";
            this.GuardarParametro(parametro);
        }

        /// <summary>
        /// Writes "0" for ID 12, the value the load step maps back to this option.
        /// </summary>
        private void cbHostoCorreoDRATATIA_Checked(object sender, RoutedEventArgs e)
        {
            Parametro parametro = new Parametro();
            parametro.IdParametro = 12;
            parametro.Valor = "0";
            this.GuardarParametro(parametro);
        }
    }
}
