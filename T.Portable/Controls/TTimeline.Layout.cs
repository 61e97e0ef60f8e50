using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using T.Toolkit;

namespace T.Portable.Controls
{
    public partial class TTimeline
    {
        /// <summary>
        /// Lays out the title row, the marks inside mainBorder, the ticks inside borderTicks and the
        /// labels, one under the other, and gives the fields their starting values. The segments,
        /// ticks and labels are drawn on load and on each data change.
        /// </summary>
        public TTimeline()
        {
            // StartRuntime trims every link, so none of them starts null.
            _linkedValue = mControlTitle = mStartDateTime = mEndDateTime = mSelectedIndex = mSelectedRow = "";

            mTickCount = 5;
            mTickThickness = 1;
            mLabelFontSize = 10;
            mShowTooltipOnHover = true;

            mState1Color = new SolidColorBrush(Color.FromArgb(255, 76, 175, 80));
            mState2Color = new SolidColorBrush(Color.FromArgb(255, 255, 193, 7));
            mState3Color = new SolidColorBrush(Color.FromArgb(255, 244, 67, 54));
            mState4Color = new SolidColorBrush(Color.FromArgb(255, 33, 150, 243));
            mTickColor = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));
            mLabelColor = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));

            Columns = new ColumnDataList();
            // Tooltips read the column set; HandleTagEvent fills it from XmlString or the defaults.
            mColumnSet = new List<ColumnData>();

            grid_Title = new Grid();
            grid_Title.Children.Add(new TextBlock { HorizontalAlignment = HorizontalAlignment.Center });

            grid_Marks = new Grid();
            mainBorder = new Border { Child = grid_Marks, BorderThickness = new Thickness(1), BorderBrush = mTickColor };

            grid_Ticks = new Grid();
            borderTicks = new Border { Child = grid_Ticks, Height = 8 };

            grid_Labels = new Grid();

            gridMain = new Grid();
            UIElement[] rows = { grid_Title, mainBorder, borderTicks, grid_Labels };
            for (int row = 0; row < rows.Length; row++)
            {
                gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, rows[row] == mainBorder ? GridUnitType.Star : GridUnitType.Auto) });
                gridMain.Children.Add(rows[row]);
                Grid.SetRow(rows[row], row);
            }

            Content = gridMain;
            Loaded += OnLoaded;
        }
    }
}
