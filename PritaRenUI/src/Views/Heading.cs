/*
 * Compound view that inflates a heading layout into itself and shows a title in its SubheadingText
 * view, taken from the title XML attribute or set later through Title.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    public class Heading : LinearLayout
    {
        private TextView _textView;

        public Heading(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            View view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.Heading, this, true);

            _textView = view.FindViewById<TextView>(Resource.Id.SubheadingText);

            // Runs after the TextView lookup because setting Title writes straight into that view;
            // a missing attribute sets a null title.
            GetAttributeValues(context, attrs);
        }

        public string Title
        {
            get => _textView.Text;
            set => _textView.Text = value;
        }

        private void GetAttributeValues(Context context, IAttributeSet attrs)
        {
            Android.Content.Res.TypedArray attributeValues = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.Heading, 0, 0);

            Title = attributeValues.GetString(Resource.Styleable.Heading_title);

            attributeValues.Recycle();
        }
    }
}
