/*
 * Hosts two independent invoice-detail controls, one per tab, both built with the same session
 * data, and sends the payment and common-item actions to whichever tab is selected. Both controls
 * are created once in the constructor and kept for the life of this control, so switching tabs
 * keeps each invoice's state.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCFacturaDetalleTab.xaml
    /// </summary>
    public partial class UCFacturaDetalleTab : UserControl
    {
        DatosSesion datosSesion;        
        UCDetalleFactura ucDetalleFactura1 ;
        UCDetalleFactura ucDetalleFactura2;

        TabItem tabItemActivo;
        public UCFacturaDetalleTab(DatosSesion datosSesion)
        {
            // InitializeComponent must run first because it creates the tab control and the
            // containers that the two loaders add into.
            InitializeComponent();
            this.datosSesion = datosSesion;
            CargarDatosTab1();
            CargarDatosTab2();
            tabItemActivo = tiFactura1;
            tabControl.SelectedIndex = 0;
        }


        private void CargarDatosTab1()
        {
            ucDetalleFactura1 = new UCDetalleFactura(datosSesion);          
            ucDetalleFactura1.Margin = new Thickness() { Left = 0, Top = 10 };
            contenerdorFactura1.Children.Add(ucDetalleFactura1);
        }


        private void CargarDatosTab2()
        {
            ucDetalleFactura2 = new UCDetalleFactura(datosSesion);         
            ucDetalleFactura2.Margin = new Thickness() { Left = 0, Top = 10 };
            contenedorFactura2.Children.Add( ucDetalleFactura2 );
        }

        public void Pagar()
        {
                // Only indexes 0 and 1 are handled; any other selection, including -1 for none,
                // makes the call do nothing.
                if (tabControl.SelectedIndex == 0)              
                {                    
                    ucDetalleFactura1.Pagar();
                }
                else if (tabControl.SelectedIndex == 1)
                {
                    ucDetalleFactura2.Pagar();
                }
        }


        public void MostrarItemComun()
        {
            // Uses the same routing as Pagar, by tab index rather than by tab item.
            if (tabControl.SelectedIndex == 0)
            {
                ucDetalleFactura1.MostrarItemComun();
            }
            else if (tabControl.SelectedIndex == 1)
            {
                ucDetalleFactura2.MostrarItemComun();
            }
        }        
    }
}
