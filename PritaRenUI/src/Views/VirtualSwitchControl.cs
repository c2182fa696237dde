using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    /// <summary>
    /// Control that replicates the control panel switch for selecting
    /// one of 5 switch positions, which can be configured through a dialog.
    /// </summary>
    [Register("com.TalmeTor.android.PritaRen.VirtualSwitchControl")]
    public class VirtualSwitchControl : LinearLayout
    {
        /// <summary>
        /// Five buttons are found by id in the inflated layout, so the layout must define
        /// RadioButton0 to RadioButton4 or later loops hit a null entry.
        /// </summary>
        private RadioButton[] _radioButtons;
        private TextView _titleLabel;
        private ImageView _settingsImg;
        /// <summary>
        /// Starts at 0 and changes only through a successful SelectedPosition set or a button
        /// click.
        /// </summary>
        private int _selectedPos;

        public event EventHandler ConfigureClicked;
        public event EventHandler<int> SelectedPositionChanged;

        /// <summary>
        /// Returns an empty string and ignores writes while the title label is missing from the
        /// layout.
        /// </summary>
        public string Title
        {
            get
            {
                if (_titleLabel == null)
                {
                    return string.Empty;
                }

                return _titleLabel.Text;
            }
            set
            {
                if (_titleLabel != null)
                {
                    _titleLabel.Text = value;
                }
            }
        }

        public int SelectedPosition
        {
            get { return _selectedPos; }
            // A position with no mapped button, such as -1 or 5, is ignored, leaving both the
            // check state and _selectedPos as they were.
            set
            {
                var radBtn = ButtonForPosition(value);
                if (radBtn != null)
                {
                    // Setting Checked in code does not raise Click, so the other buttons are
                    // unchecked here and SelectedPositionChanged is not raised.
                    for (int i = 0; i < _radioButtons.Length; i++)
                    {
                        _radioButtons[i].Checked = _radioButtons[i].Id == radBtn.Id;
                    }
                    _selectedPos = value;
                }
            }
        }
                
        /// <summary>
        /// Maps each radio button's resource id to its switch position, 0 to 4; the two lookups
        /// below depend on ids and positions both being unique.
        /// </summary>
        private Dictionary<int, int> _idToPosMap = new Dictionary<int, int> {
            { Resource.Id.RadioButton0, 0},
            { Resource.Id.RadioButton1, 1},
            { Resource.Id.RadioButton2, 2},
            { Resource.Id.RadioButton3, 3},
            { Resource.Id.RadioButton4, 4}
        };

        public VirtualSwitchControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Attaching to this control means the returned root is this control itself, so the
            // lookups below search its children.
            var root = LayoutInflater.FromContext(context)
                                     .Inflate(Resource.Layout.VirtualSwitchControl, this, true);

            // Views must be found before handlers are wired, since RegisterEventHandlers reads
            // _radioButtons and _settingsImg.
            FindViews(root);
            RegisterEventHandlers();
        }

        /// <summary>
        /// Finds the views.
        /// </summary>
        /// <param name="view">The parent view for our control.</param>
        protected void FindViews(View view)
        {
            _radioButtons = GetRadioButtons(view);
        }

        /// <summary>
        /// Gets the radio buttons within this control.
        /// </summary>
        /// <returns>The radio buttons.</returns>
        /// <param name="view">The view to search in.</param>
        private RadioButton[] GetRadioButtons(View view)
        {
            _titleLabel = view.FindViewById<TextView>(Resource.Id.TitleLabel);
            _settingsImg = view.FindViewById<ImageView>(Resource.Id.SettingsImg);

            return new[]
            {
                view.FindViewById<RadioButton>(Resource.Id.RadioButton0),
                view.FindViewById<RadioButton>(Resource.Id.RadioButton1),
                view.FindViewById<RadioButton>(Resource.Id.RadioButton2),
                view.FindViewById<RadioButton>(Resource.Id.RadioButton3),
                view.FindViewById<RadioButton>(Resource.Id.RadioButton4),
            };
        }

        /// <summary>
        /// Wires up our event handlers.
        /// </summary>
        protected void RegisterEventHandlers()
        {
            for (int i = 0; i < _radioButtons.Length; i++)
            {
                var radBtn = _radioButtons[i];
                radBtn.Click += HandleRadioButtonClick;
            }

            _settingsImg.Click += HandleSettingsClick;
        }

        /// <summary>
        /// Handles any clicks of our inner settings icon.
        /// </summary>
        private void HandleSettingsClick(object sender, EventArgs e)
        {
            this.ConfigureClicked?.Invoke(this, EventArgs.Empty);
        }

        private int MapIdToPosition(int btnId)
        {
            // An unknown id falls back to position 0, so a foreign sender would report the first
            // position.
            int position = 0;

            if(this._idToPosMap.ContainsKey(btnId))
            {
                position = this._idToPosMap[btnId];
            }

            return position;
        }

        private int MapPosToId(int pos)
        {
            // Returns 0 for an unmapped position; ButtonForPosition then finds no button with that
            // id and returns null.
            int btnId = 0;
            if (this._idToPosMap.ContainsValue(pos))
            {
                btnId = _idToPosMap.First(pair => pair.Value == pos).Key;
            }

            return btnId;
        }

        private RadioButton ButtonForPosition(int pos)
        {
            RadioButton myBtn = null;
            int id = MapPosToId(pos);

            for (int i = 0; i < _radioButtons.Length; i++)
            {
                var radBtn = _radioButtons[i];
                if(radBtn.Id == id)
                {
                    myBtn = radBtn;
                    break;
                }
            }

            return myBtn;
        }

        /// <summary>
        /// Handles all of our radio button clicks.
        /// This helps emulate the behavior of a switch where you can
        /// only have one position enabled at a time.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void HandleRadioButtonClick(object sender, EventArgs e)
        {
            // Only RadioButton senders are handled; anything else is ignored without raising an
            // event.
            var selectedItem = sender as RadioButton;

            if (selectedItem != null)
            {
                // The buttons are not in one RadioGroup, so the others are cleared by hand to keep
                // only one position checked.
                if (selectedItem.Checked)
                {
                    // make sure all of the other monkeys weren't clicked
                    for (int i = 0; i < _radioButtons.Length; i++)
                    {
                        RadioButton item = _radioButtons[i];

                        if (selectedItem.Id != item.Id)
                        {
                            item.Checked = false;
                        }
                    }
                }

                // The event is raised on every click, including one on the button that was already
                // selected.
                _selectedPos = MapIdToPosition(selectedItem.Id);
                this.SelectedPositionChanged?.Invoke(this, _selectedPos);
            }
        }
    }
}
