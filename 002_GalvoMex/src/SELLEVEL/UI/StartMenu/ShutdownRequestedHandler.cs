/*
 * Callback signature for telling subscribers that a shutdown was requested.
 */
using System;

namespace SELLEVEL.UI.StartMenu
{
	public delegate void ShutdownRequestedHandler(object sender, EventArgs e);
}
