/*
 * Draws a horizontal rule by inflating its layout into this FrameLayout and painting the inner
 * RuleLayout with the separatorMiddle color.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace PritaRen.UI.Views
{
    public class HorizontalRuleControl : FrameLayout
    {


        public HorizontalRuleControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitializeViews(context);
        }

        private void InitializeViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            View view = inflater.Inflate(Resource.Layout.HorizontalRuleControl, this);
            // This holds a resource id, not a color value; SetBackgroundResource resolves it.
            int color = Resource.Color.separatorMiddle;
            FrameLayout layout = view.FindViewById<FrameLayout>(Resource.Id.RuleLayout);
            layout.SetBackgroundResource(color);
        }
        
    }
}
