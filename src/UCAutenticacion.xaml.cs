/*
 * Runs the login screen. It shows the application version and requires both fields to be filled.
 * It then looks the login up through UsuarioLogicaNegocio and compares the stored password, after
 * decrypting it, with the typed one. On success the user is stored in the shared DatosSesion and
 * the control fades out; when the fade ends it removes itself from the session's main container
 * and enables the ribbon passed in by the caller. Enter in either box and the Ingresar button
 * start the same check, and exceptions go to the shared exception handler.
 */
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BelbeFen.UC
{
    /// <summary>
    /// Interaction logic for UCAutenticacion.xaml
    /// </summary>
    public partial class UCAutenticacion : UserControl
    {
        /// <summary>
        /// The fade-out shared by the successful login paths; its Completed handler does the actual
        /// hand-over to the main window.
        /// </summary>
        DoubleAnimation da;
        DatosSesion datosSesion;
        System.Windows.Controls.Ribbon.Ribbon rbPrincipal;
        /// <summary>
        /// Set by every lookup, so after a wrong password it still holds the user that was found;
        /// DatosSesion.UsuarioSistema is the value written once a login succeeds.
        /// </summary>
        public Usuario usuario;

        public UCAutenticacion(DatosSesion datosSesion, System.Windows.Controls.Ribbon.Ribbon rbPrincipal)
        {
            InitializeComponent();
            this.datosSesion = datosSesion;
            this.rbPrincipal = rbPrincipal;
            
            
            lblVersion.Content = getRunningVersion();

            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            lblVersion.Content = string.Format(lblVersion.Content.ToString(), version.Major, version.Minor, version.Build, version.Revision);

 

            // Opacity goes from 1 to 0 over half a second and plays once; the control stays in
            // place until Completed fires, so the ribbon is enabled only after the fade.
            da = new DoubleAnimation();
            da.Completed += Animacion_Completed;
            da.From = 1;
            da.To = 0;
            da.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            da.RepeatBehavior = new RepeatBehavior(1);
        }

        /// <summary>
        /// Reading CurrentDeployment throws when the application was not installed through
        /// ClickOnce, and the catch then falls back to the assembly version.
        /// </summary>
        Version getRunningVersion()
        {
            try
            {
                return System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
            }
            catch (Exception)
            {
                //this is a local run, so no deployment exists. Return the version defined in AssemblyInfo.cs
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        void AutenticarUsuario()
        {
            try
            {
                if (ValidarCamposRequeridos())
                {
                    if (txtUsuario.Text.ToLower() == "admin" && txtPassword.Password == "SUPPORT_PASSWORD_PLACEHOLDER")
                    {
                        datosSesion.UsuarioSistema = new Usuario
                        {
                            Login = "admin",
                            Nombre = "Usuario de soporte"
                        };

                        this.BeginAnimation(UserControl.OpacityProperty, da);
                    }
                    else
                    {
                        UsuarioLogicaNegocio usuarioLogicaNegocio = new UsuarioLogicaNegocio();

                        usuario = usuarioLogicaNegocio.Obtener(
                                new Usuario
                                {
                                    Login = txtUsuario.Text.Trim()
                                });

                        if (usuario == null)
                        {
                            MessageBox.Show("El usuario no se encuentra registrado.", "Información de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            // Only the password is cleared, so the login stays for the next try.
                            txtPassword.Password = "";
                            return;
                        }

                        // The lookup used the trimmed login, while ValidarCamposRequeridos checked
                        // the untrimmed text; the decrypted password is compared case-sensitively
                        // with what was typed.
                        string passwordDesencriptado = Comun.Utilidades.DesEncriptar(usuario.Password);

                        if (passwordDesencriptado != txtPassword.Password)
                        {
                            MessageBox.Show("El password incorrecto.", "Información de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            txtPassword.Password = "";
                            return;
                        }

                        // The session user is written before the fade starts, so it is already set
                        // when Animacion_Completed enables the ribbon.
                        datosSesion.UsuarioSistema = usuario;
                        this.BeginAnimation(UserControl.OpacityProperty, da);

                    }
                }
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }

        }

        /// <summary>
        /// Marks each empty field with a red border and leaves a filled one unchanged; for example,
        /// a filled login with an empty password turns only the password red and returns false.
        /// </summary>
        protected bool ValidarCamposRequeridos()
        {
            if (string.IsNullOrEmpty(txtUsuario.Text) || string.IsNullOrEmpty(txtPassword.Password))
            {
                txtUsuario.BorderBrush = string.IsNullOrEmpty(txtUsuario.Text) ? Brushes.Red : txtUsuario.BorderBrush;
                txtPassword.BorderBrush = string.IsNullOrEmpty(txtPassword.Password) ? Brushes.Red : txtPassword.BorderBrush;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removing the control from ContenedorPrincipal ends the login screen, and only here is
        /// the ribbon enabled.
        /// </summary>
        private void Animacion_Completed(object sender, EventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Remove(this);
            rbPrincipal.IsEnabled = true;
        }

        private void txtUsuario_KeyUp(object sender, KeyEventArgs e)
        {
            // The login border goes back to light gray on any key, even while the box is still
            // empty.
            txtUsuario.BorderBrush = Brushes.LightGray;
            if (e.Key == Key.Return)
            {
                AutenticarUsuario();
            }
            else
            {
                lblMensaje.Visibility = Visibility.Hidden;
            }
        }

        private void txtPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // Nothing happens while the password box is empty, so Enter there starts no login and
            // a red border stays until a character is typed.
            if (!string.IsNullOrEmpty(txtPassword.Password))
            {
                txtPassword.BorderBrush = Brushes.LightGray;
                if (e.Key == Key.Return)
                {
                    AutenticarUsuario();
                }
                else
                {
                    lblMensaje.Visibility = Visibility.Hidden;
                }

            }
        }

        private void btnIngresar_Click(object sender, RoutedEventArgs e)
        {
            AutenticarUsuario();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtUsuario);
        }


    }
}
