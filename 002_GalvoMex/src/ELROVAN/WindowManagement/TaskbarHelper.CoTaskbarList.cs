using System.Runtime.InteropServices;

namespace ELROVAN.WindowManagement
{
    public partial class TaskbarHelper
    {
        /// <summary>
        /// CLSID_TaskbarList; creating it gives the shell object behind ITaskbarList.
        /// </summary>
        [ComImport, Guid("56FDF344-FD6D-11d0-958A-006097C9A090"), ClassInterface(ClassInterfaceType.None)]
        private class CoTaskbarList
        {
        }
    }
}
