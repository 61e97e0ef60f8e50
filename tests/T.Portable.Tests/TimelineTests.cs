/*
 * Feeds the timeline a DataTable through linked tags and inspects the grid it builds: a title row,
 * a row of segments sized by duration, a row of ticks and a row of time labels. Each segment's
 * column width is its length in minutes. Gaps before a row are filled with white, and rows are
 * clipped to the 10:00–11:00 window. A click writes the selection back to the Index and Row tags.
 */
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using T.Portable.Controls;
using T.Toolkit.Wpf;
using Xunit;

namespace T.Portable.Tests
{
    /// <summary>The timeline, over a 10:00–11:00 window, fed a table of (start, minutes, state, reason) rows.</summary>
    public class TimelineTests
    {
        /// <summary>
        /// Counts Timeline calls so that each test binds its own Line tags, since the tag table is
        /// shared across tests.
        /// </summary>
        static int lines;

        static TTimeline Timeline(TTimeline control, params (string Start, double Minutes, int State, string Reason)[] rows)
        {
            string line = "Line" + ++lines;
            var table = new DataTable();
            foreach (string column in new[] { "StartTime", "Duration", "State", "Reason", "Additional Data 1", "Additional Data 2", "Additional Data 3", "Additional Data 4", "Additional Data 5" })
                table.Columns.Add(column);
            // Each row is dated on one fixed day and gets a batch value in the first additional
            // column; the other four additional columns stay empty.
            foreach (var row in rows) table.Rows.Add("2026-12-14 " + row.Start, row.Minutes, row.State, row.Reason, "Batch:B-" + row.Start, "", "", "", "");
            Host.Tag(line + ".From", "2026-12-14 10:00");
            Host.Tag(line + ".To", "2026-12-14 11:00");
            Host.Tag(line + ".Events", table);
            control.LinkedValue = "@" + line + ".Events";
            control.StartDateTime = "@" + line + ".From";
            control.EndDateTime = "@" + line + ".To";
            // Nothing here writes the Index and Row tags; the control writes them when a segment
            // is clicked.
            control.SelectedIndex = "@" + line + ".Index";
            control.SelectedRow = "@" + line + ".Row";
            return Host.Start(control);
        }

        /// <summary>
        /// Some rows of the root grid are wrapped in a Border, so the helper unwraps it before
        /// returning the inner grid.
        /// </summary>
        static Grid Part(TTimeline timeline, int row) => (Grid)(((Grid)timeline.Content).Children[row] is Border border ? border.Child : ((Grid)timeline.Content).Children[row]);

        static Rectangle[] Segments(TTimeline timeline) => Part(timeline, 1).Children.Cast<Rectangle>().ToArray();

        static double[] Minutes(TTimeline timeline) => Part(timeline, 1).ColumnDefinitions.Select(c => c.Width.Value).ToArray();

        [Fact]
        public void RowsBecomeSegmentsSizedByDurationAndFilledByStateWithFillersOverTheWindow()
        {
            var timeline = Timeline(new TTimeline(), ("10:10", 20, 1, "Running"), ("10:40", 30, 3, "Jam"));

            // The columns are the 10:00–10:10 filler, the 20-minute row, the 10:30–10:40 filler,
            // and then the 30-minute row clipped to 20 at 11:00. Fillers are white, state 1 is
            // green and state 3 is red.
            Assert.Equal(new double[] { 10, 20, 10, 20 }, Minutes(timeline));
            Assert.Equal(new[] { Colors.White, Color.FromArgb(255, 76, 175, 80), Colors.White, Color.FromArgb(255, 244, 67, 54) },
                         Segments(timeline).Select(s => ((SolidColorBrush)s.Fill).Color));
            // Row segments carry a tooltip that names their table index; filler segments have
            // none.
            Assert.Equal("Index = 1\n", ((ToolTip)Segments(timeline)[3].ToolTip).Content);
            Assert.Null(Segments(timeline)[2].ToolTip);
        }

        [Fact]
        public void TicksAndTimeLabelsSpanTheWindow()
        {
            var timeline = Timeline(new TTimeline { ShowTicks = true, TickCount = 5 }, ("10:00", 60, 1, "Running"));

            Assert.Equal(5, Part(timeline, 2).Children.Count);
            // Five ticks over 60 minutes put a label every 60 / 4 = 15 minutes.
            Assert.Equal(new[] { "10:00", "10:15", "10:30", "10:45", "11:00" }, Part(timeline, 3).Children.Cast<Label>().Select(l => (string)l.Content));
        }

