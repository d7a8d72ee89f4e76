/*
 * Shows warehouse inventory in a grid, fills a combo with active warehouses, and opens an
 * inventory report in a modal window. The grid is reloaded from the business layer when the user
 * presses Enter in either filter box. The constructor registers this control in the session and as
 * its own binding context, then loads the combo and an unfiltered grid. Every load replaces the
 * grid's items source with a fresh list, and any exception goes to the shared exception handler
 * instead of propagating.
 */
using BelbeFen.Clases;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


namespace BelbeFen.UC
{
    /// <summary>
    /// Lógica de interacción para UCInventarioPorBodega.xaml
    /// </summary>
    public partial class UCInventarioPorBodega : UserControl
    {
        DatosSesion datosSesion;
        List<BodegaInventario> listaBodegaInventario;
        public UCInventarioPorBodega(DatosSesion datosSesion)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            // Stores this instance in the session's ControlAcual property, where other code
            // holding the same session object can reach it.
            this.datosSesion.ControlAcual = this;
            this.DataContext = this;
            CargarComboBodega();
            CargarDataGrid(null, null);
        }

        protected void CargarDataGrid(string codigo, string nombre)
        {
            try
            {
                BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();
                // A null argument means no filter on that field, and the key handlers pass at most
                // one of code or name. The "top(200)" string is passed to the business layer
                // unchanged.
                listaBodegaInventario = bodegaInventarioLogicaNegocio.ObtenerTodosConDetalle("top(200)", codigo, nombre);
                dgIntarioBodega.ItemsSource = listaBodegaInventario;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        protected void CargarComboBodega()
        {
            try
            {
                BodegaLogicaNegocio bodegaLogicaNegocio = new BodegaLogicaNegocio();
                // Only warehouses with Estado set to true are requested. The combo shows each
                // one's Nombre, gives its IdBodega as the selected value, and starts on the first
                // entry.
                cnBodega.ItemsSource = bodegaLogicaNegocio.Consultar(new Bodega() { Estado = true });
                cnBodega.DisplayMemberPath = "Nombre";
                cnBodega.SelectedValuePath = "IdBodega";
                cnBodega.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void txtFiltrarCodigo_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Enter triggers a reload. The filters are exclusive: a code search clears
                // the name box, and an empty box reloads everything.
                if (e.Key == Key.Return)
                {
                    if (!string.IsNullOrEmpty(txtFiltrarCodigo.Text))
                    {
                        txtFiltrarNombre.Text = "";
                        CargarDataGrid(txtFiltrarCodigo.Text, null);
                    }
                    else
                    {
                        CargarDataGrid(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }


        }

        private void txtFiltrarNombre_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // This mirrors the code filter: a name search clears the code box, so the two
                    // filters never combine.
                    if (!string.IsNullOrEmpty(txtFiltrarNombre.Text))
                    {
                        txtFiltrarCodigo.Text = "";
                        CargarDataGrid(null, txtFiltrarNombre.Text);
                    }
                    else
                    {
                        CargarDataGrid(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void btnGenerarReporte_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window window = new Window();
                Reportes.UC_RptInventario reporteInventario = new Reportes.UC_RptInventario();

                ScrollViewer scrollViewer = new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
                StackPanel stackPanel = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                stackPanel.Children.Add(reporteInventario);

                scrollViewer.Content = stackPanel;
                window.Height = 700;
                window.Width = 870;
                window.Content = scrollViewer;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.WindowStyle = WindowStyle.ToolWindow;
                // ShowDialog blocks until the report window is closed. The scroll viewer lets the
                // report scroll sideways when it is wider than the fixed 870 by 700 window.
                window.ShowDialog();

            }
            catch (Exception ex)
            {
                ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        
        

    }
}
