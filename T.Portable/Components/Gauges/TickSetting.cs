using System.Windows.Media;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Plain holder: setting these values sends nothing to the script gauge by itself.
    /// </summary>
    public class TickSetting
    {
        /// <summary>
        /// CircularScale reads only Length, as the tick height; zero or less keeps the script
        /// default.
        /// </summary>
        public double Length
        {
            get;
            set;
        }

        public double Offset
        {
            get;
            set;
        }

        public double StartOffset
        {
            get;
            set;
        }

        public double EndOffset
        {
            get;
            set;
        }

        public Brush Stroke
        {
            get;
            set;
        }

        public double StrokeThickness
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Kept as separate types so major and minor settings can't be swapped by mistake.
    /// </summary>
    public class MajorTickSetting : TickSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MajorTickSetting" /> class.
        /// </summary>
        public MajorTickSetting()
        {

        }
    }

    public class MinorTickSetting : TickSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MinorTickSetting" /> class.
        /// </summary>
        public MinorTickSetting()
        {

        }
    }
}
