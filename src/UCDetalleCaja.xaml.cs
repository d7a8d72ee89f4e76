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
        private DatosSesion datosSesion;
        private Caja caja;

        /// <summary>
        /// Binds the control to itself and registers it as the session's current control; the
        /// parameterless constructor skips both and only fills the terminal list.
        /// </summary>
        public UCDetalleCaja(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            CargarComboTermina();

        }

        public UCDetalleCaja()
        {
            InitializeComponent();
            CargarComboTermina();
        }

        /// <summary>
        /// Lists only terminals whose Estado is true; the combo shows Nombre and yields IdTerminal
        /// as SelectedValue. Load failures go to ManejoExcepciones, leaving the list empty.
        /// </summary>
        protected void CargarComboTermina()
        {
            try
            {
                TerminalLogicaNegocio terminalLN = new TerminalLogicaNegocio();
                Terminal terminal = new Terminal();
                terminal.Estado = true;

                cbTerminal.ItemsSource = terminalLN.Consultar(terminal);
                cbTerminal.DisplayMemberPath = "Nombre";
                cbTerminal.SelectedValuePath = "IdTerminal";
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
    }
}
