/*
 * Extension that passes a form's window handle and an app ID to OSUtils.SetWindowAppId.
 */
using System.Windows.Forms;
using ELROVAN.OperatingSystem.Utils;

namespace GalvoMex
{
    public static class WinForms7Extensions
    {
        public static void SetWindowAppId(this Form form, string appId)
        {
            OSUtils.SetWindowAppId(form.Handle, appId);
        }
    }
}
