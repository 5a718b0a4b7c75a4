/*
 * Shared callback signatures, traversal options and a program-launch contract for the start-menu
 * code; the handlers pass MenuItemArgs or ImageArgs, and two of them have a MenuDataCollector as
 * sender.
 */
using System;
using System.Windows.Forms;

namespace SELLEVEL.UI.StartMenu
{
	public delegate void ItemFoundHandler(object sender, MenuItemArgs e);
	public delegate void ItemCreatedHandler(MenuDataCollector sender, MenuItemArgs e);
	public delegate void ImageCreateHandler(MenuDataCollector sender, ImageArgs e);

	[Flags]
	public enum RequestedType
	{
		/// <summary>
		/// Because this is a flags enum, StartMenu | Desktop (value 3) asks for both sources.
		/// </summary>
		StartMenu	= 0x01,
		Desktop		= 0x02
	}

	public enum TreeTraversalDirection
	{
		TopDown, 
		BottomUp
	}

	public enum TreeTraversalType
	{
		DepthFirst,
		BreadthFirst
	};

	public interface IExecutePrograms
	{
		void Execute(string program, Form sender);
		void ShellExecute(string program, string arguments, Form sender);
	}
}
