/*
 * Extension methods that clip a UIElement to a polyline shape. MakeLinePathClip builds a new
 * PathGeometry with one figure from the points and replaces the Clip, while SetLinePathClip moves
 * the points of the figure already in the Clip and keeps the same geometry object. Both need at
 * least three points and report by their return value whether anything was set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZenvoVo.Utility
{
    public static class PathHelper
    {
        /// <summary>
        /// Returns the first figure of the element's clip, or null when the clip is not a
        /// PathGeometry or has no figures.
        /// </summary>
        public static PathFigure GetClipPathFigure(this UIElement target)
        {
            if (!(target.Clip is PathGeometry))
            {
                return null;
            }
            PathGeometry path = target.Clip as PathGeometry;
            if ((path.Figures.Count == 0) || (path.Figures == null))
            {
                return null;
            }
            return path.Figures[0];
        }

        public static bool MakeLinePathClip(this UIElement target, params Point[] points)
        {
            return MakeLinePathClip(target, FillRule.Nonzero, points);
        }

        public static bool MakeLinePathClip(this UIElement target, FillRule fillRule, params Point[] points)
        {

            // Three points are the fewest that enclose an area; with fewer the Clip is left as it
            // was and false is returned.
            if ((points == null) || (points.Length < 3))
            {
                return false;
            }
            PathFigureCollection figure = new PathFigureCollection();
            PathFigure path = new PathFigure();
            path.MakeLinePathFigure(points);
            figure.Add(path);
            // Replaces any existing clip with a fresh geometry holding only this figure.
            target.Clip = new PathGeometry() {Figures=figure, FillRule=fillRule };

            return true;
        }

        /// <summary>
        /// The first point becomes StartPoint and each later point one LineSegment, so four points
        /// give a start and three segments. Segments are appended, so a figure keeps any segments
        /// it already had.
        /// </summary>
        public static bool MakeLinePathFigure(this PathFigure pathFigure, params Point[] points)
        {
            if ((pathFigure == null) || (points.Length < 3))
            {
                return false;
            }
            pathFigure.StartPoint = points[0];
            for (int i = 1; i < points.Length; i++)
            {
                pathFigure.Segments.Add(new LineSegment() { Point = points[i] });
            }
            
            return true;

        }


        public static bool SetLinePathClip(this UIElement target, params Point[] points)
        {
            PathFigure path = target.GetClipPathFigure();
            if (SetLinePathFigure(path, points))
            {
                return true;
            }
            return false;
        }


        public static bool SetLinePathFigure(this PathFigure pathFigure, params Point[] points)
        {
            // The figure needs at least points.Length - 1 segments; segments beyond that keep
            // their old points. Example: a figure made from five points can take four, leaving its
            // last segment unchanged.
            if ((pathFigure == null) || (points.Length < 3) || (pathFigure.Segments.Count < points.Length - 1))
            {
                return false;
            }
            pathFigure.StartPoint = points[0];
            for (int i = 1; i < points.Length; i++)
            {
                LineSegment segment = pathFigure.Segments[i - 1] as LineSegment;
                if (segment == null)
                {
                    // Stops at the first segment that is not a LineSegment; StartPoint and the
                    // earlier segments have already been moved by then.
                    return false;
                }
                segment.Point = points[i];
            }
            return true;
        }
    }
}
