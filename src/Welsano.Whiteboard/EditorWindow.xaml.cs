/*
 * Turns the primary screen into a borderless, topmost, transparent drawing overlay: cz hosts
 * shapeDrawingControl, whose InkCanvas takes pen ink, point erasing and shapes. Toolbar handlers
 * switch between a move mode and drawing modes through ChuanTouWindows, which sets the drawing
 * control's hit testing, the S1/S2 opacity and the tool popups. Every change to the stroke
 * collection is pushed onto tempList so undo_Click can reverse it, and isUnDo stops undo's own
 * edits from being recorded again. Toolbar icons are built once into bitmapImageMap and looked up
 * by key whenever a tool or the collapse state changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welsano.WpfZoomPanel;
using System.Windows.Threading;
using Welsano.WpfCanvas;
using System.Windows.Ink;
using System.Collections;
using Welsano.WpfCanvas.Views;
using System.IO;
using System.Windows.Interop;

namespace Welsano.Whiteboard
{
    public partial class EditorWindow : Window
    {
        /// <summary>
        /// 配置
        /// </summary>
        private ConfigureViewModel viewmodel = new ConfigureViewModel();

        /// <summary>
        /// 按钮
        /// </summary>
        private readonly Dictionary<string, BitmapImage> bitmapImageMap = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// True only while undo_Click is adding or removing strokes, so Strokes_StrokesChanged
        /// ignores the change events that undo itself raises.
        /// </summary>
        private bool isUnDo = false;
        /// <summary>
        /// Undo history, newest on top; each entry maps "Added" and/or "Removed" to the strokes of
        /// one StrokesChanged event.
        /// </summary>
        private Stack<Dictionary<string, StrokeCollection>> tempList = new Stack<Dictionary<string, StrokeCollection>>();
        public EditorWindow()
        {
            InitializeComponent();
            WindowStyle = WindowStyle.None;

            this.AllowsTransparency = true;
            WindowState = System.Windows.WindowState.Normal;
            WindowStyle = System.Windows.WindowStyle.None;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            Topmost = true;
            this.Left = 0;
            this.Top = 0;

            // The window and the drawing control take the primary screen's size from the origin,
            // so other monitors are not covered.
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
            this.shapeDrawingControl.Width = SystemParameters.PrimaryScreenWidth;
            this.shapeDrawingControl.Height = SystemParameters.PrimaryScreenHeight;
            // Icons are loaded here and again on Loaded; the Count check in initBitmapImages turns
            // the second call into a no-op.
            initBitmapImages();
            this.Loaded += PreviewFrame_Loaded;
            // The handler is attached to this StrokeCollection instance; Clear in
            // btnClear_Button_Click raises it too, so a one-click clear is recorded and can be
            // undone.
            this.shapeDrawingControl.InkCanvas.Strokes.StrokesChanged += Strokes_StrokesChanged;
            // The window opens in move mode, with drawing input off and both tool popups closed.
            ChuanTouWindows(1);
        }

        private void Strokes_StrokesChanged(object sender, System.Windows.Ink.StrokeCollectionChangedEventArgs e)
        {
            // If the event has neither added nor removed strokes, an empty entry is still pushed,
            // and undoing it changes nothing.
            Dictionary<string, StrokeCollection> temp = new Dictionary<string, StrokeCollection>();
            if (isUnDo)
            {
                return;
            }
            if (e.Removed.Count > 0)
            {
                temp.Add("Removed", e.Removed);
            }
            // When one event carries both removed and added strokes, as when erasing by point
            // replaces a stroke with its pieces, both sit in one entry so a single undo restores
            // the earlier strokes.
            if (e.Added.Count > 0)
            {
                temp.Add("Added", e.Added);
            }
            tempList.Push(temp);
        }
        /// <summary>
        /// Pops the newest entry and inverts it: strokes that were added are removed, and strokes
        /// that were removed are added back. With an empty stack it only toggles isUnDo.
        /// </summary>
        private void undo_Click(object sender, RoutedEventArgs e)
        {
            // Set before touching Strokes; the Remove/Add calls below raise StrokesChanged
            // synchronously, and without this flag each undo would push its own inverse and undo
            // would swing back and forth.
            isUnDo = true;
            if (tempList.Count > 0)
            {
                try
                {
                    var temp = tempList.Pop();
                    foreach (var item in temp)
                    {
                        if (item.Key == "Added")
                        {
                            shapeDrawingControl.InkCanvas.Strokes.Remove(item.Value);
                        }
                        else
                        {
                            shapeDrawingControl.InkCanvas.Strokes.Add(item.Value);
                        }
                    }
                }
                catch { }
            }
            // Reset outside the try so that later user edits are recorded again even if the undo
            // failed.
            isUnDo = false;
        }

        /// <summary>
        /// Fills the icon cache from pack URIs into this assembly's Resource folder, only while the
        /// cache is empty. The "_rest" and "_selected" keys of each tool point to the same image
        /// file.
        /// </summary>
        private void initBitmapImages()
        {
            if (bitmapImageMap.Count == 0)
            {
                bitmapImageMap.Add("shubiao_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_xuanze@3x.png")));
                bitmapImageMap.Add("huabi_rest", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_pen@3x.png")));
                bitmapImageMap.Add("shubiao_rest", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_xuanze@3x.png")));
                bitmapImageMap.Add("xiangpi_rest", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_rubber@3x.png")));

                bitmapImageMap.Add("huabi_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_pen@3x.png")));
                bitmapImageMap.Add("xiangpi_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_rubber@3x.png")));

                //shouqi_Click
                bitmapImageMap.Add("zhankai_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_zhankai@2x.png")));
                bitmapImageMap.Add("shouqi_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_shouqi@3x.png")));
            }
        }
        /// <summary>
        /// Uses -= before += so that the editing-mode handler is attached once even if Loaded is
        /// raised more than once.
        /// </summary>
        private void PreviewFrame_Loaded(object sender, RoutedEventArgs e)
        {
            initBitmapImages();

            this.shapeDrawingControl.InkCanvas.ActiveEditingModeChanged -= InkCanvas_ActiveEditingModeChanged;
            this.shapeDrawingControl.InkCanvas.ActiveEditingModeChanged += InkCanvas_ActiveEditingModeChanged;
            cz.EnableCanvasMove = true;
            this.shapeDrawingControl.IsHitTestVisible = false;
            // cz gets the drawing control's MouseDownAction, so mouse presses that reach cz in
            // move mode can be passed on to the drawing control.
            cz.MouseDownAction = shapeDrawingControl.MouseDownAction;
        }

        /// <summary>
        /// 0 means the toolbar's second row is shown and 1 means it is collapsed; shouqi_Click
        /// toggles it.
        /// </summary>
        private int zhankaiStatus = 0;
        /// <summary>
        /// Height of row2 saved when it is collapsed and given back to it when it is expanded.
        /// </summary>
        private double row2Height = 0;

        /// <summary>
        /// ForceCursor makes the InkCanvas show the Cursor set here instead of its own mode cursor:
        /// the eraser cursor for EraseByPoint, the pen cursor for Ink, and null (the inherited
        /// default) for any other mode.
        /// </summary>
        private void InkCanvas_ActiveEditingModeChanged(object sender, RoutedEventArgs e)
        {
            shapeDrawingControl.InkCanvas.ForceCursor = true;
            if (shapeDrawingControl.InkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                shapeDrawingControl.InkCanvas.Cursor = CreateCursorFromCur("/Welsano.Whiteboard;Component/Resource/icon-rubber2.cur");
            }
            else if (shapeDrawingControl.InkCanvas.EditingMode == InkCanvasEditingMode.Ink)
            {
                shapeDrawingControl.InkCanvas.Cursor = CreateCursorFromCur("/Welsano.Whiteboard;Component/Resource/icon-huabi.cur");
            }
            else
            {
                shapeDrawingControl.InkCanvas.Cursor = null;
            }
        }

        #region 画图功能
        /// <summary>
        /// Builds a cursor from a .cur file read through a relative pack URI, so the path must name
        /// a resource compiled into the application.
        /// </summary>
        public static System.Windows.Input.Cursor CreateCursorFromCur(string curPath)
        {
            return new System.Windows.Input.Cursor(Application.GetResourceStream(new Uri(curPath, UriKind.Relative)).Stream);
        }

        /// <summary>
        /// Returns null for an unknown key, which leaves the target Image with no source.
        /// </summary>
        private BitmapImage GetbtnBitmap(string key)
        {
            BitmapImage bitmapImage;
            bitmapImageMap.TryGetValue(key, out bitmapImage);
            return bitmapImage;
        }
        /// <summary>
        /// Goes back to move mode so cz can pan the canvas; the tool icons are left as they were.
        /// </summary>
        private void btnArrow_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(1);
            cz.EnableCanvasMove = true;
            btnArrow.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
        }

        /// <summary>
        /// Type 1 is move mode: the drawing control stops hit testing and both tool popups close.
        /// Any other value turns drawing input on. In a window with AllowsTransparency, fully
        /// transparent pixels let mouse input fall through to what lies below, so S1 and S2 are set
        /// to 0.01 opacity to stay nearly invisible while still catching input.
        /// </summary>
        private void ChuanTouWindows(int type)
        {
            //移动
            if (type == 1)
            {
                this.shapeDrawingControl.IsHitTestVisible = false;
                S1.Opacity = 0;
                S2.Opacity = 0;
                popSelectnRubber.IsOpen = false;
                popSelectPen.IsOpen = false;
            }
            else
            {
                this.shapeDrawingControl.IsHitTestVisible = true;

                S1.Opacity = 0.01;
                S2.Opacity = 0.01;
            }
        }
        /// <summary>
        /// 选择画笔
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPen_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);
            shubiaoImage.Source = GetbtnBitmap("shubiao_rest");
            xiangpiImage.Source = GetbtnBitmap("xiangpi_rest");
            huabiImage.Source = GetbtnBitmap("huabi_selected");
            cz.EnableCanvasMove = false;
            // Clicking the pen button again toggles its options popup; the eraser popup is always
            // closed.
            popSelectPen.IsOpen = !popSelectPen.IsOpen;
            popSelectnRubber.IsOpen = false;
            this.shapeDrawingControl.IsHitTestVisible = true;
            shapeDrawingControl.InkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
        }
        #endregion

        private void CbxColor_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);
            RadioButton radio = sender as RadioButton;
            // The radio button's Name picks the colour, so renaming a colour button in XAML
            // silently changes it to white.
            SelectPen(radio.Name);
        }
        /// <summary>
        /// 收起 展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shouqi_Click(object sender, RoutedEventArgs e)
        {
            // Collapse path: row2 is hidden, its height saved, then shrunk to 0. For example, with
            // an ActualHeight of 200 the bottom margin of row1 becomes -200 + 70 = -130, and
            // expanding again sets it to 200 - 5 = 195.
            if (zhankaiStatus == 0)
            {
                zhankaiStatus = 1;
                shouqiImage.Source = GetbtnBitmap("zhankai_selected");
                row2.Visibility = Visibility.Hidden;
                // ActualHeight is read before Height is set to 0; Hidden keeps the layout slot, so
                // the saved value is still the expanded height.
                row2Height = row2.ActualHeight;
                row2.Height = 0;
                row1.Margin = new Thickness(0, 0, 0, -row2Height + 70);
            }
            else
            {
                zhankaiStatus = 0;
                shouqiImage.Source = GetbtnBitmap("shouqi_selected");
                row2.Visibility = Visibility.Visible;
                row2.Height = row2Height;
                row1.Margin = new Thickness(0, 0, 0, row2Height - 5);
            }
        }
        #region 画笔颜色设置
        /// <summary>
        /// 脸色笔的选择
        /// </summary>
        /// <param name="penName"></param>
        private void SelectPen(string penName)
        {
            // The Red initial value is always overwritten; names that match no case fall to white.
            ChuanTouWindows(2);
            ColorEnum enumColor = ColorEnum.Red;
            switch (penName)
            {
                case "CbxColorWhite":
                    enumColor = ColorEnum.White;
                    break;
                case "CbxColorBlack":
                    enumColor = ColorEnum.Black;
                    break;
                case "CbxColorRed":
                    enumColor = ColorEnum.Red;
                    break;
                case "CbxColorYellow":
                    enumColor = ColorEnum.Yellow;
                    break;
                case "CbxColorBlue":
                    enumColor = ColorEnum.Blue;
                    break;
                default:
                    enumColor = ColorEnum.White;
                    break;
            }
            SetPenColor(shapeDrawingControl.InkCanvas, enumColor);
        }

        /// <summary>
        /// DefaultDrawingAttributes affects only strokes drawn from now on; strokes already on the
        /// canvas keep their own colour. Enum values with no case leave the colour unchanged.
        /// </summary>
        private void SetPenColor(System.Windows.Controls.InkCanvas inkC, ColorEnum color)
        {
            switch (color)
            {
                case ColorEnum.White:
                    inkC.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.White;
                    break;
                case ColorEnum.Black:
                    inkC.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Black;
                    break;
                case ColorEnum.Red:
                    inkC.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Red;
                    break;
                case ColorEnum.Yellow:
                    inkC.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Yellow;
                    break;
                case ColorEnum.Blue:
                    inkC.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Blue;
                    break;
                default:
                    break;
            }
        }

        #endregion
        /// <summary>
        /// 画笔大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxPenSize_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);
            RadioButton radio = sender as RadioButton;
            // Exclusive checking is done by hand in SetPenSizeChecked. The name then picks a
            // square pen size, e.g. "CbxPenSize10" gives 10 x 10, and unknown names fall back to
            // 5.
            SetPenSizeChecked(radio.Name);
            switch (radio.Name)
            {
                case "CbxPenSize5":
                    SwitchPen(5);
                    break;
                case "CbxPenSize10":
                    SwitchPen(10);
                    break;
                case "CbxPenSize15":
                    SwitchPen(15);
                    break;
                default:
                    SwitchPen(5);
                    break;
            }
        }

        /// <summary>
        /// 选中的画笔大小
        /// </summary>
        /// <param name="cbxName"></param>
        private void SetPenSizeChecked(string cbxName)
        {
            //全部置空
            this.CbxPenSize5.IsChecked = this.CbxPenSize10.IsChecked = this.CbxPenSize15.IsChecked = false;
            if (cbxName == "CbxPenSize5")
            {
                this.CbxPenSize5.IsChecked = true;
            }
            else if (cbxName == "CbxPenSize10")
            {
                this.CbxPenSize10.IsChecked = true;
            }
            else if (cbxName == "CbxPenSize15")
            {
                this.CbxPenSize15.IsChecked = true;
            }
        }
        /// <summary>
        /// 橡皮擦大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxnRubberSize_Click(object sender, RoutedEventArgs e)
        {
            RadioButton radio = sender as RadioButton;
            SetRubberSizeChecked(radio.Name);
            ChuanTouWindows(2);
            // The eraser is a circle whose width and height are equal; unknown names get the 5 x 5
            // eraser, the same as "CbxnRubberSize5".
            switch (radio.Name)
            {
                case "CbxnRubberSize5":
                    shapeDrawingControl.InkCanvas.EraserShape = new EllipseStylusShape(5, 5);
                    break;
                case "CbxnRubberSize10":
                    shapeDrawingControl.InkCanvas.EraserShape = new EllipseStylusShape(10, 10);
                    break;
                default:
                    shapeDrawingControl.InkCanvas.EraserShape = new EllipseStylusShape(5, 5);
                    break;
            }
        }
        /// <summary>
        /// 橡皮擦
        /// </summary>
        /// <param name="cbxName"></param>
        private void SetRubberSizeChecked(string cbxName)
        {
            //全部置空
            this.CbxnRubberSize5.IsChecked = this.CbxnRubberSize10.IsChecked = false;
            if (cbxName == "CbxnRubberSize5")
            {
                this.CbxnRubberSize5.IsChecked = true;
            }
            else if (cbxName == "CbxnRubberSize10")
            {
                this.CbxnRubberSize10.IsChecked = true;
            }
        }
        /// <summary>
        /// 切换笔大小
        /// </summary>
        ///  <param name="size">笔的大小</param>
        private void SwitchPen(int size)
        {
            // Width and height are set equal, so the pen tip is round at the chosen size.
            shapeDrawingControl.InkCanvas.DefaultDrawingAttributes.Width = size;
            shapeDrawingControl.InkCanvas.DefaultDrawingAttributes.Height = size;

        }
        #region 图形设置
        /// <summary>
        /// 选择图形
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShape_Click(object sender, RoutedEventArgs e)
        {
            cz.EnableCanvasMove = false;
            // EditingMode None stops the InkCanvas from inking or erasing, so mouse input goes to
            // shapeDrawingControl's own shape drawing; this handler does not call ChuanTouWindows.
            shapeDrawingControl.InkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
            this.shapeDrawingControl.IsHitTestVisible = true;
        }
        /// <summary>
        /// 绘制图形几何体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void borderShapeUser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                var shapeUserControl = border.Child as ShapeUserControl;
                if (shapeUserControl != null)
                {
                    cz.EnableCanvasMove = false;
                    // Color.ToString gives a "#AARRGGBB" string that BrushConverter parses back
                    // into a solid brush, so shapes use the current pen colour.
                    var color = shapeDrawingControl.InkCanvas.DefaultDrawingAttributes.Color.ToString();
                    Brush brush = (Brush)new BrushConverter().ConvertFrom(color);
                    shapeDrawingControl.DrawingShape = shapeUserControl;
                    shapeDrawingControl.SelectedPathStroke = brush;
                    //判断是填充还是描边
                    if (shapeUserControl.PathFill != System.Windows.Media.Brushes.Transparent)
                        shapeDrawingControl.SelectedPathFill = brush;
                    else
                        shapeDrawingControl.SelectedPathFill = System.Windows.Media.Brushes.Transparent;
                    this.shapeDrawingControl.IsHitTestVisible = true;
                }
            }
        }
        #endregion
        private void btnRubber_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);
            shubiaoImage.Source = GetbtnBitmap("shubiao_rest");
            huabiImage.Source = GetbtnBitmap("huabi_rest");
            xiangpiImage.Source = GetbtnBitmap("xiangpi_selected");
            popSelectnRubber.IsOpen = !popSelectnRubber.IsOpen;
            popSelectPen.IsOpen = false;
            this.shapeDrawingControl.IsHitTestVisible = true;
            shapeDrawingControl.InkCanvas.EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByPoint;
        }
        /// <summary>
        /// 一键清除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClear_Button_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);
            // Shapes are gathered first and removed afterwards, because removing from Children
            // while it is being enumerated would throw. Removed shapes are not in tempList, so
            // undo cannot bring them back.
            List<ShapeUserControl> lstShape = new List<ShapeUserControl>();
            foreach (var item in shapeDrawingControl.InkCanvas.Children)
            {
                ShapeUserControl sc = item as ShapeUserControl;
                if (sc != null)
                {
                    lstShape.Add(sc);
                }
            }
            lstShape.ForEach(x =>
            {
                shapeDrawingControl.InkCanvas.Children.Remove(x);
            });
            //清除笔迹
            shapeDrawingControl.InkCanvas.Strokes?.Clear();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Button_Click(object sender, RoutedEventArgs e)
        {
            // The exit button toggles only the confirmation popup and closes the pen and eraser
            // popups; the window closes only when the user confirms.
            popSelectClose.IsOpen = !popSelectClose.IsOpen;
            popSelectPen.IsOpen = false;
            popSelectnRubber.IsOpen = false;
            this.shapeDrawingControl.IsHitTestVisible = true;
        }

        private void Button_Close_Cancel_Click(object sender, RoutedEventArgs e)
        {
            popSelectClose.IsOpen = false;
        }

        private void btnClose_Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            // GetWindow on the window itself returns that window, so confirming closes this
            // editor.
            Window.GetWindow(this)?.Close();
        }
    }
}
