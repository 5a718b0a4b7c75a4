/*
 * Adds a file-existence check to isolated storage stores.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace SELLEVEL.Configuration
{
  public static class IsolatedStorageExtensensions
  {
    public static bool FileExists(this IsolatedStorageFile store, string filename)
    {
      // GetFileNames treats the name as a search pattern, so any matching file counts as existing.
      return new List<string>(store.GetFileNames(filename)).Count > 0;
    }
  }
}
