/*
 * Lets a user open and close a cash register (caja) at a terminal. Construction fills the terminal
 * combo with the terminals that TerminalLogicaNegocio.Consultar returns for a filter with Estado
 * set to true. Opening builds a Caja from the selected IdTerminal, the parsed opening amount, the
 * observations and the session user's Login, and passes it to CajaLogicaNegocio.AbrirCaja. It then
 * shows the caja's IdCaja in txtNumero, and closing reads that number back. Errors, including
 * parse failures, go to ManejoExcepciones.ManejoExcepcion instead of propagating.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCDetalleCaja.xaml
    /// </summary>
    public partial class UCDetalleCaja : UserControl
    {
        /// <summary>
        /// Set only by the session constructor; both click handlers read UsuarioSistema.Login from
        /// it.
        /// </summary>
        private DatosSesion datosSesion;
        /// <summary>
        /// Last caja built by btnAbrirCaja_Click; its IdCaja is read once AbrirCaja has returned.
        /// </summary>
        private Caja caja;

        public UCDetalleCaja(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            CargarComboTermina();

        }

        /// <summary>
        /// Leaves datosSesion unset and only loads the terminal combo.
        /// </summary>
        public UCDetalleCaja()
        {
            InitializeComponent();
            CargarComboTermina();
        }

        protected void CargarComboTermina()
        {
            try
            {
                TerminalLogicaNegocio terminalLN = new TerminalLogicaNegocio();
                Terminal terminal = new Terminal();
                // Only Estado is set, so it is the sole criterion handed to Consultar.
                terminal.Estado = true;

                cbTerminal.ItemsSource = terminalLN.Consultar(terminal);
                cbTerminal.DisplayMemberPath = "Nombre";
                // SelectedValue becomes the terminal's IdTerminal, which btnAbrirCaja_Click casts
                // to int?; it is null when nothing is selected.
                cbTerminal.SelectedValuePath = "IdTerminal";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Abre una caja del usuario en la terminal escogida, con el monto (txtMontoApertura) y las
        /// observaciones (txtObservaciones); su número queda en txtNumero.
        /// </summary>
        private void btnAbrirCaja_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // decimal.Parse uses the current culture; empty or non-numeric text throws
                // FormatException, which is handled below, and AbrirCaja is never called.
                caja = new Caja { IdTerminal = (int?)cbTerminal.SelectedValue, MontoApertura = decimal.Parse(txtMontoApertura.Text),
                    Observaciones = txtObservaciones.Text, Login = datosSesion.UsuarioSistema.Login };
                new CajaLogicaNegocio().AbrirCaja(caja);
                txtNumero.Text = caja.IdCaja.ToString();
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Cierra la caja cuyo número está en txtNumero; solo el usuario que la abrió la puede cerrar.
        /// </summary>
        private void btnCerrarCaja_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only IdCaja is filled in; if txtNumero is empty or not a whole number, int.Parse
                // throws before CerrarCaja is reached.
                new CajaLogicaNegocio().CerrarCaja(new Caja { IdCaja = int.Parse(txtNumero.Text) }, datosSesion.UsuarioSistema.Login);
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
