/*
 * Serializable record of a desktop internet shortcut: where it lives, its URL, its display name
 * and its desktop position.
 */
using System.Drawing;

namespace SELLEVEL.Configuration
{
  [System.Serializable()]
  public class InternetShortcut
  {
    public string Location;
    public string URL;
    public Point DeskTopCoordinate;
    public string ShortCutName;

    public InternetShortcut()
    {
      this.DeskTopCoordinate = new Point();
    }
  }
}
