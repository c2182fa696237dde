/*
 * A two-level picker over the nested dictionary from MacroUtils.GetJsonData. The main grid lists
 * the top-level keys. Tapping one opens a secondary dialog listing that group's inner keys, and
 * tapping an inner key sends its mapped string to the host through ICustomKeyboardDataPass.
 * Clicked cells are matched by their Tag string against the group key, or against
 * "innerKey:groupKey" in the sub grid. OnAttach must run before any click, because both the close
 * button and sub-option clicks use dataPasser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using PritaRen.UI.Adapters;
using PritaRen.UI.Common;

namespace PritaRen.UI.Dialogs
{
    public class CustomKeyboardDialog : DialogFragment
    {
         ICustomKeyboardDataPass dataPasser;
         List<string> dict;
         Dictionary<string, Dictionary<string, string>> _dictionaryData;
        static Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        public static CustomKeyboardDialog _CustomKeyboardDialog;
        Dialog _dialog;
        GridView _gridview;

        public static CustomKeyboardDialog NewInstance(Bundle bundle)
        {
            return new CustomKeyboardDialog { Arguments = bundle };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
      
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CustomKeyboardDialog, container, false);
            // Each view creation stores this instance in the static field, so the latest one wins.
            _CustomKeyboardDialog = this;
            _dictionaryData = MacroUtils.GetJsonData();

            var btn_closeDialog = (ImageView)view.FindViewById(Resource.Id.closeDialog);
            var _llMainlayout = (LinearLayout)view.FindViewById(Resource.Id.llMainlayout);

            btn_closeDialog.Click += _dialogClose_Click;

            dict = new List<string>();
            // Group keys follow the dictionary's enumeration order and fill a three-column grid.
            foreach (KeyValuePair<string,Dictionary<string,string>> vars in _dictionaryData)
            { 
                var key = vars.Key;
                dict.Add(key);
            }

            _gridview = view.FindViewById<GridView>(Resource.Id.gridView);
            _gridview.NumColumns = 3;
            _gridview.Adapter = new GridViewAdapter(Activity, dict, dictionary);
            _gridview.ItemClick += _gridview_ItemClick;
            return view;
        }

        private void _dialogClose_Click(object sender, EventArgs e)
        {
            // Closes through the dialog reference held by CustomKeyboardActivity, then passes an
            // empty string to the host as the result of closing.
            PritaRen.UI.Activities.CustomKeyboardActivity._customKeyboardDialog.Dismiss();
            dataPasser.OnDataPass("");
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // RequestFeature has to come before content is set, which holds here because the base
            // dialog has none yet.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            ColorDrawable colorDrawable = new ColorDrawable(Color.Black);
            // Alpha 130 of 255 gives a semi-transparent black backdrop.
            colorDrawable.SetAlpha(130);
            dialog.Window.SetBackgroundDrawable(colorDrawable);
          
            return dialog;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            // The cast throws InvalidCastException if the activity does not implement
            // ICustomKeyboardDataPass.
            dataPasser = (ICustomKeyboardDataPass)activity;
        }
     
        void _gridview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
             // A new sub dialog is built on every group click and replaces the previous _dialog
             // reference.
             _dialog = new Dialog(Activity);
            _dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            _dialog.SetContentView(Resource.Layout.CustomKeyboardSubGroupDailog);
            List<string> subOptions = new List<string>();
            var keyValue = "";
           foreach(KeyValuePair<string,Dictionary<string,string> > vars in _dictionaryData)
             {
                keyValue = vars.Key;
                // Only the group whose key equals the clicked cell's Tag contributes entries. For
                // example, group "Math" with inner key "Pi" gives "Pi:Math".
                if ((string)e.View.Tag == keyValue)
                    {
                        foreach (var key in vars.Value.Keys) 
                    {
                        subOptions.Add(key + ":" + keyValue);
                    }
                }
            }
            GridView gridView = _dialog.FindViewById<GridView>(Resource.Id.gridView);
            // With a single entry the dialog shrinks to 300x200 pixels, centered, with one fixed
            // 250-pixel column.
            if (subOptions.Count == 1)
            {
                
                var lp = new Android.Views.WindowManagerLayoutParams();
                lp.CopyFrom(_dialog.Window.Attributes);
                lp.Width = 300;
                lp.Height = 200;
                lp.Gravity = GravityFlags.Center;
                _dialog.Window.Attributes = lp;
                gridView.SetColumnWidth(250);
                gridView.StretchMode = StretchMode.NoStretch;
            }
            try
            {
                gridView.Adapter = new GridViewSubOptionAdapter(Activity, subOptions);
            }
            catch(Exception)
            {
                throw;
            }
            gridView.ItemClick += _gridview1_ItemClick;
            _dialog.Show();
        }

        void _gridview1_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> vars in _dictionaryData)
            {
                var _mainOption = vars.Key;
                var _SubMapDictionary = vars.Value;
                foreach (var _subOptions in _SubMapDictionary.Keys)
                {
                    // Rebuilds the "innerKey:groupKey" string for every entry and compares it with
                    // the clicked cell's Tag.
                    if ((string)e.View.Tag == _subOptions+":"+ _mainOption) 
                    {
                        // This finds the same entry as _subOptions, so result equals
                        // _SubMapDictionary[_subOptions].
                        var result = _SubMapDictionary.FirstOrDefault(x => x.Key == _subOptions).Value;
                        dataPasser.OnDataPass(result);
                    }
                }
            }
            // Dismissed; the next group click makes a new sub dialog to replace it.
            _dialog.Dismiss();
        }
    }
}
