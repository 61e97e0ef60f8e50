/*
 * Draws a horizontal timeline of state segments: each data row becomes a star-sized grid column
 * whose width is its duration in minutes, filled with the brush for its state, with optional tick
 * marks and time labels underneath. At runtime StartRuntime turns the linked strings into
 * ObjectReference instances and registers HandleTagEvent on them. HandleTagEvent reads the window
 * start and end, the title and the source table, then remaps the source through mColumnSet into
 * the fixed schema of mTimelineDataTable (GenerateDataTable) and triggers a full rebuild. Each
 * rebuild clears the three grids, lets UpdateTimeLineDataTable clip rows to the window and insert
 * filler rows into mUpdatedTimelineDataTable, and only then draws marks, ticks and labels. In
 * design mode the rebuild uses 21 generated mock rows instead. A left click on a segment writes
 * its fields to the selected-row and selected-index references and, in click mode, opens that
 * segment's tooltip.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using T.Toolkit;
using T.Toolkit.Wpf;
using System.Collections.Generic;
using T.Library;

namespace T.Portable.Controls
{
    public partial class TTimeline: UserControl, IPortableControl, IDisposable, INotifyPropertyChanged, IListChanged
    { 
        #region Elements
        /// <summary>
        /// Root layout element; all the grids below are drawn into by the timeline methods and
        /// emptied by ResetTimelineControl on every rebuild.
        /// </summary>
        private readonly Grid gridMain;
        private readonly Border mainBorder;
        /// <summary>
        /// Holds one row, one star-sized column per segment and one Rectangle per column.
        /// SetToolTipOnMouseClick and CloseTooltipOnMouseClick cast every child to Rectangle, so
        /// only rectangles may be added here.
        /// </summary>
        private readonly Grid grid_Marks;
        /// <summary>
        /// Receives tickCount - 1 equal columns with a tick rectangle on column edges, built by
        /// AddTimelineTicks.
        /// </summary>
        private readonly Grid grid_Ticks;
        private readonly Border borderTicks;
        /// <summary>
        /// Receives 2 * (tickCount - 1) equal columns so that inner labels can span two columns and
        /// centre on a tick boundary.
        /// </summary>
        private readonly Grid grid_Labels;
        /// <summary>
        /// HandleTagEvent writes the resolved title into this grid's first child, and only when
        /// that child is a TextBlock.
        /// </summary>
        private readonly Grid grid_Title;
        #endregion

        #region Fields
        /// <summary>
        /// Runtime references built by StartRuntime from StartDateTime, EndDateTime, SelectedRow
        /// and SelectedIndex. They stay null in design mode and when an expression does not parse;
        /// Dispose releases them.
        /// </summary>
        public ObjectReference mStartDateTimeRun;
        public ObjectReference mEndDateTimeRun;
        public ObjectReference mSelectedRowRun;
        public ObjectReference mSelectedIndexRun;

        /// <summary>
        /// Latest text read from the start and end references in HandleTagEvent. While empty,
        /// AddTimelineMarks, UpdateTimeLineDataTable and AddTimelineLabels fall back to the hour
        /// ending at the current time.
        /// </summary>
        private string endDateTimeStringValue;
        private string startDateTimeStringValue;

        private bool mShowTicks;
        private bool mShowTooltipOnHover;
        private bool mShowTooltipOnClick;
        private int mTickCount;
        private string mSelectedRow;
        private string mSelectedIndex;

        private double mTickThickness;
        private double mLabelFontSize;

        private Brush mState1Color;
        private Brush mState2Color;
        private Brush mState3Color;
        private Brush mState4Color;
        private Brush mTickColor;
        private Brush mLabelColor;

        /// <summary>
        /// Source rows in the fixed schema, produced by GenerateDataTable at runtime or
        /// GenerateMockTimelineData in design mode; not drawn directly.
        /// </summary>
        private DataTable mTimelineDataTable;
        /// <summary>
        /// Rebuilt by UpdateTimeLineDataTable on every redraw; holds the clipped rows plus the
        /// "Blank" and "Data not available" filler rows, and is the table AddTimelineMarks actually
        /// draws.
        /// </summary>
        private DataTable mUpdatedTimelineDataTable;
        
        private string mEndDateTime;
        private string mStartDateTime;

        private string mXmlString;

        private string _linkedValue;
        private string mControlTitle;

        /// <summary>
        /// Mapping from source columns (ColumnName) to fixed timeline fields (FieldName), with
        /// ShowInTooltip per field. Filled from XmlString or a default set in HandleTagEvent, and
        /// read by both tooltip builders.
        /// </summary>
        private List<ColumnData> mColumnSet;
        /// <summary>
        /// References for the title and the data source; both registered with HandleTagEvent so a
        /// change to either triggers a reload.
        /// </summary>
        private ObjectReference mControlObject;
        private ObjectReference mDataSourceObject;

        private ToolTip lastTooltipOpened;

        /// <summary>
        /// Mock window bounds written as text by GenerateMockTimelineData; in design mode every
        /// window calculation reads these instead of the live values.
        /// </summary>
        private string startTimeMockData;        
        private string endTimeMockData;
        /// <summary>
        /// Guards EndInit so that WK.EndInit runs at most once per instance.
        /// </summary>
        private bool endInitAlreadyRun = false;
        #endregion

        #region Properties
        public bool ShowTicks
        {
            get { return mShowTicks; }
            set
            {
                if (mShowTicks == value)
                {
                    return;
                }
                mShowTicks = value;
                NotifyPropertyChanged(nameof(ShowTicks));
            }
        }

        /// <summary>
        /// Click and hover tooltip modes exclude each other: setting one stores the opposite value
        /// in the other and raises change notifications for both properties.
        /// </summary>
        public bool ShowTooltipOnClick
        {
            get { return mShowTooltipOnClick; }
            set
            {
                if (mShowTooltipOnClick == value)
                {
                    return;
                }
                mShowTooltipOnClick = value;
                mShowTooltipOnHover = !value;
               
                NotifyPropertyChanged(nameof(ShowTooltipOnClick));
                NotifyPropertyChanged(nameof(ShowTooltipOnHover));
            }
        }
        
        private bool tooltipOpenedByClick = false;
        /// <summary>
        /// Mirror of ShowTooltipOnClick; AddTimelineMarks attaches hover tooltips only while this
        /// is true, and that choice is made when the rectangles are built, so a change shows after
        /// the next rebuild.
        /// </summary>
        public bool ShowTooltipOnHover
        {
            get { return mShowTooltipOnHover; }
            set
            {
                if (mShowTooltipOnHover == value)
                {
                    return;
                }
                mShowTooltipOnHover = value;
                mShowTooltipOnClick = !value;
               
                NotifyPropertyChanged(nameof(ShowTooltipOnHover));
                NotifyPropertyChanged(nameof(ShowTooltipOnClick));
            }
        }

        /// <summary>
        /// Number of ticks and labels drawn when ShowTicks is set; ticks sit on the edges of
        /// TickCount - 1 equal intervals, so 5 gives four intervals.
        /// </summary>
        public int TickCount
        {
            get { return mTickCount; }
            set
            {
                if (mTickCount == value)
                {
                    return;
                }
                mTickCount = value;
                NotifyPropertyChanged(nameof(TickCount));
            }
        }

        /// <summary>
        /// Expression text of the object that receives a clicked segment's fields; StartRuntime
        /// parses it into mSelectedRowRun.
        /// </summary>
        public string SelectedRow
        {
            get { return mSelectedRow; }
            set
            {
                if (mSelectedRow == value)
                {
                    return;
                }
                mSelectedRow = value;
                NotifyPropertyChanged(nameof(SelectedRow));
            }
        }

        /// <summary>
        /// Expression text of the object that receives a clicked segment's Index value;
        /// StartRuntime parses it into mSelectedIndexRun.
        /// </summary>
        public string SelectedIndex
        {
            get { return mSelectedIndex; }
            set
            {
                if (mSelectedIndex == value)
                {
                    return;
                }
                mSelectedIndex = value;
                NotifyPropertyChanged(nameof(SelectedIndex));
            }
        }

        public double TickThickness
        {
            get { return mTickThickness; }
            set
            {
                if (mTickThickness == value)
                {
                    return;
                }
                mTickThickness = value;
                NotifyPropertyChanged(nameof(TickThickness));
            }
        }

        public double LabelFontSize
        {
            get { return mLabelFontSize; }
            set
            {
                if (mLabelFontSize == value)
                {
                    return;
                }
                mLabelFontSize = value;
                NotifyPropertyChanged(nameof(LabelFontSize));
            }
        }

        /// <summary>
        /// Serialized List&lt;ColumnData&gt; column mapping. When non-empty, HandleTagEvent
        /// deserializes it on every call and replaces mColumnSet with the result.
        /// </summary>
        public string XmlString
        {
            get { return mXmlString; }
            set { mXmlString = value; }
        }

        /// <summary>
        /// GetStateColor casts the state brushes to SolidColorBrush, so these properties are
        /// expected to hold solid brushes.
        /// </summary>
        public Brush State1Color
        {
            get { return mState1Color; }
            set
            {
                if (mState1Color == value)
                {
                    return;
                }
                mState1Color = value;
                NotifyPropertyChanged(nameof(State1Color));
            }
        }

        public Brush State2Color
        {
            get { return mState2Color; }
            set
            {
                if (mState2Color == value)
                {
                    return;
                }
                mState2Color = value;
                NotifyPropertyChanged(nameof(State2Color));
            }
        }

        public Brush State3Color
        {
            get { return mState3Color; }
            set
            {
                if (mState3Color == value)
                {
                    return;
                }
                mState3Color = value;
                NotifyPropertyChanged(nameof(State3Color));
            }
        }

        public Brush State4Color
        {
            get { return mState4Color; }
            set
            {
                if (mState4Color == value)
                {
                    return;
                }
                mState4Color = value;
                NotifyPropertyChanged(nameof(State4Color));
            }
        }

        public Brush TickColor
        {
            get { return mTickColor; }
            set
            {
                if (mTickColor == value)
                {
                    return;
                }
                mTickColor = value;
                NotifyPropertyChanged(nameof(TickColor));
            }
        }

        public Brush LabelColor
        {
            get { return mLabelColor; }
            set
            {
                if (mLabelColor == value)
                {
                    return;
                }
                mLabelColor = value;
                NotifyPropertyChanged(nameof(LabelColor));
            }
        }
        
        /// <summary>
        /// Designer-facing column list, kept out of XML and designer serialization; ListChanged and
        /// NotifyCollectionChanged forward item changes to it in design mode.
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColumnDataList Columns { get; set; }

        /// <summary>
        /// The getter trims surrounding whitespace while the setter compares and stores the raw
        /// value, so values differing only in padding still count as a change.
        /// </summary>
        public string StartDateTime
        {
            get
            {
                return mStartDateTime?.Trim();
            }
            set
            {
                if(mStartDateTime == value)
                    return;

                mStartDateTime = value;
                NotifyPropertyChanged(nameof(StartDateTime));
            }
        }

        public string EndDateTime
        {
            get
            {
                return mEndDateTime?.Trim();
            }
            set
            {
                if(mEndDateTime == value)
                    return;

                mEndDateTime = value;
                NotifyPropertyChanged(nameof(EndDateTime));
            }
        }

        public string LinkedValue
        {
            get { return _linkedValue; }
            set
            {
                if (_linkedValue == value)
                {
                    return;
                }
                _linkedValue = value;
                NotifyPropertyChanged(nameof(LinkedValue));
            }
        }

        /// <summary>
        /// Write-only alias: OnSave stores LinkedValue under this name, and an assignment here
        /// writes the LinkedValue field directly without raising PropertyChanged.
        /// </summary>
        public string DataSource // For backward compatibility
        {
            set { _linkedValue = value; }
        }

        public string ControlTitle
        {
            get { return mControlTitle;}
            set
            {
                if (mControlTitle == value)
                {
                    return;
                }
                mControlTitle = value;
                NotifyPropertyChanged(nameof(ControlTitle));
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Builds the timeline once the control is loaded, using whatever data and window are
        /// current at that moment.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            GenerateTimelineControlElements();
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Repeated calls are ignored once the flag is set, so the WK.EndInit work happens at most
        /// once per instance.
        /// </summary>
        public void EndInit()
        {
            if (endInitAlreadyRun) return;
            endInitAlreadyRun = true;
            
            WK.EndInit(this);
        }

        private void ApplyChanges()
        {
            GenerateTimelineControlElements();
        }

        /// <summary>
        /// Only redraws in design mode; at runtime redraws come from HandleTagEvent when linked
        /// values change.
        /// </summary>
        public void ApplySettings()
        {
            if (WK.IsDesignMode)
            {
                ApplyChanges();
            }
        }
        #endregion

        #region Timeline Processing Methods

        /// <summary>
        /// Full rebuild path shared by OnLoaded, ApplyChanges and, through it, HandleTagEvent.
        /// </summary>
        private void GenerateTimelineControlElements()
        {
            // Clearing first keeps rebuilt rows, columns and children from stacking on top of
            // those of the previous draw.
            ResetTimelineControl();

            // In design mode any loaded data is discarded and replaced by mock rows, which also
            // sets the mock window that the later steps read.
            if (WK.IsDesignMode)
            {
                mTimelineDataTable = null;
                GenerateMockTimelineData();
            }

            AddTimelineMarks();

            // Ticks and labels are both driven by TickCount, so the two grids line up column for
            // column.
            if (ShowTicks)
            {
                AddTimelineTicks(TickCount);
                AddTimelineLabels(TickCount);
            }
        }

        /// <summary>
        /// Clears definitions as well as children, because every draw adds its own rows and columns
        /// and Grid would otherwise keep the old ones.
        /// </summary>
        private void ResetTimelineControl()
        {
            grid_Marks.RowDefinitions.Clear();
            grid_Marks.ColumnDefinitions.Clear();
            grid_Marks.Children.Clear();

            grid_Ticks.RowDefinitions.Clear();
            grid_Ticks.ColumnDefinitions.Clear();
            grid_Ticks.Children.Clear();

            grid_Labels.RowDefinitions.Clear();
            grid_Labels.ColumnDefinitions.Clear();
            grid_Labels.Children.Clear();
        }

        /// <summary>
        /// Mock data uses the same nine-column schema as GenerateDataTable, so the rest of the
        /// pipeline runs unchanged in design mode.
        /// </summary>
        private void GenerateMockTimelineData()
        {
            var data = new DataTable("TaskDetails");

            data.Columns.Add(Col.StartTime, typeof(DateTime));
            data.Columns.Add(Col.Duration, typeof(double));
            data.Columns.Add(Col.State, typeof(int));
            data.Columns.Add(Col.Reason, typeof(string));
            data.Columns.Add(Col.Extra1, typeof(string));
            data.Columns.Add(Col.Extra2, typeof(string));
            data.Columns.Add(Col.Extra3, typeof(string));
            data.Columns.Add(Col.Extra4, typeof(string));
            data.Columns.Add(Col.Extra5, typeof(string));

            DataRow row;
            var random = new Random();

            // The converted value is kept only when StartDateTime parses as a date and is not a
            // "Tag." reference; otherwise the mock window starts one hour before the current time.
            var startTime = TConvert.ToDateTime(StartDateTime);

            if (StartDateTime.StartsWith("Tag.") || !DateTime.TryParse(StartDateTime, out _))
            {
                startTime = DateTime.Now.AddHours(-1);
            }

            // The window is stored as text so that AddTimelineMarks, UpdateTimeLineDataTable and
            // AddTimelineLabels use exactly the bounds the mock rows were built for.
            startTimeMockData = startTime.ToString();

            // Same rule for the end: an unparseable value or a "Tag." reference makes the mock
            // window end at the current time.
            var finalTime = TConvert.ToDateTime(EndDateTime);

            if (EndDateTime.StartsWith("Tag.") || !DateTime.TryParse(EndDateTime, out _))
            {
                finalTime = DateTime.Now;
            }

            endTimeMockData = finalTime.ToString();

            var interval = finalTime - startTime;
            var intervalMilliseconds = interval.TotalMilliseconds;

            // The loop runs from 0 to numberOfMocks inclusive, so 21 rows are made; row i starts i
            // steps after the start, so the last row starts exactly at the window end.
            var numberOfMocks = 20;

            double actualInterval = 0;

            for (var i = 0; i <= numberOfMocks; i++)
            {
                row = data.NewRow();

                row[Col.StartTime] = startTime.AddMilliseconds(actualInterval);
                row[Col.Reason] = "";
                row[Col.Extra1] = "";
                row[Col.Extra2] = "";
                row[Col.Extra3] = "";
                row[Col.Extra4] = "";
                row[Col.Extra5] = "";

                // Duration is one step in minutes, so each row ends where the next starts. For a
                // one-hour window each row gets 180,000 ms, that is 3 minutes.
                actualInterval = (intervalMilliseconds / numberOfMocks) * (i + 1);

                var durationMinutes = (intervalMilliseconds / numberOfMocks) / 60000;

                row[Col.Duration] = durationMinutes;
                // Random.Next excludes its upper bound, so mock states are 1, 2 or 3 and
                // State4Color never shows in design mode.
                row[Col.State] = random.Next(1, 4);

                data.Rows.Add(row);
            }

            mTimelineDataTable = data;
            // Marks every generated row as unchanged so the table holds no pending additions.
            mTimelineDataTable.AcceptChanges();
        }

        /// <summary>
        /// Generate the timeline control based on the datasource.
        /// The datasource have to be a datatable with the following datacolumns:
        /// StartTime (datetime), DurationDecimalMinutes (double), State (string), Reason (string)
        /// </summary>
        private void AddTimelineMarks()
        {
            // Window defaults to the hour ending now, is overridden by the values read from the
            // start and end references, and in design mode by the mock bounds;
            // UpdateTimeLineDataTable and AddTimelineLabels repeat the same rule.
            DateTime startTimePortion = System.DateTime.Now.AddHours(-1);
            DateTime endTimePortion = System.DateTime.Now;

            if (!string.IsNullOrEmpty(startDateTimeStringValue))
            {
                startTimePortion = TConvert.ToDateTime(startDateTimeStringValue);
            }

            if (!string.IsNullOrEmpty(endDateTimeStringValue))
            {
                endTimePortion = TConvert.ToDateTime(endDateTimeStringValue);
            }

            if (WK.IsDesignMode)
            {
                startTimePortion = TConvert.ToDateTime(startTimeMockData);
                endTimePortion = TConvert.ToDateTime(endTimeMockData);
            }

            var timeSpanTimePortion = endTimePortion - startTimePortion;

            int tooltipHoverCounter = 0;
            int columnCounter = 0;

            // Runs before the null check, so mUpdatedTimelineDataTable always exists after a draw,
            // with zero rows when there is no source data.
            UpdateTimeLineDataTable();

            // The single star row is added even when there is no data, so an empty control still
            // has one layout row.
            var rd = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            grid_Marks.RowDefinitions.Add(rd);

            if (mTimelineDataTable == null)
            {
                return;
            }

            // Rows are drawn in table order, and each takes the next column index, so segment
            // order follows the order UpdateTimeLineDataTable produced.
            foreach (DataRow timelineData in mUpdatedTimelineDataTable.Rows)
            {
                // Star widths are relative: durations of 10 and 50 minutes give the two segments
                // one sixth and five sixths of the width.
                var colWidth = TConvert.ToDouble(timelineData[Col.Duration]);
                string strReason = TConvert.ToString(timelineData[Col.Reason]);

                // Filler rows made by UpdateTimeLineDataTable carry these reasons; matching is
                // case-insensitive, so both "Blank" and "blank" count and the segment gets no
                // tooltip or left-click handler.
                bool hasTooltip = !(string.Equals(strReason, "blank", StringComparison.OrdinalIgnoreCase)
                                   || string.Equals(strReason, "Data not available", StringComparison.OrdinalIgnoreCase));
                
               ColumnDefinition cd = new ColumnDefinition
                {
                    Width = new GridLength(colWidth, GridUnitType.Star)
                };
                grid_Marks.ColumnDefinitions.Add(cd);

                // Filler rows have state 0, which GetStateColor maps to white.
                Rectangle rect = new Rectangle
                {
                    Fill = GetStateColor(TConvert.To<int>(timelineData[Col.State]))
                };

                // Every segment, filler or not, gets the right-click handler so any segment can
                // close the open click tooltips.
                rect.MouseRightButtonDown += Rect_MouseRightButtonDown;

                if (hasTooltip)
                {
                    rect.MouseLeftButtonDown += this.Rect_MouseLeftButtonDown;
                    // Tag carries the tooltip text at index 0 and the full field list at index 1;
                    // Rect_MouseLeftButtonDown reads both slots.
                    rect.Tag = new object[] { this.GetTooltipContent(timelineData, tooltipHoverCounter), this.GetAllObjectsContent(timelineData, tooltipHoverCounter) };

                    if (ShowTooltipOnHover)
                    {
                        this.SetToolTipOnHover(rect, (rect.Tag as object[])[0]);
                    }

                    // The counter advances only for non-filler segments, so Index is the position
                    // among data segments; with a filler first, the first data segment still has
                    // Index 0.
                    tooltipHoverCounter++;
                }

                grid_Marks.Children.Add(rect);
                Grid.SetRow(rect, 0);
                // Post-increment places this rectangle in the column just added for it.
                Grid.SetColumn(rect, columnCounter++);
            }
        }

        /// <summary>
        /// Creates a fresh ToolTip each call and replaces any tooltip already on the element.
        /// </summary>
        private void SetToolTipOnHover(FrameworkElement el,  object content)
        {
            ToolTip tooltip = new ToolTip
            {
                Content = TConvert.ToString(content)
            };
            ToolTipService.SetToolTip(el, tooltip);
        }

        /// <summary>
        /// Reuses the element's ToolTip when it is already a ToolTip, otherwise creates one that
        /// ignores hit testing so it does not capture mouse input over the segment.
        /// </summary>
        private void SetToolTipOnMouseClick(FrameworkElement el, object content)
        {
            ToolTip tooltip = el.ToolTip as ToolTip;

            if(tooltip == null)
            {
                tooltip = new ToolTip
                {
                    IsHitTestVisible = false
                };
            }

            tooltip.Content = TConvert.ToString(content);

            // Forcing IsOpen to false before the final assignment makes that assignment an actual
            // opening even if this tooltip was already showing, placed at the current mouse
            // position.
            tooltip.IsOpen = false;
            tooltip.PlacementTarget = el;
            tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;

            el.ToolTip = tooltip;

            // Closes every segment's tooltip first, so at most one click tooltip is open at a
            // time.
            for (int children = 0; children < grid_Marks.Children.Count; children++)
            {
                Rectangle item = (Rectangle)grid_Marks.Children[children];

                if (item != null)
                {
                    var rctTooltip = item.ToolTip as ToolTip;

                    if (rctTooltip != null)
                    {
                        rctTooltip.IsOpen = false;
                    }
                }
            }

            tooltipOpenedByClick = true;
            tooltip.IsOpen = true;

        }

        /// <summary>
        /// Used by right-click in click mode; closes every segment's tooltip without removing it,
        /// so later clicks reuse it.
        /// </summary>
        private void CloseTooltipOnMouseClick()
        {
            for (int children = 0; children < grid_Marks.Children.Count; children++)
            {
                Rectangle item = (Rectangle)grid_Marks.Children[children];
                if (item != null)
                {
                    ToolTip rctTooltip = item.ToolTip as ToolTip;
                    if (rctTooltip != null)
                    {
                        rctTooltip.IsOpen = false;
                        rctTooltip = null;
                    }
                }
            }
        }

        /// <summary>
        /// It updates the data table for the timeline generation
        /// 1. Check the data, and complement the gaps if needed
        /// </summary>
        private void UpdateTimeLineDataTable()
        {
            // Window bounds follow the same default, live and design-mode rule as
            // AddTimelineMarks, and the output table is recreated on every call.
            DateTime startTimePortion = System.DateTime.Now.AddHours(-1);
            DateTime endTimePortion = System.DateTime.Now;

            if (!string.IsNullOrEmpty(startDateTimeStringValue))
            {
                startTimePortion = TConvert.ToDateTime(startDateTimeStringValue);
            }

            if (!string.IsNullOrEmpty(endDateTimeStringValue))
            {
                endTimePortion = TConvert.ToDateTime(endDateTimeStringValue);
            }

            if (WK.IsDesignMode)
            {
                startTimePortion = TConvert.ToDateTime(startTimeMockData);
                endTimePortion = TConvert.ToDateTime(endTimeMockData);
            }

            // Same schema as the source table; filler rows fill only the first four columns and
            // leave the extra columns as DBNull.
            mUpdatedTimelineDataTable = new DataTable();
            mUpdatedTimelineDataTable.Columns.Add(Col.StartTime, typeof(DateTime));
            mUpdatedTimelineDataTable.Columns.Add(Col.Duration, typeof(double));
            mUpdatedTimelineDataTable.Columns.Add(Col.State, typeof(int));
            mUpdatedTimelineDataTable.Columns.Add(Col.Reason, typeof(string));
            mUpdatedTimelineDataTable.Columns.Add(Col.Extra1, typeof(string));
            mUpdatedTimelineDataTable.Columns.Add(Col.Extra2, typeof(string));
            mUpdatedTimelineDataTable.Columns.Add(Col.Extra3, typeof(string));
            mUpdatedTimelineDataTable.Columns.Add(Col.Extra4, typeof(string));
            mUpdatedTimelineDataTable.Columns.Add(Col.Extra5, typeof(string));

            if (mTimelineDataTable != null)
            {
                // Rows are assumed to be ordered by start time: gaps are measured only against the
                // next row, and only the first and last rows are compared with the window edges.
                for (int timelineRowCounter = 0; timelineRowCounter < mTimelineDataTable.Rows.Count; timelineRowCounter++)
                {
                    var timelineData = mTimelineDataTable.Rows[timelineRowCounter];
                    var stTimePortionString = TConvert.ToString(timelineData[Col.StartTime]);

                    // A row with an empty start time is treated as starting at the window start.
                    var timePortionStartTime = string.IsNullOrEmpty(stTimePortionString) ? startTimePortion : TConvert.ToDateTime(stTimePortionString);
                    var timePortionDuration = TConvert.To<double>(timelineData[Col.Duration]);
                    int timePortionState = TConvert.To<int>(timelineData[Col.State]);
                    string timePortionReason = TConvert.To<string>(timelineData[Col.Reason]);
                    string timePortionExtra1 = TConvert.To<string>(timelineData[Col.Extra1]);
                    string timePortionExtra2 = TConvert.To<string>(timelineData[Col.Extra2]);
                    string timePortionExtra3 = TConvert.To<string>(timelineData[Col.Extra3]);
                    string timePortionExtra4 = TConvert.To<string>(timelineData[Col.Extra4]);
                    string timePortionExtra5 = TConvert.To<string>(timelineData[Col.Extra5]);

                    // Check if the first row in the dataset is higher than the start time portion, then fill the difference units with blank
                    if (timelineRowCounter == 0)
                    {
                        // Example: window starts at 09:00 and the first row at 09:10, so a state 0
                        // "Data not available" row of 10 minutes is inserted before it. The first
                        // row itself is then handled by the branches below as usual.
                        if (timePortionStartTime > startTimePortion)
                        {
                            TimeSpan tsLastBitTimePortion = timePortionStartTime - startTimePortion;
                            mUpdatedTimelineDataTable.Rows.Add(new object[] { startTimePortion, tsLastBitTimePortion.TotalMinutes, 0, "Data not available" });
                        }
                    }

                    //
                    // Last index
                    //
                    if (timelineRowCounter == mTimelineDataTable.Rows.Count - 1)
                    {
                        // A last row that starts at or after the window end is dropped; otherwise
                        // its end time selects one of three cases.
                        if (timePortionStartTime < endTimePortion)
                        {
                            // Ends exactly at the window end: kept unchanged.
                            if (timePortionStartTime.AddMinutes(timePortionDuration) == endTimePortion)
                            {
                                mUpdatedTimelineDataTable.Rows.Add(new object[] { timePortionStartTime, timePortionDuration, timePortionState, timePortionReason, timePortionExtra1,
                                    timePortionExtra2, timePortionExtra3, timePortionExtra4, timePortionExtra5 });
                            }
                            else if (timePortionStartTime.AddMinutes(timePortionDuration) < endTimePortion)
                            {
                                // Ends early: kept, followed by a "Blank" row up to the window
                                // end; ending at 09:50 in a window closing at 10:00 adds 10 blank
                                // minutes.
                                mUpdatedTimelineDataTable.Rows.Add(new object[] { timePortionStartTime, timePortionDuration, timePortionState, timePortionReason, timePortionExtra1,
                                    timePortionExtra2, timePortionExtra3, timePortionExtra4, timePortionExtra5 });

                                // The filler starts where the last row ends and lasts until the
                                // window end.
                                TimeSpan tsLastBitTimePortion = endTimePortion - timePortionStartTime.AddMinutes(timePortionDuration);
                                mUpdatedTimelineDataTable.Rows.Add(new object[] { timePortionStartTime.AddMinutes(timePortionDuration), tsLastBitTimePortion.TotalMinutes, 0, "Blank"});
                            }
                            else if (timePortionStartTime.AddMinutes(timePortionDuration) > endTimePortion)
                            {
                                // Ends late: the duration is clipped at the window end, so a row
                                // starting at 09:50 for 20 minutes in a window closing at 10:00 is
                                // kept with 10 minutes.
                                TimeSpan tsLastBitTimePortion = endTimePortion - timePortionStartTime;
                                mUpdatedTimelineDataTable.Rows.Add(new object[] { timePortionStartTime, tsLastBitTimePortion.TotalMinutes, timePortionState, timePortionReason, timePortionExtra1,
                                    timePortionExtra2, timePortionExtra3, timePortionExtra4, timePortionExtra5 });
                            }
                        }

                    }

                    //
                    // Middle indexes
                    //
                    else
                    {
                        // If both, start time and end time is inside the timeportion, add it
                        if (timePortionStartTime >= startTimePortion && timePortionStartTime <= endTimePortion)
                        {
                            // Middle rows are kept only when they start inside the window and end
                            // no later than its end; rows starting before the window or running
                            // past its end are left out.
                            if (timePortionStartTime.AddMinutes(timePortionDuration) <= endTimePortion)
                            {
                                mUpdatedTimelineDataTable.Rows.Add(new object[] { timePortionStartTime, timePortionDuration, timePortionState, timePortionReason, timePortionExtra1,
                                    timePortionExtra2, timePortionExtra3, timePortionExtra4, timePortionExtra5 });

                                // The lookahead at index + 1 always exists because this branch
                                // never runs for the last row. Example: a row from 09:00 for 5
                                // minutes followed by one at 09:10 yields a 5-minute "Blank" row
                                // starting at 09:05.
                                var nextTimePortion = TConvert.To<DateTime>(mTimelineDataTable.Rows[timelineRowCounter + 1][Col.StartTime]);
                                if (nextTimePortion > endTimePortion) nextTimePortion = endTimePortion;

                                // A gap before the next row's start, or before the window end when
                                // that comes first, becomes a "Blank" row. Overlapping rows get no
                                // filler.
                                if (nextTimePortion > timePortionStartTime.AddMinutes(timePortionDuration))
                                {
                                    TimeSpan tsDifference = nextTimePortion - timePortionStartTime.AddMinutes(timePortionDuration);
                                    mUpdatedTimelineDataTable.Rows.Add(new object[] { timePortionStartTime.AddMinutes(timePortionDuration), tsDifference.TotalMinutes, 0, "Blank" });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Left-click on a data segment: pushes each "Name = value" line of the Tag's full field
        /// text to the selected references, then opens the tooltip in click mode.
        /// </summary>
        private void Rect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rctClicked = (sender as Rectangle);
            Dictionary<string, string> defaultValues = new Dictionary<string, string>
            {
                { "State", "0" },
                { "Reason", string.Empty },
                { "StartTime", DateTime.MinValue.ToString() },
                { "Duration", "0" }
            };

            var rctTag = (rctClicked.Tag as object[]);

            string[] strSepArr = new string[] { "\n" };

            // Lines come from GetAllObjectsContent, one per field, joined with newlines; empty
            // lines are dropped.
            string[] strTagSplitted = (rctTag[1] as string).Split(strSepArr, StringSplitOptions.RemoveEmptyEntries);

            foreach (string item in strTagSplitted)
            {
                // Splitting on every '=' means only the text between the first and second '=' is
                // used as the value.
                string[] tagItem = item.Split('=');

                if (tagItem != null && tagItem.Length > 1)
                {
                    var tagName = tagItem[0];

                    if (!string.IsNullOrEmpty(tagName))
                    {
                        tagName = tagName.Trim();

                        var tagValue = tagItem[1];

                        // Lines with an empty name or value are skipped, so nothing is written for
                        // them.
                        if (!string.IsNullOrEmpty(tagValue))
                        {
                            tagValue = tagValue.Trim();

                            System.Console.WriteLine("About to set value to Tag -> Name: " + tagName + " | Value: " + tagValue);

                            // The Index line goes to the selected-index reference; every other
                            // line, such as State, StartTime, EndTime, Duration, Reason or an
                            // extra-data label, is written as a member of the selected-row
                            // reference.
                            if (tagName.Equals("Index", StringComparison.OrdinalIgnoreCase))
                            {
                                SetSelectedIndexToTag(tagValue);
                            }
                            else
                            {
                                SetSelectedRowToTag(tagName, tagValue);
                            }
                            
                        }
                    }
                    
                }
            }

            // In hover mode the tooltip was already attached when the rectangle was built, so only
            // click mode opens one here.
            if (this.ShowTooltipOnClick)
            {
                this.SetToolTipOnMouseClick((Rectangle)sender, rctTag[0] as string);
            }
        }

        /// <summary>
        /// Right-click closes all segment tooltips, but only in click mode and only when the sender
        /// is a Rectangle.
        /// </summary>
        private void Rect_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!ShowTooltipOnClick) return;
            if (!(sender is Rectangle)) return;
            CloseTooltipOnMouseClick();
        }

        /// <summary>
        /// To build the content of the timeline portion that is written to the selected row on click
        /// </summary>
        /// <param name="timelineData">Current timeline data row to use for the content</param>
        /// <returns></returns>
        private string GetAllObjectsContent(DataRow timelineData, int index)
        {
            // Builds one "Name = value" line per field present in mColumnSet, ignoring
            // ShowInTooltip; Index always comes first. Rect_MouseLeftButtonDown splits this text
            // back into name and value pairs.
            StringBuilder sb = new StringBuilder( string.Format("Index = {0}\n", index));

            var col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.State);
            if (col != null)
            {
                sb.Append( string.Format("State = {0}\n", TConvert.ToInt(timelineData[Col.State])));
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.StartTime);
            if (col != null)
            {
                sb.Append(string.Format("StartTime = {0}\n", TConvert.ToDateTime(timelineData[Col.StartTime])));
                // EndTime is derived rather than stored: start plus Duration in minutes, so 10:00
                // with 15 gives 10:15. It is written only when StartTime is mapped.
                var sdt = TConvert.To<DateTime>(timelineData[Col.StartTime]);
                var endTime = sdt.AddMinutes(TConvert.To<double>(timelineData[Col.Duration]));

                sb.Append(string.Format("EndTime = {0}\n", endTime));
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Duration);
            if (col != null)
            {
                sb.Append(string.Format("Duration = {0}\n", TConvert.To<double>(timelineData[Col.Duration])));
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Reason);
            if (col != null)
            {
                sb.Append( "Reason = " + TConvert.To<string>(timelineData[Col.Reason]) + "\n");
            }

            // Extra fields appear only when their text splits into a label and a value; "Shift:B"
            // becomes "Shift = B", while an empty value produces no line.
            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra1);
            if (col != null && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra1]), out var extra1))
            {
                sb.Append( extra1[0] + " = " + extra1[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra2);
            if (col != null && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra2]), out var extra2))
            {
                sb.Append(extra2[0] + " = " + extra2[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra3);
            if (col != null && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra3]), out var extra3))
            {
                sb.Append(extra3[0] + " = " + extra3[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra4);
            if (col != null && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra4]), out var extra4))
            {
                sb.Append(extra4[0] + " = " + extra4[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra5);
            if (col != null && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra5]), out var extra5))
            {
                sb.Append(extra5[0] + " = " + extra5[1] + "\n");
            }

            return sb.ToString();
        }
       
        private string GetTooltipContent(DataRow timelineData, int index)
        {
            // Same layout as GetAllObjectsContent, but each field appears only when its ColumnData
            // has ShowInTooltip set; the Index line is always included.
            StringBuilder sb = new StringBuilder(string.Format("Index = {0}\n", index));

            var col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.State);
            if (col != null && col.ShowInTooltip)
            {
                sb.Append(string.Format("State = {0}\n", TConvert.To<int>(timelineData[Col.State])));
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.StartTime);
            if (col != null && col.ShowInTooltip)
            {
                // EndTime is again start plus Duration minutes and is shown together with
                // StartTime.
                sb.Append(string.Format("StartTime = {0}\n", TConvert.To<DateTime>(timelineData[Col.StartTime])));
                sb.Append(string.Format("EndTime = {0}\n",
                    TConvert.To<DateTime>(timelineData[Col.StartTime]).AddMinutes(TConvert.To<double>(timelineData[Col.Duration]))));
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Duration);
            if (col != null && col.ShowInTooltip)
            {
                sb.Append(string.Format("Duration = {0}\n", TConvert.To<double>(timelineData[Col.Duration])));
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Reason);
            if (col != null && col.ShowInTooltip)
            {
                sb.Append("Reason = " + TConvert.To<string>(timelineData[Col.Reason]) + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra1);
            if (col != null && col.ShowInTooltip && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra1]), out var extra1))
            {
                sb.Append(extra1[0] + " = " + extra1[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra2);
            if (col != null && col.ShowInTooltip && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra2]), out var extra2))
            {
                sb.Append(extra2[0] + " = " + extra2[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra3);
            if (col != null && col.ShowInTooltip && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra3]), out var extra3))
            {
                sb.Append(extra3[0] + " = " + extra3[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra4);
            if (col != null && col.ShowInTooltip && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra4]), out var extra4))
            {
                sb.Append(extra4[0] + " = " + extra4[1] + "\n");
            }

            col = mColumnSet.FirstOrDefault(x => x.FieldName == Col.Extra5);
            if (col != null && col.ShowInTooltip && GetAdditionalDataForTooltip(TConvert.To<string>(timelineData[Col.Extra5]), out var extra5))
            {
                sb.Append(extra5[0] + " = " + extra5[1] + "\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Extra values are stored as "Label:value" by GenerateDataTable; null or empty text
        /// returns false with a null array.
        /// </summary>
        private bool GetAdditionalDataForTooltip(string data, out string[] tooltipdata)
        {
            if (string.IsNullOrEmpty(data))
            {
                tooltipdata = null;
                return false;
            }

            // Splits at the first ':' only and drops empty parts, so "Shift:B:2" gives "Shift" and
            // "B:2", while ":B" or "Shift:" gives a single part and false.
            tooltipdata = data.Split(new char[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
            return tooltipdata.Length > 1;
        }

        /// <summary>
        /// Generate tick timeline tags based on the start hour and the end hour present on the data table
        /// </summary>
        /// <param name="tickCount">Amount of tick to display on the timeline control</param>
        private void AddTimelineTicks(int tickCount)
        {
            // With tickCount 5 the loop creates four equal columns.
            var tickInBetween = tickCount - 1;

            RowDefinition rd = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            grid_Ticks.RowDefinitions.Add(rd);

            for (var tickCounter= 0;tickCounter < tickInBetween; tickCounter++)
            {
                ColumnDefinition cd = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                grid_Ticks.ColumnDefinitions.Add(cd);

                // Only the first column gets a left-edge tick; every column gets a right-edge
                // tick, so tickCount ticks in all sit on the column boundaries. A tickCount below
                // 2 adds no columns and no ticks.
                if (tickCounter == 0)
                {
                    this.AddTimelineTicks(grid_Ticks, tickCounter, HorizontalAlignment.Left);
                    this.AddTimelineTicks(grid_Ticks, tickCounter, HorizontalAlignment.Right);
                }
                else
                {
                    this.AddTimelineTicks(grid_Ticks, tickCounter, HorizontalAlignment.Right);
                }                
            }
        }

        private void AddTimelineTicks(Grid grid, int columnNumber, HorizontalAlignment horizontalAlignment)
        {
            // TickThickness sets both the width and the stroke thickness, and the alignment pins
            // the tick to the left or right edge of its column.
            Rectangle tick = new Rectangle
            {
                Width = TickThickness,
                Fill = TickColor,
                Stroke = TickColor,
                StrokeThickness = TickThickness,
                HorizontalAlignment = horizontalAlignment
            };

            grid.Children.Add(tick);
            Grid.SetRow(tick, 0);
            Grid.SetColumn(tick, columnNumber);
        }

        /// <summary>
        /// Generate tick timeline labels based on the tick timeline plus another column at the beginning of the row
        /// Usually the tickCount param gonna be odd, for example 5 (Same amount of ticks generated on the <see cref="AddTimelineTicks(int)"/> method
        /// </summary>
        /// <param name="tickCount">Amount of ticks labels to display on the timeline control</param>
        private void AddTimelineLabels(int tickCount)
        {
            // Window bounds follow the same default, live and design-mode rule as
            // AddTimelineMarks, so the labels match the drawn segments.
            var startTime = System.DateTime.Now.AddHours(-1);
            var endTime = System.DateTime.Now;


            if (!string.IsNullOrEmpty(startDateTimeStringValue))
            {
                startTime = TConvert.ToDateTime(startDateTimeStringValue);
            }

            if (!string.IsNullOrEmpty(endDateTimeStringValue))
            {
                endTime = TConvert.ToDateTime(endDateTimeStringValue);
            }

            if (WK.IsDesignMode)
            {
                startTime = TConvert.ToDateTime(startTimeMockData);
                endTime = TConvert.ToDateTime(endTimeMockData);
            }

            int columnCounter = 0;
            // Labels use twice the tick intervals as columns so inner labels can span two columns
            // centred on a tick; tickCount 5 gives eight columns.
            var tickInBetween = tickCount - 1;
            var tickLabels = GetTickTimeLabels(startTime, endTime, tickCount);
            var dateTickLabels = GetTickDateLabels(startTime, endTime, tickCount);

            RowDefinition rd = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            grid_Labels.RowDefinitions.Add(rd);

            // Each of these columns is half a tick interval wide, so the edge between columns 2k
            // and 2k+1 lines up with a tick.
            for (var tickLabelsCounter = 0; tickLabelsCounter < 2 * tickInBetween; tickLabelsCounter++)
            {
                ColumnDefinition cd = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                grid_Labels.ColumnDefinitions.Add(cd);
            }

            // One label per tick: the first is left-aligned in column 0, the last is right-aligned
            // at the end, and each inner label spans two columns and is centred.
            for (var tickLabelCounter = 0; tickLabelCounter < tickLabels.Count(); tickLabelCounter++)
            {
                if (tickLabelCounter == 0)
                {
                    Label label = new Label()
                    {
                        Content = tickLabels[tickLabelCounter],
                        Foreground = LabelColor,
                        FontSize = LabelFontSize,
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    // The hover text adds the date, so the label shows the time while the tooltip
                    // shows time and date.
                    this.SetToolTipOnHover(label, tickLabels[tickLabelCounter] + " " + dateTickLabels[tickLabelCounter]);

                    grid_Labels.Children.Add(label);
                    Grid.SetRow(label, 0);
                    Grid.SetColumnSpan(label, 1);
                    Grid.SetColumn(label, columnCounter);

                    columnCounter++;
                }

                else if (tickLabelCounter == tickLabels.Count() - 1)
                {
                    Label label = new Label()
                    {
                        Content = tickLabels[tickLabelCounter],
                        Foreground = LabelColor,
                        FontSize = LabelFontSize,
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };

                    this.SetToolTipOnHover(label, tickLabels[tickLabelCounter] + " " + dateTickLabels[tickLabelCounter]);

                    grid_Labels.Children.Add(label);

                    Grid.SetRow(label, 0);
                    Grid.SetColumnSpan(label, 1);
                    // The index equals the column count, one past the last column, and Grid places
                    // such an index in the last column, where right alignment puts the label at
                    // the right edge.
                    Grid.SetColumn(label, grid_Labels.ColumnDefinitions.Count);
                }

                else
                {
                    Label label = new Label()
                    {
                        Content = tickLabels[tickLabelCounter],
                        Foreground = LabelColor,
                        FontSize = LabelFontSize,
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Center
                    };

                    this.SetToolTipOnHover(label, tickLabels[tickLabelCounter] + " " + dateTickLabels[tickLabelCounter]);

                    grid_Labels.Children.Add(label);

                    Grid.SetRow(label, 0);
                    // With tickCount 5 the inner labels take columns 1–2, 3–4 and 5–6, centred at
                    // a quarter, a half and three quarters of the width, matching the ticks.
                    Grid.SetColumnSpan(label, 2);
                    Grid.SetColumn(label, columnCounter);

                    columnCounter += 2;
                }
            }
        }

        /// <summary>
        /// Produces tickCount time labels in 24-hour "HH:mm" form, each one step after the
        /// previous.
        /// </summary>
        private IList<string> GetTickTimeLabels(DateTime startTime, DateTime endTime, int tickCount)
        {
            var tickInBetween = tickCount - 1;
            List<string> tickLabelCollection = new List<string>();
            List<DateTime> ticksCollection = new List<DateTime>();

            // The step is the window divided into tickCount - 1 equal parts in ticks; one hour
            // with 5 ticks gives 15 minutes, so labels run 09:00, 09:15, 09:30, 09:45, 10:00.
            long ticks = (endTime - startTime).Ticks / tickInBetween;

            ticksCollection.Add(startTime);
            tickLabelCollection.Add(startTime.ToString("HH:mm"));

            for (int tickCounter = 1; tickCounter <= tickInBetween; tickCounter++)
            {
                DateTime updatedStartTime = ticksCollection[tickCounter - 1].AddTicks(ticks);
                ticksCollection.Add(updatedStartTime);
                tickLabelCollection.Add(updatedStartTime.ToString("HH:mm"));
            }

            return tickLabelCollection;
        }

        /// <summary>
        /// Same stepping as GetTickTimeLabels but formatted "dd-MM-yyyy"; used only in label
        /// tooltips, index for index with the time labels.
        /// </summary>
        private IList<string> GetTickDateLabels(DateTime startTime, DateTime endTime, int tickCount)
        {
            var tickInBetween = tickCount - 1;
            List<string> tickLabelCollection = new List<string>();
            List<DateTime> ticksCollection = new List<DateTime>();

            long ticks = (endTime - startTime).Ticks / tickInBetween;

            ticksCollection.Add(startTime);
            tickLabelCollection.Add(startTime.ToString("dd-MM-yyyy"));

            for (int tickCounter = 1; tickCounter <= tickInBetween; tickCounter++)
            {
                DateTime updatedStartTime = ticksCollection[tickCounter - 1].AddTicks(ticks);
                ticksCollection.Add(updatedStartTime);
                tickLabelCollection.Add(updatedStartTime.ToString("dd-MM-yyyy"));
            }

            return tickLabelCollection;
        }

        private SolidColorBrush GetStateColor(int state)
        {
            // States 1 to 4 use the configured brushes; any other value, including the filler
            // rows' 0, gets a new white brush.
            switch (state)
            {
                case 1:
                    return (SolidColorBrush) State1Color;
                case 2:
                    return (SolidColorBrush) State2Color;
                case 3:
                    return (SolidColorBrush) State3Color;
                case 4:
                    return (SolidColorBrush) State4Color;
                default:
                    return new SolidColorBrush((System.Windows.Media.Colors.White));
            }
        }
        #endregion

        #region Tag Events

        private async Task RefreshDataSource()
        {
            // Parses the raw linked value (without the ".LocalContents.Table" suffix added in
            // StartRuntime) and starts an asynchronous select only for dataset table or dataset
            // query links.
            ObjectReference link = ObjectReference.ParseExpression(this._linkedValue);
            
            if (link == null) return;
            
            if (link.IsDatasetTable || link.IsDatasetQuery)
            {
                await link.BeginSelectCommandAsync(SelectCommandCallback);
            }
        }

        private void SelectCommandCallback(IAsyncResult result)
        {
            // Completion of the select started by RefreshDataSource; the link is parsed again to
            // decide whether it is a table or a query for the trace text.
            ObjectReference link = ObjectReference.ParseExpression(this._linkedValue);
            
            if (link == null) return;
            
            if (link.IsDatasetTable || link.IsDatasetQuery)
            {
                var what = (link.IsDatasetTable) ? "TimelineControl DataSetTable" : "TimelineControl DatasetQuery";

                // A nonzero result is reported as a runtime error trace with the link name
                // untokenized.
                if (link.EndSelectCommand(result) != 0)
                {
                    TK.Trace("Select Command Error", TK.eTkTraceType.RUNTIMEERROR, what,
                        WK.UntokenizeObjectName(_linkedValue));
                }
            }
        }

        private void SetSelectedRowToTag(string memberName, object value)
        {
            // No-op when StartRuntime did not run or the SelectedRow expression did not parse.
            if (this.mSelectedRowRun == null) return;
            mSelectedRowRun.SetMemberValue(memberName, value);
        }

        private void SetSelectedIndexToTag(object index)
        {
            // No-op when StartRuntime did not run or the SelectedIndex expression did not parse.
            if (this.mSelectedIndexRun == null) return;
            mSelectedIndexRun.SetValue(index);
        }

        private void GenerateDataTable(DataTable source, List<ColumnData> columnsSet)
        {
            // Copies each source row into the fixed nine-column schema, using columnsSet to map
            // source ColumnName to FieldName; unmapped fields stay empty. HandleTagEvent calls
            // this inside its try block, so a failure here is traced there and no redraw happens.
            mTimelineDataTable = new DataTable();

            var data = new DataTable("TaskDetails");

            data.Columns.Add(Col.StartTime, typeof(DateTime));
            data.Columns.Add(Col.Duration, typeof(double));
            data.Columns.Add(Col.State, typeof(int));
            data.Columns.Add(Col.Reason, typeof(string));
            data.Columns.Add(Col.Extra1, typeof(string));
            data.Columns.Add(Col.Extra2, typeof(string));
            data.Columns.Add(Col.Extra3, typeof(string));
            data.Columns.Add(Col.Extra4, typeof(string));
            data.Columns.Add(Col.Extra5, typeof(string));

            // Row order is kept exactly as in the source, and UpdateTimeLineDataTable relies on
            // that order for its gap and edge checks.
            foreach (DataRow dataSourceRow in source.Rows)
            {
                var row = data.NewRow();

                foreach (var column in columnsSet)
                {
                    // Fields whose name starts with "Additional Data" are stored as
                    // "SourceColumn:value". GetAdditionalDataForTooltip later splits them back into
                    // a label and a value.
                    if (column.FieldName.StartsWith("Additional Data"))
                    {
                        row[column.FieldName] = $"{column.ColumnName}:{dataSourceRow[column.ColumnName]}";
                    }
                    else
                    {
                        // Values are written as their ToString() text into the typed columns.
                        row[column.FieldName] = dataSourceRow[column.ColumnName].ToString();
                    }
                }

                data.Rows.Add(row);
            }

            mTimelineDataTable = data;
        }

        private void HandleTagSelectIndexEvent()
        {
        }

        private void HandleTagSelectRowEvent()
        {
        }

        /// <summary>
        /// Shared change handler for the start, end, title and data-source references, and called
        /// once directly at the end of StartRuntime. When a data source is linked, every call
        /// rebuilds the whole control, whichever reference fired.
        /// </summary>
        private void HandleTagEvent()
        {
            #region Label
            // These strings only feed the window calculations; they take effect in the rebuild
            // further down.
            if (mStartDateTimeRun != null)
            {
                var ts = TK.To<string>(mStartDateTimeRun.GetValue());
                startDateTimeStringValue = ts;
            }
                        
            if (mEndDateTimeRun != null)
            {
                var ts = TK.To<string>(mEndDateTimeRun.GetValue());
                endDateTimeStringValue = ts;
            }
            
            if (mControlObject != null)
            {
                TextBlock txtControlTitle = null;

                // The title is written only when grid_Title's first child is a TextBlock.
                if (this.grid_Title.Children.Count > 0)
                {
                    txtControlTitle = this.grid_Title.Children[0] as TextBlock;
                }
                
                if (txtControlTitle != null)
                {
                    var ts = TK.To<string>(mControlObject.GetValue());
                    txtControlTitle.Text = ts;
                }
            }

            #endregion

            #region General Data
            try
            {
                // Without a data-source reference nothing is reloaded or redrawn, even when the
                // start or end changed.
                if (this.mDataSourceObject != null)
                {
                    var dtSource = new DataTable();

                    object value = this.mDataSourceObject.GetValue();

                    // The mapping is re-read from XmlString on every call, so any edits made to
                    // mColumnSet since the last call are replaced.
                    if (!string.IsNullOrEmpty(XmlString))
                    {
                        this.mColumnSet = PortableSerializer.Deserialize(XmlString, typeof(List<ColumnData>)) as List<ColumnData>;
                    }

                    // A value that is not a DataTable leaves dtSource null, and GenerateDataTable
                    // then fails inside this try.
                    if (value != null)
                    {
                        dtSource = value as DataTable;
                    }

                    // With no configured mapping, each fixed field reads the source column of the
                    // same name; an additional data column only when the source has it.
                    if (mColumnSet == null ||
                        mColumnSet != null && mColumnSet.Count == 0)
                    {
                        // The default mapping is built only while mColumnSet is empty, so after
                        // the first call it is reused; extra columns are mapped only when the
                        // source has them.
                        if (mColumnSet == null)
                        {
                            mColumnSet = new List<ColumnData>();
                        }

                        mColumnSet.Add(new ColumnData { ColumnName = Col.StartTime, FieldName = Col.StartTime });
                        mColumnSet.Add(new ColumnData { ColumnName = Col.Duration, FieldName = Col.Duration });
                        mColumnSet.Add(new ColumnData { ColumnName = Col.State, FieldName = Col.State });
                        mColumnSet.Add(new ColumnData { ColumnName = Col.Reason, FieldName = Col.Reason });
                        if (dtSource?.Columns.Contains(Col.Extra1) == true) mColumnSet.Add(new ColumnData { ColumnName = Col.Extra1, FieldName = Col.Extra1 });
                        if (dtSource?.Columns.Contains(Col.Extra2) == true) mColumnSet.Add(new ColumnData { ColumnName = Col.Extra2, FieldName = Col.Extra2 });
                        if (dtSource?.Columns.Contains(Col.Extra3) == true) mColumnSet.Add(new ColumnData { ColumnName = Col.Extra3, FieldName = Col.Extra3 });
                        if (dtSource?.Columns.Contains(Col.Extra4) == true) mColumnSet.Add(new ColumnData { ColumnName = Col.Extra4, FieldName = Col.Extra4 });
                        if (dtSource?.Columns.Contains(Col.Extra5) == true) mColumnSet.Add(new ColumnData { ColumnName = Col.Extra5, FieldName = Col.Extra5 });
                    }

                    // Remapping must come before ApplyChanges because the rebuild reads
                    // mTimelineDataTable.
                    GenerateDataTable(dtSource, mColumnSet);

                    ApplyChanges();
                }
            }
            catch (Exception e)
            {
                TK.Trace(e.Message, TK.eTkTraceType.RUNTIMEERROR);
            }
            #endregion
        }
        #endregion

        #region Interface

        public static byte[] GetImage()
        {
            // Loads the control's icon as bytes from a resource inside its assembly.
            return WK.GetImageFromUri("pack://application:,,,/T.Portable.Controls.TTimeLine;component/TTimeLine.png");
        }

        public IControlConfig GetConfigControl()
        {
            return null;
        }

        public void GetStrings(object replaceControl)
        {
        }

        public void ApplyStrings(object replaceControl)
        {
        }

        /// <summary>
        /// Reports tokens for all six linked strings, each with its field type; ApplyTokens,
        /// GetLabels and ResolveLabels process the same six strings.
        /// </summary>
        public void GetTokens(object symbol)
        {
            WK.GetTokens(symbol, LinkedValue, eFieldTypeTk.OBJECTREF);
            WK.GetTokens(symbol, ControlTitle, eFieldTypeTk.BSTRING);
            WK.GetTokens(symbol, StartDateTime, eFieldTypeTk.STIME);
            WK.GetTokens(symbol, EndDateTime, eFieldTypeTk.STIME);
            WK.GetTokens(symbol, SelectedIndex, eFieldTypeTk.OBJECTREF);
            WK.GetTokens(symbol, SelectedRow, eFieldTypeTk.OBJECTREF);
        }

        /// <summary>
        /// Assigns through the properties, so each replaced string raises PropertyChanged.
        /// </summary>
        public void ApplyTokens(object symbol)
        {
            LinkedValue = WK.ApplyTokens(symbol, LinkedValue, eFieldTypeTk.OBJECTREF);
            ControlTitle = WK.ApplyTokens(symbol, ControlTitle, eFieldTypeTk.BSTRING);
            StartDateTime = WK.ApplyTokens(symbol, StartDateTime, eFieldTypeTk.STIME);
            EndDateTime = WK.ApplyTokens(symbol, EndDateTime, eFieldTypeTk.STIME);
            SelectedIndex = WK.ApplyTokens(symbol, SelectedIndex, eFieldTypeTk.OBJECTREF);
            SelectedRow = WK.ApplyTokens(symbol, SelectedRow, eFieldTypeTk.OBJECTREF);
        }

        public void GetLabels(object symbol)
        {
            WK.GetLabel(symbol, LinkedValue, eFieldTypeTk.OBJECTREF);
            WK.GetLabel(symbol, ControlTitle, eFieldTypeTk.BSTRING);
            WK.GetLabel(symbol, StartDateTime, eFieldTypeTk.STIME);
            WK.GetLabel(symbol, EndDateTime, eFieldTypeTk.STIME);
            WK.GetLabel(symbol, SelectedIndex, eFieldTypeTk.OBJECTREF);
            WK.GetLabel(symbol, SelectedRow, eFieldTypeTk.OBJECTREF);
        }

        /// <summary>
        /// Resolves the backing fields by reference, so these changes raise no PropertyChanged.
        /// </summary>
        public void ResolveLabels(object symbol)
        {
            WK.ResolveLabel(symbol, ref _linkedValue, eFieldTypeTk.OBJECTREF);
            WK.ResolveLabel(symbol, ref mControlTitle, eFieldTypeTk.BSTRING);
            WK.ResolveLabel(symbol, ref mStartDateTime, eFieldTypeTk.STIME);
            WK.ResolveLabel(symbol, ref mEndDateTime, eFieldTypeTk.STIME);
            WK.ResolveLabel(symbol, ref mSelectedIndex, eFieldTypeTk.OBJECTREF);
            WK.ResolveLabel(symbol, ref mSelectedRow, eFieldTypeTk.OBJECTREF);
        }

        /// <summary>
        /// Passes each linked string through the WK copy hook and stores the result;
        /// OnFinishClipboardCopy applies the matching finish step.
        /// </summary>
        public void OnStartClipboardCopy()
        {
            LinkedValue = WK.OnStartClipboardCopy(LinkedValue);
            ControlTitle = WK.OnStartClipboardCopy(ControlTitle);
            StartDateTime = WK.OnStartClipboardCopy(StartDateTime);
            EndDateTime = WK.OnStartClipboardCopy(EndDateTime);
            SelectedIndex = WK.OnStartClipboardCopy(SelectedIndex);
            SelectedRow = WK.OnStartClipboardCopy(SelectedRow);
        }

        public void OnFinishClipboardCopy()
        {
            LinkedValue = WK.OnFinishClipboardCopy(LinkedValue);
            ControlTitle = WK.OnFinishClipboardCopy(ControlTitle);
            StartDateTime = WK.OnFinishClipboardCopy(StartDateTime);
            EndDateTime = WK.OnFinishClipboardCopy(EndDateTime);
            SelectedIndex = WK.OnFinishClipboardCopy(SelectedIndex);
            SelectedRow = WK.OnFinishClipboardCopy(SelectedRow);
        }

        public void OnFinishClipboardPaste()
        {
            ControlTitle = WK.OnFinishClipboardPaste(ControlTitle);
            LinkedValue = WK.OnFinishClipboardPaste(LinkedValue);
            StartDateTime = WK.OnFinishClipboardPaste(StartDateTime);
            EndDateTime = WK.OnFinishClipboardPaste(EndDateTime);
            SelectedIndex = WK.OnFinishClipboardPaste(SelectedIndex);
            SelectedRow = WK.OnFinishClipboardPaste(SelectedRow);
        }

        /// <summary>
        /// It obtains the start and end times, if it's really a live object. It does the parsing of the expression for both
        /// creating the ObjectRef and adding the label HandleTagEvent method
        /// </summary>
        public void StartRuntime()
        {
            try
            {
                // Nothing is linked in design mode; the control keeps drawing mock data.
                if (WK.IsDesignMode)
                {
                    return ;
                }

                // Surrounding double quotes are removed before untokenizing the names of the start
                // and end objects.
                var startDateTimeName = StartDateTime.Trim('"');
                var startDateTimeString = WK.UntokenizeObjectName(startDateTimeName);

                mStartDateTimeRun = ObjectReference.ParseString(startDateTimeString);


                // Event registration is skipped while a report is updating; values are then read
                // once at the end of this method.
                if (!WK.IsUpdatingReport && mStartDateTimeRun != null)
                    this.mStartDateTimeRun.RegisterEvent(this.HandleTagEvent);

                var endDateTimeName = EndDateTime.Trim('"');
                var endDateTimeString = WK.UntokenizeObjectName(endDateTimeName);

                this.mEndDateTimeRun = ObjectReference.ParseString(endDateTimeString);

                if (!WK.IsUpdatingReport && this.mEndDateTimeRun != null)
                    this.mEndDateTimeRun.RegisterEvent(this.HandleTagEvent);

                //
                // Custom object for selecting a row on click
                //
                var varName = WK.UntokenizeObjectName(SelectedRow.Trim());
                // SelectedRow and SelectedIndex are parsed as expressions; their handlers are
                // registered only outside report updates.
                this.mSelectedRowRun = ObjectReference.ParseExpression(varName);

                if (!WK.IsUpdatingReport && this.mSelectedRowRun != null)
                    this.mSelectedRowRun.RegisterEvent(this.HandleTagSelectRowEvent);

                //
                // Custom object for selecting an index on click
                //
                var varIndexName = WK.UntokenizeObjectName(SelectedIndex.Trim());
                this.mSelectedIndexRun = ObjectReference.ParseExpression(varIndexName);

                if (!WK.IsUpdatingReport && this.mSelectedIndexRun != null)
                    this.mSelectedIndexRun.RegisterEvent(this.HandleTagSelectIndexEvent);

                string firstString = WK.UntokenizeObjectName(LinkedValue.Trim());

                if (string.IsNullOrEmpty(firstString))
                {
                    firstString = string.Empty;
                }

                firstString = firstString.Trim();

                // Dataset links are extended to their local table, so "Dataset.X" becomes
                // "Dataset.X.LocalContents.Table"; other links are used as written.
                if (firstString.StartsWith("@Dataset.", StringComparison.OrdinalIgnoreCase) 
                    || firstString.StartsWith("Dataset.", StringComparison.OrdinalIgnoreCase))
                {
                    firstString += ".LocalContents.Table";
                }

                mDataSourceObject = ObjectReference.ParseExpression(firstString);

                if (!WK.IsUpdatingReport && mDataSourceObject != null)
                {
                    mDataSourceObject.RegisterEvent(this.HandleTagEvent);
                    // The first select is queued on the dispatcher, so it starts after
                    // StartRuntime returns and fills the table through the registered handler.
                    this.Dispatcher.BeginInvoke(new Action(async () => await this.RefreshDataSource()));
                }

                var controlTitle = ControlTitle.Trim();

                this.mControlObject = ObjectReference.ParseExpression(controlTitle);

                if (!WK.IsUpdatingReport && this.mControlObject != null)
                    this.mControlObject.RegisterEvent(this.HandleTagEvent);

                // In report mode the single read runs with WK.SetWaitValueFromServer set to true
                // for its duration. Any exception in this method is logged, and references after
                // the failing step stay unset.
                if (WK.IsUpdatingReport)
                {
                    WK.SetWaitValueFromServer(true);
                    this.HandleTagEvent();
                    WK.SetWaitValueFromServer(false);
                }
                else
                {
                    this.HandleTagEvent();
                }
            }
            catch (Exception e)
            {
                WK.ExceptionLog(e);
            }
        }

        public void OnSave(int displayId, object el)
        {
            // Each linked string is run through the copy start and finish hooks before saving.
            OnStartClipboardCopy();
            OnFinishClipboardCopy();

            WK.SaveHelper.SaveStart(displayId, el);

            // LinkedValue is saved under the DataSource name, which the write-only DataSource
            // property accepts back.
            WK.SaveHelper.SaveLink(this.LinkedValue, nameof(DataSource));
            WK.SaveHelper.SaveLink(this.ControlTitle, nameof(ControlTitle));
            WK.SaveHelper.SaveLink(this.StartDateTime, nameof(StartDateTime));
            WK.SaveHelper.SaveLink(this.EndDateTime, nameof(EndDateTime));
            WK.SaveHelper.SaveLink(this.SelectedIndex, nameof(SelectedIndex));
            WK.SaveHelper.SaveLink(this.SelectedRow, nameof(SelectedRow));
        }
        
        public void Dispose()
        {
            // Releases all six runtime references created by StartRuntime.
            WK.Dispose(ref mControlObject);
            WK.Dispose(ref mDataSourceObject);
            WK.Dispose(ref mStartDateTimeRun);
            WK.Dispose(ref mEndDateTimeRun);
            WK.Dispose(ref mSelectedRowRun);
            WK.Dispose(ref mSelectedIndexRun);
        }
        #endregion

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With CallerMemberName, a call from a property setter reports that property's name; an
        /// empty name signals that all properties changed.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void ListChanged(object o)
        {
            // Column list changes are forwarded only in design mode and are ignored at runtime.
            if (!WK.IsDesignMode)
            {
                return;
            }
            NotifyCollectionChanged(o as ColumnData);
            // The empty name asks bindings to refresh every property after a column change.
            NotifyPropertyChanged("");
        }

        public void NotifyCollectionChanged(ColumnData item)
        {
            if (!WK.IsDesignMode)
            {
                return;
            }

            // Forwards the changed ColumnData to the Columns list, which raises its own collection
            // change.
            Columns.NotifyCollectionChanged(item);
        }
        #endregion
    }
}
