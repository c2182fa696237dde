/*
 * Shows the three trim positions of a factory test as non-pressable FactoryTestButtons and tracks
 * which ones have been reached. SetActiveButton maps a position from 0 to 2 onto its button id,
 * highlights only that button and checks it. Nothing in this class clears a check, so IsComplete
 * reports true once all three buttons are checked. The label comes from the trimLabel attribute,
 * falls back to a string resource, and reaches its TextView in OnFinishInflate.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.Views
{
    public class TrimTestControl : LinearLayout
    {
        private FactoryTestButton[] _positionToggleButtons;
        private TextView _trimLabelTextView;

        string _trimLabel = "Trim";
        public string TrimLabel
        {
            get => _trimLabel;
            set
            {
                _trimLabel = value;
                // Only valid after OnFinishInflate, when _trimLabelTextView has been found.
                _trimLabelTextView.Text = _trimLabel;
            }
        }

        public byte Index { get; set; }
        /// <summary>
        /// Stays -1 until OnFinishInflate activates position 0.
        /// </summary>
        public int ActiveButton { get; private set; } = -1;

        public TrimTestControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InflateViews(context);
            GetLayoutAttributes(context, attrs);
        }
 
        private void InflateViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.TrimTestControl, this);
        }

        protected override void OnFinishInflate()
        {
            FindControls();
            this.SetActiveButton(0);
        }
        
        private void FindControls()
        {
            _trimLabelTextView = FindViewById<TextView>(Resource.Id.TrimLabel);
            _trimLabelTextView.Text = this._trimLabel;

            _positionToggleButtons = GetTrimValueToggleButtons();
            foreach (FactoryTestButton button in _positionToggleButtons)
            {
                button.Enabled = false;//test buttons represent trim position, not pressable
            }            
        }

        private void GetLayoutAttributes(Context context, IAttributeSet attrs)
        {
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.TrimTestControl);
            this._trimLabel = typedArray.GetString(Resource.Styleable.TrimTestControl_trimLabel);
            if (string.IsNullOrEmpty(_trimLabel))
            {
                _trimLabel = Resources.GetString(Resource.String.Trim);
            }
            typedArray.Recycle();
        }

        public void SetActiveButton(int pos)
        {
            int validPos = pos;
            // Any position without a mapping falls back to 0; for example, SetActiveButton(5)
            // activates TrimValue0.
            if (!_pos2IdMap.ContainsKey(pos))
            {
                validPos = 0;
            }
            this.ActiveButton = validPos;
            int buttonId = _pos2IdMap[ActiveButton];
            foreach (var testButton in _positionToggleButtons)
            {
                var isActive = testButton.Id == buttonId;                
                // Only the active button is set to checked. Earlier buttons keep their check while
                // Highlighted moves to the new one.
                if (isActive)
                {
                    testButton.Checked = isActive;
                }
                testButton.Highlighted = isActive;
            }
        }

        public bool IsComplete()
        {
            bool bComplete = true;
            foreach(FactoryTestButton pb in _positionToggleButtons)
            {
                if (!pb.Checked)
                {
                    bComplete = false;
                    break;
                }
            }
            return bComplete;
        }

        private FactoryTestButton[] GetTrimValueToggleButtons()
        {
            int[] ids = new int[]
            {
                Resource.Id.TrimValue0,
                Resource.Id.TrimValue1,
                Resource.Id.TrimValue2
            };

            // Looks up each id in order, so the array index matches the position key in
            // _pos2IdMap.
            return ids.Select(this.FindViewById<FactoryTestButton>).ToArray();
        }

        /// <summary>
        /// Static and shared by all instances; its keys define which positions SetActiveButton
        /// accepts.
        /// </summary>
        private static Dictionary<int, int> _pos2IdMap = new Dictionary<int, int>()
        {
            {0, Resource.Id.TrimValue0 },
            {1, Resource.Id.TrimValue1 },
            {2, Resource.Id.TrimValue2 },
        };
    }
}
