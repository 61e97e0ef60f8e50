using System.Windows.Media;
using System.Windows;


namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Defines the panel where the ticks (which are lines) of a <see cref="CircularScale" />
    /// are to be draw.
    /// </summary>
    public class TickLinesPanel
	{

        /// <summary>
        /// Gets or sets a value that indicates whether the arc of the scale is to be 
        /// drawn clockwise or counter clockwise.
        /// </summary>
        public SweepDirection SweepDirection
		{
			get;set;
		}

		/// <summary>
        /// Gets or sets a value that indicates the angle of the arc of the scale.
		/// </summary>
		public double SweepAngle
		{
			get;set;
		}

		/// <summary>
        /// Gets or sets a value that indicates the angle at which the arc of the 
        /// scale starts.
		/// </summary>
		public double StartAngle
		{
			get;set;
		}

		/// <summary>
        /// Gets or sets a value that indicates the interval between ticks - the 
        /// angle difference between successive minor ticks.
            /// </summary>
            public double MinorTickAngularSpace
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the interval between tick labels - the 
        /// angle different between successive major ticks.
        /// </summary>
        public double MajorTickAngularSpace
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the distance between successive 
        /// major ticks.
        /// </summary>
        public double Interval
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the scale values are to be 
        /// populated in a linear or logarithmic fashion.
        /// </summary>	        
        public bool IsLogarithmic
		{
			get;
			set;
		}

        /// <summary>
        /// No default, so 0 unless set; callers doing log math must set it.
        /// </summary>
        public int LogBase
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates start value of the scale.
        /// </summary>
        public double StartValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates end value of the scale.
        /// </summary>
        public double EndValue { get; set; } = 100;

        /// <summary>
        /// Gets or sets a value that indicates the half of the length of the ticks.
        /// </summary>
        public double HalfLength
        {
            // Stored independently of Length; nothing keeps it at Length / 2.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the length of the ticks.
        /// </summary>
        public double Length
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the brush that describes the horizontal ruler's stroke.
        /// </summary>        
        public Brush Stroke
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the thickness of line used to draw 
        /// the ticks.
        /// </summary>
        public double TickStrokeThickness
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a collection that contains visual representation of 
        /// ticks that are arranged in a circular path.
        /// </summary>
        public CircularScaleTickCollection Ticks
        {
            // Null until assigned.
            get;
            set;
        }
    }
}
