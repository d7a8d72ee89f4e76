// Stand-in for the Word interop assembly (Microsoft.Office.Interop.Word) and the WordToPDF converter
// that MainWindow.Page_Load names. Word is a host program that is not rebuilt here: these types only
// let the program compile and run; nothing calls Page_Load.
using System;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>Stand-in for Word's Application: it starts no Word.</summary>
    public class Application
    {
        public void Quit(object saveChanges, object originalFormat, object routeDocument)
        {
        }
    }

    /// <summary>Stand-in for a Word document.</summary>
    public class Document
    {
        public void Close(object saveChanges, object originalFormat, object routeDocument)
        {
        }
    }
}

namespace WordToPDF
{
    /// <summary>Stand-in for the Word to PDF converter: without Word there is nothing to convert with.</summary>
    public class Word2Pdf
    {
        public object InputLocation { get; set; }

        public object OutputLocation { get; set; }

        public void Word2PdfCOnversion()
        {
            throw new NotSupportedException("La conversión de Word a PDF necesita Microsoft Word.");
        }
    }
}
