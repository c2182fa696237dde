/*
 * A button that shows the selected trimmer and opens a selection dialog on click. The dialog
 * receives the current trimmer, the allowed trimmer types and the direction setting. An OK result
 * goes back through SelectedTrimmer, which relabels the button and raises SelectedTrimmerChanged.
 * The label is looked up by the trimmer's integer value in one of two string arrays, with or
 * without direction.
 */
using Android.Content;
using Android.Widget;
using PritaRen.Core.Models;
using PritaRen.UI.Dialogs;
using System;
using AndroidX.Fragment.App;

namespace PritaRen.UI.Views
{
    public class TrimmerButton : Button
    {
        private Trimmer _trimmer;
        private TrimmerTypes _types = TrimmerTypes.All;
        private bool _showTrimDirection = true;

        public event EventHandler SelectedTrimmerChanged;

        public TrimmerButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            GetAttributeValues(context, attrs);
            this.Click += HandleClick;
        }

        private void GetAttributeValues(Context context, Android.Util.IAttributeSet attrs)
        {
            var arr = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.TrimmerButton, 0, 0);

            if (arr.HasValue(Resource.Styleable.TrimmerButton_trimmerTypes))
            {
                // The attribute text must match a TrimmerTypes member name, since Enum.Parse
                // throws for anything else; without the attribute the default All stays.
                _types = (TrimmerTypes)Enum.Parse(typeof(TrimmerTypes), arr.GetString(Resource.Styleable.TrimmerButton_trimmerTypes));
            }

            arr.Recycle();
        }

        public Trimmer SelectedTrimmer
        {
            get => _trimmer;
            set
            {
                _trimmer = value;
                SetButtonText();
                SelectedTrimmerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ShowTrimDirection
        {
            get => _showTrimDirection;
            // Relabels the button now, and is also passed to the next dialog that opens.
            set
            {
                _showTrimDirection = value;
                SetButtonText();
            }
        }

        private void HandleClick(object sender, EventArgs e)
        {
            var dlg = new DialogTrimmerSelectFragment(_trimmer, _types)
            {
                ShowTrimDirection = ShowTrimDirection
            };
            
            dlg.Dismissed += (args) =>
            {
                if (args.Result == DialogResultEnum.ok)
                {
                    SelectedTrimmer = args.SelectedTrimmer;
                }
            };
            // The context has to be a FragmentActivity to reach its support fragment manager.
            dlg.Show((Context as FragmentActivity).SupportFragmentManager, "TrimmerSelectDialog");
        }

        private void SetButtonText()
        {
            string[] trimmerNames;
            if (ShowTrimDirection)
            {
                trimmerNames = Resources.GetStringArray(Resource.Array.TrimmerNames);
            }
            else
            {
                trimmerNames = Resources.GetStringArray(Resource.Array.TrimmerNamesNoDir);
            }
            if (trimmerNames != null)
            {
                // The cast Trimmer value is the array index, so both arrays have to list names in
                // the order of the Trimmer values.
                Text = trimmerNames[(int)_trimmer];
            }
        }
    }
}
