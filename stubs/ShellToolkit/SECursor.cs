// Stand-in for the maker's shell toolkit (JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input): the
// application-wide cursor override. No window here: it only holds the cursor last set.
using System.Windows.Input;

namespace JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input
{
    /// <summary>Application-wide cursor override.</summary>
    public static class SECursor
    {
        private static object _overrideCursor;

        /// <summary>The cursor shown over the whole application; null restores the normal cursors.</summary>
        public static Cursor OverrideCursor
        {
            get { return (Cursor)_overrideCursor; }
            set { _overrideCursor = value; }
        }
    }
}
