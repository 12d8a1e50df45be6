/*
 * Holds the geometry of one connector arrow: a straight LineGeometry plus two StreamGeometry
 * shapes built from its end points. One shape is an arrowhead at the end. The other is an optional
 * pair of tick marks part-way back along the line. Both update methods take the line's angle from
 * the +Y axis with Atan2(dx, dy), draw their figure as if the line pointed straight down, then
 * rotate it into place with a RotateTransform of -angle. After the line's points change, the
 * update methods must be called again to redraw.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System;


namespace editor
{
    public class ArrowGeometry
    {
        public bool isDashLine;
        private bool _isDoubleTouch;
        public bool isDoubleTouch
        {
            get { return _isDoubleTouch; }
            set { _isDoubleTouch = value; }
        }
        public LineGeometry lineGeometry;
        public StreamGeometry streamGeometry;
        public StreamGeometry streamGeometryDoubleTouch;

        private string _typeArrow;

        public string typeArrow
        {
            get { return _typeArrow; }
            set { _typeArrow = value; }
        }

        public ContentControl startControl;

        public ContentControl endControl;

        public string lineGeometryStartPosition;
        public string lineGeometryEndPosition; 



        /// <summary>
        /// Leaves lineGeometry and both stream geometries null; UpdateMyArrow needs them set first,
        /// while UpdateDoubleTouch returns early only for a null streamGeometryDoubleTouch.
        /// </summary>
        public ArrowGeometry()
        {

        }

        public ArrowGeometry(Point startPoint, Point endPoint, FillRule fillRule)
        {

            this.lineGeometry = new LineGeometry(startPoint, endPoint);
            this.streamGeometry = new StreamGeometry();
            this.streamGeometryDoubleTouch = new StreamGeometry();
            this.streamGeometry.FillRule = fillRule;            
            this.streamGeometryDoubleTouch.FillRule = fillRule; 
            
                    
        }



        internal void UpdateMyArrow()
        {
            // Atan2 takes dx first, so the angle is measured from the +Y axis: a line pointing
            // straight down gives 0, one pointing right gives 90 degrees.
            double radAngle = Math.Atan2(lineGeometry.EndPoint.X - lineGeometry.StartPoint.X, lineGeometry.EndPoint.Y - lineGeometry.StartPoint.Y);
            double angle = 180 / Math.PI * radAngle;

            using (StreamGeometryContext geometryContext = streamGeometry.Open())
            {
                // Each Open replaces the previous figure, so calling this again redraws rather
                // than adds; the triangle has its tip at EndPoint and its base 10 units above, so
                // it points down.
                geometryContext.BeginFigure(lineGeometry.EndPoint, true, true);     // Start
                geometryContext.LineTo(new Point(lineGeometry.EndPoint.X + 3, lineGeometry.EndPoint.Y - 10), true, false);                             // Line
                geometryContext.LineTo(new Point(lineGeometry.EndPoint.X - 3, lineGeometry.EndPoint.Y - 10), true, false);                             // Line

                geometryContext.Close();

            }

            // Rotating by -angle about the tip turns the downward head onto the line; for a line
            // pointing right, -90 degrees turns it to point right.
            streamGeometry.Transform = new RotateTransform(-angle, lineGeometry.EndPoint.X, lineGeometry.EndPoint.Y);
        }

        //DoubleTouch
        public void UpdateDoubleTouch()
        {
    

            if (streamGeometryDoubleTouch == null)
            {
                return;
            }


            try
            {
                Vector line = lineGeometry.EndPoint - lineGeometry.StartPoint;
                double radAngle = Math.Atan2(lineGeometry.EndPoint.X - lineGeometry.StartPoint.X, lineGeometry.EndPoint.Y - lineGeometry.StartPoint.Y);
                double angle = 180 / Math.PI * radAngle;
                // The ticks sit 60% back from the end: for a line from (0,0) to (0,100) they are
                // at y 40 and y 45, each 4 units wide, before rotation.
                double backFraction = 0.6;

                using (StreamGeometryContext geometryContext = streamGeometryDoubleTouch.Open())
                {
                    geometryContext.BeginFigure(new Point(lineGeometry.EndPoint.X - line.X * backFraction - 2, lineGeometry.EndPoint.Y - line.Y * backFraction), true, true);     // Start
                    geometryContext.LineTo(new Point(lineGeometry.EndPoint.X - line.X * backFraction + 2, lineGeometry.EndPoint.Y - line.Y * backFraction), true, false);                             // Line
                    geometryContext.BeginFigure(new Point(lineGeometry.EndPoint.X - line.X * backFraction - 2, lineGeometry.EndPoint.Y - line.Y * backFraction + 5), true, true);     // Start
                    geometryContext.LineTo(new Point(lineGeometry.EndPoint.X - line.X * backFraction + 2, lineGeometry.EndPoint.Y - line.Y * backFraction + 5), true, false);                             // Line
                }

                // Rotated about that 60% point so the ticks lie across the line at any angle; any
                // exception in this method is discarded, leaving the previous geometry.
                streamGeometryDoubleTouch.Transform = new RotateTransform(-angle, lineGeometry.EndPoint.X - line.X * backFraction, lineGeometry.EndPoint.Y - line.Y * backFraction);

            }
         
       	
	        catch 
	        {
	        }
        }

    }
}
