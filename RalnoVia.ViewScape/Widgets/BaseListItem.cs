/*
 * Forms an entry in a list that swaps its Background between a default image and a highlight image
 * according to Selected, and can carry an action that runs when it is activated. Its position is
 * animated: while visible, SetBoundsCore only sets the animator's target, and FrameMove then
 * applies the animated bounds each frame and raises dirty while the item moves.
 */
using System;
using System.Drawing;

using RalnoVia.Action;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
  public abstract class BaseListItem : AnimationWindow, IMenuItem
  {
    #region fields
    bool _selected;
    /// <summary>
    /// Starts true; BaseList skips unselectable items in its searches and in mouse selection.
    /// </summary>
    bool _selectable;

    string _defaultImage;
    string _highlightImage;

    IAction _activateAction;
    MenuItem _menuItem;
    Animator _animator;
    #endregion

    #region constructors
    public BaseListItem() : base()
    {
      _selected   = false;
      _selectable = true;
      _animator   = new Animator();

      if (typeof(BaseListItem) == GetType())
      {
        ApplyDefaults();
      }

      // initially not selected, so we want the default background
      Background = _defaultImage;
    }
    #endregion

    #region properties
    public virtual bool Selected
    {
      get
      {
        return _selected;
      }
      set
      {
        // Does not check Selectable; it only records the flag and swaps the background.
        _selected = value;

        // when selected, we want the highlight background
        if (_selected)
        {
          Background = _highlightImage;
        }
        else
        {
          Background = _defaultImage;
        }
      }
    }

    [ DefaultSkinnable() ]
    public bool Selectable
    {
      get
      {
        return _selectable;
      }
      set
      {
        _selectable = value;
      }
    }

    [ DefaultSkinnable() ]
    public string DefaultImage
    {
      get
      {
        return _defaultImage;
      }
      set
      {
        _defaultImage = value;

        //whever default image set, if not seleced, should update background
        if (!Selected)
        {
          Background = _defaultImage;
        }
      }
    }

    [ DefaultSkinnable() ]
    public string HighlightImage
    {
      get
      {
        return _highlightImage;
      }
      set
      {
        _highlightImage = value;

        // whevner highlight image set, if selecteds, should update background
        if (Selected)
        {
          Background = _highlightImage;
        }
      }
    }

    public Animator Animator
    {
      get
      {
        return _animator;
      }
    }

    public IAction ActivateAction
    {
      get
      {
        return _activateAction;
      }

      set
      {
        _activateAction = value;
      }
    }
    
    public virtual RalnoVia.Menus.MenuItem MenuItem
    {
      get
      {
        return _menuItem;
      }

      set
      {
        _menuItem       = value;
        // Also replaces ActivateAction with the menu item's action, and a null value throws
        // NullReferenceException here.
        _activateAction = value.Action;
      }
    }
    #endregion

		#region event registration
		public event EventHandler Activated;
    public event EventHandler Played;
		#endregion

    #region event raiser
    // Executes internal action attached via MenuItem, if any, and raises Activated event
    public virtual void RaiseActivatedEvent()
    {
      if (_activateAction != null)
      {
        // The attached action runs before the Activated subscribers are notified.
        _activateAction.Execute();
      }

      if (Activated == null)
      {
        return;
      }
      Activated(this, EventArgs.Empty);
    }

    public virtual void RaisePlayedEvent()
    {
      if (Played == null)
      {
        return;
      }
      Played(this, EventArgs.Empty);
    }
		#endregion

		#region overrides
    // updates own display position, raising dirty when it moves
    public override void FrameMove(DateTime currentTime)
    {
      // Animate gives the bounds for this moment. Dirty is raised while the animation is active or
      // when the bounds still changed, as on its last frame.
      Rectangle newBounds = _animator.Animate(currentTime);

      if (_animator.Active(currentTime) || newBounds != _bounds)
      {
        RaiseDirtyEvent();
      }

      // Writes _bounds directly rather than through SetBoundsCore, so the animator's own output
      // does not reset its targets.
      _bounds = newBounds;
      base.FrameMove(currentTime);
    }

    //
    // forcefully sets our animator start and end positions, *if* we
    // are visible
    //
    protected override void SetBoundsCore(int x, int y, int width, int height)
    {
      if (Visible)
      {
        Rectangle newBounds = new Rectangle(x, y, width, height);
        // The timing restarts only when the target changes, so repeated calls with the same
        // rectangle do not restart the motion. Start is still moved to the current Bounds on each
        // call.
        if (newBounds != _animator.End)
        {
          _animator.Reset(DateTime.Now);
        }

        _animator.Start = Bounds;
        _animator.End   = newBounds;

        AdjustChildBounds();
      }
      else
      {
        // When hidden, the bounds are applied at once and start and end are collapsed, so the item
        // does not later animate from a stale position.
        base.SetBoundsCore(x, y, width, height);
        _animator.Start = Bounds;
        _animator.End   = Bounds;
      }
    }
		#endregion
	}
}
