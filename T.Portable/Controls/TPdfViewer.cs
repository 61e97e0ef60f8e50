/*
 * Shows a PDF document inside a portable user control and keeps the document's address in step
 * with a linked value. The constructor builds the grid tree. StartRuntime rebuilds the viewer,
 * parses the linked value into an ObjectReference and registers HandleTagEvent, which reads that
 * reference's value and passes it to the viewer as its Url. EndInit hooks size changes so the
 * viewer follows the control's size, and ControlDataJS and ControlDataCSS list the script and
 * style files the viewer needs. The symbol, clipboard and save members rewrite LinkedValue through
 * WK helpers, and Dispose releases the reference and destroys the viewer.
 */
namespace T.Portable.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Reflection;

    using T.Portable.Components.Containers;

    using T.Library;
    using T.Toolkit;
    using T.Toolkit.Wpf;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Portable control that displays a PDF document from a linked URL
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]//renaming obfuscation can corrupt names
    public class TPdfViewer : UserControl, IPortableControl, IDisposable, IHTML5ControlDependencies, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when the argument is
        /// left out.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //control area
        private Grid mainGrid;

        /// <summary>
        /// Stays null in design mode and after Dispose; otherwise it is replaced on each
        /// CreateControlAndAddToGrid call.
        /// </summary>
        private PdfViewerControl pdfViewer;

        /// <summary>
        /// Built from _linkedValue in StartRuntime; released through WK.Dispose before each
        /// re-parse and in Dispose.
        /// </summary>
        private ObjectReference linkedValueRun = null;
        private string _linkedValue = "";

        /// <summary>
        /// Makes EndInit run its body only once, so the SizeChanged handler is never attached
        /// twice.
        /// </summary>
        private bool endInitAlreadyRun = false;

        #region UI Properties
        public EditInfo UrlEditInfo
        {
            get { return EditInfo.StringWithExpressions; }
        }

        public bool IsFindEnabled { get; set; }

        
        [DefaultValue("")]
        public string LinkedValue
        {
            get { return _linkedValue; }
            set
            {
                _linkedValue = value;
            }
        }

        /// <summary>
        /// Write-only alias that sets the same backing field as LinkedValue, so either name sets
        /// the link.
        /// </summary>
        public string UrlLink
        {
            set
            {
                _linkedValue = value;
            }
        }
        public string methodExpressionList { get; set; }

        #endregion

        #region Portable Members

        public TPdfViewer()
        {
            _linkedValue = "";

            // mainGrid is kept apart from Content; CreateControlAndAddToGrid nests it inside the
            // Content grid together with the viewer.
            this.mainGrid = new Grid();
            this.Content = new Grid();
            MinHeight = MinWidth = 10;

            CreateControlAndAddToGrid();
        }

        public void EndInit()
        {
            if (endInitAlreadyRun)
                return;

            endInitAlreadyRun = true;

            WK.EndInit(this);

            SizeChanged += UserControl_SizeChanged;
        }

        /// <summary>
        /// The grid is cleared before the viewer is disposed; the viewer's Dispose destroys its
        /// script-side object.
        /// </summary>
        public void Dispose()
        {
            WK.Dispose(ref linkedValueRun);

            if(pdfViewer != null)
            {
                this.mainGrid.Children.Clear();

                if(pdfViewer != null)
                {
                    pdfViewer.Dispose();
                    pdfViewer = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Clearing both grids first means repeated calls (from the constructor and again from
        /// StartRuntime) leave only one mainGrid and one viewer in the tree; in design mode the
        /// grids are left empty.
        /// </summary>
        private void CreateControlAndAddToGrid()
        {
            ((Grid) this.Content).Children.Clear();
            this.mainGrid.Children.Clear();

            if (WK.IsDesignMode) return;

            //create control
            this.pdfViewer?.Dispose();
            this.pdfViewer = new PdfViewerControl();
            this.pdfViewer.Loaded += PdfViewer_Loaded;

            this.mainGrid.Children.Add(pdfViewer);
            ((Grid)this.Content).Children.Add(mainGrid);
        }

        private void PdfViewer_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// The viewer is given the control's new size explicitly, e.g. a resize to 800 by 600 sets
        /// the viewer to 800 by 600.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (pdfViewer == null) return;

            pdfViewer.Width = e.NewSize.Width;
            pdfViewer.Height = e.NewSize.Height;
        }


        /// <summary>
        /// Java script and Css to load
        /// </summary>
        public String[] ControlDataJS
        {
            get
            {
                return new string[]
                {
                     "Libraries/ej2/dist/ej2.min.js",
                };
            }
        }

        /// <summary>
        /// Style sheets for the viewer and the components it draws with, plus a web font loaded
        /// from Google Fonts.
        /// </summary>
        public String[] ControlDataCSS
        {
            get
            {
                return new string[]
                {
                    "Libraries/ej2-base/styles/material.css",
                    "Libraries/ej2-pdfviewer/styles/material.css",
                    "Libraries/ej2-buttons/styles/material.css",
                    "Libraries/ej2-popups/styles/material.css",
                    "Libraries/ej2-navigations/styles/material.css",
                    "Libraries/ej2-dropdowns/styles/material.css",
                    "Libraries/ej2-lists/styles/material.css",
                    "Libraries/ej2-inputs/styles/material.css",
                    "Libraries/ej2-splitbuttons/styles/material.css",
                    "https://fonts.googleapis.com/css?family=Roboto:400,500"
                };
            }
        }

        public static byte[] GetImage()
        {
            return WK.GetImageFromUri(@"pack://application:,,,/T.Portable.Controls.TPdfViewer;component/TPdfViewer.png");
        }

        /// <summary>
        /// No configuration control is offered; callers receive null.
        /// </summary>
        public IControlConfig GetConfigControl()
        {
            return null;
        }

        /// <summary>
        /// Exceptions here are logged and not rethrown, so a bad link leaves the control running
        /// without a document.
        /// </summary>
        public void StartRuntime()
        {
            try
            {
                if (WK.IsDesignMode) return;

                // Rebuilds the viewer, replacing the one created by the constructor.
                CreateControlAndAddToGrid();

                //update link var
                WK.Dispose(ref linkedValueRun);
                // The link is trimmed and untokenized before parsing; when parsing yields null, no
                // value event is registered.
                linkedValueRun = ObjectReference.ParseString(WK.UntokenizeObjectName(_linkedValue.Trim()));
                // While a report is being updated the value event is not registered, but the call
                // below still runs.
                if (!WK.IsUpdatingReport)
                    if (linkedValueRun != null)
                        linkedValueRun.RegisterEvent(HandleTagEvent);

                //always should be register if another event place it to StartRuntime on another control.
                ObjectReference.AddEventToExecute(HandleTagEvent);

            }
            catch (Exception ex)
            {
                TException.Log(ex);
            }

        }

        /// <summary>
        /// Reads the linked value, strips whitespace and then surrounding double quotes, e.g. `
        /// "docs/a.pdf" ` becomes `docs/a.pdf`.
        /// </summary>
        public async Task HandleTagEvent()
        {
            String urlVal = "";
            if (linkedValueRun != null)
                urlVal = (TConvert.ToString(await linkedValueRun.GetValueAsync(false, null)) ?? "").Trim();

            // An empty or missing value leaves the document that is already shown.
            if (String.IsNullOrEmpty(urlVal)) return;

            urlVal = urlVal.Trim('"');

            try
            {
                // The Url setter stores the value; once the viewer's script object exists it also
                // sets documentPath, otherwise the stored value is used when the viewer loads.
                pdfViewer.Url = urlVal;
            }
            catch (Exception ex)
            {
                TException.Log(ex);
                Console.WriteLine("T.Portable.Contrls.TPdfViewer:: Exception: " + ex.Message);
            }

        }

        #region ISymbolReference Implementation
        public void GetStrings(object replaceControl)
        {

        }

        public void ApplyStrings(object replaceControl)
        {
        }

        /// <summary>
        /// Call at every xml save to update labels that reference this control
        /// </summary>
        /// <param name="symbol">SymbolReferenceList or TemplateDefinition</param>
        public void GetLabels(object symbol)
        {
            WK.GetLabel(symbol, LinkedValue, eFieldTypeTk.FieldLink);

        }
        public void ResolveLabels(object symbol)
        {
            // The ref argument lets WK rewrite _linkedValue in place; the other helpers instead
            // return a new string that is assigned to LinkedValue.
            WK.ResolveLabel(symbol, ref _linkedValue, eFieldTypeTk.FieldLink);
        }
        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, LinkedValue, eFieldTypeTk.FieldLink);
        }

        public void ApplyTokens(object symbol)
        {
            LinkedValue = WK.ApplyTokens(symbol, LinkedValue, eFieldTypeTk.FieldLink);
        }

        public void OnFinishClipboardCopy()
        {
            LinkedValue = WK.OnFinishClipboardCopy(LinkedValue);
        }

        public void OnFinishClipboardPaste()
        {
            LinkedValue = WK.OnFinishClipboardPaste(LinkedValue);
        }

        public void OnStartClipboardCopy()
        {
            LinkedValue = WK.OnStartClipboardCopy(LinkedValue);
        }

        public void OnSave(Int32 displayId, object el)
        {

            // The link goes through the clipboard copy start and finish conversions before
            // SaveStart opens the entry and SaveLink writes it under "URL".
            OnStartClipboardCopy();
            OnFinishClipboardCopy();
            WK.SaveHelper.SaveStart(displayId, el);
            WK.SaveHelper.SaveLink(LinkedValue, "URL");
        }

        #endregion ISymbolReference


    }


}
