/*
 * Runs a full-screen, always-on-top, transparent whiteboard over the primary screen that switches
 * between letting mouse input pass through and drawing on an InkCanvas. The InkCanvas itself
 * handles free ink and erasing. Straight, dashed and elliptical strokes are rebuilt on every mouse
 * move from the press point to the cursor, and each rebuild replaces the previous preview strokes
 * that carry the same gesture guid. Stroke changes made outside undo are recorded through
 * StrokesChanged into a stack of groups, with eraser changes batched per press, and undo reverts
 * entries for as long as they share one guid. The guid is renewed on every mouse move with the
 * button up, so one press-and-drag becomes one undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welsano.Whiteboard
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Icon cache keyed by state names; filled once by initBitmapImages and read through
        /// GetbtnBitmap.
        /// </summary>
        private readonly Dictionary<string, BitmapImage> bitmapImageMap = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Undo history; the top group is undone first. Each pen change forms its own one-entry
        /// group, while all changes from one eraser press are pushed as a single group when the
        /// button is released.
        /// </summary>
        private System.Collections.Generic.Stack<Stack<UnDoStrokeCollection>> tempList = new Stack<Stack<UnDoStrokeCollection>>();
        /// <summary>
        /// Length of each dash and each gap in DashedLine. CbxPenSize_Click sets it to 10, 15 or
        /// 25, and it stays 20 until a size is chosen.
        /// </summary>
        private int curIntervalLen = 20;//时间间隔
        /// <summary>
        /// Holds the Name of the selected style radio button; MouseMove, SetPenStyleChecked and
        /// StrokeCollected compare it against those names.
        /// </summary>
        private static string PenStyle = "CbxPenStyleFree";//画笔类型
        /// <summary>
        /// Gesture id stamped on every recorded change and shape stroke. MouseMove renews it while
        /// the left button is up, so all changes made during one press share it.
        /// </summary>
        private static Guid guid = Guid.NewGuid();//画笔或橡皮擦
        /// <summary>
        /// Eraser diameter passed to SwitchRubber; CbxnRubberSize_Click sets it to 30 or 64.
        /// </summary>
        private int currRubberSize = 30;
        private int currentPenSize = 5;
        /// <summary>
        /// Start point for shapes: MouseMove overwrites it while the button is released, so once
        /// the button goes down it holds the last position before the press.
        /// </summary>
        private static Point iniP;//记录初始点坐标
        /// <summary>
        /// True only while undo_Click runs, so the StrokesChanged events raised by its own Remove
        /// and Add calls are not recorded again.
        /// </summary>
        private bool isUnDo = false;
        /// <summary>
        /// True from a left press to the release in EraseByPoint mode; it routes recorded changes
        /// into rubberDic and stops shape drawing in MouseMove.
        /// </summary>
        private bool isRubber = false; //判断是否是橡皮擦
        /// <summary>
        /// Changes from the current eraser press; pushed onto tempList as one group on release.
        /// </summary>
        Stack<UnDoStrokeCollection> rubberDic = new Stack<UnDoStrokeCollection>();
        public List<UnDoStrokeCollection> temp = new List<UnDoStrokeCollection>();
        /// <summary>
        /// 0 while the second row is shown, 1 after Shouqi_Click has collapsed it.
        /// </summary>
        private int zhankaiStatus = 0;//0 1
        /// <summary>
        /// Height of row2 saved at collapse so that expanding can restore it.
        /// </summary>
        private double row2Height = 0;

        /// <summary>
        /// Every shape stroke drawn during drags, tagged with its gesture guid, so earlier previews
        /// of the same drag can be found and removed.
        /// </summary>
        private List<CircleHistory> circleHistories = new List<CircleHistory>();//画圆的历史记录
        /// <summary>
        /// Set by MouseDown with the left button and cleared on any mouse up; MouseMove builds
        /// shapes only while it is true.
        /// </summary>
        private bool IsLeftButton = false;
        public MainWindow()
        {
            InitializeComponent();
            // AllowsTransparency requires WindowStyle None and must be set before the window is
            // shown, which is why it is set here in the constructor.
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.AllowsTransparency = true;
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.Topmost = true;
            this.Left = 0.0;
            this.Top = 0.0;
            // Window and canvas together cover the primary screen from its top-left corner.
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight;
            shapeDrawingControl.Width = SystemParameters.PrimaryScreenWidth;
            shapeDrawingControl.Height = SystemParameters.PrimaryScreenHeight;
            initBitmapImages();
            Loaded += PreviewFrame_Loaded;
            shapeDrawingControl.Strokes.StrokesChanged += Strokes_StrokesChanged;
            // Starts in pass-through mode with red ink of size 5.
            ChuanTouWindows(1);
            SetPenColor(shapeDrawingControl, ColorEnum.Red);
            SwitchPen(currentPenSize);
            // Passing true for handledEventsToo makes these handlers run even after the InkCanvas
            // has marked a mouse event handled, so guid, iniP and IsLeftButton stay current while
            // inking.
            AddHandler(MouseMoveEvent, new MouseEventHandler(shapeDrawingControl_MouseMove), true);
            AddHandler(MouseUpEvent, new MouseButtonEventHandler(shapeDrawingControl_MouseUp), true);
        }

        private void initBitmapImages()
        {
            // Dictionary.Add throws on a duplicate key, and this method runs from both the
            // constructor and Loaded, so the map is filled only while it is empty.
            if (bitmapImageMap.Count == 0)
            {
                bitmapImageMap.Add("shubiao_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_xuanze@3x.png")));
                bitmapImageMap.Add("huabi_rest", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_pen@3x.png")));
                bitmapImageMap.Add("shubiao_rest", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_xuanze@3x.png")));
                bitmapImageMap.Add("xiangpi_rest", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_rubber@3x.png")));
                bitmapImageMap.Add("huabi_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_pen@3x.png")));
                bitmapImageMap.Add("xiangpi_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_rubber@3x.png")));
                bitmapImageMap.Add("zhankai_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_zhankai@2x.png")));
                bitmapImageMap.Add("shouqi_selected", new BitmapImage(new Uri("pack://application:,,,/Welsano.Whiteboard;component/Resource/icon_shouqi@3x.png")));
            }
        }

        private void PreviewFrame_Loaded(object sender, RoutedEventArgs e)
        {
            initBitmapImages();
            // Removing the handler before adding it keeps a single subscription if Loaded is
            // raised again.
            shapeDrawingControl.ActiveEditingModeChanged -= InkCanvas_ActiveEditingModeChanged;
            shapeDrawingControl.ActiveEditingModeChanged += InkCanvas_ActiveEditingModeChanged;
            cz.EnableCanvasMove = true;
            // The canvas is made hit-test invisible again at load, keeping the window in
            // pass-through mode.
            shapeDrawingControl.IsHitTestVisible = false;
        }
        /// <summary>
        /// 记录画图历史
        /// </summary>
        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            // Each non-undo change becomes one entry holding the removed and added strokes plus
            // the current gesture guid; undo_Click later removes the added strokes and re-adds the
            // removed ones. A shape drag records one entry for every preview removed or added, all
            // with the same guid, so one undo click reverts them together.
            UnDoStrokeCollection sc = new UnDoStrokeCollection();
            if (isUnDo)
            {

            }
            else
            {
                sc.guid = guid;
                if (e.Removed.Count > 0)
                    sc.RemoveStrokes = e.Removed;
                if (e.Added.Count > 0)
                    sc.AddStrokes = e.Added;
                // Eraser changes are collected into rubberDic until the button is released.
                if (isRubber)
                {
                    sc.Name = "Rubber";
                    rubberDic.Push(sc);
                }
                else
                {
                    sc.Name = "Pen";
                    // Each pen change becomes its own group on the history stack.
                    Stack<UnDoStrokeCollection> lt = new Stack<UnDoStrokeCollection>();
                    lt.Push(sc);
                    tempList.Push(lt);
                }

            }
        }

        private void shapeDrawingControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the start of an eraser press so that the following changes are batched.
            if (shapeDrawingControl.EditingMode == InkCanvasEditingMode.EraseByPoint)
                isRubber = true;
        }

        private void shapeDrawingControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (shapeDrawingControl.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                // On release, the whole press's eraser changes become one undo group. If nothing
                // was erased the group is empty, and undo simply pops it.
                if (rubberDic != null)
                {
                    tempList.Push(rubberDic);
                }
                // A fresh stack for the next eraser press, so the group just pushed is not shared.
                rubberDic = new Stack<UnDoStrokeCollection>();
                isRubber = false;
            }
        }
        /// <summary>
        /// 撤销上一步操作
        /// </summary>
        private void undo_Click(object sender, RoutedEventArgs e)
        {
            // Set before any stroke change so that Strokes_StrokesChanged skips recording.
            isUnDo = true;
            if (tempList.Count > 0)
            {
                try
                {
                    // Guid of the first entry undone in this click; the click stops at the first
                    // entry that carries a different guid.
                    string mGuid = "";//一次操作 完 一个笔画 
                    while (tempList.Count > 0)
                    {
                        // A Stack enumerates from the top, so FirstOrDefault peeks the top group
                        // (and below, the top entry) without removing it.
                        var last = tempList.FirstOrDefault();
                        while (last.Count > 0)
                        {
                            var curLast = last.FirstOrDefault();
                            if (string.IsNullOrEmpty(mGuid))
                                mGuid = curLast.guid.ToString();
                            // When the guid differs, the method returns and leaves that entry and
                            // everything below it for the next click; isUnDo is reset here because
                            // the return skips the reset at the end.
                            if (!string.IsNullOrEmpty(mGuid) && mGuid != curLast.guid.ToString())
                            {
                                isUnDo = false;
                                return;
                            }
                            var stroke = last.Pop();
                            // Reverses the recorded change: strokes it added are removed and
                            // strokes it removed are put back.
                            if (stroke.AddStrokes != null)
                                shapeDrawingControl.Strokes.Remove(stroke.AddStrokes);
                            if (stroke.RemoveStrokes != null)
                                shapeDrawingControl.Strokes.Add(stroke.RemoveStrokes);
                        }
                        // The emptied group is dropped and the loop continues into the next group.
                        // With groups A1, A2, B1 from the top (guids A, A, B), one click undoes A1
                        // and A2 and then stops at B1.
                        tempList.Pop();
                    }
                }
                catch (Exception)
                {
                }
            }

            isUnDo = false;
        }
        /// <summary>
        /// 当编辑模式改变的时候，判断是不是当前是不是橡皮 切换橡皮箭头
        /// </summary>
        private void InkCanvas_ActiveEditingModeChanged(object sender, RoutedEventArgs e)
        {
            // ForceCursor lets the Cursor set on the canvas take precedence over cursors of
            // elements beneath it.
            shapeDrawingControl.ForceCursor = true;
            if (shapeDrawingControl.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                // Entering eraser mode reapplies the current eraser size and shape.
                SwitchRubber(currRubberSize);
                shapeDrawingControl.Cursor = CreateCursorFromCur("/Welsano.Whiteboard;Component/Resource/icon-rubber2.cur");
            }
            else if (shapeDrawingControl.EditingMode == InkCanvasEditingMode.Ink)
            {
                // Entering ink mode reapplies the current pen size.
                SwitchPen(currentPenSize);
            }
            else
            {

                // A null Cursor falls back to the default cursor.
                shapeDrawingControl.Cursor = null;
            }
        }

        public static System.Windows.Input.Cursor CreateCursorFromCur(string curPath)
        {
            // The path is a relative pack URI to a resource in the assembly;
            // Application.GetResourceStream opens it and the Cursor is read from that stream.
            Uri uri = new Uri(curPath, UriKind.Relative);
            var streamInfo = System.Windows.Application.GetResourceStream(uri);
            return new System.Windows.Input.Cursor(streamInfo.Stream);
        }
        private BitmapImage GetbtnBitmap(string key)
        {
            BitmapImage bitmapImage;
            // A missing key leaves bitmapImage null, so the target Image gets no source.
            bitmapImageMap.TryGetValue(key, out bitmapImage);
            return bitmapImage;
        }
        /// <summary>
        /// 点击鼠标
        /// </summary>
        private void btnArrow_Click(object sender, RoutedEventArgs e)
        {
            // Returns to pass-through mode, which also closes both popups.
            ChuanTouWindows(1);
            cz.EnableCanvasMove = true;
            btnArrow.Background = new SolidColorBrush(Colors.White);
        }
        /// <summary>
        /// 穿透窗体
        /// </summary>
        /// <param name="type"></param>
        private void ChuanTouWindows(int type)
        {
            // Type 1 turns off hit testing on the canvas and closes the pen and eraser popups; any
            // other value lets the canvas receive mouse input.
            if (type == 1)
            {
                shapeDrawingControl.IsHitTestVisible = false;
                S1.Opacity = 0;
                S2.Opacity = 0;
                popSelectnRubber.IsOpen = false;
                popSelectPen.IsOpen = false;
            }
            else
            {
                shapeDrawingControl.IsHitTestVisible = true;
                S1.Opacity = 0.01;
                S2.Opacity = 0.01;
            }
        }
        /// <summary>
        /// 收起或展开工具栏
        /// </summary>
        private void Shouqi_Click(object sender, RoutedEventArgs e)
        {
            // Collapse branch. With a saved height of 300, the bottom margin of row1 becomes -180;
            // expanding later sets it to 295.
            if (zhankaiStatus == 0)
            {
                zhankaiStatus = 1;
                shouqiImage.Source = GetbtnBitmap("zhankai_selected");
                row2.Visibility = Visibility.Hidden;
                // The measured height is saved before Height is zeroed so that the expand branch
                // can restore it.
                row2Height = row2.ActualHeight;
                row2.Height = 0;
                row1.Margin = new Thickness(0, 0, 0, -row2Height + 120);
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
        /// <summary>
        /// 画笔 -选择画笔
        /// </summary>
        private void btnPen_Click(object sender, RoutedEventArgs e)
        {

            // Enters drawing mode. The pen popup toggles, so a second click on the button hides
            // it.
            ChuanTouWindows(2);
            shubiaoImage.Source = GetbtnBitmap("shubiao_rest");
            xiangpiImage.Source = GetbtnBitmap("xiangpi_rest");
            huabiImage.Source = GetbtnBitmap("huabi_selected");
            cz.EnableCanvasMove = false;
            popSelectPen.IsOpen = !popSelectPen.IsOpen;//显示或隐藏画笔面板
            popSelectnRubber.IsOpen = false;//关闭橡皮
            shapeDrawingControl.IsHitTestVisible = true;//鼠标可操作
            shapeDrawingControl.EditingMode = InkCanvasEditingMode.Ink;//鼠标可画画模式
            // Reapplies the stored style. For any style other than free, this resets EditingMode
            // to None right after Ink was set, and MouseMove draws the shape instead.
            SetPenStyleChecked(PenStyle);
        }
        /// <summary>
        /// 画笔-选择颜色
        /// </summary>
        private void CbxColor_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);//鼠标可操作
            // The clicked RadioButton's Name selects the color.
            RadioButton rbtn = sender as RadioButton;
            SelectPen(rbtn.Name);
        }

        private void SelectPen(string penName)
        {
            ChuanTouWindows(2);//鼠标可操作
            // Red is only the initial value; any name that is not listed maps to White through the
            // default case.
            ColorEnum color = ColorEnum.Red;
            switch (penName)
            {
                case "CbxColorWhite":
                    color = ColorEnum.White;
                    break;
                case "CbxColorBlack":
                    color = ColorEnum.Black;
                    break;
                case "CbxColorRed":
                    color = ColorEnum.Red;
                    break;
                case "CbxColorYellow":
                    color = ColorEnum.Yellow;
                    break;
                case "CbxColorBlue":
                    color = ColorEnum.Blue;
                    break;
                default:
                    color = ColorEnum.White;
                    break;
            }
            SetPenColor(shapeDrawingControl, color);
        }
        /// <summary>
        /// Maps ColorEnum onto DefaultDrawingAttributes; new ink uses it, and shapes use it through
        /// Clone.
        /// </summary>
        private void SetPenColor(InkCanvas inkC, ColorEnum color)
        {
            switch (color)
            {
                case ColorEnum.White:
                    inkC.DefaultDrawingAttributes.Color = Colors.White;
                    break;
                case ColorEnum.Black:
                    inkC.DefaultDrawingAttributes.Color = Colors.Black;
                    break;
                case ColorEnum.Red:
                    inkC.DefaultDrawingAttributes.Color = Colors.Red;
                    break;
                case ColorEnum.Yellow:
                    inkC.DefaultDrawingAttributes.Color = Colors.Yellow;
                    break;
                case ColorEnum.Blue:
                    inkC.DefaultDrawingAttributes.Color = Colors.Blue;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 画笔-选择大小
        /// </summary>
        private void CbxPenSize_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);//鼠标可操作
            RadioButton rbtn = sender as RadioButton;
            SetPenSizeChecked(rbtn.Name);
            // Each size also sets the dash length: 5 gives 10, 10 gives 15, 15 gives 25. An
            // unknown name gives size 5 and length 20.
            switch (rbtn.Name)
            {
                case "CbxPenSize5":
                    currentPenSize = 5;
                    curIntervalLen = 10;
                    SwitchPen(currentPenSize);
                    break;
                case "CbxPenSize10":
                    currentPenSize = 10;
                    curIntervalLen = 15;
                    SwitchPen(currentPenSize);
                    break;
                case "CbxPenSize15":
                    currentPenSize = 15;
                    curIntervalLen = 25;
                    SwitchPen(currentPenSize);
                    break;
                default:
                    currentPenSize = 5;
                    curIntervalLen = 20;
                    SwitchPen(currentPenSize);
                    break;
            }
        }
        private void SetPenSizeChecked(string cbxName)
        {
            // The chained assignment clears all three before one is checked; an unknown name
            // leaves none checked.
            CbxPenSize5.IsChecked
                = CbxPenSize10.IsChecked
                = CbxPenSize15.IsChecked
                 = false;
            switch (cbxName)
            {
                case "CbxPenSize5":
                    CbxPenSize5.IsChecked = true;
                    break;
                case "CbxPenSize10":
                    CbxPenSize10.IsChecked = true;
                    break;
                case "CbxPenSize15":
                    CbxPenSize15.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        private void SwitchPen(int size)
        {
            // Width and Height are set together, so the pen tip keeps equal sides.
            shapeDrawingControl.DefaultDrawingAttributes.Width = size;
            shapeDrawingControl.DefaultDrawingAttributes.Height = size;
        }
        /// <summary>
        /// 画笔-选择类型
        /// </summary>
        private void CbxPenStyle_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);//鼠标可操作
            RadioButton rbtn = sender as RadioButton;
            SetPenStyleChecked(rbtn.Name);
        }
        private void SetPenStyleChecked(string cbxName)
        {
            // Mode None comes first and only the free style switches back to Ink. For line, dashed
            // and circle styles the InkCanvas therefore collects no ink, and MouseMove builds the
            // strokes.
            shapeDrawingControl.EditingMode = InkCanvasEditingMode.None;
            CbxPenStyleFree.IsChecked
                = CbxPenStyleStraightLine.IsChecked
                = CbxPenStyleDashedLine.IsChecked
                = CbxPenStyleCircle.IsChecked
                = false;
            switch (cbxName)
            {
                case "CbxPenStyleFree":
                    shapeDrawingControl.EditingMode = InkCanvasEditingMode.Ink;
                    CbxPenStyleFree.IsChecked = true;
                    break;
                case "CbxPenStyleStraightLine":
                    CbxPenStyleStraightLine.IsChecked = true;
                    break;
                case "CbxPenStyleDashedLine":
                    CbxPenStyleDashedLine.IsChecked = true;
                    break;
                case "CbxPenStyleCircle":
                    CbxPenStyleCircle.IsChecked = true;
                    break;
                default:
                    break;
            }
            // Stored after the switch, even when the name matched none of the cases.
            PenStyle = cbxName;
        }
        /// <summary>
        /// 当画笔画图的时候，判断点的个数
        /// </summary>
        private void shapeDrawingControl_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (e.Stroke.StylusPoints.Count > 1)
            {
                switch (PenStyle)
                {
                    case "CbxPenStyleFree":
                        break;
                    case "CbxPenStyleStraightLine":
                        break;
                    case "CbxPenStyleDashedLine":
                        break;
                    case "CbxPenStyleCircle":

                        break;
                    default:
                        break;
                }
            }
        }
        private void shapeDrawingControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Records a left press for MouseMove's shape drawing.
            if (e.LeftButton == MouseButtonState.Pressed)
                IsLeftButton = true;
        }
        private void shapeDrawingControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Cleared on any button release; registered with handledEventsToo in the constructor.
            IsLeftButton = false;
        }
        /// <summary>
        /// 当鼠标移动的时候
        /// </summary>
        private void shapeDrawingControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                iniP = e.GetPosition(shapeDrawingControl);//获取位置

                //当鼠标松开并进行移动时，重新生成新的guid，也就是说鼠标一直按下，操作为一次操作，以消弥guid为标记
                guid = Guid.NewGuid();
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Shapes are drawn only during a left drag that is not an eraser press.
                if (!isRubber && IsLeftButton)
                {
                    Point endP = e.GetPosition(shapeDrawingControl);
                    List<Point> pointList = new List<Point>();
                    switch (PenStyle)
                    {
                        // A straight line runs from the press point to the cursor; the circle case
                        // fills the box spanned by those two points.
                        case "CbxPenStyleStraightLine":
                            pointList = StraightLine(iniP, endP);
                            break;
                        case "CbxPenStyleCircle":
                            pointList = GenerateEllipseGeometry(iniP, endP);
                            break;
                        default:
                            break;
                    }
                    // Free and dashed styles leave the list empty here.
                    if (pointList.Count > 0)
                    {
                        StylusPointCollection col = new StylusPointCollection(pointList);
                        Stroke stroke = new Stroke(col);
                        // The attributes are cloned so that later color or size changes do not
                        // alter a stroke already drawn.
                        stroke.DrawingAttributes = shapeDrawingControl.DefaultDrawingAttributes.Clone();
                        // The new stroke is logged under the gesture guid, then every logged
                        // stroke with that guid is taken off the canvas and only the new one is
                        // added, so a drag shows one preview at a time.
                        circleHistories.Add(new CircleHistory() { ID = guid, stroke = stroke });
                        circleHistories.Where(x => x.ID == guid).ToList().ForEach(x => shapeDrawingControl.Strokes.Remove(x.stroke));
                        shapeDrawingControl.Strokes.Add(stroke);
                    }
                    // Dashed lines produce many strokes, so DashedLine adds and replaces them
                    // itself.
                    if (PenStyle == "CbxPenStyleDashedLine")
                        DashedLine(iniP, endP);
                }
            }
        }

        /// <summary>
        /// Returns just the two end points, which become a two-point stroke.
        /// </summary>
        private List<Point> StraightLine(Point beginPoint, Point endPoint)
        {
            List<Point> pointList = new List<Point>();
            //由于圆的方向是一直移动（外围变粗之现象），为了确保不出现多圈情况的，当每次按到canvas上开始画的时候guid设定新的guid，用来作为线段和圆的标志。为了当每次移动的时候，以前的不变化，单独把当前的移动的线标记出来。

            pointList.Add(new Point(beginPoint.X, beginPoint.Y));
            pointList.Add(new Point(endPoint.X, endPoint.Y));
            return pointList;
        }
        private void DashedLine(Point beginPoint, Point endPoint)
        {
            Guid curguid;
            int dotCount = 0;//记录了多少个点
            int interval = curIntervalLen;//间距固定
            // Example: begin (0,0), end (30,40) and interval 20 give Totallen 50.
            double Totallen = Math.Sqrt(Math.Pow(beginPoint.X - endPoint.X, 2) + Math.Pow(beginPoint.Y - endPoint.Y, 2));//起始点到结束点长度

            Point currentPoint = new Point(beginPoint.X, beginPoint.Y);//
            // The ratio of absolute deltas gives an angle between 0 and 90 degrees, and ptX and
            // ptY restore the direction signs. With equal X the division yields Infinity, and Atan
            // returns 90 degrees, so the dashes run vertically.
            double tanlen = Math.Abs(endPoint.Y - beginPoint.Y) / Math.Abs(endPoint.X - beginPoint.X);
            double tanAngle = Math.Atan(tanlen) * 180 / Math.PI;//角度 x y都是增长的情况下
            int ptX = endPoint.X > beginPoint.X ? 1 : -1;
            int ptY = endPoint.Y > beginPoint.Y ? 1 : -1;
            // A drag shorter than one interval adds no dashes on this move.
            if (Totallen < interval)
                return;
            // Call id that tells this call's dashes apart from those drawn on earlier moves of the
            // same gesture.
            curguid = System.Guid.NewGuid();
            // For the example above, the angle is about 53.13 degrees (cos 0.6, sin 0.8). dotCount
            // 0 draws (0,0) to (12,16), dotCount 2 draws (24,32) to (36,48), and dotCount 4 stops
            // because 80 is not below 50.
            while (dotCount * interval < Totallen)
            {
                double ptCurentX = currentPoint.X + dotCount * interval * Math.Cos(tanAngle * Math.PI / 180) * ptX;//当前已画的长度* 拆分比例
                double ptCurentY = currentPoint.Y + dotCount * interval * Math.Sin(tanAngle * Math.PI / 180) * ptY;
                List<Point> pointList = new List<Point>();
                var pt1 = new Point(ptCurentX, ptCurentY);
                pointList.Add(pt1);
                ptCurentX = ptCurentX + interval * Math.Cos(tanAngle * Math.PI / 180) * ptX;
                ptCurentY = ptCurentY + interval * Math.Sin(tanAngle * Math.PI / 180) * ptY;
                var pt2 = new Point(ptCurentX, ptCurentY);
                pointList.Add(pt2);
                StylusPointCollection col = new StylusPointCollection(pointList);
                Stroke stroke = new Stroke(col);
                stroke.DrawingAttributes = shapeDrawingControl.DefaultDrawingAttributes.Clone();
                shapeDrawingControl.Strokes.Add(stroke);

                circleHistories.Add(new CircleHistory() { ID = guid, CurGuid = curguid, stroke = stroke });
                // Steps two intervals: one for the dash just drawn and one for the gap.
                dotCount += 2;
            }
            // Once the new dashes are on the canvas, the dashes from earlier calls of this gesture
            // are removed, leaving only this call's set.
            circleHistories.Where(x => x.ID == guid && x.CurGuid != curguid).ToList().ForEach(x => shapeDrawingControl.Strokes.Remove(x.stroke));

        }


        /// <summary>
        /// 绘制椭圆
        /// </summary>
        private List<Point> GenerateEllipseGeometry(Point st, Point ed)
        {
            //椭圆长轴
            double a = 0.5 * (ed.X - st.X);
            //椭圆短轴
            double b = 0.5 * (ed.Y - st.Y);
            // Parameter p runs from 0 to 2π in steps of 0.01, giving about 629 points around the
            // centre. The signed half-extents a and b only change the direction of travel.
            // Example: st (0,0) and ed (100,50) give a=50, b=25, centre (50,25), and the first
            // point is (100,25).
            List<Point> l = new List<Point>();
            for (double p = 0.00; p <= Math.PI * 2; p += 0.010)
            {
                //利用参数方程，需要圆心与角和角度
                l.Add(new Point(0.5 * (st.X + ed.X) + a * Math.Cos(p), 0.5 * (st.Y + ed.Y) + b * Math.Sin(p)));
            }
            return l;
        }
        /// <summary>
        /// 橡皮-选择大小
        /// </summary>
        private void CbxnRubberSize_Click(object sender, RoutedEventArgs e)
        {
            // The radio Name picks the diameter: CbxnRubberSize5 gives 30 and CbxnRubberSize10
            // gives 64. The default case applies 30 without changing currRubberSize.
            RadioButton rbtn = sender as RadioButton;
            SetRubberSizeChecked(rbtn.Name);
            ChuanTouWindows(2);//鼠标可操作
            switch (rbtn.Name)
            {
                case "CbxnRubberSize5":
                    currRubberSize = 30;
                    SwitchRubber(currRubberSize);
                    break;
                case "CbxnRubberSize10":
                    currRubberSize = 64;
                    SwitchRubber(currRubberSize);
                    break;
                default:
                    SwitchRubber(30);
                    break;
            }
        }
        private void SetRubberSizeChecked(string cbxName)
        {
            // Both options are cleared first; an unknown name leaves neither checked.
            CbxnRubberSize5.IsChecked
                = CbxnRubberSize10.IsChecked = false;
            switch (cbxName)
            {
                case "CbxnRubberSize5":
                    CbxnRubberSize5.IsChecked = true;
                    break;
                case "CbxnRubberSize10":
                    CbxnRubberSize10.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        private void SwitchRubber(int size)
        {
            // Size 64 picks the icon-rubber3 cursor file, and every other size picks icon-rubber2.
            if (size == 64)
            {
                shapeDrawingControl.Cursor = CreateCursorFromCur("/Welsano.Whiteboard;Component/Resource/icon-rubber3.cur");
            }
            else
            {
                shapeDrawingControl.Cursor = CreateCursorFromCur("/Welsano.Whiteboard;Component/Resource/icon-rubber2.cur");
            }
            // EraserShape sets the area that point erasing removes to an ellipse of the given
            // size.
            shapeDrawingControl.EraserShape = new EllipseStylusShape(size, size);
        }
        /// <summary>
        /// 橡皮-选择橡皮
        /// </summary>
        private void btnRubber_Click(object sender, RoutedEventArgs e)
        {
            // Enters erase mode; the eraser popup toggles on repeated clicks.
            ChuanTouWindows(2);
            shubiaoImage.Source = GetbtnBitmap("shubiao_rest");
            huabiImage.Source = GetbtnBitmap("huabi_rest");
            xiangpiImage.Source = GetbtnBitmap("xiangpi_selected");
            popSelectnRubber.IsOpen = !popSelectnRubber.IsOpen;
            popSelectPen.IsOpen = false;//关闭画笔
            shapeDrawingControl.IsHitTestVisible = true;//鼠标可操作
            // Changing the mode raises InkCanvas_ActiveEditingModeChanged, which applies the
            // eraser size and cursor.
            shapeDrawingControl.EditingMode = InkCanvasEditingMode.EraseByPoint;//橡皮擦除模式
            SwitchPen(currentPenSize);
        }
        /// <summary>
        /// 鼠标-选择鼠标
        /// </summary>
        private void btnShape_Click(object sender, RoutedEventArgs e)
        {
            // The canvas takes mouse input but neither inks nor erases.
            cz.EnableCanvasMove = false;
            shapeDrawingControl.EditingMode = InkCanvasEditingMode.None;
            shapeDrawingControl.IsHitTestVisible = true;
        }
        /// <summary>
        /// 清除当前画布
        /// </summary>
        private void btnClear_Button_Click(object sender, RoutedEventArgs e)
        {
            ChuanTouWindows(2);
            shapeDrawingControl.Strokes?.Clear();
            // The history is replaced after clearing, so neither earlier steps nor the clear
            // itself can be undone.
            tempList = new Stack<Stack<UnDoStrokeCollection>>();
        }
        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        private void btnClose_Button_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the confirmation popup and closes the pen and eraser popups.
            popSelectClose.IsOpen = !popSelectClose.IsOpen;
            popSelectPen.IsOpen = false;//关闭画笔
            popSelectnRubber.IsOpen = false;
            shapeDrawingControl.IsHitTestVisible = true;//鼠标可操作
        }
        private void Button_Close_Cancel_Click(object sender, RoutedEventArgs e)
        {
            popSelectClose.IsOpen = false;
        }
        private void btnClose_Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the whole application, not just this window.
            Application.Current.Shutdown();
        }
    }




}

/// <summary>
/// One recorded change to the canvas strokes, reverted by undo_Click.
/// </summary>
public class UnDoStrokeCollection
{
    /// <summary>
    /// Set to "Pen" or "Rubber" by Strokes_StrokesChanged.
    /// </summary>
    public string Name { get; set; }
    public StrokeCollection RemoveStrokes { get; set; }
    public StrokeCollection AddStrokes { get; set; }
    /// <summary>
    /// Gesture id; undo_Click reverts consecutive entries that share it.
    /// </summary>
    public Guid guid { get; set; }
}
/// <summary>
/// A shape stroke drawn during a drag, used to remove earlier previews of the same gesture.
/// </summary>
public class CircleHistory
{
    public Guid ID { get; set; }
    /// <summary>
    /// Set only by DashedLine, once per call; entries for lines and ellipses keep Guid.Empty.
    /// </summary>
    public Guid CurGuid { get; set; }
    public Stroke stroke { get; set; }
}

/// <summary>
/// 画笔-颜色
/// </summary>
public enum ColorEnum
{
    /// <summary>
    /// Colors selectable for the pen; SelectPen picks a value from the radio Name and SetPenColor
    /// maps it to a WPF color.
    /// </summary>
    White,
    Black,
    Red,
    Yellow,
    Blue
}
