/*
 * Zooms and pans its content by putting a scale-and-offset matrix on the render transform of a
 * Viewbox named "ZoomViewbox" from its template. A wheel step changes the scale by 0.2 about the
 * cursor, a left-button drag moves the offsets, and a template Button named "ResetButton" restores
 * the identity view. The matrix field carries the current view between events, and the drag start
 * point and starting offsets are saved on button down for use on move. Mouse handlers are attached
 * to the Viewbox on Loaded and detached on Unloaded, so OnApplyTemplate must have found the
 * Viewbox first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Welsano.WpfZoomPanel
{
    public class TransformControl : ContentControl
    {
        #region private
        Viewbox contentPresenter = null;
        Point startpoint; // 鼠标按下时的位置
        Point currentpoint; // 鼠标按下时内容的偏移
        #endregion

        #region ctor
        static TransformControl()
        {
            //EnableCanvasMoveProperty
            EnableCanvasMoveProperty = DependencyProperty.Register("EnableCanvasMove", typeof(bool), typeof(TransformControl), new PropertyMetadata(true));

            //ResetButtonVisibilityProperty
            ResetButtonVisibilityProperty = DependencyProperty.Register("ResetButtonVisibility", typeof(Visibility), typeof(TransformControl), new PropertyMetadata(Visibility.Collapsed, ResetButtonVisibilityPropertyChangedCallback));

            // Makes the control look up a default style keyed by its own type; that style's
            // template must supply the Viewbox and Button parts found in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TransformControl), new FrameworkPropertyMetadata(typeof(TransformControl)));
        }
        /// <summary>
        /// Holds the current view: M11 and M22 are always set together to one scale, and OffsetX
        /// and OffsetY hold the pan. Matrix is a value type, so each MatrixTransform built from it
        /// gets its own copy.
        /// </summary>
        private Matrix mymat = Matrix.Identity;
        #endregion

        public TransformControl()
        {
            // Keeps zoomed-in or panned content from drawing outside the control's bounds.
            this.ClipToBounds = true;
        }


        /// <summary>
        /// 鼠标在Canvas上按下时触发的Action
        /// </summary>
        public Action<object, MouseButtonEventArgs> MouseDownAction { get; set; }

        /// <summary>
        /// 模板样式生成实例后执行
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both casts need the named parts: a Viewbox element of another type throws here, and
            // a missing Button throws when Click is subscribed.
            contentPresenter = (Viewbox)this.Template.FindName("ZoomViewbox", this);
            ((Button)this.Template.FindName("ResetButton", this)).Click += (a, b) => ResetChange();
            Loaded += (a,b) => {
                contentPresenter.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
                contentPresenter.MouseMove += Canvas_MouseMove;
                contentPresenter.MouseLeftButtonUp += ContentPresenter_MouseLeftButtonUp;
                contentPresenter.MouseWheel += Canvas_MouseWheel;
            };
            Unloaded += (a, b) => {
                contentPresenter.MouseLeftButtonDown -= Canvas_MouseLeftButtonDown;
                contentPresenter.MouseMove -= Canvas_MouseMove;
                contentPresenter.MouseLeftButtonUp -= ContentPresenter_MouseLeftButtonUp;
                contentPresenter.MouseWheel -= Canvas_MouseWheel;
            };
        }

        private void TransformControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            contentPresenter.CaptureMouse();
        }

        private void ContentPresenter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture ends the drag, because Canvas_MouseMove only pans while the
            // Viewbox holds capture.
            contentPresenter.ReleaseMouseCapture();
        }


        #region DependencyProperty
        /// <summary>
        /// 是否使用鼠标移动视角
        /// </summary>
        public bool EnableCanvasMove
        {
            get { return (bool)GetValue(EnableCanvasMoveProperty); }
            set { SetValue(EnableCanvasMoveProperty, value); }
        }
        public static readonly DependencyProperty EnableCanvasMoveProperty;

        /// <summary>
        /// 视图复位按钮的显示
        /// </summary>
        public Visibility ResetButtonVisibility
        {
            get { return (Visibility)GetValue(ResetButtonVisibilityProperty); }
            set { SetValue(ResetButtonVisibilityProperty, value); }
        }
        public static readonly DependencyProperty ResetButtonVisibilityProperty;
        public static void ResetButtonVisibilityPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TransformControl transformControl = (TransformControl)d;
            transformControl.ResetButtonVisibility = (Visibility)e.NewValue;
        }
        #endregion

        #region func

        /// <summary>
        /// ContentPresenter缩放、平移
        /// </summary>
        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The position is in the Viewbox's untransformed space, so a local point X is shown at
            // scale * X + OffsetX.
            var zoompoint = e.GetPosition(contentPresenter);//相对于ContentPresenter
            double dx, dy;
            double myscale = mymat.M22;// 获取当前比例 m.M11=myscale m.M22=myscale m.OffsetX=dx m.OffsetY=dy
            if (e.Delta > 0)
            {
                //放大
                myscale += 0.2;
                // New offset = old scale * X + old offset - new scale * X, which keeps the point
                // under the cursor fixed. Example: scale 1, offset 0, X = 100 gives scale 1.2 and
                // dx = 100 - 120 = -20, and 1.2 * 100 - 20 is still 100.
                dx = zoompoint.X * (myscale - 0.2) - (myscale) * zoompoint.X + mymat.OffsetX;
                dy = zoompoint.Y * (myscale - 0.2) - (myscale) * zoompoint.Y + mymat.OffsetY;
                MatrixChange(dx, dy, myscale);
            }
            else
            {
                //缩小
                myscale -= 0.2;
                // A step that would take the scale below 0.01 is ignored, so from scale 1 the
                // fifth step out, which lands at about zero, leaves the view unchanged.
                if (myscale < 0.01)
                {
                    return;
                }
                dx = zoompoint.X * (myscale + 0.2) - (myscale) * zoompoint.X + mymat.OffsetX;
                dy = zoompoint.Y * (myscale + 0.2) - (myscale) * zoompoint.Y + mymat.OffsetY;
                MatrixChange(dx, dy, myscale);
            }
            ResetButtonVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Always shows the reset button, even when called with identity values; ResetChange
        /// depends on collapsing it afterwards.
        /// </summary>
        private void MatrixChange(double dx, double dy, double scale)
        {
            mymat.M11 = scale; // 设置比例
            mymat.M22 = scale; // 设置比例
            mymat.OffsetX = dx;//设置偏移
            mymat.OffsetY = dy;//设置偏移
            contentPresenter.RenderTransform = new MatrixTransform(mymat);
            ResetButtonVisibility = Visibility.Visible;
        }
        

        private void MatrixChange( double dx, double dy)
        {
            mymat.OffsetX = dx;//设置偏移
            mymat.OffsetY = dy;//设置偏移
            contentPresenter.RenderTransform = new MatrixTransform(mymat);
            // A pan that leaves both offsets at zero does not show the reset button.
            if (Math.Abs(dx) > 0 || Math.Abs(dy) > 0)
            {
                ResetButtonVisibility = Visibility.Visible;
            }
        }


        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //使用鼠标平移
            MouseDownAction?.Invoke(sender,e);
            // A MouseDownAction that sets e.Handled stops the drag from starting.
            if (e.Handled)
            {
                return;
            }
            // Measured against the parent, which is not transformed, so drag distances stay in
            // screen units whatever the scale.
            startpoint = e.GetPosition((FrameworkElement)contentPresenter.Parent);
            currentpoint.X = mymat.OffsetX;
            currentpoint.Y = mymat.OffsetY;
            // Capture keeps move and up events coming to the Viewbox when the pointer leaves it
            // mid-drag.
            contentPresenter.CaptureMouse();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (EnableCanvasMove)
            {
                if (e.LeftButton == MouseButtonState.Pressed && contentPresenter.IsMouseCaptured)
                {
                    var endpoint = e.GetPosition((FrameworkElement)contentPresenter.Parent);
                    // New offset = offset at press + drag distance. Example: offset 10, press at X
                    // = 50, pointer now at X = 80 gives dx = 80 - 50 + 10 = 40.
                    double dx = endpoint.X - startpoint.X + currentpoint.X;
                    double dy = endpoint.Y - startpoint.Y + currentpoint.Y;
                    MatrixChange(dx, dy);
                }
            }
        }


        /// <summary>
        /// 恢复正常视图
        /// </summary>
        public void ResetChange()
        {
            // Resets scale to 1 and offsets to 0; the button is hidden after this call because
            // MatrixChange shows it.
            MatrixChange(0, 0, 1);           
            ResetButtonVisibility = Visibility.Collapsed;
        }
        #endregion
    }
}
