using System.Windows;

namespace Welsano.Whiteboard
{
    /// <summary>
    /// 图形模型
    /// </summary>
    public class ShapeModel
    {
        /// <summary>
        /// 图形名称
        /// </summary>
        public string ShapeName { get; set; }

        /// <summary>
        /// 填充色
        /// </summary>
        public string PathFill { get; set; } = "Transparent";

    }
}
