/*
 * Draws one Geometry scaled to the control's own size, with stroke and fill passed straight
 * through to an inner Path.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welsano.WpfCanvas.Views
{
    /// <summary>
    /// 图形：按自身大小拉伸绘制一个几何体
    /// </summary>
    public class ShapeUserControl : UserControl
    {
        /// <summary>
        /// Stretch.Fill scales the geometry separately on each axis to the control's width and
        /// height, so proportions follow the dragged box; the transparent default fill keeps the
        /// interior hit-testable.
        /// </summary>
        private readonly Path path = new Path { Stretch = Stretch.Fill, Fill = Brushes.Transparent };

        public ShapeUserControl()
        {
            Content = path;
        }

        /// <summary>
        /// 几何体
        /// </summary>
        public Geometry PathData
        {
            get { return path.Data; }
            set { path.Data = value; }
        }

        /// <summary>
        /// 描边色
        /// </summary>
        public Brush PathStroke
        {
            get { return path.Stroke; }
            set { path.Stroke = value; }
        }

        /// <summary>
        /// 填充色
        /// </summary>
        public Brush PathFill
        {
            get { return path.Fill; }
            set { path.Fill = value; }
        }
    }
}
