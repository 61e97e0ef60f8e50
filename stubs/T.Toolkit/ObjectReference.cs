// Stand-in for the vendor toolkit's link to the runtime's tags (the host's tag server), which is
// not here: written from its callers in the library. One in-memory table holds the tags; the host
// (example, tests) sets them through this class, and a write runs the handlers registered on that
// tag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace T.Toolkit
{
    public class ObjectReference
    {
        static readonly Dictionary<string, object> tags = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(ObjectReference Owner, Func<Task> Handler)> handlers = new List<(ObjectReference, Func<Task>)>();

        /// <summary>Raised on every write to a tag, with its name and value, for the host.</summary>
        public static event Action<string, object> TagWritten;

        readonly string tagName;
        readonly object constant;

        ObjectReference(string tagName, object constant)
        {
            this.tagName = tagName;
            this.constant = constant;
        }

        /// <summary>
        /// Null for empty text. "@Name" refers to the tag Name; a number or a quoted string is a
        /// constant, and so is any other text. A leading label "#Label:" is passed over.
        /// </summary>
        public static ObjectReference ParseExpression(string text, object context = null)
        {
            text = Regex.Replace(text ?? "", "^\\s*#[^:]*:", "").Trim();
            if (text.Length == 0) return null;
            if (text.StartsWith("@")) return new ObjectReference(text.Substring(1).Trim(), null);
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)) return new ObjectReference(null, number);
            if (text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"")) return new ObjectReference(null, text.Substring(1, text.Length - 2));
            return new ObjectReference(null, text);
        }

        public static ObjectReference ParseString(string text) => ParseExpression(text);

        /// <summary>Runs the handler once, so the current values show without waiting for a change.</summary>
        public static void AddEventToExecute(Action handler) => handler();

        public static void AddEventToExecute(Func<Task> handler) => handler().GetAwaiter().GetResult();

        public bool IsDatasetTable => tagName != null && tagName.StartsWith("Dataset.Table.", StringComparison.OrdinalIgnoreCase);

        public bool IsDatasetQuery => tagName != null && tagName.StartsWith("Dataset.Query.", StringComparison.OrdinalIgnoreCase);

        public object GetValue()
        {
            if (tagName == null) return constant;
            return tags.TryGetValue(tagName, out object value) ? value : null;
        }

        public Task<object> GetValueAsync(bool waitServer = false, object context = null) => Task.FromResult(GetValue());

        public void SetValue(object value) => Write(tagName, value);

        /// <summary>Writes one member of the tag, the tag "Name.Member".</summary>
        public void SetMemberValue(string memberName, object value) => Write(tagName + "." + memberName, value);

        /// <summary>Runs the handler each time the tag, or a member of it, is written.</summary>
        public void RegisterEvent(Action handler) => RegisterEvent(() => { handler(); return Task.CompletedTask; });

        public void RegisterEvent(Func<Task> handler)
        {
            if (tagName != null) handlers.Add((this, handler));
        }

        internal void Unregister() => handlers.RemoveAll(entry => entry.Owner == this);

        /// <summary>The dataset's table is what the host put in the tag, so the select completes at once.</summary>
        public Task BeginSelectCommandAsync(AsyncCallback callback)
        {
            callback(Task.CompletedTask);
            return Task.CompletedTask;
        }

        public int EndSelectCommand(IAsyncResult result) => 0;

        void Write(string name, object value)
        {
            if (tagName == null) return;
            tags[name] = value;
            TagWritten?.Invoke(name, value);
            foreach (var entry in handlers.Where(h => name.Equals(h.Owner.tagName, StringComparison.OrdinalIgnoreCase)
                                                   || name.StartsWith(h.Owner.tagName + ".", StringComparison.OrdinalIgnoreCase)).ToList())
                entry.Handler().GetAwaiter().GetResult();
        }
    }
}
