using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SystemTray
{
    /// <summary>
    /// Shows the icons it is given in one row of small icons, HorizontalSpacing apart and from
    /// the ends, VerticalSpacing from the top and bottom. The bar takes the size of that row.
    /// </summary>
    public class NotifyIconBar : Control
    {
        #region Private Variables
        private readonly List<Icon> icons = new List<Icon>();
        private int horizontalSpacing;
        private int verticalSpacing;
        #endregion

        #region Public Properties

        public int HorizontalSpacing
        {
            get { return horizontalSpacing; }
            set
            {
                horizontalSpacing = value;
                UpdateSize();
            }
        }

        public int VerticalSpacing
        {
            get { return verticalSpacing; }
            set
            {
                verticalSpacing = value;
                UpdateSize();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the icons shown, in the order given.
        /// </summary>
        public void SetIcons(IEnumerable<Icon> newIcons)
        {
            icons.Clear();
            icons.AddRange(newIcons);
            UpdateSize();
        }

        #endregion

        #region Override Methods and Functions

        /// <summary>
        /// The size always follows the icons and spacings, whatever size is asked for.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            Size size = GetRowSize();
            base.SetBoundsCore(x, y, size.Width, size.Height, specified);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < icons.Count; i++)
            {
                e.Graphics.DrawIcon(icons[i], GetIconBounds(i));
            }
        }

        #endregion

        #region Private Methods

        private Rectangle GetIconBounds(int index)
        {
            Size iconSize = SystemInformation.SmallIconSize;
            return new Rectangle(horizontalSpacing + index * (iconSize.Width + horizontalSpacing), verticalSpacing, iconSize.Width, iconSize.Height);
        }

        private Size GetRowSize()
        {
            Size iconSize = SystemInformation.SmallIconSize;
            return new Size(horizontalSpacing + icons.Count * (iconSize.Width + horizontalSpacing), iconSize.Height + 2 * verticalSpacing);
        }

        private void UpdateSize()
        {
            this.Size = GetRowSize();
            Invalidate();
        }

        #endregion
    }
}
