/*
 * A WPF user control that plugs into the toolkit as a portable control. For HTML5 rendering it
 * lists one script path and one stylesheet path, and it exposes a packed image resource. EndInit
 * runs the toolkit's setup once and then hooks size changes. Property changes are reported through
 * NotifyPropertyChanged, and most interface members have empty bodies.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;


namespace T.Portable.Controls
{
    public class TFileExplorer : System.Windows.Controls.UserControl,
        T.Toolkit.IPortableControl
        , System.IDisposable
        , System.ComponentModel.INotifyPropertyChanged
        , T.Toolkit.IHTML5ControlDependencies
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, the compiler passes the calling member's name. If no handler is
        /// attached, nothing is raised.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public TFileExplorer()
        {
            
        }

        /// <summary>
        /// Guards EndInit so that repeated calls neither re-run the toolkit setup nor add a second
        /// SizeChanged handler.
        /// </summary>
        bool endInitAlreadyRun = false;
        public void EndInit()
        {
            if (endInitAlreadyRun) return;
            endInitAlreadyRun = true;
            T.Toolkit.Wpf.WK.EndInit(this);
            // Runs only on the first EndInit call, so the handler is attached once per instance.
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(UserControl_SizeChanged);
        }

        void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
         }

        /// <summary>
        /// Each get builds a new array, so a caller changing it does not affect other callers.
        /// </summary>
        public string[] ControlDataJS
        {
            get
            {
                return new string[] { "Libraries/ej2/dist/ej2.min.js"
                };
            }
        }
        public string[] ControlDataCSS
        {
            get
            {
                return new string[] { "Libraries/ej2-popups/styles/material.css"
                };
            }
        }

        public static byte[] GetImage()
        {
            // Loads the PNG from a component resource through a pack URI.
            return T.Toolkit.Wpf.WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TFileExplorer;component/TFileExplorer.png");
        }
        public T.Toolkit.IControlConfig GetConfigControl()
        {
            // Returns null, so no configuration control is offered.
            return null;
        }
        public void StartRuntime()
        { 
        }
        public void Dispose()
        {
        }
        public void HandleTagEvent()
        {
        }
        public void GetStrings(object replaceControl)
        { 
        }
        public void ApplyStrings(object replaceControl)
        {
        }
        public void GetLabels(object symbol)
        { 
        }
        public void ResolveLabels(object symbol)
        { 
        }
        public void GetTokens(object symbol)
        {
        }
        public void ApplyTokens(object symbol)
        {
        }

        public void OnFinishClipboardCopy()
        {
        }
        public void OnFinishClipboardPaste()
        {
        }
        public void OnStartClipboardCopy()
        {
        }
        public void OnSave(int displayId, object el)
        {
        }
    }
}
