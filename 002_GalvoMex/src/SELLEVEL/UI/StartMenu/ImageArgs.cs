/*
 * Event arguments that pair a string key with an Image.
 */
using System;
using System.Drawing;

namespace SELLEVEL.UI.StartMenu
{
    public class ImageArgs : EventArgs
    {
        public string Key { get; set; }
        public Image Image { get; set; }
    }
}
