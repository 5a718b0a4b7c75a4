/*
 * Pairs a location string with a server name.
 */
namespace SELLEVEL.Configuration
{
  public class Destination
  {
    public string Location { get; set; }
    public string ServerName { get; set; }
  }
}
