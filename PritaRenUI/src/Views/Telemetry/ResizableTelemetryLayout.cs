/*
 * Lays out a grid of telemetry views as a vertical root of horizontal row layouts, with each view
 * wrapped in a bordered cell, and lets the user resize rows and the first two cells of a row by
 * dragging the separators between them. A subclass sets _panel and calls CreateUI with a cell
 * factory, and the starting sizes come from the panel's weights. On a Down, OnTouchEvent picks the
 * separator under the finger. A long press then enters edit mode, each Move shifts that separator
 * by the finger's travel while keeping minimum sizes, and Up leaves edit mode and writes the new
 * proportions back into the panel. PanelResizing reports entering and leaving edit mode.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.Configuration;
using PritaRen.Core;
using Point = Android.Graphics.Point;

namespace PritaRen.UI.Views.Telemetry
{
    /// <summary>
    /// DataType is the panel's data type and must be cloneable; the layout supports at most three
    /// rows, because only two row separator IDs and three column separator IDs exist.
    /// </summary>
    public abstract class ResizableTelemetryLayout<DataType> : LinearLayout where DataType : ICloneable
    {
        /// <summary>
        /// Delegate for method to create cell
        /// </summary>
        protected delegate TelemetryView CellCreator(int row, int col);

        #region Protected members

        /// <summary>
        /// Invoked on every drag step that actually moves a separator, before the new sizes are
        /// applied.
        /// </summary>
        protected Action ResizeAction;
        /// <summary>
        /// Invoked on Up, only if edit mode was active.
        /// </summary>
        protected Action PostEditAction;
        protected TelemetryPanel<DataType> _panel;
        protected LinearLayout _parent;
        protected Activity _context;
        protected PritaRen.Core.Models.Model _selectedModel;
        /// <summary>
        /// Per-row minimum heights, compared directly against laid-out pixel heights when clamping
        /// a vertical drag.
        /// </summary>
        protected int[] _minimumRowHeights;
        /// <summary>
        /// Per-cell minimum widths, indexed [row, col], compared against pixel widths when clamping
        /// a horizontal drag.
        /// </summary>
        protected int[,] _minimumCellWidths;
        #endregion

        #region Private members

        private bool _inEditMode;
        private bool _haveDimensionsChanged;
        private int _separatorPadding;
        /// <summary>
        /// Separator chosen on the last Down; None when the touch hit no separator or hit two
        /// overlapping ones.
        /// </summary>
        private SeparatorIDs _touchedBorder;
        private Action _resizingAction;
        /// <summary>
        /// Reference point for drag deltas; each applied Move resets it to the current point, so
        /// every delta is incremental rather than measured from the first Down.
        /// </summary>
        private Point _originPoint;
        private Point _currentPoint;
        /// <summary>
        /// The two views on either side of the touched separator, as (top, bottom) or (left,
        /// right).
        /// </summary>
        private Tuple<View, View> _resizedCellPair;
        private Tuple<int, int> _resizedCellMinDimensions;
        private LinearLayout[] _rowLayouts;
        /// <summary>
        /// Hit areas for each separator, keyed by ID; built lazily from laid-out sizes and then
        /// shifted in place as separators move.
        /// </summary>
        private Dictionary<SeparatorIDs, Rect> _borderRects;
        private GestureDetector _gestureDetector;
        private View[,] _cellLayouts;
        private TelemetryView[,] _telemViews;
        private readonly object _moveLock;
        private readonly SeparatorIDs[] _columnSeparatorIds;
        private readonly SeparatorIDs[] _rowSeparatorIds;

        #endregion Private members

        #region Protected Fields

        protected int _bkgColor;
        /// <summary>
        /// Static, so every instance shares it, and each constructor call reassigns it.
        /// </summary>
        protected static SystemSettings _settings;
        /// <summary>
        /// Static and resolved at most once, on the first long press after the service is
        /// registered; it stays null while no INotificationService is registered.
        /// </summary>
        protected static INotificationService _soundService;

        #endregion Protected Fields

        #region Constructor
        public ResizableTelemetryLayout(Context context) : base(context)
        {
            // The context must be an Activity, otherwise this cast throws.
            _context = (Activity)context;
            _settings = IoC.Resolve<SystemSettings>();
            _selectedModel = _settings.CurrentModel;
            // A color resource ID, applied later through SetBackgroundResource rather than used as
            // a color value.
            _bkgColor = Resource.Color.Grey80;
            _columnSeparatorIds = new SeparatorIDs[] { SeparatorIDs.Column1, SeparatorIDs.Column2, SeparatorIDs.Column3 };
            _rowSeparatorIds = new SeparatorIDs[] { SeparatorIDs.Row1, SeparatorIDs.Row2};
            _originPoint = new Point();
            _haveDimensionsChanged = false;
            _inEditMode = false;
            _moveLock = new object();
            // The gesture detector only reacts to long presses, and it receives every touch event
            // through OnTouchEvent.
            var longTouchDetector = new LongTouchDetector();
            longTouchDetector.DoOnLongPress = DoOnLongPress;

            _gestureDetector = new GestureDetector((Context)_context, longTouchDetector);
        }

        #endregion Constructor

        #region Protected Methods

        protected void LoadSoundService()
        {
            // The null check keeps the first resolved instance for all later calls, including
            // calls from other instances.
            if (_soundService == null && IoC.IsRegistered(typeof(INotificationService)))
            {
                _soundService = IoC.Resolve<INotificationService>();
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Telemetry views are disposed before the base view is torn down.
            ClearTelemViews();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Clear viewer view items
        /// </summary>
        protected void ClearTelemViews()
        {
            if (_telemViews != null)
            {
                // Slots can be null where the cell factory returned no view.
                foreach (var container in _telemViews)
                {
                    container?.Dispose();
                }
                // Setting the array to null turns ProcessTelemetry into a no-op until CreateUI
                // builds a new grid.
                _telemViews = null;
            }
        }

        /// <summary>
        /// Create the root layout for this control
        /// </summary>
        protected void CreateRootLayout()
        {
            // Idempotent: the root is created and attached only on the first call, and later calls
            // reuse it.
            if (_parent == null)
            {
                _parent = new LinearLayout((Context)_context)
                {
                    Orientation = Android.Widget.Orientation.Vertical,
                    Id = GenerateViewId()
                };

                _parent.SetBackgroundResource(_bkgColor);

                // Both dimensions use MatchParent, so the root fills this view, whose measured
                // size OnMeasure sets to the full offered space.
                AddView(_parent, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            }
        }

        /// <summary>
        /// Create UI for this view
        /// </summary>
        protected void CreateUI(CellCreator createCell)
        {
            CreateRootLayout();

            // Rebuilding starts from an empty root, and the old telemetry views are disposed
            // before new ones are created.
            _parent.RemoveAllViews();

            ClearTelemViews();

            RelativeLayout.LayoutParams telemParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            telemParams.SetMargins(0, 0, 0, 0);
            telemParams.AddRule(LayoutRules.CenterInParent);

            // A fresh empty dictionary makes the next Down rebuild the hit areas from the new
            // layout.
            _borderRects = new Dictionary<SeparatorIDs, Rect>();
            _cellLayouts = new View[_panel.RowCount, _panel.ColumnCount];
            _telemViews = new TelemetryView[_panel.RowCount, _panel.ColumnCount];
            _separatorPadding = (int)Resources.GetDimension(Resource.Dimension.StandardMargin);
            _rowLayouts = new LinearLayout[_panel.RowCount];
            _minimumRowHeights = new int[_panel.RowCount];
            _minimumCellWidths = new int[_panel.RowCount, _panel.ColumnCount];

            for (int r = 0; r < _panel.RowCount; r++)
            {
                // Starts at 50; below, a row's minimum rises to the tallest minimum height among
                // its views, for example views needing 80 and 40 give 80.
                _minimumRowHeights[r] = 50;

                for (int c = 0; c < _panel.ColumnCount; c++)
                {
                    _minimumCellWidths[r, c] = 50;
                }
            }

            // Build the whole structure using rows
            for (int row = 0; row < _panel.RowCount; row++)
            {
                // Create a row layout
                _rowLayouts[row] = new LinearLayout((Context)_context);
                _rowLayouts[row].Orientation = Android.Widget.Orientation.Horizontal;
                _rowLayouts[row].Id = GenerateViewId();

                // Add columns.
                List<LinearLayout> cellViews = new List<LinearLayout>(); ;
                for (int col = 0; col < _panel.ColumnCount; col++)
                {
                    // This is our telemetry view, we need these to process telemetry later
                    var teleView = createCell(row, col);
                    _telemViews[row, col] = teleView;

                    // This is purely our container, which has the border
                    // and contains our telemetry view.
                    // Keep track of our cell containers for resizing later
                    var cell = new LinearLayout((Context)_context);
                    cell.SetBackgroundResource(Resource.Drawable.border);

                    if (teleView != null)
                    {
                        cell.AddView(teleView, telemParams);

                        //Make sure cells are resized to required minumums
                        _minimumCellWidths[row, col] = teleView.MinimumSize.Width;

                        if (_minimumRowHeights[row] < teleView.MinimumSize.Height)
                        {
                            _minimumRowHeights[row] = teleView.MinimumSize.Height;
                        }
                    }

                    _cellLayouts[row, col] = cell;

                    // Width 0 with the panel's ColWidth as weight makes LinearLayout split the row
                    // width in proportion to the stored widths.
                    _rowLayouts[row].AddView(cell, new LayoutParams(0, LayoutParams.MatchParent, _panel.ColWidth(row, col)));
                    cellViews.Add(cell);
                }

                // Height 0 with RowWeight as weight shares the root's height among rows in
                // proportion to their weights.
                _parent.AddView(_rowLayouts[row], new LayoutParams(LayoutParams.MatchParent, 0, _panel.RowWeight(row)));
            }
        }



        /// <summary>
        /// Converts density-independent pixels to pixels, rounding to nearest; for example 10 dp at
        /// density 2.75 gives (int)(27.5 + 0.5) = 28.
        /// </summary>
        protected int GetValueInPixel(int sizeInDp)
        {
            var density = this._context.Resources.DisplayMetrics.Density;
            return (int)(sizeInDp * density + 0.5f);
        }



        /// <summary>
        /// On measure
        /// </summary>
        /// <param name="widthMeasureSpec"></param>
        /// <param name="heightMeasureSpec"></param>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Children are measured by the base call first, then the view claims the full size
            // offered by the parent, whatever its content needs.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetSize(heightMeasureSpec);

            //Aguire our space
            SetMeasuredDimension(width, height);
        }

        /// <summary>
        /// Process telemetry
        /// </summary>
        protected void ProcessTelemetry()
        {
            if (_telemViews != null)
            {
                foreach (var telem in _telemViews)
                {
                    telem?.ProcessTelemetry();
                }
            }
        }

        /// <summary>
        /// Infer areas for resizing from the current row and cell sizes
        /// </summary>
        private void InferBorderRects()
        {
            // With a single cell there are no separators, so the dictionary stays empty and each
            // Down retries this method without effect.
            if (_panel.ColumnCount > 1 || _panel.RowCount > 1)
            {
                _borderRects.Clear();

                // rowHeights holds cumulative row bottoms, all measured from column 0's cells; for
                // example heights 100 and 200 give [0, 100, 300].
                int[] rowHeights = new int[_panel.RowCount + 1];
                rowHeights[0] = 0;
                for (int r = 0; r < _panel.RowCount; r++)
                {
                    rowHeights[r + 1] = _cellLayouts[r, 0].Height + rowHeights[r];

                    // The last row has no separator below it, so rows 0 and 1 yield Row1 and Row2,
                    // each spanning the full width. With padding 8, the separator at y = 100
                    // covers 92 to 108.
                    if (r != _panel.RowCount - 1)
                    {
                        int newY = rowHeights[r + 1];
                        var rect = new Rect(0, newY - _separatorPadding, Width, newY + _separatorPadding);
                        _borderRects.Add(_rowSeparatorIds[r], rect);
                    }

                    if (_panel.ColumnCount > 1)
                    {
                        // Only the separator between column 0 and column 1 is a hit area, and it
                        // is stored under the column ID indexed by row, so Column1 belongs to row
                        // 0.
                        int newX = _cellLayouts[r, 0].Width;
                        int top = rowHeights[r];
                        int bottom = rowHeights[r + 1];
                        var rect = new Rect(newX - _separatorPadding, top, newX + _separatorPadding, bottom);
                        _borderRects.Add(_columnSeparatorIds[r], rect);
                    }
                }
            }
        }

        /// <summary>
        /// Determine which if any border is being "touched"
        /// </summary>
        private void DetectTouchedBorder()
        {
            var rects = new List<SeparatorIDs>();
            foreach (var pair in _borderRects)
            {
                var rect = pair.Value;
                var id = pair.Key;

                // Android's Rect.Contains treats the right and bottom edges as exclusive.
                if (rect.Contains(_originPoint.X, _originPoint.Y))
                {
                    rects.Add(id);
                }
            }

            //Either the point is not on any border or it is contained by overlapping
            // rects, the latter being a bug.
            _touchedBorder = (rects.Count == 1) ? rects[0] : SeparatorIDs.None;
        }

        /// <summary>
        /// Long press detected, so switch into edit mode
        /// </summary>
        private void DoOnLongPress()
        {
            // Edit mode is entered with haptic feedback through the notification service, if one
            // is registered.
            LoadSoundService();
            _soundService?.Vibrate(0, 200);

            _inEditMode = true;

            // Raised with true here; OnTouchEvent raises it with false on Up.
            PanelResizing?.Invoke(this, _inEditMode);
        }

        /// <summary>
        /// Touch event
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // The detector must see every event, including Move and Up, to time long presses.
            _gestureDetector.OnTouchEvent(e);
            _currentPoint = new Point((int)(e.GetX()), (int)(e.GetY()));

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // A count of 0 means the hit areas were never built, or were cleared by
                    // CreateUI; they are built here because cells have real sizes only after
                    // layout.
                    if (_borderRects.Count == 0)
                    {
                        InferBorderRects();
                    }
                    _originPoint = new Point((int)(e.GetX()), (int)(e.GetY()));
                    DetectTouchedBorder();

                    // The separator and its resize method are picked on every Down, even outside
                    // edit mode, because a long press during the same hold can turn this gesture
                    // into a drag.
                    DetermineResizedCellPair(out ResizeTypes resizeType);

                    _resizingAction = (resizeType == ResizeTypes.Vertical) ? ResizeVertically :
                        (resizeType == ResizeTypes.Horizontal) ? ResizeHorizontally : null;
                    break;

                case MotionEventActions.Move:

                    if (_inEditMode)
                    {
                        lock (_moveLock)
                        {
                            // Without a separator under the Down, _resizingAction is null and Move
                            // does nothing.
                            _resizingAction?.Invoke();
                        }
                    }
                    break;

                case MotionEventActions.Up:
                    if (_inEditMode)
                    {
                        PostEditAction?.Invoke();
                        _inEditMode = false;
                    }

                    // Raised on every Up, always with false, since edit mode has just been
                    // cleared.
                    PanelResizing?.Invoke(this, _inEditMode);
                    if (_haveDimensionsChanged)
                    {
                        _haveDimensionsChanged = false;
                        // Proportions are stored only after a drag moved something, and they are
                        // taken from the laid-out sizes.
                        SaveWeights();
                    }
                    break;
            }

            // Returning true consumes the Down, and Android then delivers the rest of the gesture
            // to this view.
            return true;
        }

        /// <summary>
        /// Determine which cells (views) to use for resizing
        /// </summary>
        /// <param name="resizeType"></param>
        private void DetermineResizedCellPair(out ResizeTypes resizeType)
        {
            switch (_touchedBorder)
            {
                case SeparatorIDs.Row1:
                    resizeType = ResizeTypes.Vertical;
                    _resizedCellPair = new Tuple<View, View>(_rowLayouts[0], _rowLayouts[1]);
                    _resizedCellMinDimensions = new Tuple<int, int>(_minimumRowHeights[0], _minimumRowHeights[1]);
                    break;
                case SeparatorIDs.Row2:
                    resizeType = ResizeTypes.Vertical;
                    _resizedCellPair = new Tuple<View, View>(_rowLayouts[1], _rowLayouts[2]);
                    _resizedCellMinDimensions = new Tuple<int, int>(_minimumRowHeights[1], _minimumRowHeights[2]);
                    break;
                case SeparatorIDs.Column1:
                    resizeType = ResizeTypes.Horizontal;
                    // ColumnN always resizes the first two cells of row N-1. Any further columns
                    // keep their own layout.
                    _resizedCellPair = new Tuple<View, View>(_cellLayouts[0, 0], _cellLayouts[0, 1]);
                    _resizedCellMinDimensions = new Tuple<int, int>(_minimumCellWidths[0, 0], _minimumCellWidths[0, 1]);
                    break;
                case SeparatorIDs.Column2:
                    resizeType = ResizeTypes.Horizontal;
                    _resizedCellPair = new Tuple<View, View>(_cellLayouts[1, 0], _cellLayouts[1, 1]);
                    _resizedCellMinDimensions = new Tuple<int, int>(_minimumCellWidths[1, 0], _minimumCellWidths[1, 1]);
                    break;
                case SeparatorIDs.Column3:
                    resizeType = ResizeTypes.Horizontal;
                    _resizedCellPair = new Tuple<View, View>(_cellLayouts[2, 0], _cellLayouts[2, 1]);
                    _resizedCellMinDimensions = new Tuple<int, int>(_minimumCellWidths[2, 0], _minimumCellWidths[2, 1]);
                    break;
                default:
                    resizeType = ResizeTypes.None;
                    break;
            }
        }

        /// <summary>
        /// Resize layout horizontally
        /// </summary>
        private void ResizeHorizontally()
        {
            int delta = _currentPoint.X - _originPoint.X;

            if (delta != 0)
            {
                var left = _resizedCellPair.Item1;
                var right = _resizedCellPair.Item2;
                int minLeft = _resizedCellMinDimensions.Item1;
                int minRight = _resizedCellMinDimensions.Item2;
                ResizeAction?.Invoke();
                _originPoint = _currentPoint;
                _haveDimensionsChanged = true;

                // Clamps so neither side drops below its minimum. For example, with left 200,
                // minLeft 50 and delta -170, left would be 30, so delta becomes -150 and left ends
                // at 50 while right grows by 150.
                if (left.Width + delta < minLeft)
                {
                    delta = minLeft - left.Width;
                }
                else if (right.Width - delta < minRight)
                {
                    delta = right.Width - minRight;
                }

                // A fixed pixel width replaces the weighted params from CreateUI; SaveWeights
                // later turns the sizes back into proportions.
                var leftWeightParams = new LinearLayout.LayoutParams(left.Width + delta, LayoutParams.MatchParent);
                left.LayoutParameters = leftWeightParams;

                var rightWeightParams = new LinearLayout.LayoutParams(right.Width - delta, LayoutParams.MatchParent);
                right.LayoutParameters = rightWeightParams;

                // Rect is a reference type, so the stored hit area moves with the separator.
                _borderRects[_touchedBorder].Left += delta;
                _borderRects[_touchedBorder].Right += delta;
            }
        }

        /// <summary>
        /// Resize layout vertically
        /// </summary>
        private void ResizeVertically()
        {
            int delta = _currentPoint.Y - _originPoint.Y;

            if (delta != 0)
            {
                var top = _resizedCellPair.Item1;
                var bottom = _resizedCellPair.Item2;
                int minTop = _resizedCellMinDimensions.Item1;
                int minBot = _resizedCellMinDimensions.Item2;

                ResizeAction?.Invoke();
                _originPoint = _currentPoint;
                _haveDimensionsChanged = true;

                // Same clamping as ResizeHorizontally, applied to row heights: for example, top
                // 120, minTop 50 and delta -100 give delta -70.
                if (top.Height + delta < minTop)
                {
                    delta = minTop - top.Height;
                }
                else if(bottom.Height - delta < minBot)
                {
                    delta = bottom.Height - minBot;
                }

                var topWeightParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, top.Height + delta);
                top.LayoutParameters = topWeightParams;

                var bottomWeightParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, bottom.Height - delta);
                bottom.LayoutParameters = bottomWeightParams;

                _borderRects[_touchedBorder].Top += delta;
                _borderRects[_touchedBorder].Bottom += delta;

                // Moving a row separator also stretches or shrinks the column hit areas of the
                // rows above and below it. This branch assumes that Row1 and Row2 are the only
                // separators that reach this method.
                if (_touchedBorder == SeparatorIDs.Row1)
                {
                    if (_panel.ColumnCount > 1)
                    {
                        _borderRects[SeparatorIDs.Column1].Bottom += delta;
                        _borderRects[SeparatorIDs.Column2].Top += delta;
                    }
                }
                else if (_panel.ColumnCount > 1)
                {
                    _borderRects[SeparatorIDs.Column2].Bottom += delta;
                    _borderRects[SeparatorIDs.Column3].Top += delta;
                }
            }
        }

        /// <summary>
        /// Save weights in the panel for later use
        /// </summary>
        private void SaveWeights()
        {
            for (int row = 0; row < _panel.RowCount; row++)
            {
                // Each row's weight is its fraction of the root's height, so for heights 200 and
                // 400 in a root of 600 the weights are about 0.33 and 0.67.
                var rowWeight = (float)_rowLayouts[row].Height / (float)_parent.Height;
                _panel.SetRowWeight(row, rowWeight);

                for (int col = 0; col < _panel.ColumnCount; col++)
                {
                    // Cell widths are stored as fractions of the root's width, which CreateUI then
                    // uses as layout weights.
                    var colWeight = (float)_cellLayouts[row, col].Width / (float)_parent.Width;
                    _panel.SetColWidth(row, col, colWeight);
                }
            }
        }

        /// <summary>
        /// Forwards long presses to the layout's DoOnLongPress callback and leaves every other
        /// gesture to the base listener.
        /// </summary>
        private class LongTouchDetector : GestureDetector.SimpleOnGestureListener
        {
            public Action DoOnLongPress;

            public override void OnLongPress(MotionEvent e)
            {
                base.OnLongPress(e);
                DoOnLongPress?.Invoke();
            }
        }
        #endregion Private Methods

        #region Public Events

        /// <summary>
        /// The bool is true when edit mode starts and false on each Up.
        /// </summary>
        public event EventHandler<bool> PanelResizing;

        #endregion Public Events


        #region Private Enums

        private enum ResizeTypes
        {
            None,
            Horizontal,
            Vertical,
        }

        private enum SeparatorIDs
        {
            None,
            /// <summary>
            /// ColumnN is the separator between the first two cells of row N-1.
            /// </summary>
            Column1,
            Column2,
            Column3,
            /// <summary>
            /// RowN is the separator between row N-1 and row N.
            /// </summary>
            Row1,
            Row2
        }

        #endregion Private Enums
    }
}