        [Fact]
        public void ClickOnASegmentWritesTheSelectionTagsAndOpensItsTooltip()
        {
            var timeline = new TTimeline { ShowTooltipOnClick = true };
            timeline.XmlString = "<ArrayOfColumnData>" +
                string.Concat(new[] { "StartTime", "Duration", "State", "Reason" }.Select(f => $"<ColumnData><ColumnName>{f}</ColumnName><FieldName>{f}</FieldName><ShowInTooltip>{f == "Reason"}</ShowInTooltip></ColumnData>".Replace("True", "true").Replace("False", "false"))) +
                "</ArrayOfColumnData>";
            Timeline(timeline, ("10:10", 20, 2, "Setup"), ("10:30", 30, 1, "Running"));
            // Read after Timeline so that it names the tags that call just bound.
            string line = "Line" + lines;

            // Segment 2 follows the 10:00–10:10 filler and the Setup row, so it is the Running
            // row, table index 1.
            Segments(timeline)[2].RaiseMouseLeftButtonDown();
            Assert.Equal("1", Host.TagValue(line + ".Index"));
            Assert.Equal("1", Host.TagValue(line + ".Row.State"));
            Assert.Equal("Running", Host.TagValue(line + ".Row.Reason"));
            // The selection tags receive the row's values as strings.
            Assert.Equal("30", Host.TagValue(line + ".Row.Duration"));
            var tooltip = (ToolTip)Segments(timeline)[2].ToolTip;
            Assert.Equal("Index = 1\nReason = Running\n", tooltip.Content);
            Assert.True(tooltip.IsOpen);

            // A right click closes the tooltip that the left click opened.
            Segments(timeline)[2].RaiseMouseRightButtonDown();
            Assert.False(tooltip.IsOpen);
        }

        [Fact]
        public void LinkedTitleSetsTheTitleText()
        {
            Host.Tag("Packing.Title", "Packing line 1");
            var timeline = Timeline(new TTimeline { ControlTitle = "@Packing.Title" }, ("10:00", 60, 1, "Running"));
            Assert.Equal("Packing line 1", ((TextBlock)Part(timeline, 0).Children[0]).Text);

            Host.Tag("Packing.Title", "Packing line 2");
            Assert.Equal("Packing line 2", ((TextBlock)Part(timeline, 0).Children[0]).Text);
        }

        [Fact]
        public void DesignModeDrawsTheMockPreview()
        {
            WK.IsDesignMode = true;
            try
            {
                var timeline = Host.Show(new TTimeline { ShowTicks = true });
                Assert.NotEmpty(Segments(timeline));
                // With no table in design mode, the mock preview still shows segments and five
                // time labels.
                Assert.Equal(5, Part(timeline, 3).Children.Count);
            }
            finally
            {
                WK.IsDesignMode = false;
            }
        }

        [Fact]
        public void ASingleRowGetsTheLeadInFillerAndATrailingBlank()
        {
            // A 10:30 start leaves a 30-minute lead-in filler, and the 20 minutes after the row
            // ends form a trailing blank.
            Assert.Equal(new double[] { 30, 10, 20 }, Minutes(Timeline(new TTimeline(), ("10:30", 10, 1, "Running"))));
        }

        [Fact]
        public void TheFillerBeforeANextRowIsClippedAtTheWindowEndAndARowPastTheEndIsDropped()
        {
            // The filler running toward 11:30 is cut at 11:00, giving 30, and the row that starts
            // past the window is not drawn.
            Assert.Equal(new double[] { 30, 30 }, Minutes(Timeline(new TTimeline(), ("10:00", 30, 1, "Running"), ("11:30", 5, 2, "Setup"))));
        }

        [Fact]
        public void ATableOfTheFourCoreColumnsAloneIsDrawn()
        {
            var table = new DataTable();
            foreach (string column in new[] { "StartTime", "Duration", "State", "Reason" })
                table.Columns.Add(column);
            table.Rows.Add("2026-12-14 10:00", 60, 1, "Running");
            Host.Tag("Core.From", "2026-12-14 10:00");
            Host.Tag("Core.To", "2026-12-14 11:00");
            Host.Tag("Core.Events", table);

            var timeline = Host.Start(new TTimeline { LinkedValue = "@Core.Events", StartDateTime = "@Core.From", EndDateTime = "@Core.To" });
            // Without the five Additional Data columns and without selection tags, the single row
            // still fills the hour.
            Assert.Equal(new double[] { 60 }, Minutes(timeline));
        }

        [Fact]
        public void ALastRowCrossingTheWindowEndIsClipped()
        {
            // The 90-minute row starting at 10:20 would end at 11:50, so it is cut to the 40
            // minutes left in the window.
            Assert.Equal(new double[] { 20, 40 }, Minutes(Timeline(new TTimeline(), ("10:00", 20, 1, "Running"), ("10:20", 90, 2, "Setup"))));
        }
    }
}
