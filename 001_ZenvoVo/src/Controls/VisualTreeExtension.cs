/*
 * Declares a callback delegate that takes a single VisualTraversalCallbackArgs argument.
 */
using System.Windows;

namespace ZenvoVo.Controls
{
    public delegate void VisualTraversalCallback(VisualTraversalCallbackArgs e);
}
