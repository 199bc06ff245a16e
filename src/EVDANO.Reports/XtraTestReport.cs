/*
 * Declares an internal class whose single method does nothing.
 */
namespace EVDANO.Reports
{
    using DevExpress.XtraReports.UI;

    internal class temp
    {
        public void DoSth()
        {
        }
    }
}
