// Stand-in for Silverlight: the plug-in host stand-in and the tests drive it (input, the UI loop,
// the page) through its internal members.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SilverlightHost")]
[assembly: InternalsVisibleTo("ZenvoVo.Tests")]
