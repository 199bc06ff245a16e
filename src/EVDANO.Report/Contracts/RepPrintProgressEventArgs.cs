/*
 * Gives PrintProgressEvent handlers the index of the page being printed; the value is fixed in the
 * constructor.
 */
using System;

namespace EVDANO.Reports
{
    public class RepPrintProgressEventArgs : EventArgs
    {
        public RepPrintProgressEventArgs(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; private set; }
    }
}
