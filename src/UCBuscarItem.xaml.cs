/*
 * Lets the user pick an item inside a window supplied by the caller. The grid is filled from a
 * list the caller gives or from ItemLogicaNegocio, each key released in the filter box queries
 * items by name again, and the grid selection is remembered. Double-clicking a row or pressing
 * Aplicar closes the window and keeps that selection, while Cancelar closes it with a flag set.
 * After the window closes, the caller reads the result through ObtenerItemSeleccionado.
 */
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCBuscarItem.xaml
    /// </summary>
    public partial class UCBuscarItem : UserControl
    {
        DatosSesion datosSesion;
        List<Item> listaItems;
        Item item;
        Window window;
        /// <summary>
        /// Set by Cancelar and cleared by Aplicar or a double-click; while set,
        /// ObtenerItemSeleccionado returns null whatever was selected.
        /// </summary>
        bool canceloOperacion;
        public UCBuscarItem(DatosSesion datosSesion, Window window)
        {
            InitializeComponent();
            listaItems = new List<Item>();
            Keyboard.Focus(txtFiltrar);
            this.datosSesion = datosSesion;
            this.window = window;
            this.canceloOperacion = false;
            txtFiltrar.Focus();
        }

        /// <summary>
        /// Shows a list the caller already has and puts its search text in the filter box; setting
        /// Text raises no KeyUp, so no new query runs until the user types.
        /// </summary>
        public void CargarDatos(List<Item> listaItem, string buscar)
        {
            try
            {
                txtFiltrar.Text = buscar;
                this.listaItems = listaItem;
                dgItems.ItemsSource = listaItems;
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }


        public void CargarDataGrid()
        {
            try
            {
                ItemLogicaNegocio repositorioNegocio = new ItemLogicaNegocio();

                this.listaItems = repositorioNegocio.ConsultarConDetalle(
                    new Item()
                    {
                        Nombre = null
                    });


                dgItems.ItemsSource = listaItems;
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// The stored item is also cleared on cancel, so any later call returns null as well.
        /// </summary>
        public Item ObtenerItemSeleccionado()
        {
            if (this.canceloOperacion)
            {
                this.item = null;
            }

            return this.item;
        }

        /// <summary>
        /// Runs a new query on every key release, including arrows and Enter, and replaces the
        /// grid's source with the result.
        /// </summary>
        private void txtFiltrar_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                ItemLogicaNegocio repositorioNegocio = new ItemLogicaNegocio();

                this.listaItems = repositorioNegocio.ConsultarConDetalle(
                    new Item()
                    {
                        Nombre = txtFiltrar.Text
                    });


                dgItems.ItemsSource = listaItems;
                dgItems.Items.Refresh();
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.canceloOperacion = true;
            this.window.Close();
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.item = (Item)dgItems.SelectedItem;

                this.canceloOperacion = false;
                this.window.Close();
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);

            }
        }

        private void btnAplicar_Click(object sender, RoutedEventArgs e)
        {
            this.canceloOperacion = false;
            this.window.Close();
        }

        /// <summary>
        /// Keeps the current row in item so Aplicar can return it without reading the grid; a null
        /// selection stores null.
        /// </summary>
        private void dgItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                this.item = (Item)dgItems.SelectedItem;

            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtFiltrar);
        }
    }
}
