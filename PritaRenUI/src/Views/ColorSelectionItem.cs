/*
 * A list row that shows a chosen color in a swatch, highlights itself with one of two resource
 * colors when selected, and can show a delete button. Taps on the row raise Tap and taps on the
 * delete button raise DeleteTap, each with this item as sender.
 */
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Views.InputMethods;
using System;
using Android.Util;

namespace PritaRen.UI.Views
{
    public class ColorSelectionItem : RelativeLayout
  {
    #region Fields
    private readonly ImageView _deleteButton;
    private readonly LinearLayout _colorSwatch;
    private readonly LinearLayout _parent;
    private bool _isSelected;
    private Color _selectedColor;
    private Color _unselectedColor;
    private Color _chosenColor;
    private readonly Context _context;
    #endregion

    #region Public events
    public EventHandler Tap;
    public EventHandler DeleteTap;
    #endregion

    #region Public properties
    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }
      set
      {
        _isSelected = value;
        _parent.SetBackgroundColor(_isSelected ? _selectedColor : _unselectedColor);
      }
    }
    public Color Color
    {
      get
      {
        return _chosenColor;
      }
      set
      {
        _chosenColor = value;
        _colorSwatch.SetBackgroundColor(_chosenColor);
      }
    }
    public bool IsDeletable
    {
      get
      {
        // The deletable state lives only in the button's visibility; false uses Gone, so the
        // button also gives up its layout space.
        return _deleteButton.Visibility == ViewStates.Visible;
      }
      set
      {
        _deleteButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
      }
    }
    /// <summary>
    /// Public field set by callers; no code here reads it.
    /// </summary>
    public int Index;
    #endregion

    #region Constructor
    public ColorSelectionItem(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      _context = context;
      // Inflating with this as root attaches the layout to this view and returns it, which is why
      // the cast to RelativeLayout holds.
      var view = (RelativeLayout)((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService))
                                              .Inflate(Resource.Layout.ColorSelectionItem, this);
      _parent = view.FindViewById<LinearLayout>(Resource.Id.parentLayout);
      _deleteButton = view.FindViewById<ImageView>(Resource.Id.deleteButton);
      _colorSwatch = view.FindViewById<LinearLayout>(Resource.Id.colorSwatch);
      _selectedColor = _context.GetColorExt(Resource.Color.panelItemGrey);
      _unselectedColor = _context.GetColorExt(Resource.Color.BackgroundGrey);

      // The delete button has its own click handler, so tapping it raises DeleteTap rather than
      // the row's Tap.
      _deleteButton.Click += (s, e) => DeleteTap?.Invoke(this, new EventArgs());
      Click += (s, e) => Tap?.Invoke(this, new EventArgs());
    }
    #endregion
  }
}
