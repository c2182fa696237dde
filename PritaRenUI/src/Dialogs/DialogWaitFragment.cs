/*
 * Dialog that shows a waiting indicator: WaitUiHelper is started when the view is created and
 * stopped in Dismiss before the base dismissal.
 */
using PritaRen.UI.Common;
using _Microsoft.Android.Resource.Designer;
using Android.OS;
using Android.Views;
using Android.Widget;

using System;
using System.Reactive.Concurrency;

namespace PritaRen.UI.Dialogs
{
    public class DialogWaitResultEventArgs : EventArgs
    {
    }

    public class DialogWaitFragment : BaseDialogFragment<DialogResultEventArgs>
    {
        private WaitUiHelper _waitHelper;

		#region FragmentManager

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.DialogWait, container, false);

			// The position callback does nothing.
			_waitHelper = new WaitUiHelper(Activity, view, (pos) => { });
			_waitHelper.Start();
    
			return view;
		}

        public override void Dismiss()
        {
            // Requires OnCreateView to have run, since that is where _waitHelper is created.
            _waitHelper.Stop();
			base.Dismiss();
        }
	}
	#endregion
}
