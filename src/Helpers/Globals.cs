/*
 * Holds app-wide static state: two plate dictionaries that start empty, and shared CycleManagement
 * and DataManagement instances.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
	public static class Globals
	{
	    public static Dictionary<double, int> CustomPlates { get; set; } = new Dictionary<double, int>();
	    public static Dictionary<double, int> StandardPlates { get; set; } = new Dictionary<double, int>();

	    public static CycleManagement CycleManager { get; set; } = new CycleManagement();

	    /// <summary>
	    /// This is built on first use of Globals, so the DependencyService registrations that
	    /// DataManagement needs must already exist.
	    /// </summary>
	    public static DataManagement DataManager { get; set; } = new DataManagement();
    }
}
