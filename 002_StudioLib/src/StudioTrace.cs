using System;
using System.Diagnostics;

namespace StudioLib
{
    public class StudioTrace
    {
        public static void WriteLine(string texte)
        {

#if TRACE
            System.DateTime train = System.DateTime.Now;
            System.Diagnostics.Trace.WriteLine(train.ToShortDateString() + " " + train.ToLongTimeString() + "." + train.Millisecond + " :" + texte);
#endif
        }
    }
}
