/*
 * Lets the user pick one of ten aux channels through a radio group, using 1-based channel numbers
 * outside and 0-based button indexes inside. The layout is inflated in the constructor, but the
 * group handler and button array are only set up in OnFinishInflate, so SelectedChannel,
 * NumAuxChannels and SetButtonVisibility need that to have run first. Each check change in the
 * group refreshes the stored index and raises SelectedChannelChange with the channel number.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace PritaRen.UI.Views
{
    public class AuxChannelSelector : LinearLayout
    {
        #region Vars

        RadioGroup _radioGroup;
        RadioButton[] _radioBtns;
        int _selectedIndex;
        readonly Context _context;

        #endregion

        #region Properties

        public int SelectedChannel
        {
            get { return IndexToChannel(_selectedIndex); }
            // Out-of-range values are clamped by ChannelToIndex, so 0 selects channel 1 and 15
            // selects channel 10; checking the button also fires the group's CheckedChange
            // handler, which raises SelectedChannelChange.
            set
            {
                _selectedIndex = ChannelToIndex(value);
                _radioBtns[_selectedIndex].Checked = true;
            }
        }

        public int NumAuxChannels
        {
            get { return _radioBtns.Length; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with the 1-based channel number, for example 3 when the third button is checked.
        /// </summary>
        public event EventHandler<int> SelectedChannelChange;

        #endregion

        #region Construction/Destruction
        public AuxChannelSelector(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.AuxChannelSelector, this);
        }

        protected override void OnFinishInflate()
        {
            _radioGroup = FindViewById<RadioGroup>(Resource.Id.BtnGroup);
            _radioGroup.CheckedChange += (sender, args) =>
            {
                _selectedIndex = GetSelectedIndex();

                if (SelectedChannelChange != null)
                    SelectedChannelChange(this, SelectedChannel);
            };
            _radioBtns = new RadioButton[]
           {
                FindViewById<RadioButton>(Resource.Id.Btn1),
                FindViewById<RadioButton>(Resource.Id.Btn2),
                FindViewById<RadioButton>(Resource.Id.Btn3),
                FindViewById<RadioButton>(Resource.Id.Btn4),
                FindViewById<RadioButton>(Resource.Id.Btn5),
                FindViewById<RadioButton>(Resource.Id.Btn6),
                FindViewById<RadioButton>(Resource.Id.Btn7),
                FindViewById<RadioButton>(Resource.Id.Btn8),
                FindViewById<RadioButton>(Resource.Id.Btn9),
                FindViewById<RadioButton>(Resource.Id.Btn10)
           };
        }
        #endregion

        public void SetButtonVisibility(int item, bool bVisible)
        {
            int iBtn = ChannelToIndex(item);
            // ChannelToIndex has already clamped the index, so an item outside 1 to 10 changes the
            // first or last button instead of being ignored: item 0 hides or shows button 1, item
            // 12 button 10.
            if (iBtn >= 0 && iBtn < _radioBtns.Length)
            {
                _radioBtns[iBtn].Visibility = (bVisible) ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        #region Enumeration Mappings

        /// <summary>
        /// Adds one and clamps to 0 through the button count, for example index 4 gives channel 5
        /// and index 12 gives 10.
        /// </summary>
        private int IndexToChannel(int index)
        {
            int iRet = index + 1;

            if (iRet < 0)
                iRet = 0;
            else if (iRet > _radioBtns.Length)
                iRet = _radioBtns.Length;

            return iRet;
        }

        /// <summary>
        /// Subtracts one and clamps to a valid array index, so every result can index _radioBtns.
        /// </summary>
        private int ChannelToIndex(int item)
        {
            int iRet = item - 1;

            if (iRet < 0)
                iRet = 0;
            else if (iRet >= _radioBtns.Length)
                iRet = _radioBtns.Length - 1;

            return iRet;
        }

        #endregion

        /// <summary>
        /// Returns the position of the checked child among all children of the group, which matches
        /// _radioBtns only while the buttons are its children in the same order; with nothing
        /// checked no Id matches and the result is 0.
        /// </summary>
        protected int GetSelectedIndex()
        {
            int selectedIndex = 0;
            int checkedRadioButtonId = _radioGroup.CheckedRadioButtonId;
            for (int i = 0; i < _radioGroup.ChildCount; i++)
            {
                if (_radioGroup.GetChildAt(i).Id == checkedRadioButtonId)
                {
                    selectedIndex = i;
                    break;
                }
            }

            return selectedIndex;
        }

    }
}
