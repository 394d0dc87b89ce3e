/*
 * Declares a callback delegate whose only argument is a TimeSpan of elapsed time.
 */
using System;
using ZenvoVo.Common;
using ZenvoVo.Controls;

namespace ZenvoVo.ComponentModel
{
    public delegate void UpdateDelegate(TimeSpan ElapsedTime);
}
