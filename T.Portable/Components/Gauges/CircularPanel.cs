using System.Windows.Media;

namespace T.Portable.Components.Gauges
{
    /// <summary>
    /// Represents the panel where the arc of a <see cref="CircularScale" />
    /// is to be draw.
    /// </summary>
    public class CircularPanel
    {
        
        /// <summary>
        /// No default; stays 0 until set.
        /// </summary>
        public double ScaleMaxWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the arc of the scale is to be 
        /// drawn clockwise or counter clockwise.
        /// </summary>
        public SweepDirection SweepDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the angle of the arc of the scale.
        /// </summary>
        public double SweepAngle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the angle at which the arc of the 
        /// scale starts.
        /// </summary>
        public double StartAngle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value that indicates the space between the arc of the scale 
        /// and the center of the panel in which it is to be drawn.
        /// </summary>
        public double AngularSpace
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the brush that describes pointer's foreground.
        /// </summary>        
		public Brush Foreground
		{
			get;
			set;
		}

        /// <summary>
        /// Labels here is public, unlike the internal one on CircularScale.
        /// </summary>
        public CircularScaleLabelCollection Labels
        {
            get;
            set;
        }
    }
}
