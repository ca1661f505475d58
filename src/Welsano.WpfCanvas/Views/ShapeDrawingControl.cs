/*
 * Lets the user drag out copies of a chosen shape on an InkCanvas that fills the control. A press,
 * routed through MouseDownAction, places a zero-size ShapeUserControl at the press point and
 * captures the mouse; each move resizes it to the box between press and pointer, and a release or
 * lost capture ends the drag by clearing currentShape. Shapes are only made while the canvas
 * EditingMode is None, so ink modes are left alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welsano.WpfCanvas.Views
{
    /// <summary>
    /// 画布：笔迹画在InkCanvas上，选中图形时按住鼠标拖出图形
    /// </summary>
    public class ShapeDrawingControl : UserControl
    {
        private Point startPoint;//按下时的位置
        /// <summary>
        /// Non-null only between a press and the matching release or capture loss; OnMouseMove does
        /// nothing while it is null.
        /// </summary>
        private ShapeUserControl currentShape;//正在绘制的图形

        public ShapeDrawingControl()
        {
            InkCanvas = new InkCanvas { Background = Brushes.Transparent };
            Content = InkCanvas;
            // The handler is stored, not attached to a canvas event, so it runs when
            // MouseDownAction is invoked; replacing the action replaces the press behaviour.
            MouseDownAction = InkCanvas_MouseDown;
        }

        /// <summary>
        /// 画布
        /// </summary>
        public InkCanvas InkCanvas { get; private set; }

        /// <summary>
        /// 要绘制的图形
        /// </summary>
        public ShapeUserControl DrawingShape { get; set; }

        /// <summary>
        /// 图形描边色
        /// </summary>
        public Brush SelectedPathStroke { get; set; }

        /// <summary>
        /// 图形填充色
        /// </summary>
        public Brush SelectedPathFill { get; set; }

        /// <summary>
        /// 鼠标在画布上按下时执行
        /// </summary>
        public Action<object, MouseButtonEventArgs> MouseDownAction { get; set; }

        /// <summary>
        /// 开始绘制图形
        /// </summary>
        private void InkCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DrawingShape == null || InkCanvas.EditingMode != InkCanvasEditingMode.None)
                return;
            startPoint = e.GetPosition(InkCanvas);
            // The new shape references DrawingShape's Geometry and starts at 0×0, so a click
            // without movement leaves an empty shape on the canvas.
            currentShape = new ShapeUserControl
            {
                PathData = DrawingShape.PathData,
                PathStroke = SelectedPathStroke,
                PathFill = SelectedPathFill,
                Width = 0,
                Height = 0
            };
            InkCanvas.SetLeft(currentShape, startPoint.X);
            InkCanvas.SetTop(currentShape, startPoint.Y);
            InkCanvas.Children.Add(currentShape);
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// 拖动时按起点和当前点确定图形的位置和大小
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (currentShape == null)
                return;
            Point endPoint = e.GetPosition(InkCanvas);
            // Min and Abs allow dragging in any direction: from a press at (100,50) to (40,80),
            // the shape gets Left 40, Top 50, Width 60, Height 30.
            InkCanvas.SetLeft(currentShape, Math.Min(startPoint.X, endPoint.X));
            InkCanvas.SetTop(currentShape, Math.Min(startPoint.Y, endPoint.Y));
            currentShape.Width = Math.Abs(endPoint.X - startPoint.X);
            currentShape.Height = Math.Abs(endPoint.Y - startPoint.Y);
        }

        /// <summary>
        /// 松开鼠标，结束绘制
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            currentShape = null;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// 失去鼠标捕获时也结束绘制
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Also reached through ReleaseMouseCapture in OnMouseLeftButtonUp; on any other
            // capture loss the shape keeps its last size.
            currentShape = null;
        }
    }
}
