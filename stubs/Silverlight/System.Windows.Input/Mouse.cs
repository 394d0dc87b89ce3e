// Stand-in for Silverlight's mouse events: the pointer's position over the element.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point _position;
        internal MouseEventArgs(Point position) { _position = position; }
        public Point GetPosition(UIElement relativeTo) { return _position; }
    }
}
