// Stand-in for the vendor toolkit's T.Toolkit namespace, which is not here: written from
// their callers in the library, with only the members they call. The enums hold every member name
// that any file uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using T.Library;

namespace T.Toolkit
{
    /// <summary>What the runtime and the designer call on every control.</summary>
    public interface IPortableControl
    {
        void EndInit();
        void StartRuntime();
        IControlConfig GetConfigControl();
        void GetStrings(object replaceControl);
        void ApplyStrings(object replaceControl);
        void GetLabels(object symbol);
        void ResolveLabels(object symbol);
        void GetTokens(object symbol);
        void ApplyTokens(object symbol);
        void OnStartClipboardCopy();
        void OnFinishClipboardCopy();
        void OnFinishClipboardPaste();
        void OnSave(int displayId, object el);
    }

    /// <summary>The scripts and style sheets the page loads for a control.</summary>
    public interface IHTML5ControlDependencies
    {
        string[] ControlDataJS { get; }
        string[] ControlDataCSS { get; }
    }

    public interface IControlConfig { }

    public interface IListChanged
    {
        void ListChanged(object o);
    }

    public enum eFieldTypeTk
    {
        All, Alphanumeric, AnyValueType, BasicString, BSTRING, Data, DATAONLY, DisplayExpression, EXPRESSION,
        FieldExpression, FieldLink, HeaderOrFootText, HtmlString, HtmlStringExpression, HtmlValueExpression,
        JavascriptExpression, Numeric, OBJECTREF, STIME, String, STRING, Tag, TagOrLabel, Text
    }

    public enum eEditFieldType { Value, Text, Integer }

    public enum eLegendShapeTk { Circle }

    public enum eLegendPositionTk { Right }

    /// <summary>How the designer edits a property.</summary>
    public class EditInfo
    {
        /// <summary>The flag the controls pass for an object field; the designer alone reads it.</summary>
        public EditInfo(bool objectField) { }

        public bool AllowLabel { get; set; } = true;
        public eEditFieldType FieldType { get; set; }

        public static EditInfo StringWithExpressions => new EditInfo(false) { FieldType = eEditFieldType.Text };
        public static EditInfo FactoryNumberOrObject => new EditInfo(true) { FieldType = eEditFieldType.Value };
        public static EditInfo FactoryObjectOrString => new EditInfo(true) { FieldType = eEditFieldType.Text };
    }

    public static class TK
    {
        public enum eTkHeaderAlignment
        {
            Top, TopLeft, TopRight, Bottom, BottomLeft, BottomRight, Left, Center, Right,
            HAlignLeft, HAlignRight, VAlignLeft, VAlignRight, CenterLeft, LeftCenter, RightCenter, None
        }

        public enum eTkTraceType { RUNTIMEERROR }

        public static T To<T>(this object value) => TConvert.To<T>(value);

        public static void Trace(string message, eTkTraceType type, params object[] details)
        {
            Console.Error.WriteLine(type + ": " + message + " " + string.Join(" ", details));
        }
    }

    /// <summary>Maps a column of a source table (ColumnName) to a timeline field (FieldName).</summary>
    public class ColumnData
    {
        public string ColumnName { get; set; }
        public string FieldName { get; set; }
        public bool ShowInTooltip { get; set; }
    }

    public class ColumnDataList : ObservableCollection<ColumnData>
    {
        /// <summary>Tells the list's watchers that the item changed.</summary>
        public void NotifyCollectionChanged(ColumnData item)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public static class PortableSerializer
    {
        public static object Deserialize(string xml, Type type)
        {
            using (var reader = new StringReader(xml))
                return new XmlSerializer(type).Deserialize(reader);
        }
    }
}
