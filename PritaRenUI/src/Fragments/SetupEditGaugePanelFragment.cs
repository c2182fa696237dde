/*
 * Lets the user edit one telemetry gauge panel: its name, whether it is enabled, its grid layout,
 * and the gauge in each grid cell, with deletion behind a yes/no dialog. OnCreateView reads the
 * panel from the view model, then FindControls, SetValues and RegisterEventHandlers run in that
 * order. Layout icons, a fixed 3x2 preview grid and the panel's own row and column counts share
 * state through fields. Every change is written straight to the panel object. Editing a cell
 * starts GaugeConfigurationActivity and remembers the cell, so OnResume can refresh that cell's
 * label on return.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PritaRen.Core;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Activities;
using PritaRen.UI.Activities.Telemetry;
using PritaRen.UI.Common;
using PritaRen.UI.Dialogs;
using PritaRen.UI.Views;
using PritaRen.Core.Telemetry.Configuration;

namespace PritaRen.UI.Fragments
{
    /// <summary>
    /// Fragment whose preview grid mirrors the panel model: a cell shows an add icon when its
    /// CellMap entry is null and the gauge name otherwise.
    /// </summary>
    [Register("pritaren.ui.fragments.SetupEditGaugePanelFragment")]
    public class SetupEditGaugePanelFragment : PritaRenFragmentBase<SetupEditGaugePanelViewModel>
    {
        private Button _deleteBtn;
        private Switch _panelEnabledSwitch;
        private EditTextExt _nameTextBox;
        /// <summary>
        /// One entry per selectable layout, in the order DimensionToIndex assumes.
        /// </summary>
        private LayoutItem[] _layoutItems;
        /// <summary>
        /// Preview cells indexed [row, col]: three rows by two columns, whatever the panel's
        /// current size.
        /// </summary>
        private RelativeLayout[,] _contentCells;
        private LinearLayout _contentSecondCol;
        /// <summary>
        /// Row and column of the cell handed to the configuration activity, or null when none is
        /// pending; OnResume consumes and clears it.
        /// </summary>
        private Tuple<int, int> _editedCell;
        private Color _accentColor;
        private int _activeLayoutIndex;
        private int _numPreviewRows;
        private int _numPreviewCols;
        /// <summary>
        /// Panel dimensions currently shown; they may be smaller than the preview dimensions, and
        /// UpdatePreview hides cells beyond them.
        /// </summary>
        private int _numPanelRows;
        private int _numPanelCols;
        /// <summary>
        /// Localised gauge label plus a trailing space, prefixed to the number of each new gauge.
        /// </summary>
        private string _itemBaseName;
        private PritaRen.Core.Telemetry.Configuration.TelemetryPanel<SensorGaugeModel> _gaugePanel;

        /// <summary>
        /// Pairs a layout icon with its row and column counts and the background colours that mark
        /// it as selected or not.
        /// </summary>
        private class LayoutItem
        {
            readonly int _id;
            readonly Color _selected;
            readonly Color _unselected;

            public int Rows { get; private set; }
            public int Columns { get; private set; }

            public ImageView Icon { get; private set; }

            public LayoutItem(View view, int id, Color unselected, Color selected, int rows, int cols)
            {
                Rows = rows;
                Columns = cols;
                _id = id;
                _selected = selected;
                _unselected = unselected;
                Icon = view.FindViewById<ImageView>(id);
            }

            /// <summary>
            /// Matches a clicked view's id against the icon's resource id.
            /// </summary>
            public bool Is(int id)
            {
                return _id == id;
            }

            public void Select()
            {
                Icon.SetBackgroundColor(_selected);
            }
            public void Deselect()
            {
                Icon.SetBackgroundColor(_unselected);
            }
        }

        public SetupEditGaugePanelFragment(string jsonParams) : base(jsonParams) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // inflate layout and find controls
            MainView = inflater.Inflate(Resource.Layout.SetupEditGaugePanel, null);
            // The panel and its dimensions must be loaded before SetValues runs, because
            // UpdatePreview reads them.
            _accentColor = Activity.GetPrimaryAccentColor();
            _gaugePanel = ViewModel.Panel;
            _numPanelCols = _gaugePanel.ColumnCount;
            _numPanelRows = _gaugePanel.RowCount;
            _itemBaseName = Resources.GetString(Resource.String.Label_Gauge) + " ";

            // FindControls fills _layoutItems and _contentCells, which SetValues uses, so the
            // order of these calls matters.
            FindControls(MainView);
            SetValues();
            RegisterEventHandlers();

            return MainView;
        }

		public override void OnDestroyView()
		{
			base.OnDestroyView();
		}

        public override void OnResume()
        {
            base.OnResume();

            // On return from GaugeConfigurationActivity, only the edited cell's label is refreshed
            // from the model rather than rebuilding the grid.
            if (_editedCell != null)
            {
                int row = _editedCell.Item1;
                int col = _editedCell.Item2;
                // Child 0 is the name TextView, because InsertConfiguredItemView adds it first.
                TextView name = (TextView)((ViewGroup)_contentCells[row, col]).GetChildAt(0);

                if (name != null)
                    name.Text = _gaugePanel.CellMap(row, col).Name;

                _editedCell = null;
            }
        }

        private void FindControls(View view)
        {
            _panelEnabledSwitch = view.FindViewById<Switch>(Resource.Id.EnableldSwitch);
            _deleteBtn = view.FindViewById<Button>(Resource.Id.DeletePanel);
            LinearLayout secondLayout = view.FindViewById<LinearLayout>(Resource.Id.secondRowLayout);
            _nameTextBox = view.FindViewById<EditTextExt>(Resource.Id.panelNameEdit);
            // The second layout row is shown only when the feature flag allows it.
            secondLayout.Visibility = Globals.Features.GaugeLayoutSecondRowSupported ? ViewStates.Visible : ViewStates.Gone;
            // Every text change is written to the panel at once; SetValues setting the text also
            // fires this, writing the same name back.
            _nameTextBox.TextChanged += (s, e) => _gaugePanel.Name = _nameTextBox.Text;

            // create the layout items
            Color accent = Activity.GetPrimaryAccentColor();
            Color grey = this.GetColor(Resource.Color.Grey80);
            _layoutItems = new LayoutItem[]
            {
                new LayoutItem(view, Resource.Id.layout_1x1_image, grey, accent, 1, 1),
                new LayoutItem(view, Resource.Id.layout_2x1_image, grey, accent, 2, 1),
                new LayoutItem(view, Resource.Id.layout_3x1_image, grey, accent, 3, 1),
                new LayoutItem(view, Resource.Id.layout_1x2_image, grey, accent, 1, 2),
                new LayoutItem(view, Resource.Id.layout_2x2_image, grey, accent, 2, 2),
                new LayoutItem(view, Resource.Id.layout_3x2_image, grey, accent, 3, 2)
            };

            // Rows of the initializer are preview rows; the first column is index 0, the second
            // index 1.
            _contentCells = new RelativeLayout[,]
            {
                { view.FindViewById<RelativeLayout>(Resource.Id.previewRow1Col1), view.FindViewById<RelativeLayout>(Resource.Id.previewRow1Col2) },
                { view.FindViewById<RelativeLayout>(Resource.Id.previewRow2Col1), view.FindViewById<RelativeLayout>(Resource.Id.previewRow2Col2) },
                { view.FindViewById<RelativeLayout>(Resource.Id.previewRow3Col1), view.FindViewById<RelativeLayout>(Resource.Id.previewRow3Col2) }
            };

            _numPreviewRows = _contentCells.GetLength(0);
            _numPreviewCols = _contentCells.GetLength(1);

            _contentSecondCol = view.FindViewById<LinearLayout>(Resource.Id.previewColumn2);

            // register for clicks on the layout items
            foreach (LayoutItem item in _layoutItems)
            {
                item.Icon.Click += (s, e) =>
                    {
                        LayoutClicked(s as ImageView);
                    };
            }
        }

        private void SetValues()
        {
            _panelEnabledSwitch.Checked = _gaugePanel.Enabled;
            _nameTextBox.Text = _gaugePanel.Name;
            // Picks the layout icon that matches the panel's saved size, e.g. 3 rows x 1 column
            // gives 2, the 3x1 icon.
            _activeLayoutIndex = DimensionToIndex(_gaugePanel.RowCount, _gaugePanel.ColumnCount);

            for (int i = 0; i < _layoutItems.Length; i++)
            {
                if (i == _activeLayoutIndex)
                    _layoutItems[i].Select();
                else
                    _layoutItems[i].Deselect();
            }

            UpdatePreview();
        }

        private void RegisterEventHandlers()
        {
            // Click fires only on user taps, so setting Checked in SetValues does not write back
            // to the panel.
            _panelEnabledSwitch.Click += (s, a) => _gaugePanel.Enabled = _panelEnabledSwitch.Checked;
            _deleteBtn.Click += (s, e) =>
            {
                // confirm delete action
                DialogYesNoFragment dlg = new DialogYesNoFragment
                {
                    Message = Resource.String.PanelDelete,
                    YesButtonText = Resource.String.DialogYesButton,
                    NoButtonText = Resource.String.DialogNoButton
                };

                // A Yes answer deletes the panel and leaves the screen; the helper is called with
                // false whatever the answer.
                dlg.Dismissed += (x) => 
                {
                    if (x.Result == DialogResults.Yes)
                    {
                        ViewModel.DeletePanel();
                        GoBack();
                    }

                    UIVisibilityChangeHelper.SetDecorViewVisibility(Activity, false);
                };

                dlg.Show(FragmentManager, "SettingsDialog");
            };

        }

        /// <summary>
        /// Ignores views that are not layout icons (index -1). Otherwise it moves the selection,
        /// resizes the panel model and redraws the preview.
        /// </summary>
        private void LayoutClicked(ImageView which)
        {
            int index = FindLayoutItemIndex(which);

            if (index != -1)
            {
                // clear the old layout indicator and the demo screen
                _layoutItems[_activeLayoutIndex].Deselect();
                _layoutItems[index].Select();
                _activeLayoutIndex = index;
                _numPanelRows = _layoutItems[_activeLayoutIndex].Rows;
                _numPanelCols = _layoutItems[_activeLayoutIndex].Columns;

                // All cells are emptied so that no stale gauge or add view survives in cells the
                // new layout hides.
                foreach (var item in _contentCells)
                    ((ViewGroup)item).RemoveAllViews();

                // The new size is written to the panel before Resize, which takes the counts from
                // the panel itself.
                _gaugePanel.RowCount = _numPanelRows;
                _gaugePanel.ColumnCount = _numPanelCols;
                _gaugePanel.Resize();
                UpdatePreview();
            }
        }

        /// <summary>
        /// Walks the whole 3x2 preview. A cell is shown only when it falls inside the panel's size,
        /// and then holds either an add icon or the configured gauge. For example, with 2 rows and
        /// 1 column, cells (0,0) and (1,0) show, (2,0) and the whole second column are hidden.
        /// </summary>
        private void UpdatePreview()
        {
            for (int col = 0; col < _numPreviewCols; col++)   // for each preview column
            {
                // The second column's container is hidden as a whole when the panel has one
                // column, so it takes no space.
                if (col == 1)
                    _contentSecondCol.Visibility = col < _numPanelCols ? ViewStates.Visible : ViewStates.Gone;

                for (int row = 0; row < _numPreviewRows; row++)  // for each row of the column
                {
                    if (col < _numPanelCols && row < _numPanelRows)
                    {
                        _contentCells[row, col].Visibility = ViewStates.Visible;

                        if (_gaugePanel.CellMap(row, col) == null)
                            InsertAddItemView(row, col);
                        else
                            InsertConfiguredItemView(row, col);
                    }
                    else
                        _contentCells[row, col].Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Turns a cell into an empty slot showing a centred add icon at the large icon size.
        /// </summary>
        private void InsertAddItemView(int row, int col)
        {
            // create image and layout params for it
            ImageView img = new ImageView(Activity);
            img.SetImageResource(Resource.Drawable.add);
            RelativeLayout.LayoutParams lParams = new RelativeLayout.LayoutParams(ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.WrapContent);
            lParams.AddRule(LayoutRules.CenterInParent);
            lParams.Width = (int)Resources.GetDimension(Resource.Dimension.IconHeightLarge);
            lParams.Height = (int)Resources.GetDimension(Resource.Dimension.IconHeightLarge);

            // remove all children, wire a click handler, add the add item view and set background color
            _contentCells[row, col].RemoveAllViews();
            // Removing before adding keeps one OnAddClick subscription, however often a cell is
            // turned back into an add slot.
            _contentCells[row, col].Click -= OnAddClick;
            _contentCells[row, col].Click += OnAddClick;
            _contentCells[row, col].AddView(img, lParams);
            _contentCells[row, col].SetBackgroundResource(Resource.Drawable.border_box_black_grey_fill);
        }

        /// <summary>
        /// Stores a default progress-bar gauge with one colour in the panel cell. Its name numbers
        /// the cell in row-major order, e.g. row 1, col 0 in a 2-column panel gives 0 + 1 + 2 = 3,
        /// so the label is followed by 3.
        /// </summary>
        private void AddGaugeRecord(int row, int col, GaugeInputType inputType)
        {
            int itemNum = col + 1 + (_numPanelCols * row);
            string name = _itemBaseName + itemNum.ToString();
            Color color = Utils.DefaultThemeColor();

            SensorGaugeModel model = new SensorGaugeModel
            {
                Gauge = GaugeType.ProgressBar,
                InputType = inputType,
                Name = name,
                OverlayStyle = GaugeOverlayStyle.None,
                Colors = new int[1] { color.ToArgb() }
            };

            _gaugePanel.SetCellMap(row, col, model);
        }

        /// <summary>
        /// The sender is the cell itself, so its position is found by reference in the preview
        /// grid.
        /// </summary>
        void OnAddClick(object sender, EventArgs e)
        {
            RelativeLayout layout = sender as RelativeLayout;
            Tuple<int, int> indexes = FindContentCellIndex(layout);

            if (indexes == null)
            {
                SollazaLogger.WriteLine("Got an add click but couldn't determine which it was");
                return;
            }

            int row = indexes.Item1;
            int col = indexes.Item2;

            // make a new gauge model and a grid item for it
            AddGaugeRecord(row, col, GaugeInputType.Sensor);
            InsertConfiguredItemView(row, col);

            DoEditAction(row, col, layout);
        }

        /// <summary>
        /// Renders a configured cell: the gauge name centred and a "more" icon in the top-right
        /// corner, on the accent colour. Tapping the name or choosing the edit menu item opens the
        /// editor. The remove item clears the cell back to an add slot.
        /// </summary>
        private void InsertConfiguredItemView(int row, int col)
        {
            int margin = (int)Resources.GetDimension(Resource.Dimension.StandardMargin);
            int textsize = (int)Resources.GetDimension(Resource.Dimension.StandardText);

            TextView text = new TextView(Activity);
            text.Text = _gaugePanel.CellMap(row, col).Name;
            text.TextSize = Utils.pxToDp(textsize);
            text.SetTextColor(this.GetColor(Resource.Color.White));
            text.SetPadding(margin, margin, margin, margin);

            RelativeLayout.LayoutParams textLayout = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            textLayout.AddRule(LayoutRules.CenterInParent);

            LinearLayout iconLayout = new LinearLayout(Activity);
            RelativeLayout.LayoutParams iconLayoutParams = new RelativeLayout.LayoutParams(ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.WrapContent);
            iconLayoutParams.AddRule(LayoutRules.AlignParentTop);
            iconLayoutParams.AddRule(LayoutRules.AlignParentRight);
            iconLayout.SetPadding(margin, margin, margin, margin);

            ImageView moreIcon = new ImageView(Activity);
            moreIcon.SetImageResource(Resource.Drawable.icon_more_white);

            RelativeLayout.LayoutParams moreParams = new RelativeLayout.LayoutParams(ActionBar.LayoutParams.WrapContent, ActionBar.LayoutParams.WrapContent);
            moreParams.AddRule(LayoutRules.AlignParentTop);
            moreParams.AddRule(LayoutRules.AlignParentRight);
            moreParams.SetMargins(margin, margin, margin, margin);

            _contentCells[row, col].RemoveAllViews();
            // Unhooking OnAddClick stops a tap on the configured cell from creating a second gauge
            // record.
            _contentCells[row, col].Click -= OnAddClick;
            _contentCells[row, col].AddView(text, textLayout);
            _contentCells[row, col].AddView(iconLayout, iconLayoutParams);
            _contentCells[row, col].SetBackgroundColor(_accentColor);
            iconLayout.AddView(moreIcon, moreParams);

            // The lambdas capture row and col, so each handler stays tied to this cell until the
            // cell's views are rebuilt.
            text.Click += (s, e) =>
            {
                DoEditAction(row, col, null);
            };

            iconLayout.Click += (s, e) =>
            {
                // show a popup menu - in addition to tapping the name - to show options
                PopupMenu menu = new PopupMenu(Activity, iconLayout);
                menu.Inflate(Resource.Menu.TelemetryPanelOptions);

                menu.MenuItemClick += (object sender, PopupMenu.MenuItemClickEventArgs clickArgs) =>
                {
                    if (clickArgs.Item.ItemId == Resource.Id.editItem)
                    {
                        DoEditAction(row, col, null);
                    }
                    else if (clickArgs.Item.ItemId == Resource.Id.removeItem)
                    {
                        // The model entry is cleared first, so the add view and later previews
                        // agree that the cell is empty.
                        _gaugePanel.SetCellMap(row, col, null);
                        InsertAddItemView(row, col);
                    }
                };

                menu.Show();
            };
        }

        private void DoEditAction(int row, int col, RelativeLayout contentCell)
        {
            // set state and start the gauge config activity
            _editedCell = new Tuple<int, int>(row, col);
            Intent intent = new Intent(Activity, typeof(GaugeConfigurationActivity));
            // The configuration activity receives only these indices under the keys "RowIndex" and
            // "ColumnIndex".
            intent.PutExtra("RowIndex", row);
            intent.PutExtra("ColumnIndex", col);
            StartActivity(intent);
        }

        /// <summary>
        /// Maps panel size to a _layoutItems index as (rows - 1) + (cols - 1) * 3. For example, 2
        /// rows and 2 columns give 1 + 3 = 4, the 2x2 icon. Only 1 to 3 rows and 1 to 2 columns
        /// land on the six items.
        /// </summary>
        private int DimensionToIndex(int rowCount, int colCount)
        {
            return 0 + (rowCount - 1) + (colCount - 1) * 3;
        }

        /// <summary>
        /// Linear search that stops at the first match; it returns -1 when no icon has the view's
        /// id.
        /// </summary>
        private int FindLayoutItemIndex(ImageView which)
        {
            int index = -1;

            for (int i = 0; i < _layoutItems.Length && index == -1; i++)
            {
                if (_layoutItems[i].Is(which.Id))
                    index = i;
            }

            return index;
        }

        /// <summary>
        /// Compares by reference against each preview cell; it returns null when the view is not
        /// part of the grid.
        /// </summary>
        private Tuple<int, int> FindContentCellIndex(RelativeLayout which)
        {
            for (int row = 0; row < _numPreviewRows; row++)
            {
                for (int col = 0; col < _numPreviewCols; col++)
                {
                    if (_contentCells[row, col] == which)
                        return new Tuple<int, int>(row, col);
                }
            }

            return null;
        }

    }
}
