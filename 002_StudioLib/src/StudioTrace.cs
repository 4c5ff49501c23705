using System;
using System.Diagnostics;

namespace StudioLib
{
    public class StudioTrace
    {
        public static void WriteLine(string texte)
        {

#if TRACE
            System.DateTime now = System.DateTime.Now;
            System.Diagnostics.Trace.WriteLine(now.ToShortDateString() + " " + now.ToLongTimeString() + "." + now.Millisecond + " :" + texte);
#endif
        }
    }
}
