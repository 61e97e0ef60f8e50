using OpenSilver;
using System;
using System.Windows;
using System.Windows.Controls;
using T.Library;

namespace T.Portable.Components.Containers
{
    public class PdfViewerControl : Canvas, IDisposable
    {
        internal object pdfViewerControl;

        private string url = "";

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;

                if (pdfViewerControl == null) return;

                // The URL is always stored, but it reaches the JavaScript viewer only after
                // OnLoaded has created it. Before that, OnLoaded passes the stored value as the
                // initial documentPath.
                Interop.ExecuteJavaScript("$0.documentPath = $1", pdfViewerControl, url);
            }
        }

        public PdfViewerControl()
        {
            this.Loaded += OnLoaded;

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A viewer from an earlier load is destroyed before the new one is built.
            Dispose();
            var div = Interop.GetDiv(this);

            var id = TConvert.ToString((Interop.ExecuteJavaScript("$0.id", div)));
            var parent = Interop.ExecuteJavaScript("$0.parentNode", div);

            // The resource path is resolved against the page address, so the viewer's library
            // files resolve under the page's own folder whatever file, query or hash it ends with.
            string root = TConvert.ToString(Interop.ExecuteJavaScript("window.location.href")) ?? "";
            root = new Uri(new Uri(root), "Libraries/ej2/dist/ej2-pdfviewer-lib").ToString();

            pdfViewerControl = Interop.ExecuteJavaScript(@"new ej.pdfviewer.PdfViewer({
                resourceUrl: $0,
                documentPath: $1,
            })", root, url);

            // The viewer is mounted into this control's own div, selected by its id.
            Interop.ExecuteJavaScript(
            "$0.appendTo($1)", pdfViewerControl, "#" + id);
            // Pointer events are turned on for the host div so the mounted viewer can take mouse
            // input.
            Interop.ExecuteJavaScript("$0.style.pointerEvents = 'auto'", div);
        }

        public void Dispose()
        {
            if (pdfViewerControl != null)
                Interop.ExecuteJavaScript("$0.destroy()", pdfViewerControl);
            pdfViewerControl = null;
        }
    }
}
