/*
 * Lays out a menu so the selected entry sits at the vertical centre of the control, with the other
 * entries stacked above and below it. Only entries within half of VisibleItems of the selection
 * fade in. Entries arrive through the AddMenuItem overloads, child registration or CreateObject,
 * and take the list's colours before TextList stores them. Moving the mouse does not change the
 * selection. Keyboard, wheel and programmatic selection changes go through TextList's selection
 * logic, which then calls the RebuildBounds override here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Util;

namespace RalnoVia.ViewScape.Widgets
{
	[MenuItemType(typeof(MenuListItem), typeof(SeparatorListItem) )]
	public class CenteredMenu : TextList
	{	
		/// <summary>
		/// Fade duration passed to FadeIn and FadeOut during animated rebuilds; non-animated
		/// rebuilds pass 0 instead.
		/// </summary>
		const int _FADE_TICKS = 2500000;

		public CenteredMenu()
		{
			// Disables the scroll bar that TextList would otherwise use; the centred layout
			// positions every entry itself.
			_scrollBarEnabled = false;
			// Hook the most derived class's constructor, so we can apply the super-constructor values.
			if( typeof( CenteredMenu ) == this.GetType() )
			{
				ApplyDefaults();
			}
		}
		
		#region Public Methods
		
		public void AddMenuItem( string displayText, string displayGraphic, Launcher appLauncher )
		{
			MenuListItem item = new MenuListItem( displayText, displayGraphic, appLauncher );
			AddMenuItemHelper(item);
		}
		
		
		public void AddMenuItem( string displayText, string displayGraphic, string windowToShow )
		{
			MenuListItem item = new MenuListItem( displayText, displayGraphic, windowToShow );
			AddMenuItemHelper(item);
		}
		
		public void AddMenuItem( MenuListItem item )
		{
			// An item carrying a check is dropped silently when MenuChecks rejects it. The two
			// string overloads construct their items and skip this test.
			if( item.CheckParameter != CheckType.None )
			{
				if( !MenuChecks.PassesCheck( item.CheckParameter ) ) return;
			}

			AddMenuItemHelper(item);
		}
		#endregion 
		#region Overrides

		public override void OnMouseMove(object sender, MouseEventArgs e)
		{
			//By not calling base.OnMouseMove, we prevent the TextList from changing the selected index.
		}
		
		private void AddMenuItemHelper( MenuListItem item )
		{
			// Only colours the list has actually set (anything but Color.Empty) override the
			// item's own.
			if( DefaultItemTextColor != Color.Empty ) item.DefaultTextColor = DefaultItemTextColor;
			if( HighlightItemTextColor != Color.Empty ) item.HighlightTextColor = HighlightItemTextColor;
			
			AddItem( item );
		}
		
		protected override void RebuildBounds(bool useAnimation)
		{
			if( Items.Count == 0 ) return;
						
			// Centre slot, e.g. a Bounds.Height of 300 with ItemHeight 50 gives Y = 150 - 25 =
			// 125.
			Rectangle onscreenBounds = new Rectangle( GridPaddingPixels, 0, ItemWidth, ItemHeight );
			onscreenBounds.Y = Bounds.Height / 2 - ItemHeight / 2;
			
			Rectangle offscreenBounds;
			
			int effectiveTicks = 0;
			if( useAnimation )
				effectiveTicks = _FADE_TICKS;
						
			// All bounds are "offscreen" and are updated throughout the loop.
			// This is acceptable because only visible items will "spring" to their position.
			offscreenBounds = new Rectangle(GridPaddingPixels, 0, ItemWidth, ItemHeight);
			// One slot step: with GridPaddingPixels 10 and ItemHeight 50 it is 60, so the entry
			// two before the selection lands at 125 - 120 = 5 and the one after it at 185.
			double offset = (double)GridPaddingPixels + (double)ItemHeight;
			
			// Iterate through all items
			for( int curIndex = 0; curIndex < Items.Count; curIndex++ )
			{
				int offsetIndex = curIndex - SelectedIndex;
				offscreenBounds.Y = (int)( offsetIndex * offset ) + onscreenBounds.Y;
			
				// The band spans halfVis entries on each side of the selection: VisibleItems 5
				// with selection 3 shows indices 1 through 5. An even count such as 4 still gives
				// 2 per side, i.e. five entries.
				int halfVis = VisibleItems / 2;
				int topVisible = SelectedIndex - halfVis;
				int bottomVisible = SelectedIndex + halfVis;
				bool visible = true;
				if( curIndex < topVisible || curIndex > bottomVisible )
					visible = false;
				
				MenuListItem item = Items[curIndex] as MenuListItem;
				if( item != null )
				{
					// Every entry is positioned, and those outside the band fade out rather than
					// being skipped, so they are already in place when they come back.
					if( !visible )
						item.FadeOut( effectiveTicks );
					else
						item.FadeIn( effectiveTicks );

					item.Bounds = offscreenBounds;
				
					// Without animation, the animator's start and end are pinned to the target so
					// the entry jumps there directly.
					if( !useAnimation )
					{
						item.Animator.Start = offscreenBounds;
						item.Animator.End = offscreenBounds;
					}

					HandleSeparatorBounds( item, offscreenBounds, useAnimation, visible, effectiveTicks );
				}
			}
		}
		
		/// <summary>
		/// Snaps every entry to its final position before TextList plays the select sound and
		/// raises the event.
		/// </summary>
		protected override void RaiseItemActivatedEvent(int index)
		{
			this.RebuildBounds( false );
			base.RaiseItemActivatedEvent (index);
		}

		/// <summary>
		/// Separators are tested first. Menu items go through AddMenuItem so that checked items
		/// loaded as children are filtered too, and anything else falls through to TextList.
		/// </summary>
		protected override void AddChildCore( object child )
		{
			SeparatorListItem separator = child as SeparatorListItem;
			if( separator != null )
			{
				this.AddSeparator( separator );
				return;
			}
			
			MenuListItem item = child as MenuListItem;
			if( item != null )
			{
				this.AddMenuItem( item );
				return;
			}
			
			base.AddChildCore(child);
		}

		/// <summary>
		/// Builds only menu items and separators, returning null for any other type. New menu items
		/// take the list's default images and colours where set, but not its text height percent.
		/// </summary>
		public override object CreateObject( Type type )
		{
			if( type != typeof( MenuListItem ) && type != typeof( SeparatorListItem ) )
				return null;
			
			if( type == typeof( SeparatorListItem ) )
			{
				return new SeparatorListItem();
			}
			
			MenuListItem retItem = new MenuListItem();
			// this is ugly...
			if( DefaultItemImage != null ) retItem.DefaultImage = DefaultItemImage;
			if( DefaultItemTextColor != Color.Empty ) retItem.DefaultTextColor = DefaultItemTextColor;
			if( HighlightItemImage != null ) retItem.HighlightImage = HighlightItemImage;
			if( HighlightItemTextColor != Color.Empty ) retItem.HighlightTextColor = HighlightItemTextColor;
			
			return retItem;
		}

		#endregion
	}
}
