/*
 * Main shell window of a point-of-sale desktop application. The constructor builds a session
 * object around the main content panel, shows a login control that fades in while the ribbon is
 * disabled, copies the local configuration, key and connection files into a fixed folder, and
 * starts a worker thread that runs Sincronizador.ConsultarComprobantesPendiente. Each ribbon
 * handler clears that shared panel and adds a new screen built from the session, some only for the
 * "admin" login or when the user has an open cash register. F9 and F5 are forwarded to the invoice
 * screen when it is the one shown. Helper methods also check an XML update feed, list, download
 * and upload files over FTP, and convert a Word document to PDF.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using BelbeFen.Reportes;
using BelbeFen.UC;
using System.Windows.Controls.Ribbon;
using WordToPDF;
using System.Reflection;
using Comun;
using System.Xml;
using BelbeFen.Clases;
using System.Windows.Input;

namespace BelbeFen
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        #region Variables 
        /// <summary>
        /// Worker thread created and started by Sincronizar; Window_Closing and KillTheThread refer
        /// to it.
        /// </summary>
        Thread HiloPreguntaEstadoComprobante;
        Thread HiloEnviarComprobante;
        public UCMantenimientoCliente UCListaFacturas { get; private set; }

        //Informacion de la sesion
        DatosSesion datosSesion;

        //Esta variable se utiliza poner el UserControw en el MainWindow
        UserControl userControlActal;
        #endregion



        /// <summary>
        /// Builds the window, then prepares the session, login screen, local files and background
        /// sync, in that order.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // CargarDatosSesion must run before CargarSesion, which adds the login control through
            // datosSesion.ContenedorPrincipal; in the other order datosSesion would still be null.
            // InitializeComponent must come first so that ContenedorPrincipal and rbPrincipal
            // exist.
            CargarDatosSesion();
            CargarSesion();
            CargarArchivos();
            Sincronizar();
        }

        /// <summary>
        /// Returns true only if there is an internet connection, the feed loads, it has the
        /// matching update element, and that element's version is greater than the running
        /// executable's file version. Any exception, and any other outcome, gives false.
        /// </summary>
        protected bool HayActulizacion()
        {
            try
            {
                if (Utilidades.HayConeccionInternet())
                {

                    // These settings are process-wide, so every later ServicePointManager
                    // connection in the application also uses TLS 1.2.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    var doc = new XmlDocument();

                    // With DTD processing prohibited, a feed that contains a DOCTYPE makes Load
                    // throw an XmlException, which the catch below turns into false.
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                    using (var lector = XmlReader.Create("https://updates.example/Software_Updates/MIRILIX_System.xml", settings))
                    {
                        doc.Load(lector);
                    }

                    // The XPath "//" searches the whole document and returns the first update
                    // element whose appID attribute matches, or null.
                    var node = doc.DocumentElement.SelectSingleNode("//update[@appID='Monkey_V1']");

                    if (node == null)
                        return false;

                    // node["version"] is the first child element with that name. If it is missing,
                    // the null access throws and the method returns false. Version.Parse accepts
                    // two to four numeric parts.
                    var version = Version.Parse(node["version"].InnerText);
                    var exe = System.Reflection.Assembly.GetExecutingAssembly();
                    // FileVersionInfo reads the file-version resource of the assembly file on
                    // disk. If that string is null or does not parse, the Version constructor
                    // throws and the result is false.
                    var fvi = FileVersionInfo.GetVersionInfo(exe.Location);
                    string strVersionProducto = fvi.FileVersion;
                    var versionActaul = new Version(strVersionProducto);

                    var compararversion = version.CompareTo(versionActaul);

                    if (compararversion > 0)
                    {
                        return true;
                    }

                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
            }

            // Reached with no connection, with no newer version, or after any caught failure.
            return false;
        }

        /// <summary>
        /// Starts a Word application, converts the fixed file 11.docx in the local folder to a PDF
        /// with the same base name through Word2Pdf, and in the finally block closes wordDocument
        /// when it is set and quits Word.
        /// </summary>
        protected void Page_Load()
        {
            Microsoft.Office.Interop.Word.Application WordApp = new Microsoft.Office.Interop.Word.Application();
            try
            {
                //Declare a new instance of the class
                WordToPDF.Word2Pdf objWorPdf = new WordToPDF.Word2Pdf();
                // Give the source doc file to be convereted to PDF
                string sDirectoryPath;
                sDirectoryPath = "C:\\MIRILIX_System\\";
                string word = "11.docx";
                object FilePath = sDirectoryPath + "\\" + word;
                string extn = System.IO.Path.GetExtension(word);
                // The extension is replaced, so "11.docx" becomes "11.pdf".
                string file = word.Replace(extn, ".pdf");
                // The extension check is case-sensitive, so a name ending in ".DOCX" is not
                // converted.
                if (extn == ".doc" || extn == ".docx")
                {
                    object OutputFilepath = sDirectoryPath + "\\" + file;
                    objWorPdf.InputLocation = FilePath;
                    objWorPdf.OutputLocation = OutputFilepath;
                    objWorPdf.Word2PdfCOnversion();

                }
            }
            catch (Exception ex)
            {
                // The message is only stored in a local, so a conversion failure is not shown to
                // the user.
                string s = ex.Message;
            }
            finally
            {
                // The null-conditional skips Close when no document is set. Quit then ends the
                // Word instance started at the top, whether or not the conversion succeeded.
                this.wordDocument?.Close(Type.Missing, Type.Missing, Type.Missing);
                WordApp.Quit(Type.Missing, Type.Missing, Type.Missing);
            }
        }

        #region MyRegion
        /// <summary>
        /// Document that Page_Load closes in its finally block when it is non-null.
        /// </summary>
        public Microsoft.Office.Interop.Word.Document wordDocument { get; set; }
        #endregion

        #region Metodos Auxiliares
        /// <summary>
        /// FTP settings shared by the helpers below. The user name and password come from the
        /// FtpUsuario and FtpClave app settings, which are null if the keys are absent. Field
        /// initializers run before the constructor body.
        /// </summary>
        string ftpServerIP = "ftp.updates.example/Compact/";
        string ftpUserID = ConfigurationManager.AppSettings["FtpUsuario"];
        string ftpPassword = ConfigurationManager.AppSettings["FtpClave"];
        string remoteDir = "Compact";
        /// <summary>
        /// Local base folder used by Download both as the destination and as the root for the
        /// containment check.
        /// </summary>
        string localDestnDir = "C:\\MIRILIX_System\\Release";
        /// <summary>
        /// Sends an NLST (ListDirectory) request for the FTP root and returns the entry names, one
        /// per line of the response. Any failure closes whatever was opened and returns null.
        /// </summary>
        public string[] GetFileList()
        {
            StringBuilder result = new StringBuilder();
            FtpWebRequest reqFTP;
            WebResponse response = null;
            StreamReader reader = null;
            try
            {
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + ftpServerIP + "/"));
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                // KeepAlive leaves the control connection open for reuse by later requests to the
                // same server.
                reqFTP.KeepAlive = true;
                reqFTP.UsePassive = true;
                response = reqFTP.GetResponse();
                reader = new StreamReader(response.GetResponseStream());

                string line = reader.ReadLine();
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                // Drops the last "\n" so that Split yields no trailing empty entry:
                // "a.exe\nb.dll\n" becomes ["a.exe","b.dll"]. For an empty listing, LastIndexOf
                // gives -1, Remove throws, and the catch returns null.
                result.Remove(result.ToString().LastIndexOf('\n'), 1);
                reader.Close();
                response.Close();
                return result.ToString().Split('\n');
            }
            catch (Exception ex)
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
                return null;
            }
        }

        /// <summary>
        /// Downloads one file from the FTP base into localDestnDir, overwriting any existing copy.
        /// Errors are reported in a message box and are not rethrown.
        /// </summary>
        private void Download(string file)
        {
            try
            {
                string uri = "ftp://" + ftpServerIP + file;

                string rutaLocal = localDestnDir + "\\" + file;
                // Refuses paths that leave the base folder. For example, file "..\x.exe" resolves
                // to the parent of Release and fails the prefix test, so the method returns
                // without any message.
                if (!EstaDentroDe(localDestnDir, rutaLocal))
                {
                    return;
                }

                Uri serverUri = new Uri(uri);
                if (serverUri.Scheme != Uri.UriSchemeFtp)
                {
                    return;
                }

                FtpWebRequest reqFTP;
                FtpWebResponse response;
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + ftpServerIP + file));
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                reqFTP.KeepAlive = false;
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.UseBinary = true;
                reqFTP.UsePassive = true;
                // The response is obtained before the file is opened, so a failed request never
                // creates or truncates the local file. The nested usings dispose the file first
                // and then the response.
                using (response = (FtpWebResponse)reqFTP.GetResponse())
                using (FileStream writer = new FileStream(rutaLocal, FileMode.Create))
                {
                    Stream responseStream = response.GetResponseStream();
                    int bufferSize = 2048;
                    byte[] buffer = new byte[bufferSize];
                    int readCount;
                    // Read returns 0 only at end of stream. Each pass writes just the readCount
                    // bytes actually received, so a short final chunk is not padded.
                    readCount = responseStream.Read(buffer, 0, bufferSize);
                    while (readCount > 0)
                    {
                        writer.Write(buffer, 0, readCount);
                        readCount = responseStream.Read(buffer, 0, bufferSize);
                    }
                }
            }
            catch (WebException ex)
            {
                MessageBox.Show(ex.Message, "Download Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Download Error");
            }
        }
        /// <summary>
        /// Recursively mirrors an FTP directory into localPath, creating subfolders and overwriting
        /// files. url must end with "/" because child URLs are formed by appending names directly.
        /// Exceptions are not caught here and go to the caller.
        /// </summary>
        private void DownloadFtpDirectory(string url, NetworkCredential credentials, string localPath)
        {
            FtpWebRequest listRequest = (FtpWebRequest)WebRequest.Create(url);
            listRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            listRequest.Credentials = credentials;

            List<string> lines = new List<string>();

            // The whole listing is read into memory and its response closed before any download
            // request starts.
            using (var listResponse = (FtpWebResponse)listRequest.GetResponse())
            using (Stream listStream = listResponse.GetResponseStream())
            using (var listReader = new StreamReader(listStream))
            {
                while (!listReader.EndOfStream)
                {
                    lines.Add(listReader.ReadLine());
                }
            }

            foreach (string line in lines)
            {
                // Splitting into at most 9 tokens expects a Unix-style LIST line: token 0 is the
                // permission string and token 8 is the remainder, so a name such as "my file.txt"
                // keeps its space. A line with fewer fields throws when tokens[8] is read.
                string[] tokens =
                    line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
                string name = tokens[8];
                string permissions = tokens[0];

                string localFilePath = Path.Combine(localPath, name);
                // Entries that would land outside localPath are skipped. ".." resolves to the
                // parent and fails, and "." resolves to localPath itself, which lacks the trailing
                // separator that EstaDentroDe requires, so it fails too.
                if (!EstaDentroDe(localPath, localFilePath))
                {
                    continue;
                }
                string fileUrl = url + name;

                // A leading 'd' in the permission string marks a directory, which is created
                // locally if needed and then walked with a "/"-terminated URL.
                if (permissions[0] == 'd')
                {
                    if (!Directory.Exists(localFilePath))
                    {
                        Directory.CreateDirectory(localFilePath);
                    }

                    DownloadFtpDirectory(fileUrl + "/", credentials, localFilePath);
                }
                else
                {
                    FtpWebRequest downloadRequest = (FtpWebRequest)WebRequest.Create(fileUrl);
                    downloadRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                    downloadRequest.Credentials = credentials;

                    using (FtpWebResponse downloadResponse =
                               (FtpWebResponse)downloadRequest.GetResponse())
                    using (Stream sourceStream = downloadResponse.GetResponseStream())
                    using (Stream targetStream = File.Create(localFilePath))
                    {
                        // Copies the file in 10 KB chunks; File.Create truncates any existing
                        // local file.
                        byte[] buffer = new byte[10240];
                        int read;
                        while ((read = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            targetStream.Write(buffer, 0, read);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether ruta lies strictly under carpetaBase. Both are made absolute, with
        /// relative paths resolved against the current directory and "." and ".." collapsed. The
        /// base gets exactly one trailing separator and the path must start with it, ignoring case.
        /// The separator makes base C:\A reject C:\AB\x. A path equal to the base itself is
        /// rejected. A null or empty base means the current directory.
        /// </summary>
        private static bool EstaDentroDe(string carpetaBase, string ruta)
        {
            string baseCompleta = Path.GetFullPath(string.IsNullOrEmpty(carpetaBase) ? "." : carpetaBase)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string rutaCompleta = Path.GetFullPath(ruta);
            return rutaCompleta.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        public void UploadFtpFile(string folderName, string fileName)
        {
            try
            {
                // Get the object used to communicate with the server.
                var fileNameAplicacion = Path.GetFileName(fileName);
                FtpWebRequest request;
                request = WebRequest.Create(new Uri(String.Format("ftp://{0}/{1}/{2}", "ftp.updates.example", folderName, fileNameAplicacion))) as FtpWebRequest;
                request.Method = WebRequestMethods.Ftp.UploadFile;

                request.UseBinary = true;
                request.UsePassive = true;
                request.KeepAlive = true;
                request.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                // Requests with the same ConnectionGroupName share their own pool of connections,
                // separate from ungrouped requests.
                request.ConnectionGroupName = "group";

                // Copy the contents of the file to the request stream.
                using (FileStream fs = File.OpenRead(fileName))
                {
                    // The whole file is loaded into one array sized from its length before the
                    // request stream is opened.
                    byte[] fileContents = new byte[fs.Length];
                    fs.Read(fileContents, 0, fileContents.Length);
                    fs.Close();
                    var requestStream = request.GetRequestStream();
                    requestStream.Write(fileContents, 0, fileContents.Length);
                    requestStream.Flush();
                    requestStream.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Upload Error");
            }
        }

        /// <summary>
        /// Starts the sync worker. A new Thread is a foreground thread by default, so it can keep
        /// the process alive until Window_Closing ends it. Exceptions from creating or starting the
        /// thread are ignored, and exceptions inside the thread are not handled here.
        /// </summary>
        protected void Sincronizar()
        {
            try
            {
                HiloPreguntaEstadoComprobante = new Thread(Sincronizador.ConsultarComprobantesPendiente);
                HiloPreguntaEstadoComprobante.Start();
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Este metodo se utiliza para crear el directorio donde se va a guardar el archivo de conexion y KEY
        /// </summary>
        protected void CargarArchivos()
        {
            try
            {
                // Each file is copied from the current working directory only when the target is
                // missing, so existing copies in the fixed folder are kept. If any step fails, the
                // remaining steps in the try are skipped and the error goes to ManejoExcepcion.
                if (!Directory.Exists(@"C:\MIRILIX_System"))
                {
                    Directory.CreateDirectory(@"C:\MIRILIX_System");
                }

                if (!File.Exists(@"C:\MIRILIX_System\BelbeFen.exe.config"))
                {
                    File.Copy("BelbeFen.exe.config", @"C:\MIRILIX_System\BelbeFen.exe.config", true);
                }

                if (!File.Exists(@"C:\MIRILIX_System\KEY.mirilix"))
                {
                    File.Copy("KEY.mirilix", @"C:\MIRILIX_System\KEY.mirilix", true);
                }

                if (!File.Exists(@"C:\MIRILIX_System\Conexion.mirilix"))
                {
                    File.Copy("Conexion.mirilix", @"C:\MIRILIX_System\Conexion.mirilix", true);


                    // The StreamWriter overwrites the just-copied connection file with the
                    // ConexionBaseDatos app setting as its single line, so the copied content does
                    // not survive. If the key is missing, the line is empty.
                    using (StreamWriter sw = new StreamWriter(@"C:\MIRILIX_System\Conexion.mirilix"))
                    {

                        sw.WriteLine(ConfigurationManager.AppSettings["ConexionBaseDatos"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Este metodo se utiliza cuando se deslogean del sistema
        /// </summary>
        protected void CargarSesion()
        {
            // Locks the ribbon while the login control is shown; the ribbon is passed to that
            // control, and nothing in this method enables it again.
            rbPrincipal.IsEnabled = false;
            UCAutenticacion ucAutenticacion = new UCAutenticacion(datosSesion, rbPrincipal);
            DoubleAnimation doubleanimation = new DoubleAnimation();

            // Starting at opacity 0 keeps the control from showing before the fade. The fade runs
            // from 0 to 1 over 0.7 s after a 0.4 s delay, so it is fully visible at 1.1 s, and
            // RepeatBehavior(1) plays it once.
            ucAutenticacion.Opacity = 0;
            datosSesion.ContenedorPrincipal.Children.Add(ucAutenticacion);

            // A new animation object is made on every call, so repeated logouts do not stack
            // handlers; Animacion_Completed does nothing.
            doubleanimation.Completed += Animacion_Completed;
            doubleanimation.From = 0;
            doubleanimation.To = 1;
            doubleanimation.Duration = new Duration(TimeSpan.FromSeconds(0.7));
            doubleanimation.BeginTime = TimeSpan.FromSeconds(0.4);
            doubleanimation.RepeatBehavior = new RepeatBehavior(1);
            ucAutenticacion.BeginAnimation(OpacityProperty, doubleanimation);
        }

        /// <summary>
        /// Este metodo se utiliza para cargar los datos de la session del usuario
        /// </summary>
        private void CargarDatosSesion()
        {
            // The session keeps a reference to the window's content panel, so the screens that
            // receive datosSesion all place their content in that same panel.
            datosSesion = new DatosSesion();

            //Aqui estamos pasando por referencia el controlcontenidor las informacion
            //del sistema utilizamos esto para no perder los datos del sistema
            datosSesion.ContenedorPrincipal = ContenedorPrincipal;
        }

        /// <summary>
        /// Looks up the logged-in user's caja records with Estado "01" and stores the first one in
        /// the session. It returns false with a warning when there is none, and false after an
        /// error, including a null user before login.
        /// </summary>
        protected bool TieneCajaAbierta()
        {
            bool retorno = false;
            try
            {
                //creamos la instancia del manteminiento de caja
                BelbeFen.PuntoVenta.LogicaNegocio.CajaLogicaNegocio cajaLogicaNegocio = new CajaLogicaNegocio();

                //creamos la lista y consultamos las cajas abiertas por el usuario
                List<Caja> cajaDetalle = cajaLogicaNegocio.ConsultarConDetalle(new Caja { Login = datosSesion.UsuarioSistema.Login, Estado = "01" });

                if (cajaDetalle.Count > 0)
                {
                    //Asinamos la caja en la session del usuario
                    datosSesion.UsuarioSistema.Caja = cajaDetalle.First();
                    retorno = true;
                }
                else
                {
                    //si no hay ninguna caja abierta mostrar mensaje de error
                    MessageBox.Show("Para facturar primero tiene que abrir una caja.", "Mensaje de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
            return retorno;
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Este evento es el que se encarga de completar las animaciones
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Animacion_Completed(object sender, EventArgs e)
        {

        }

        private void hlPagina_Click(object sender, RoutedEventArgs e)
        {
        }



        #region Facturacion

        /// <summary>
        /// Navigation pattern used by most handlers: clear the shared panel, build the screen from
        /// the session, give it a 10-pixel top margin and add it. This handler also records the
        /// screen in userControlActal.
        /// </summary>
        private void btnVentasCajas_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCListaCaja userControl = new UCListaCaja(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
            userControlActal = userControl;
        }

        private void btnVentasTerminal_Click(object sender, RoutedEventArgs e)
        {
            // ToLower makes the check case-insensitive, so "Admin" and "ADMIN" are also let in.
            if (datosSesion.UsuarioSistema.Login.ToLower() != "admin")
            {
                MessageBox.Show("El usuario no tiene acceso a esta opción.", "Información de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoTerminal userControl = new UCMantenimientoTerminal(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);

        }

        private void btnVentasCliente_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoCliente userControl = new UCMantenimientoCliente(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }
        #endregion

        /// <summary>
        /// This screen is not recorded in userControlActal.
        /// </summary>
        private void btnVentasListaFacturas_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCListaFacturas userControl = new UCListaFacturas(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }
        #region Ventas

        /// <summary>
        /// Invoicing requires an open caja, and TieneCajaAbierta also puts it into the session. The
        /// screen is recorded in userControlActal so that the F9 and F5 shortcuts can reach it.
        /// </summary>
        private void btnVentasFacturar_Click(object sender, RoutedEventArgs e)
        {
            if (!TieneCajaAbierta())
                return;

            datosSesion.ContenedorPrincipal.Children.Clear();

            UCFacturaDetalleTab userControl = new UCFacturaDetalleTab(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
            userControlActal = userControl;
        }

        /// <summary>
        /// Admin-only settings dialog: a borderless 905 by 580 window, centered on the screen, with
        /// the control inside a StackPanel inside a horizontally auto-scrolling ScrollViewer. The
        /// control receives the window, and ShowDialog blocks until the window closes.
        /// </summary>
        private void btnCofigSettings_Click(object sender, RoutedEventArgs e)
        {
            if (datosSesion.UsuarioSistema.Login.ToLower() != "admin")
            {
                MessageBox.Show("El usuario no tiene acceso a esta opción.", "Información de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var myModal = new Window();

            var user = new UCConfigurarLocal(datosSesion, myModal);

            ScrollViewer scrollviwer = new ScrollViewer();
            scrollviwer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

            StackPanel contenedor = new StackPanel();
            contenedor.HorizontalAlignment = HorizontalAlignment.Left;
            contenedor.VerticalAlignment = VerticalAlignment.Top;

            contenedor.Children.Add(user);
            scrollviwer.Content = contenedor;
            myModal.Height = 580;
            myModal.Width = 905;
            myModal.Content = scrollviwer;
            myModal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            myModal.WindowStyle = WindowStyle.None;
            myModal.ShowDialog();

        }

        /// <summary>
        /// Same modal layout as the settings dialog at 820 by 530, but without the admin check.
        /// </summary>
        private void btnUsuarios_Click(object sender, RoutedEventArgs e)
        {
            var myModal = new Window();

            var user = new UCMantenimientoUsuario(datosSesion, myModal);

            ScrollViewer scrollviwer = new ScrollViewer();
            scrollviwer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

            StackPanel contenedor = new StackPanel();
            contenedor.HorizontalAlignment = HorizontalAlignment.Left;
            contenedor.VerticalAlignment = VerticalAlignment.Top;

            contenedor.Children.Add(user);
            scrollviwer.Content = contenedor;
            myModal.Height = 530;
            myModal.Width = 820;
            myModal.Content = scrollviwer;
            myModal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            myModal.WindowStyle = WindowStyle.None;
            myModal.ShowDialog();

        }
        #endregion

        #region Proveeduria
        /// <summary>
        /// Supplier screen, opened in the shared panel.
        /// </summary>
        private void btnProveeduriaProveedor_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoProveedores userControl = new UCMantenimientoProveedores(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }

        /// <summary>
        /// Item screen, opened in the shared panel.
        /// </summary>
        private void btnProveeduriaItems_Click(object sender, RoutedEventArgs e)
        {

            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoItem userControl = new UCMantenimientoItem(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }
        #endregion

        #region Inventario

        /// <summary>
        /// Stock-by-warehouse screen, opened in the shared panel.
        /// </summary>
        private void btnInventarioPorBodega_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCInventarioPorBodega userControl = new UCInventarioPorBodega(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }

        /// <summary>
        /// Inventory movement screen, opened in the shared panel.
        /// </summary>
        private void btnMovimientoInventario_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoMovimientoInventario userControl = new UCMantenimientoMovimientoInventario(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }
        #endregion

        #region Cuentas por cobrar

        /// <summary>
        /// Receivables screen, opened in the shared panel.
        /// </summary>
        private void btnCuentaPorCobrar_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCListaCuentasPorCobrar userControl = new UCListaCuentasPorCobrar(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }

        /// <summary>
        /// Customer payments need an open caja, as invoicing does.
        /// </summary>
        private void btnCobroCliente_Click(object sender, RoutedEventArgs e)
        {
            if (!TieneCajaAbierta())
                return;

            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoCobroCliente userControl = new UCMantenimientoCobroCliente(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }
        /// <summary>
        /// Cash movements also need an open caja before the screen opens.
        /// </summary>
        private void btnVentasMovimiento_Click(object sender, RoutedEventArgs e)
        {
            if (!TieneCajaAbierta())
                return;

            datosSesion.ContenedorPrincipal.Children.Clear();

            UCMantenimientoMovimientoDinero userControl = new UCMantenimientoMovimientoDinero(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }

        #endregion

        /// <summary>
        /// Electronic receipt screen, opened in the shared panel.
        /// </summary>
        private void btnListaComprobantes_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCComprobanteElectronico userControl = new UCComprobanteElectronico(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }

        /// <summary>
        /// Admin-only parameters dialog at 820 by 560. Here any error, including one from the
        /// dialog, goes to ManejoExcepcion.
        /// </summary>
        private void btnParametros_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (datosSesion.UsuarioSistema.Login.ToLower() != "admin")
                {
                    MessageBox.Show("El usuario no tiene acceso a esta opción.", "Información de validación", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                var myModal = new Window();

                var user = new UCParametros(datosSesion, myModal);

                ScrollViewer scrollviwer = new ScrollViewer();
                scrollviwer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

                StackPanel contenedor = new StackPanel();
                contenedor.HorizontalAlignment = HorizontalAlignment.Left;
                contenedor.VerticalAlignment = VerticalAlignment.Top;

                contenedor.Children.Add(user);
                scrollviwer.Content = contenedor;
                myModal.Height = 560;
                myModal.Width = 820;
                myModal.Content = scrollviwer;
                myModal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                myModal.WindowStyle = WindowStyle.None;
                myModal.ShowDialog();
            }
            catch (Exception ex)
            {
                Clases.ManejoExcepciones.ManejoExcepcion(ex);
            }
        }

        /// <summary>
        /// Logout clears the panel and runs CargarSesion again, which disables the ribbon and fades
        /// the login control back in.
        /// </summary>
        private void btnCerrarSesion_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();
            CargarSesion();
        }

        /// <summary>
        /// XML confirmation screen, opened in the shared panel.
        /// </summary>
        private void btnConfirmarXML_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UCConfirmarXML userControl = new UCConfirmarXML(datosSesion);
            userControl.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(userControl);
        }


        #endregion
        /// <summary>
        /// Environment.Exit(0) ends the whole process with exit code 0, which also stops the
        /// foreground sync thread.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Environment.Exit(0);
                HiloPreguntaEstadoComprobante.Abort();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The attribute demands the ControlThread code-access permission from callers. The method
        /// interrupts the sync thread if it is blocked and then requests its abort.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, ControlThread = true)]
        void KillTheThread()
        {
            HiloPreguntaEstadoComprobante.Interrupt();
            HiloPreguntaEstadoComprobante.Abort();
        }
        /// <summary>
        /// The invoice report control is built without the session.
        /// </summary>
        private void rbReporteFactura_Click(object sender, RoutedEventArgs e)
        {
            datosSesion.ContenedorPrincipal.Children.Clear();

            UC_RptFactura RptFactura = new UC_RptFactura();
            RptFactura.Margin = new Thickness { Left = 0, Top = 10 };

            datosSesion.ContenedorPrincipal.Children.Add(RptFactura);
        }

        /// <summary>
        /// F9 calls Pagar and F5 calls MostrarItemComun on the invoice screen. Each acts only when
        /// the recorded screen is exactly of type UCFacturaDetalleTab, so subclasses are excluded,
        /// and only while that screen is still in the panel, which stops after any navigation
        /// clears the panel. Before any screen is recorded the null access throws and is ignored.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F9)
            {
                try
                {
                    if (userControlActal.GetType() == typeof(UCFacturaDetalleTab) && datosSesion.ContenedorPrincipal.Children.Contains(userControlActal))
                    {
                        ((UCFacturaDetalleTab)userControlActal).Pagar();
                    }
                }
                catch (Exception ex)
                {
                }

            }

            else if (e.Key == Key.F5)
            {
                try
                {
                    if (userControlActal.GetType() == typeof(UCFacturaDetalleTab) && datosSesion.ContenedorPrincipal.Children.Contains(userControlActal))
                    {
                        ((UCFacturaDetalleTab)userControlActal).MostrarItemComun();
                    }
                }
                catch (Exception ex)
                {
                }

            }
        }
    }
}
