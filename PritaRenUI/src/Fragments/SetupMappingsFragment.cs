/*
 * Builds the mappings screen: the receiver mappings list is bound to the current model, and a
 * two-column list of trimmers is then added. Each trimmer gets a bold name on the left and its
 * current assignment on the right. GetTrimmerOrderSorted picks which Trimmer enum values appear
 * and orders them by enum name. For each value, AddTrimmerRow asks the TrimmerManager for the
 * trimmer's use and reversal flag. It then places the new name and description below the previous
 * row's name and description inside a RelativeLayout.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Extensions;
using PritaRen.Core.ViewModels;
using PritaRen.UI.Common;
using PritaRen.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.Fragments
{
    public class SetupMappingsFragment : PritaRenFragmentBase<SetupMappingsViewModel>
    {
        private ModelFeatureStringService _stringSvc;
        public SetupMappingsFragment(string jsonParams) : base(jsonParams)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            MainView = inflater.Inflate(Resource.Layout.SetupMappings, null);

            var layout = MainView.FindViewById<MappingsView>(Resource.Id.MappingsRxList);
            layout.SetModel(ViewModel.CurrentModel);
            AddTrimmerMappings(MainView);

            return MainView;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

        }

         /// <summary>
         /// The string service field is resolved here, before any row is built, because
         /// AddTrimmerDescription uses it to format the text.
         /// </summary>
         private void AddTrimmerMappings(View view)
        {
            _stringSvc = IoC.Resolve<ModelFeatureStringService>();

            var trimmerMgr = IoC.Resolve<TrimmerManager>();

            var trimmerNames = this.Resources.GetStringArray(Resource.Array.TrimmerNames);
            var trimmerUses = this.Resources.GetStringArray(Resource.Array.TrimmerUses);
        
            var trimmers = view.FindViewById<RelativeLayout>(Resource.Id.SetupMappingsRxTrimmerMap);
        
            var sorted = GetTrimmerOrderSorted();

            for (int x = 0; x < sorted.Length; x++)
            {
                AddTrimmerRow(view, trimmerMgr, trimmerNames, trimmerUses, trimmers, sorted[x]);
            }
        }

        /// <summary>
        /// Leaves out virtual switches when Features.VirtualSwitchesSupported is false, as well as
        /// sequencer and scroll-wheel trimmers, odd values and zero. The rest are sorted by enum
        /// name and their int values returned. For example, kept values 2 named "B" and 4 named "A"
        /// give [4, 2].
        /// </summary>
        public static int[] GetTrimmerOrderSorted()
        {
            var names = new List<Tuple<string, int>>();

            var values = Enum.GetValues(typeof(Trimmer));

            for (int x = 0; x < values.Length; x++)
            {
                Trimmer val = (Trimmer)values.GetValue(x);

                if (val.IsVirtualSwitch() && !Features.VirtualSwitchesSupported)
                {
                    continue;
                }

                // Don't include sequencer trimmers or scroll trimmers
                if (val.IsSequencer() || val.IsScrollWheel())
                {
                    continue;
                }

                // Don't include reversed trimmers
                if ((int)val % 2 == 1)
                {
                    continue;
                }

                if ((int)val == 0)
                {
                    continue;
                }

                names.Add(new Tuple<string, int>(Enum.GetName(typeof(Trimmer), val), (int)val));
            }
            return names.OrderBy(x => x.Item1).Select(x => x.Item2).ToArray();
        }

        private void AddTrimmerRow(View view,
                                    TrimmerManager trimmerMgr,
                                    string[] trimmerNames,
                                    string[] trimmerUses,
                                    RelativeLayout trimmerView,
                                    int trimmerNameIndex)
        {
            // The trimmer's int value indexes both the TrimmerNames array and the Trimmer enum, so
            // the array must follow enum order.
            var use = trimmerMgr.GetTrimmerAssignment((Trimmer)trimmerNameIndex, out bool isReversed);
            var name = GetTrimmerName(trimmerNames[trimmerNameIndex]);

            // Rows add two children each, a title and then a description. Before the title is
            // added, the child at ChildCount-2 is the previous row's title, and after it is added
            // the child at ChildCount-2 is the previous row's description. So each column stacks
            // under itself. For the first row both ids are -1, and no Below rule is added.
            var trimId = trimmerView.ChildCount > 0 ? trimmerView.GetChildAt(trimmerView.ChildCount -2).Id : -1;
            trimmerView.AddView(AddTrimmerTitle(view.Context, trimId, name));

            trimId = trimmerView.ChildCount > 1 ? trimmerView.GetChildAt(trimmerView.ChildCount -2).Id : -1;

            trimmerView.AddView(AddTrimmerDescription(view.Context, trimId, use, (Trimmer)trimmerNameIndex, trimmerUses, isReversed));
        }

        private View AddTrimmerDescription(Context context, int viewId, TrimmerUse? theUse, Trimmer trimmer, string[] trimmerUses, bool isReversed)
        {
            TextView output = new TextView(context);

            // The id comes from GetHashCode so that later rows can anchor to it. A Below rule is
            // added only when the id is positive.
            output.Id = output.GetHashCode();
            output.SetTextSize(Android.Util.ComplexUnitType.Px, 19);

            if (theUse == null)
            {
                output.Text = this.Resources.GetString(Resource.String.MappingsRxOutputNotInUse);
                output.SetTypeface(output.Typeface, TypefaceStyle.Italic);
            }
            else
            {
                // The use's int value indexes the TrimmerUses array. The model-specific formatting
                // is applied before the reversal suffix is added.
                output.Text = _stringSvc.FormatBrakeStringFromModel(trimmerUses[((int)theUse )], ViewModel.CurrentModel) + GetReversedText(trimmer, isReversed);
            }

            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(300, 26);
            layoutParams.AddRule(LayoutRules.AlignParentRight);
            if (viewId > 0)
            {
                layoutParams.AddRule(LayoutRules.Below, viewId);
            }
            output.LayoutParameters = layoutParams;

            return output;

        }
        
        private string GetReversedText(Trimmer trimmer, bool isReversed)
        {
            // Don't append to buttons, only proportionals
            if (!trimmer.ToString().EndsWith("Norm"))
            {
                return "";
            }
            return isReversed ? " (+L)" : " (+R)";
        }

        public static View AddTrimmerTitle(Context context, int viewId, string name, int width = 180)
        {
            TextView name1 = new TextView(context);

            name1.Id = name1.GetHashCode();
            name1.Text = name;
            name1.SetTypeface(null, TypefaceStyle.Bold);
            name1.SetTextSize(Android.Util.ComplexUnitType.Px, 20);
            name1.SetAllCaps(true);
            name1.SetTextColor(Color.White);

            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(width, 26);
            layoutParams.LeftMargin = 35;
            layoutParams.AddRule(LayoutRules.AlignParentLeft);
            if (viewId > 0)
            {
                layoutParams.AddRule(LayoutRules.Below, viewId);
            }
            name1.LayoutParameters = layoutParams;

            return name1;
        }

        /// <summary>
        /// Cuts the name at the first " (" found after the start, so "Aux 1 (Left)" becomes "Aux
        /// 1". A name that has no " (", or starts with it, is returned unchanged.
        /// </summary>
        public static string GetTrimmerName(string name)
        {
            var removeIdx = name.IndexOf(" (");
            return removeIdx > 0 ? name.Substring(0, removeIdx) : name;
        }
    }
}
