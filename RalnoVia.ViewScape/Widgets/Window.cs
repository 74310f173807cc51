using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;
using RalnoVia.Commands;
using RalnoVia.Util.Helpers;

namespace RalnoVia.ViewScape.Widgets
{
    /// <summary>
    /// Maps to a window inside the app. You can add and remove windows,
    /// create events for mouseenter and mouseleave, etc. This is the base
    /// class for Form and Control.
    /// </summary>
    public partial class Window : DependencyObject, RalnoVia.Serialization.IAddChild, RalnoVia.Serialization.IUriContext, IEnumerable, IDisposable
    { 
        /// <summary>Creates a Region for a texture.  Everything that is non-trasparent becomes part of the region</summary>
        /// <param name="tex">Paritially transparent texture for which a region will be created</param>
        /// <returns>A region composed of the structures on the texture</returns>
        public unsafe static Region CreateRegionFromTexture(SSTexture tex, int alphaThreshold)
        {
            if (tex == null || tex.Tex == null)
                return null;

            Region r = new Region();
            r.MakeEmpty();

            uint alpha = (uint)(alphaThreshold << 24);
            Microsoft.DirectX.Direct3D.Texture t = tex.Tex;
            int pitch = 0;
            Microsoft.DirectX.Direct3D.GraphicsStream gs = t.LockRectangle(0, LockFlags.ReadOnly | LockFlags.NoDirtyUpdate, out pitch);
            bool fullyOpaque = true;

            byte* pixels = (byte*)gs.InternalData.ToPointer();
            uint* pixel = (uint*)pixels;
            int x = 0;
            for (int y = 0; y < tex.Height; y++)
            {
                pixel = (uint*)(pixels + pitch * y);
                x = 0;
                while (x < tex.Width)
                {
                    while (x < tex.Width && ((*pixel) & 0xFF000000) <= alpha)
                    {
                        x++;
                        pixel++;
                    }
                    if (x < tex.Width)
                    {
                        int start = x;
                        while (x < tex.Width && ((*pixel) & 0xFF000000) > alpha)
                        {
                            x++;
                            pixel++;
                        }
                        int end = x;
                        r.Union(new RectangleF(start, y, end - start, 1));
                        fullyOpaque = false;
                    }
                }
            }
            t.UnlockRectangle(0);

            if (fullyOpaque)
                r.Union(new Rectangle(0, 0, tex.Width, tex.Height));

            return r;
        }

        /// <summary>
        /// Queries the Background property of the window to get a transparent image and
        /// translates the shape of the image to the correct part of the screen.
        /// This can be used by an overlay window to only paint itself if the mouse enters
        /// the app, saving us from redrawing everything on every mouse move.
        /// </summary>
        /// <returns>A region that contains exactly the shape from the window's transparent background image.</returns>
        public static Region CreateRegionFromWindow(Window window)
        {
            return CreateRegionFromWindow(window, false);
        }

        /// <summary>
        /// Queries the Background property of the window (and, if requested, of all its
        /// descendants) to get a transparent image.  Translates the shape of the image to the correct 
        /// part of the screen and copies it into one unified region, then returns that region.
        /// This can be used by an overlay window to only paint itself if the mouse enters
        /// the app, saving us from redrawing everything on every mouse move.
        /// </summary>
        /// <returns>A region that contains exactly the shapes from the windows' transparent background images.</returns>
        public static Region CreateRegionFromWindow(Window window, bool recurse)
        {
            Region retRegion = new Region();
            retRegion.MakeEmpty();

            if (window == null)
                return retRegion;

            if (window.Background != null && window.Background != String.Empty)
            {
                // Get the background texture
                SSTexture tex;
                SingletonSkinLayer.Instance.Get(window.Background, window.BaseUri, out tex);
                if (tex == null || tex.NotFound || tex.Tex == null)
                    return retRegion;

                // Save some memory
                retRegion.Dispose();
                retRegion = null;

                // Find the part of the image thats not transparent
                retRegion = CreateRegionFromTexture(tex, 0);

                // Then translate that bit of the image to the correct part
                // of the screen where the window is going to be
                System.Drawing.Rectangle bounds = window.Bounds;
                System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();

                m.Scale((float)bounds.Width / (float)tex.Width,
                    (float)bounds.Height / (float)tex.Height,
                    System.Drawing.Drawing2D.MatrixOrder.Append);

                Point windowLocation = window.PointToScreen(new Point(0, 0));
                m.Translate(windowLocation.X, windowLocation.Y, System.Drawing.Drawing2D.MatrixOrder.Append);

                retRegion.Transform(m);
            }

            // Start enumerating the rest of the windows

            if (!recurse)
                return retRegion;

            foreach (Window window2 in window)
            {
                Region windowRegion = Window.CreateRegionFromWindow(window2, true);
                // Union that region to the return region
                if (windowRegion != null)
                {
                    retRegion.Union(windowRegion);
                    windowRegion.Dispose();
                }
            }

            return retRegion;
        }

        #region "Private Constants"
        private const string _TOPLEVEL_CONTROL_ID = "screen";
        private const int _DEFAULT_BASE_WIDTH = 640;
        private const int _DEFAULT_BASE_HEIGHT = 480;
        #endregion "Private Constants"

        #region "Private Members"
        private string _makeTopFlushWith = null;
        private string _makeBottomFlushWith = null;
        private string _makeLeftFlushWith = null;
        private string _makeRightFlushWith = null;
        private bool _neverPaintOverOverlay = false;
        private bool _paintChildrenOverOverlay = false;
        #endregion "Private Members"

        #region "Engine members"
        // Engine members
        protected Microsoft.DirectX.Direct3D.Device _device = null;
        protected Position _positionAdjustor = null;
        protected Sprite _sprite = null;
        protected Window _parent = null; // up a level, if any
        protected Rectangle _bounds;
        protected bool _capture = false;
        protected bool _modal = false;
        protected Window _focusWindow = null;
        protected Window _captureWindow = null;
        protected ArrayList _childWindowsArray;
        protected bool _visible = true;
        protected int _alpha = 255;
        protected String _bgFilename;
        protected String _bgBuffer = null;
        protected ArrayList _mouseOverWindows;
        protected String _id = "";
        protected bool _enabled = true;
        protected bool _mirrorV = false;
        protected bool _mirrorH = false;
        protected ImageAngle _angle = ImageAngle.None;
        protected bool _stretchBackground = true;

        // Input
        protected string _inputContext = null;
        protected string _optionGroup = null;

        // Public options
        protected bool _doubleBuffered = false;
        #endregion "Engine members"

        #region "Timeout implementation"
        protected DateTime _timeoutTime;
        protected long _timeoutMs = -1;
        protected bool _timeoutIgnoreInput = true;
        #endregion

        private string _baseUri = String.Empty;
        private bool _disposed = false;

        #region "Construction and destruction"
        /// <summary>Constructor; takes no arguments.</summary>
        public Window()
        {
            _positionAdjustor = new Position();
            _childWindowsArray = new ArrayList();
            _mouseOverWindows = new ArrayList();
            _capture = false;
            _modal = false;

            if (typeof(Window) == this.GetType())
                ApplyDefaults();
        }

        public Window Parent {
            get {
                return _parent;
            }
        }
        #endregion "Construction and destruction"

        #region "Public Properties"

        /// <summary>The identifier of this control</summary>
        public virtual string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>If !0, alpha to multiple all painting by</summary>
        [RalnoVia.ViewScape.Services.DefaultSkinnable]
        public virtual int WindowAlpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                if (value != _alpha)
                    this.RaiseDirtyEvent();

                this._alpha = value;
                lock (_childWindowsArray)
                {
                    // Propagate any changes in alpha to the kids
                    foreach (Window window in _childWindowsArray)
                    {
                        window.WindowAlpha = value;
                    }
                }
            }
        }

        public virtual bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                bool visibilityChanged = false;
                if (_visible != value)
                    visibilityChanged = true;

                _visible = value;
                if (visibilityChanged)
                {
                    // Notify the input / options systems
                    this.SyncInputAndOptions();

                    this.RaiseDirtyEvent();

                    OnVisibleChanged(EventArgs.Empty);
                    lock (_childWindowsArray)
                    {
                        // Notify the synchronous changes in visibility
                        foreach (Window window in _childWindowsArray)
                        {
                            // Sync it
                            window.SyncInputAndOptions();
                            window.OnParentVisibleChanged(EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>The window that has focus.</summary>
        public Window FocusWindow
        {
            get
            {
                return _focusWindow;
            }
        }

        /// <summary>Whether this control's parent is visible. If there is no
        /// parent (because it's the top), false is returned.</summary>
        public virtual bool ParentVisible
        {
            get
            {
                if (_parent == null)
                    return false;
                else
                    return _parent.Visible;
            }
        }

        /// <summary>The background of the control.</summary>
        [RalnoVia.ViewScape.Services.DefaultSkinnable]
        public virtual string Background
        {
            get
            {
                return _bgFilename;
            }
            set
            {
                if (value != _bgFilename)
                {
                    this.RaiseDirtyEvent();

                    // Handle buffering and fade detection
                    if (value != null)
                    {
                        if (_doubleBuffered)
                        {
                            _bgBuffer = value;
                            return;
                        }
                    }
                }

                // Default behavior is to use immediately.
                _bgFilename = value;
                _bgBuffer = null;
            }
        }

        /// <summary>The bounds of this window.</summary>
        public virtual Rectangle Bounds
        {
            get
            {
                return _bounds;
            }
            set
            {
                if (_bounds != value)
                    this.RaiseDirtyEvent();

                Rectangle newBounds = value;
                SetBoundsCore(newBounds.X, newBounds.Y, newBounds.Width, newBounds.Height);
            }
        }

        /// <summary>The bounds of this window, adjusted for overlap with the parent.</summary>
        public virtual Rectangle ClippedBounds
        {
            get
            {
                if (_parent != null)
                {
                    Rectangle rParent = _parent.ClippedBounds;

                    Rectangle rThis = new Rectangle(_bounds.X + _parent.Bounds.X, 
                        _bounds.Y + _parent.Bounds.Y,
                        _bounds.Width,
                        _bounds.Height);

                    Rectangle rClipped = ClipRectByRect(rThis, rParent);

                    return new Rectangle(rClipped.X - _parent.Bounds.X,
                        rClipped.Y - _parent.Bounds.Y,
                        rClipped.Width,
                        rClipped.Height);
                }
                else
                    return _bounds;
            }
        }

        protected Window TopLevelControl
        {
            get
            {
                // Find our way up to the top of the tree 
                // and return ourselves
                Window root = this;
                while (root._parent != null)
                {
                    root = root._parent;
                }
                return root;
            }
        }

        public virtual object MainForm
        {
            get
            {
                if (_parent != null)
                    return _parent.MainForm;
                else
                    return null;
            }
        }

        public virtual bool Modal
        {
            get
            {
                return _modal;
            }
            set
            {
                _modal = value;
            }
        }

        /// <summary>Whether we've captured the mouse or not.</summary>
        public virtual bool Capture
        {
            get
            {
                return _capture;
            }
            set
            {
                _capture = value;
                if (_capture)
                    TopLevelControl.CaptureWindow = this;
                else
                    TopLevelControl.CaptureWindow = null;
            }
        }

        /// <summary>The window that has captured the mouse, if any.</summary>
        public virtual Window CaptureWindow
        {
            get
            {
                return _captureWindow;
            }
            set
            {
                _captureWindow = value;
                if (_captureWindow == null)
                    RaiseReleaseCaptureEvent(EventArgs.Empty);
                else
                    RaiseSetCaptureEvent(EventArgs.Empty);
            }
        }

        public virtual Microsoft.DirectX.Direct3D.Sprite Painter
        {
            get 
            { 
                return TopLevelControl._sprite;
            }
        }

        /// <summary>Whether to mirror the image vertically or not.</summary>
        [RalnoVia.ViewScape.Services.DefaultSkinnable]
        public virtual bool MirrorV
        {
            get
            {
                return _mirrorV;
            }
            set
            {
                _mirrorV = value;
            }
        }

        /// <summary>Whether to mirror the image horizontally or not.</summary>
        [RalnoVia.ViewScape.Services.DefaultSkinnable]
        public virtual bool MirrorH
        {
            get
            {
                return _mirrorH;
            }
            set
            {
                _mirrorH = value;
            }
        }

        /// <summary>The angle of the image -- for example to rotate it.</summary>
        [RalnoVia.ViewScape.Services.DefaultSkinnable]
        public virtual ImageAngle Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                _angle = value;
            }
        }

        /// <summary>Whether to stretch the image (both horizontal and vertical) or whether to keep its aspect</summary>
        [RalnoVia.ViewScape.Services.DefaultSkinnable]
        public virtual bool StretchBackground
        {
            get
            {
                return _stretchBackground;
            }
            set
            {
                _stretchBackground = value;
            }
        }

        /// <summary>Base URI, used to resolve relative URIs.</summary>
        public string BaseUri
        {
            get
            {
                return _baseUri;
            }
            set
            {
                _baseUri = ((value != null) ? value : String.Empty);

                // Update base uri on child windows
                if (_baseUri == String.Empty)
                    return;

                foreach (Window w in _childWindowsArray)
                {
                    if (w.BaseUri == String.Empty)
                        w.BaseUri = _baseUri;
                }
            }
        }

        /// <summary>Returns a Region that represents the screen area actually covered by textures.</summary>
        public virtual Region CoveredRegion
        {
            get
            {
                if (_neverPaintOverOverlay)
                {
                    Region r = new Region();
                    r.MakeEmpty();
                    return r;
                }
                else if (!_paintChildrenOverOverlay)
                {
                    // Just return us
                    return Window.CreateRegionFromWindow(this, false);
                }
                else
                {
                    // Return our children's regions
                    Region unionRegion = new Region();
                    unionRegion.MakeEmpty();
                    lock (_childWindowsArray)
                    {
                        foreach (Window w in _childWindowsArray)
                        {
                            if (w.Visible)
                                unionRegion.Union(w.CoveredRegion);
                        }
                    }
                    return unionRegion;
                }
            }
        }

        /// <summary>Whether to force our child windows to paint on top of overlays</summary>
        public bool PaintChildrenOverOverlay
        {
            get
            {
                return _paintChildrenOverOverlay;
            }
            set
            {
                _paintChildrenOverOverlay = value;
            }
        }

        /// <summary>Whether to force this window to never appear on an overlay window</summary>
        public bool NeverPaintOverOverlay
        {
            get
            {
                return _neverPaintOverOverlay;
            }
            set
            {
                _neverPaintOverOverlay = value;
            }
        }

        /// <summary>Input context that is added to the input context stack when we become visible</summary>
        public string InputContext
        {
            get
            {
                return _inputContext;
            }
            set
            {
                _inputContext = value;
            }
        }

        /// <summary>Option group that is added to the option group stack when we become visible</summary>
        public string OptionGroup
        {
            get
            {
                return _optionGroup;
            }
            set
            {
                _optionGroup = value;
            }
        }

        /// <summary>If true, do not switch the background until it has been loaded</summary>
        public bool DoubleBuffered
        {
            get
            {
                return _doubleBuffered;
            }
            set
            {
                _doubleBuffered = value;
            }
        }

        /// <summary>Signals whether this window has any need to be made flush with another
        /// item in the UI</summary>
        public bool NeedsToBeMadeFlush
        {
            get
            {
                bool hasPartner = _makeTopFlushWith != null && _makeTopFlushWith != String.Empty;

                hasPartner |= _makeBottomFlushWith != null && _makeBottomFlushWith != String.Empty;

                hasPartner |= _makeLeftFlushWith != null && _makeLeftFlushWith != String.Empty;

                hasPartner |= _makeRightFlushWith != null && _makeRightFlushWith != String.Empty;

                return hasPartner;
            }
        }

        /// <summary>The id of the window corresponding to which this window's should be made to be flush</summary>
        public string MakeTopFlushWith
        {
            get
            {
                return _makeTopFlushWith;
            }
            set
            {
                _makeTopFlushWith = value;
            }
        }

        /// <summary>The id of the window corresponding to which this window's should be made to be flush</summary>
        public string MakeBottomFlushWith
        {
            get
            {
                return _makeBottomFlushWith;
            }
            set
            {
                _makeBottomFlushWith = value;
            }
        }

        /// <summary>The id of the window corresponding to which this window's should be made to be flush</summary>
        public string MakeLeftFlushWith
        {
            get
            {
                return _makeLeftFlushWith;
            }
            set
            {
                _makeLeftFlushWith = value;
            }
        }

        /// <summary>The id of the window corresponding to which this window's should be made to be flush</summary>
        public string MakeRightFlushWith
        {
            get
            {
                return _makeRightFlushWith;
            }
            set
            {
                _makeRightFlushWith = value;
            }
        }
        #endregion "Public Properties"

        #region "Pass through properties to position adjustor"
        public Rectangle RelativeBounds
        {
            get
            {
                return _positionAdjustor.RelativeBounds;
            }
            set
            {
                _positionAdjustor.RelativeBounds = value;
            }
        }

        public int X    
        {
            get
            {
                return _positionAdjustor.X;
            }
            set
            {
                _positionAdjustor.X = value;
            }
        }

        public int Y    
        {
            get
            {
                return _positionAdjustor.Y;
            }
            set
            {
                _positionAdjustor.Y = value;
            }
        }

        public int Width    
        {
            get
            {
                return _positionAdjustor.Width;
            }
            set
            {
                _positionAdjustor.Width = value;
            }
        }

        public int Height    
        {
            get
            {
                return _positionAdjustor.Height;
            }
            set
            {
                _positionAdjustor.Height = value;
            }
        }

        public Rectangle AbsoluteBounds    
        {
            get
            {
                return _positionAdjustor.AbsoluteBounds;
            }
            set
            {
                _positionAdjustor.AbsoluteBounds = value;
            }
        }

        public int AbsX    
        {
            get
            {
                return _positionAdjustor.AbsX;
            }
            set
            {
                _positionAdjustor.AbsX = value;
            }
        }

        public int AbsY    
        {
            get
            {
                return _positionAdjustor.AbsY;
            }
            set
            {
                _positionAdjustor.AbsY = value;
            }
        }

        public int AbsWidth    
        {
            get
            {
                return _positionAdjustor.AbsWidth;
            }
            set
            {
                _positionAdjustor.AbsWidth = value;
            }
        }

        public int AbsHeight    
        {
            get
            {
                return _positionAdjustor.AbsHeight;
            }
            set
            {
                _positionAdjustor.AbsHeight = value;
            }
        }
        #endregion "Pass through properties to position adjustor"

        #region "Public Bottleneck Methods"

        public bool IsWindowShown()
        {
            if (!Visible)
                return false;
            if (_parent == null)
                return true;
            return _parent.IsWindowShown();
        }

        /// <summary>Returns whether the window is focused within
        /// its parent</summary>
        public virtual bool IsFocused()
        {
            // No parent, therefore not focused
            if (_parent == null)
                return false;

            // Return whether our parent thinks we're focused
            return (_parent._focusWindow == this);
        }

        /// <summary>Focuses the window, if possible.</summary>
        public virtual bool Focus()
        {
            // If we have a parent, request that we get focus
            if (_parent != null)
                _parent.FocusChild(this);

            return true;
        }

        /// <summary>It's time for a new frame!</summary>
        public virtual void FrameMove(DateTime currentTime)
        {
            SSTexture nuTex;

            // See if there's anything in our buffer
            if (_doubleBuffered && _bgBuffer != null)
            {
                // Yes, so see if it's loaded
                this.RaiseDirtyEvent();
                CacheStatus s = SingletonSkinLayer.Instance.Get(_bgBuffer, this.BaseUri, out nuTex);
                // If we have something thats moved into the cache and has loaded, we
                // should switch to it
                if (s == CacheStatus.Found && nuTex != null)
                {
                    _bgFilename = _bgBuffer;
                    _bgBuffer = null;
                }
            }

            lock (this)
            {
                // Check our timeout status, if required
                if (_timeoutMs >= 0 &&
                    _timeoutTime < DateTime.Now &&
                    this != TopLevelControl.CaptureWindow)
                {
                    this.RaiseTimeoutEvent();
            
                    _timeoutMs = -1;
                    return;
                }
            }

            // Call ourselves on our children
            lock (_childWindowsArray)
            {
                for (int i = 0; i < _childWindowsArray.Count; i++)
                {
                    Window wnd = (Window)_childWindowsArray[i];
                    if (wnd.Visible)
                    {
                        wnd.FrameMove(currentTime);
                    }
                }
            }
        }

        /// <summary>Draw the window to the screen, including the window's children.</summary>
        public virtual void Render()
        {
            if (Painter == null)
                return;

            if (_sprite == Painter)
            {
                try
                {
                    _sprite.Begin(SpriteFlags.DoNotSaveState | SpriteFlags.AlphaBlend);
                }
                catch (Exception e)
                {
                    Logging.WriteLog("Can't begin the sprite: " + e.Message);
                }
            }

            // Render ourselves
            if (_bgFilename != null && _bgFilename != String.Empty)
                DrawFile(_bgFilename, new Rectangle(0, 0, Bounds.Width, Bounds.Height), _angle, _mirrorV, _mirrorH);

            // Render any children
            lock (_childWindowsArray)
            {
                foreach (Window window in _childWindowsArray)
                {
                    if (window.Visible && window.WindowAlpha != 0)
                    {
                        // Skip windows that lie beyond our bounds on both axes
                        if (window.Bounds.X > Bounds.Width && window.Bounds.Y > Bounds.Height)
                            continue;
                        if (window.Bounds.X + window.Bounds.Width < 0 && window.Bounds.Y + window.Bounds.Height < 0)
                            continue;
                        window.Render();
                    }
                }
            }

            if (_sprite == Painter)
            {
                try
                {
                    _sprite.End();
                }
                catch (Exception e)
                {
                    Logging.WriteLog("Can't end the sprite: " + e.Message);
                }
            }
        }

        /// <summary>Draw the window's children only.  Used for windows that do
        /// their own manual drawing</summary>
        public virtual void Render3D()
        {
            // Render any children
            lock (_childWindowsArray)
            {
                foreach (Window window in _childWindowsArray)
                {
                    if (window.Visible && window.WindowAlpha != 0)
                    {
                        // Skip windows that lie beyond our bounds on both axes
                        if (window.Bounds.X > Bounds.Width && window.Bounds.Y > Bounds.Height)
                            continue;
                        if (window.Bounds.X + window.Bounds.Width < 0 && window.Bounds.Y + window.Bounds.Height < 0)
                            continue;
                        window.Render3D();
                    }
                }
            }
        }

        /// <summary>Add a window as a child. </summary>
        /// <param name="window">What to add.</param>
        public virtual void Add(Window window)
        {
            lock (_childWindowsArray)
            {
                if (_childWindowsArray.IndexOf(window) == -1)
                {
                    // Set its parent
                    window._parent = this;

                    // Adopt our BaseUri if the window's is empty
                    if (this._baseUri != String.Empty && window.BaseUri == String.Empty)
                        window.BaseUri = this.BaseUri;

                    // Initialize it
                    if (_device != null)
                    {
                        window.InitializeDeviceObjects(_device);
                        window.RestoreDeviceObjects(null, null);
                    }

                    _childWindowsArray.Add(window);

                    // Adjust sizing
                    window.AdjustBounds();
                }
            }
        }

        /// <summary>Remove a child control.</summary>
        public virtual void Remove(Window window)
        {
            lock (_childWindowsArray)
            {
                if (_childWindowsArray.IndexOf(window) != -1)
                {
                    _childWindowsArray.Remove(window);

                    if (_mouseOverWindows.IndexOf(window) != -1)
                    {
                        _mouseOverWindows.Remove(window);
                    }
                    if (TopLevelControl.CaptureWindow == window || Capture)
                    {
                        Capture = false;
                    }

                    window._parent = null;

                    // Cleanup
                    window.InvalidateDeviceObjects(null, null);
                    window.DeleteDeviceObjects(null, null);
                }
            }
        }

        /// <summary>Convert a point to the client.</summary>
        public virtual Point PointToClient(Point p)
        {
            Point clientVirtualCoords = PointToScreen(new Point(0, 0));
            Point globalVirtualPoint = new Point(p.X - clientVirtualCoords.X, p.Y - clientVirtualCoords.Y);

            return globalVirtualPoint;
        }

        /// <summary>Convert a point to the screen.</summary>
        public virtual Point PointToScreen(Point p)
        {
            p.X = p.X + Bounds.Left;
            p.Y = p.Y + Bounds.Top;
            Point result = p;

            // Go up to our top parent
            if (_parent != null)
                result = _parent.PointToScreen(p);

            return result;
        }

        /// <summary>Also convert a point to the screen; same as PointToScreen.</summary>
        public virtual Point PointToForm(Point p)
        {
            p.X = p.X + Bounds.Left;
            p.Y = p.Y + Bounds.Top;
            Point result = p;

            // Go up to our top parent
            if (_parent != null)
                result = _parent.PointToForm(p);

            return result;
        }

        /// <summary>
        /// Converts a point in our coordinate hierarchy to a point that's expressed relative
        /// to a different parent in the tree.
        /// </summary>
        /// <param name="pt">Point to convert</param>
        /// <param name="parent">Parent to convert to</param>
        /// <returns>Converted point</returns>
        public virtual Point ClientToParent(Point pt, Window parent)
        {
            Window p = this;

            while (p != parent && p != null)
            {
                pt.X += p.Bounds.X;
                pt.Y += p.Bounds.Y;
                p = p.Parent;
            }

            if (parent != p)
                throw new System.ArgumentException("parent");

            return pt;
        }

        /// <summary>
        /// Converts a rectangle in our coordinate hierarchy to a rectangle that's expressed relative
        /// to a different parent in the tree.
        /// </summary>
        /// <param name="r">Rectangle to convert</param>
        /// <param name="parent">Parent to convert to</param>
        /// <returns>Converted rectangle</returns>
        public virtual Rectangle ClientToParent(Rectangle r, Window parent)
        {
            Window p = this;

            while (p != parent && p != null)
            {
                r.X += p.Bounds.X;
                r.Y += p.Bounds.Y;
                p = p.Parent;
            }

            if (parent != p)
                throw new System.ArgumentException("parent");

            return r;
        }

        public virtual Rectangle ScreenToClient(Rectangle r)
        {
            Window p = this;

            while (p != null)
            {
                r.X -= p.Bounds.X;
                r.Y -= p.Bounds.Y;
                p = p.Parent;
            }

            return r;
        }

        /// <summary>A windows message. Passed to the visible children until one of them handles the message.</summary>
        public virtual bool WndProc(ref System.Windows.Forms.Message m)
        {
            bool handled = false;

            lock (_childWindowsArray)
            {
                for (int i = 0; i < _childWindowsArray.Count && !handled; i++)
                {
                    Window w = ((Window)_childWindowsArray[i]);
                    if (w != null && w.Visible)
                    {
                        handled = w.WndProc(ref m);
                    }
                }
            }

            return handled;
        }

        /// <summary>Test whether a point lies inside of our bounds.</summary>
        public virtual bool Contains(Point pt)
        {
            if (Bounds.Contains(pt))
                return true;
            return false;
        }

        /// <summary>Make a child appear on top of everything else. Currently no functionality is provided for making a child underneath its parent.</summary>
        public void BringToFront()
        {
            if (_parent != null)
            {
                _parent.BringToFront(this);
            }
        }

        public void BringToFront(Window child)
        {
            this.Remove(child);
            this.Add(child);
        }

        public void SendToBack()
        {
            if (_parent != null)
                _parent.SendToBack(this);
        }

        public void SendToBack(Window child)
        {
            lock (_childWindowsArray)
            {
                int numChildren = _childWindowsArray.Count;

                for (int windowNum = 0; windowNum < numChildren; windowNum++)
                {
                    if (_childWindowsArray[0] == child)
                    {
                        break;
                    }
                    else 
                    {
                        Window lowestWindow = (Window)_childWindowsArray[0];
                        this.Remove(lowestWindow);
                        this.Add(lowestWindow);
                    }
                }
            }
        }

        /// <summary>Pass a message down to the children, topmost first, until one
        /// of them handles it.</summary>
        public virtual void OnSSMsg(SSMsgEvent msg)
        {
            lock (_childWindowsArray)
            {
                // Walk the child array in reverse, that way we get the windows on 
                // top first!
                for (int i = _childWindowsArray.Count - 1; i >= 0; i--)
                {
                    Window w = (Window)_childWindowsArray[i];
                    if (w != null)
                    {
                        w.OnSSMsg(msg);

                        // Bail if handled!!
                        if (msg.Handled)
                            break;
                    }
                }
            }
        }

        /// <summary>The child window's fit (e.g., stretch, centered, etc.) are applied
        /// whenever the parent's size is changed.</summary>
        public virtual void AdjustBounds()
        {
            if (_parent == null)
                return;

            Rectangle p;
            int width;
            int height;
            GetBaseDimensions(out width, out height);

            p = TopLevelControl.Bounds;

            Bounds = _positionAdjustor.AdjustRectangle(
                Bounds,
                p.Width,
                p.Height,
                width,
                height);
        }

        /// <summary>Adjust the size of the child; useful prior to a window becoming visible.</summary>
        public void AdjustBounds(ref Rectangle r)
        {
           if (_parent == null)
                return;

            Rectangle p;
            int width;
            int height;
            GetBaseDimensions(out width, out height);

            p = TopLevelControl.Bounds;

           r = _positionAdjustor.AdjustRectangle(r, p.Width, p.Height, width, height);
        }

        /// <summary>Adjust the size of the child; useful prior to a window becoming visible.</summary>
        public Rectangle AdjustBounds(int x, int y, int width, int height)
        {
            Rectangle r = new Rectangle(x, y, width, height);
            if (_parent == null)
                return r;

            Rectangle p;
            int baseWidth;
            int baseHeight;
            GetBaseDimensions(out baseWidth, out baseHeight);

            p = TopLevelControl.Bounds;
            return _positionAdjustor.AdjustRectangle(
                r,
                p.Width,
                p.Height,
                baseWidth,
                baseHeight);
        }

        /// <summary>Get the base dimensions for child control anchoring.</summary>
        public virtual void GetBaseDimensions(out int baseWidth, out  int baseHeight)
        {
            if (_parent == null)
            {
                baseWidth = _DEFAULT_BASE_WIDTH;
                baseHeight = _DEFAULT_BASE_HEIGHT;
            }
            else
                _parent.GetBaseDimensions(out baseWidth, out baseHeight);
        }

        /// <summary>Sets the timeout which will fire once the given time has passed.</summary>
        public virtual void SetTimeout(int timeoutMs, bool ignoreInput)
        {
            lock(this)
            {
                _timeoutMs = timeoutMs;
                _timeoutIgnoreInput = ignoreInput;
                ResetTimeout();
            }
        }

        /// <summary>Resets the timeout. Must have a positive value.</summary>
        public virtual void ResetTimeout()
        {
            lock(this)
            {
                if (_timeoutMs <= 0)
                    return;
                _timeoutTime = DateTime.Now.AddMilliseconds(_timeoutMs);
            }
        }

        /// <summary>Preload a texture into our texture cache, so it can be loaded
        /// without an i/o operation.</summary>
        public virtual void AddTexture(String filename)
        {
            SingletonTextureCache.Instance.Precache(filename);
        }

        /// <summary>Draws a texture made from file sFilename</summary>
        public void DrawFile(String filename, Rectangle target)
        {
            SSTexture tex;
            CacheStatus s = SingletonSkinLayer.Instance.Get(filename, this.BaseUri, out tex);
            if (tex == null || tex.NotFound)
            {
                if (s == CacheStatus.Loading)
                {
                    this.RaiseDirtyEvent();
                }
                return;
            }

            DrawTexture(tex, target, System.Drawing.Color.FromArgb(this.WindowAlpha, System.Drawing.Color.White), true, _stretchBackground,
                        tex.Angle, tex.MirrorV, tex.MirrorH);
        }

        /// <summary>Draws a texture made from file sFilename</summary>
        public void DrawFile(
            String filename,
            Rectangle target,
            ImageAngle angle,
            bool mirrorV,
            bool mirrorH)
        {
            SSTexture tex;
            CacheStatus s = SingletonSkinLayer.Instance.Get(filename, this.BaseUri, out tex);
            if (tex == null || tex.NotFound)
            {
                if (s == CacheStatus.Loading)
                {
                    this.RaiseDirtyEvent();
                }
                return;
            }

            DrawTexture(tex, target, System.Drawing.Color.FromArgb(this.WindowAlpha, System.Drawing.Color.White), true, _stretchBackground,
                        angle, mirrorV, mirrorH);
        }

        public void DrawTexture(SSTexture tex, Rectangle target)
        {
            if (tex == null)
                return;

            DrawTexture(tex, target, Color.FromArgb(WindowAlpha, Color.White), 
                true, _stretchBackground, tex.Angle, tex.MirrorV, tex.MirrorH);
        }

        /// <summary>This method is used internally by this class to draw things
        /// correctly.  You shouldn't have to use this, but it's public in case 
        /// you need to do special "not drawn via the background" things.</summary>
        public void DrawTexture(SSTexture tex, Rectangle targetIn, Color color, bool clip, bool stretch,
            ImageAngle angle, bool mirrorV, bool mirrorH)
        {
            if (tex == null)
                return;
            if (tex.Tex == null)
                return;
            if (tex.NotFound)
                return;

            if (tex.Width <= 0)
            {
                if (!tex.NotFound)
                {
                    Logging.WriteLog("Texture " + tex.Filename + " had a zero width");
                }
                return;
            }
            if (tex.Height <= 0)
            {
                if (!tex.NotFound)
                {
                    Logging.WriteLog("Texture " + tex.Filename + " had a zero height");
                }
                return;
            }
            if (tex.OriginalAspectRatio <= 0)
            {
                Logging.WriteLog("Texture " + tex.Filename + " had a zero aspect ratio");
                return;
            }

            int sourceTextureWidth = tex.Width;
            int sourceTextureHeight = tex.Height;

            Rectangle target = targetIn;

            // Clip to what the dest we're included in
            if (clip)
                target = this.ClipWindowToParent(target);

            float xScale, yScale;
            xScale = (float)target.Width / (float)sourceTextureWidth;
            yScale = (float)target.Height / (float)sourceTextureHeight;

            // Set the transform to non-scaling;
            Painter.Transform = Microsoft.DirectX.Matrix.Identity;

            // Apply mirroring, if necessary

            Rectangle source = new Rectangle(0, 0, sourceTextureWidth, sourceTextureHeight);
            if (mirrorV)
            {
                Microsoft.DirectX.Matrix mirrorMatrix = new Microsoft.DirectX.Matrix();
                mirrorMatrix.M11 = -1.0f;
                mirrorMatrix.M12 = 0.0f;
                mirrorMatrix.M13 = 0.0f;
                mirrorMatrix.M14 = 0.0f;
                mirrorMatrix.M21 = 0.0f;
                mirrorMatrix.M22 = 1.0f;
                mirrorMatrix.M23 = 0.0f;
                mirrorMatrix.M24 = 0.0f;
                mirrorMatrix.M31 = 0.0f;
                mirrorMatrix.M32 = 0.0f;
                mirrorMatrix.M33 = 1.0f;
                mirrorMatrix.M34 = 0.0f;
                mirrorMatrix.M41 = (float)sourceTextureWidth;
                mirrorMatrix.M42 = 0.0f;
                mirrorMatrix.M43 = 0.0f;
                mirrorMatrix.M44 = 1.0f;
                Painter.Transform = Painter.Transform * mirrorMatrix;
            }
            if (mirrorH)
            {
                Microsoft.DirectX.Matrix mirrorMatrix = new Microsoft.DirectX.Matrix();
                mirrorMatrix.M11 = 1.0f;
                mirrorMatrix.M12 = 0.0f;
                mirrorMatrix.M13 = 0.0f;
                mirrorMatrix.M14 = 0.0f;
                mirrorMatrix.M21 = 0.0f;
                mirrorMatrix.M22 = -1.0f;
                mirrorMatrix.M23 = 0.0f;
                mirrorMatrix.M24 = 0.0f;
                mirrorMatrix.M31 = 0.0f;
                mirrorMatrix.M32 = 0.0f;
                mirrorMatrix.M33 = 1.0f;
                mirrorMatrix.M34 = 0.0f;
                mirrorMatrix.M41 = 0.0f;
                mirrorMatrix.M42 = (float)sourceTextureHeight;
                mirrorMatrix.M43 = 0.0f;
                mirrorMatrix.M44 = 1.0f;
                Painter.Transform = Painter.Transform * mirrorMatrix;
            }

            // Apply rotation, if necessary
            if (angle == ImageAngle.RotateCW90)
            {
                Microsoft.DirectX.Matrix rotateMatrix = new Microsoft.DirectX.Matrix();
                rotateMatrix.M11 = 0.0f;
                rotateMatrix.M12 = 1.0f;
                rotateMatrix.M13 = 0.0f;
                rotateMatrix.M14 = 0.0f;
                rotateMatrix.M21 = -1.0f;
                rotateMatrix.M22 = 0.0f;
                rotateMatrix.M23 = 0.0f;
                rotateMatrix.M24 = 0.0f;
                rotateMatrix.M31 = 0.0f; 
                rotateMatrix.M32 = 0.0f;
                rotateMatrix.M33 = 1.0f;
                rotateMatrix.M34 = 0.0f;
                rotateMatrix.M41 = sourceTextureHeight;
                rotateMatrix.M42 = 0.0f;
                rotateMatrix.M43 = 0.0f;
                rotateMatrix.M44 = 1.0f;
                Painter.Transform = Painter.Transform * rotateMatrix;

                xScale = (float)target.Width / (float)sourceTextureHeight;
                yScale = (float)target.Height / (float)sourceTextureWidth;
            }
            else if (angle == ImageAngle.RotateCCW90)
            {
                Microsoft.DirectX.Matrix rotateMatrix = new Microsoft.DirectX.Matrix();
                rotateMatrix.M11 = 0.0f;
                rotateMatrix.M12 = -1.0f;
                rotateMatrix.M13 = 0.0f;
                rotateMatrix.M14 = 0.0f;
                rotateMatrix.M21 = 1.0f;
                rotateMatrix.M22 = 0.0f;
                rotateMatrix.M23 = 0.0f;
                rotateMatrix.M24 = 0.0f;
                rotateMatrix.M31 = 0.0f;
                rotateMatrix.M32 = 0.0f;
                rotateMatrix.M33 = 1.0f;
                rotateMatrix.M34 = 0.0f;
                rotateMatrix.M41 = 0.0f;
                rotateMatrix.M42 = sourceTextureWidth;
                rotateMatrix.M43 = 0.0f;
                rotateMatrix.M44 = 1.0f;
                Painter.Transform = Painter.Transform * rotateMatrix;

                xScale = (float)target.Width / (float)sourceTextureHeight;
                yScale = (float)target.Height / (float)sourceTextureWidth;
            }
            else if (angle == ImageAngle.Rotate180)
            {
                Microsoft.DirectX.Matrix rotateMatrix = new Microsoft.DirectX.Matrix();
                rotateMatrix.M11 = -1.0f;
                rotateMatrix.M12 = 0.0f;
                rotateMatrix.M13 = 0.0f;
                rotateMatrix.M14 = 0.0f;
                rotateMatrix.M21 = 0.0f;
                rotateMatrix.M22 = -1.0f;
                rotateMatrix.M23 = 0.0f;
                rotateMatrix.M24 = 0.0f;
                rotateMatrix.M31 = 0.0f;
                rotateMatrix.M32 = 0.0f;
                rotateMatrix.M33 = 1.0f;
                rotateMatrix.M34 = 0.0f;
                rotateMatrix.M41 = sourceTextureWidth;
                rotateMatrix.M42 = sourceTextureHeight;
                rotateMatrix.M43 = 0.0f;
                rotateMatrix.M44 = 1.0f;
                Painter.Transform = Painter.Transform * rotateMatrix;
            }

            if (!stretch)
                ScaleTexture(ref xScale, ref yScale, ref source, ref target, tex, angle);

            // Scale around the point of interest
            Painter.Transform = Microsoft.DirectX.Matrix.Multiply(Painter.Transform,
                                 Microsoft.DirectX.Matrix.Scaling(xScale, yScale, 1.0f));

            // Move the sprite to the correct location
            Point p;
            p = this.PointToScreen(target.Location);

            int subjectNewWidth = (int)Math.Abs(xScale * source.Width);
            int subjectNewHeight = (int)Math.Abs(yScale * source.Height);
            if (angle == ImageAngle.RotateCW90 || angle == ImageAngle.RotateCCW90)
            {
                subjectNewWidth = (int)Math.Abs(xScale * source.Height);
                subjectNewHeight = (int)Math.Abs(yScale * source.Width);
            }
            if (subjectNewWidth < target.Width)
                p.X += (target.Width - subjectNewWidth) / 2;
            if (subjectNewHeight < target.Height)
                p.Y += (target.Height - subjectNewHeight) / 2;

            Painter.Transform = Microsoft.DirectX.Matrix.Multiply(Painter.Transform,
                                 Microsoft.DirectX.Matrix.Translation(p.X, p.Y, 1.0f));

            Vector3 vCenter = new Vector3(0.0f, 
                                          0.0f, 
                                          0.0f);
            Vector3 vPosition = new Vector3( 0.0f, 0.0f, 0.0f);

            Painter.Draw(tex.Tex, source, vCenter, vPosition, color);
        }

        /// <summary>Draws a texture to a specific scale</summary>
        /// <param name="clipped">Whether to clip the texture to the parent</param>
        public void DrawFileToScale(String sFilename, Rectangle target, bool clipped)
        {
            SSTexture tex;
            SingletonSkinLayer.Instance.Get(sFilename, this.BaseUri, out tex);
            if (tex != null)
                DrawTextureToScale(tex, target, Color.FromArgb(WindowAlpha, 255, 255, 255), 
                                   clipped);
        }

        /// <summary>Draws a texture to a specific scale</summary>
        /// <param name="clipped">Whether to clip the texture to the parent</param>
        public void DrawTextureToScale(SSTexture tex, Rectangle target, Color color, bool clipped)
        {
            if (tex == null)
                return;

            DrawTexture(tex, target, color, clipped, false,
                tex.Angle, tex.MirrorV, tex.MirrorH);
        }

        /// <summary>Used when the destination has to be flexible.  Modifies the scales
        /// to correct for aspect ratio</summary>
        public void ScaleTexture(ref float xScale, ref float yScale, ref Rectangle source, ref Rectangle target, SSTexture tex, ImageAngle angle)
        {
            int sourceWidth = source.Width;
            int sourceHeight = source.Height;

            int targetWidth = target.Width;
            int targetHeight = target.Height;

            double sourceAspect = tex.OriginalAspectRatio;
            double newAspect = (double)targetWidth / (double)targetHeight;
       
            if (angle == ImageAngle.RotateCW90 || angle == ImageAngle.RotateCCW90)
            {
                // Need to take the inverse.
                sourceAspect = 1 / sourceAspect;

                sourceWidth = tex.Height;
                sourceHeight = tex.Width;
            }

            if (sourceAspect > newAspect)
            {
                xScale = (float)((double)targetWidth / (double)(sourceWidth));
                int scaledImageHeight = (int)((double)targetWidth / sourceAspect);

                if (scaledImageHeight > targetHeight)
                {
                    Trace.WriteLine("Scaled image height " + scaledImageHeight + 
                        " is greater than the target height " + targetHeight);
                    return;
                }
                else
                    yScale = (float)((double)scaledImageHeight / (double)sourceHeight);
            }
            else
            {
                yScale = (float)((double)targetHeight / (double)(sourceHeight));
                int scaledImageWidth = (int)((double)targetHeight * sourceAspect);

                if (scaledImageWidth > targetWidth)
                {
                    Trace.WriteLine("Scaled image width " + scaledImageWidth + 
                        " is greater than the target width " + targetWidth);
                    return;
                }
                else
                    xScale = (float)((double)scaledImageWidth / (double)(sourceWidth));
            }
        }

        /// <summary>On mouse down. Passed on to the capture window, the modal window or the child under the cursor.</summary>
        /// <param name="sender">Whoever sent it.</param>
        /// <param name="e">Mouse event.</param>
        public virtual void OnMouseDown(Object sender, MouseEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            if (_parent == null)
            {
                Window window = GetModalWindow();
                if (window != null)
                    window.TrackMouseCursor(sender, e);
                else
                    TrackMouseCursor(sender, e);
            }

            Window onWindow = null;
            if (_captureWindow != null)
                onWindow = _captureWindow;
            else
            {
                if (_parent == null)
                    onWindow = GetModalWindow();

                if (onWindow == null)
                {
                    Point p = PointToClient(new Point(e.X, e.Y));
                    onWindow = GetChildAtPoint(p);
                }
            }

            if (onWindow != null)
            {
                onWindow.OnMouseDown(sender, e);
            }
            RaiseMouseDownEvent(e);
        }

        /// <summary>On mouse up. Passed on to the capture window, the modal window or the child under the cursor.</summary>
        /// <param name="sender">Whoever sent it.</param>
        /// <param name="e">Mouse event.</param>
        public virtual void OnMouseUp(Object sender, MouseEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            if (_parent == null)
            {
                Window win = GetModalWindow();
                if (win != null)
                    win.TrackMouseCursor(sender, e);
                else
                    TrackMouseCursor(sender, e);
            }

            Window onWindow = null;
            if (_captureWindow != null)
                onWindow = _captureWindow;
            else
            {
                if (_parent == null)
                    onWindow = GetModalWindow();

                if (onWindow == null)
                {
                    Point p = PointToClient(new Point(e.X, e.Y));
                    onWindow = GetChildAtPoint(p);
                }
            }

            if (onWindow != null)
            {
                onWindow.OnMouseUp(sender, e);
            }
            RaiseMouseUpEvent(e);
        }

        /// <summary>On mouse move. Passed on to the capture window, the modal window or the child under the cursor.</summary>
        /// <param name="sender">Whoever sent it.</param>
        /// <param name="e">Mouse event.</param>
        public virtual void OnMouseMove(Object sender, MouseEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            if (_parent == null)
            {
                Window win = GetModalWindow();
                if (win != null)
                    win.TrackMouseCursor(sender, e);
                else
                    TrackMouseCursor(sender, e);
            }

            Window onWindow = null;
            if (_captureWindow != null)
                onWindow = _captureWindow;
            else
            {
                if (_parent == null)
                    onWindow = GetModalWindow();

                if (onWindow == null)
                {
                    Point p = PointToClient(new Point(e.X, e.Y));
                    onWindow = GetChildAtPoint(p);
                }
            }

            if (onWindow != null)
            {
                onWindow.OnMouseMove(sender, e);
            }
            RaiseMouseMoveEvent(e);
        }
        
        /// <summary>Called when the mouse enters the window.</summary>
        /// <param name="sender">Whoever sent it.</param>
        /// <param name="e">Mouse event.</param>
        public virtual void OnMouseOver(Object sender, MouseEventArgs e)
        {
            RaiseMouseEnterEvent();
        }

        /// <summary>Called when the mouse leaves the window.</summary>
        /// <param name="sender">Whoever sent it.</param>
        /// <param name="e">Mouse event.</param>
        public virtual void OnMouseOut(Object sender, MouseEventArgs e)
        {
            RaiseMouseLeaveEvent();
        }

        /// <summary>Sent when the mouse wheel is rotated</summary>
        /// <param name="sender">Whoever sent it.</param>
        /// <param name="e">Mouse event.</param>
        public virtual void OnMouseWheel(Object sender, MouseEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            Window onWindow = null;
            if (_parent == null)
                onWindow = GetModalWindow();

            if (onWindow == null)
                onWindow = _focusWindow;

            if (onWindow == null)
                return;

            onWindow.OnMouseWheel(sender, e);
        }

        /// <summary>On key down. Passed on to the modal window or the focused child.</summary>
        public virtual void OnKeyDown(Object sender, KeyEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            Window onWindow = null;
            bool handle = true;
            if (_parent == null)
                onWindow = GetModalWindow();

            if (onWindow == null)
            {
                onWindow = _focusWindow;
                handle = false;
            }

            if (onWindow == null)
                return;
            onWindow.OnKeyDown(sender, e);

            // Special case - smart key event args
            if (e is SmartKeyEventArgs)
            {
                if (handle)
                {
                    SmartKeyEventArgs skea = (SmartKeyEventArgs) e;
                    skea.ContinueProcessing = skea.ContinueProcessing && !e.Handled;
                }
            }

            if (handle)
                e.Handled = true;
        }

        /// <summary>On key up. Passed on to the modal window or the focused child.</summary>
        public virtual void OnKeyUp(Object sender, KeyEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            Window onWindow = null;
            bool handle = true;
            if (_parent == null)
                onWindow = GetModalWindow();

            if (onWindow == null)
            {
                onWindow = _focusWindow;
                handle = false;
            }

            if (onWindow == null)
                return;
            onWindow.OnKeyUp(sender, e);

            // Special case - smart key event args
            if (e is SmartKeyEventArgs)
            {
                if (handle)
                {
                    SmartKeyEventArgs skea = (SmartKeyEventArgs) e;
                    skea.ContinueProcessing = skea.ContinueProcessing && !e.Handled;
                }
            }

            if (handle)
                e.Handled = true;
        }

        /// <summary>On key press. Passed on to the modal window or the focused child.</summary>
        public virtual void OnKeyPress(Object sender, KeyPressEventArgs e)
        {
            // Handle timeout
            if (this._timeoutMs >= 0 && !this._timeoutIgnoreInput)
                this.ResetTimeout();

            Window onWindow = null;
            bool handle = true;
            if (_parent == null)
                onWindow = GetModalWindow();

            if (onWindow == null)
            {
                onWindow = _focusWindow;
                handle = false;
            }

            if (onWindow == null)
                return;
            onWindow.OnKeyPress(sender, e);

            if (handle)
                e.Handled = true;
        }

        /// <summary>Initialize device objects -- this will be called when the device is loaded.</summary>
        public virtual void InitializeDeviceObjects(Device device)
        {
            try
            {
                lock (_childWindowsArray)
                {
                    // Cancel resource, if any
                    if (_sprite != null)
                    {
                        _sprite.Dispose();
                        _sprite = null;
                    }
                    if (_parent == null)
                    {
                        _sprite = new Sprite(device);
                    }

                    // Propagate to children
                    foreach (Window window in _childWindowsArray)
                    {
                        window.InitializeDeviceObjects(device);
                    }

                    _device = device;
                }
            }
            catch (Exception e)
            {
                Logging.WriteLog("Window.InitializeDeviceObjects failed (" + e + ")");
                throw e;
            }
        }

        /// <summary>Invalidate device objects -- this will be called when the device is unloaded.</summary>
        public virtual void InvalidateDeviceObjects(Object sender, EventArgs e)
        {
            // Propagate to children
            lock (_childWindowsArray)
            {
                foreach (Window window in _childWindowsArray)
                {
                    window.InvalidateDeviceObjects(sender, e);
                }
            }
        }

        /// <summary>Restore device objects -- this will be called when the device is restored.</summary>
        public virtual void RestoreDeviceObjects(Object sender, EventArgs e)
        {
            // Propagate to children
            lock (_childWindowsArray)
            {
                foreach (Window window in _childWindowsArray)
                {
                    window.RestoreDeviceObjects(sender, e);
                }
            }
        }

        /// <summary>Delete device objects -- this will be called when the device is deleted.</summary>
        public virtual void DeleteDeviceObjects(Object sender, EventArgs e)
        {
            // Propagate to children
            lock (_childWindowsArray)
            {
                foreach (Window window in _childWindowsArray)
                {
                    window.DeleteDeviceObjects(sender, e);
                }
                // Cancel resource
                if (_sprite != null)
                {
                    _sprite.Dispose();
                    _sprite = null;
                }

                // Reset our device
                _device = null;
            }
        }

        /// <summary>Dispose everything.</summary>
        public void Dispose()
        {
            // Ensure that we only do this once!
            lock (this)
            {
                if (_disposed)
                    return;
                _disposed = true;
            }

            // First, let the derived class dispose of its own resources
            try
            {
                DisposeCore();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Window.Dispose() had an exception calling DisposeCore(): " + e.ToString());
            }

            // Next, have our children dispose of themselves, if they haven't 
            // been disposed already
            lock (_childWindowsArray)
            {
                try
                {
                    for (int i = 0; i < _childWindowsArray.Count; i++)
                    {
                        try
                        {
                            Window w = _childWindowsArray[i] as Window;
                            w.Dispose();
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("Window.Dispose() had an exception trying to dispose a child window: " + e.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Window.Dispose() had an exception trying to enumerate child windows: " + e.ToString());
                }
            }
        }

        /// <summary>Disposes the resources of a derived class.</summary>
        protected virtual void DisposeCore()
        {
        }
        #endregion "Public Bottleneck Methods"

        #region "Events"
        /// <summary>Event fired when a key is down in our window.</summary>
        public event KeyEventHandler KeyDown;

        /// <summary>Event fired when a key is up in our window.</summary>
        public event KeyEventHandler KeyUp;

        /// <summary>Event fired when a mouse is down in our window.</summary>
        public event MouseEventHandler MouseDown;

        /// <summary>Event fired when the mouse enters our window. This includes moving from one child to another.</summary>
        public event EventHandler MouseEnter;

        /// <summary>Event fired when the mouse leavers our window. This includes moving from one child to another.</summary>
        public event EventHandler MouseLeave;

        /// <summary>Event fired when the mouse moves inside our window.</summary>
        public event MouseEventHandler MouseMove;

        /// <summary>Event fired when the mouse is up in our window.</summary>
        public event MouseEventHandler MouseUp;

        /// <summary>Event fired when the mouse wheel is clicked.</summary>
        public event MouseEventHandler MouseWheel;

        /// <summary>Event fired when the Enabled property changes.</summary>
        public event EventHandler EnabledChanged;

        /// <summary>Event fired when a window captures the mouse.</summary>
        public event EventHandler SetCapture;

        /// <summary>Event fired when the mouse capture is released.</summary>
        public event EventHandler ReleaseCapture;

        /// <summary>Event fired when the window needs to be redrawn.</summary>
        public event EventHandler Dirty;

        /// <summary>Event fired when the video became active or non-active</summary>
        public event EventHandler VideoActive;

        /// <summary>Event fired when the mouse became active</summary>
        public event EventHandler ActivateMouse;

        /// <summary>Event fired when the mouse became inactive</summary>
        public event EventHandler DeactivateMouse;

        /// <summary>Event to fire when the user wants to toggle from full to windowed mode and back</summary>
        public event EventHandler ToggleFullScreen;

        /// <summary>Event fired when the timeout has passed</summary>
        public event EventHandler Timeout;
        #endregion

        #region "Event wrappers"
        protected void RaiseSetCaptureEvent(EventArgs e)
        {
            if (SetCapture != null)
                Delegates.ProcessInvocationList(SetCapture.GetInvocationList(),
                    this, e);
        }

        protected void RaiseReleaseCaptureEvent(EventArgs e)
        {
            if (ReleaseCapture != null)
                Delegates.ProcessInvocationList(ReleaseCapture.GetInvocationList(),
                    this, e);
        }

        protected virtual void RaiseDirtyEvent()
        {
            if (_parent != null)
                _parent.RaiseDirtyEvent();
            else
            {
                if (Dirty != null)
                    Delegates.ProcessInvocationList(Dirty.GetInvocationList(),
                        this, EventArgs.Empty);
            }
        }

        protected void RaiseVideoActiveEvent()
        {
            if (_parent != null)
                _parent.RaiseVideoActiveEvent();
            else
            {
                if (VideoActive == null)
                    return;

                Delegates.ProcessInvocationList(VideoActive.GetInvocationList(),
                    this, EventArgs.Empty);
            }
        }
        
        protected virtual void RaiseActivateMouseEvent()
        {
            if (_parent == null)
            {
                if (ActivateMouse == null)
                    return;

                Delegates.ProcessInvocationList(ActivateMouse.GetInvocationList(),
                    this, EventArgs.Empty);
            }
            else
                _parent.RaiseActivateMouseEvent();
        }

        protected virtual void RaiseDeactivateMouseEvent()
        {
            if (_parent == null)
            {
                if (DeactivateMouse == null)
                    return;

                Delegates.ProcessInvocationList(DeactivateMouse.GetInvocationList(),
                    this, EventArgs.Empty);
            }
            else
                _parent.RaiseDeactivateMouseEvent();
        }
      
        protected virtual void RaiseKeyDownEvent(KeyEventArgs e)
        {
            if (KeyDown == null)
                return;

            Delegates.ProcessInvocationList(KeyDown.GetInvocationList(),
                this, e);
        }

        protected virtual void RaiseKeyUpEvent(KeyEventArgs e)
        {
            if (KeyUp == null)
                return;

            Delegates.ProcessInvocationList(KeyUp.GetInvocationList(),
                this, e);
        }

        protected virtual void RaiseToggleFullScreenEvent()
        {
            if (_parent == null)
            {
                if (ToggleFullScreen == null)
                    return;

                Delegates.ProcessInvocationList(ToggleFullScreen.GetInvocationList(),
                    this, EventArgs.Empty);
            }
            else
                _parent.RaiseToggleFullScreenEvent();
        }

        protected virtual void RaiseMouseDownEvent(MouseEventArgs e)
        {
            if (MouseDown == null)
                return;

            Delegates.ProcessInvocationList(MouseDown.GetInvocationList(),
                this, e);
        }

        protected virtual void RaiseMouseUpEvent(MouseEventArgs e)
        {
            if (MouseUp == null)
                return;

            Delegates.ProcessInvocationList(MouseUp.GetInvocationList(),
                this, e);
        }

        protected virtual void RaiseMouseWheelEvent(MouseEventArgs e)
        {
            if (MouseWheel == null)
                return;

            Delegates.ProcessInvocationList(MouseWheel.GetInvocationList(),
                this, e);
        }

        protected virtual void RaiseMouseEnterEvent()
        {
            if (MouseEnter == null)
                return;

            Delegates.ProcessInvocationList(MouseEnter.GetInvocationList(),
                this, EventArgs.Empty);
        }
       
        protected virtual void RaiseMouseLeaveEvent()
        {
            if (MouseLeave == null)
                return;

            Delegates.ProcessInvocationList(MouseLeave.GetInvocationList(),
                this, EventArgs.Empty);
        }

        protected virtual void RaiseMouseMoveEvent(MouseEventArgs e)
        {
            if (MouseMove == null)
                return;

            Delegates.ProcessInvocationList(MouseMove.GetInvocationList(),
                this, e);
        }

        protected virtual void RaiseTimeoutEvent()
        {
            if (this.Timeout == null)
                return;

            Delegates.ProcessInvocationList(Timeout.GetInvocationList(),
                this, EventArgs.Empty);
        }

        #endregion "Event  wrappers"

        #region "Event processing"
        /// <summary>
        /// Helper method that expresses the control of our defaults to the
        /// Skin Layer.  From Control, place this in the programmer-called 
        /// constructor to pick up defaults from the Skin Layer and create this
        /// as a control that properly responds to the Skin Layer's controls.
        /// From a purely virtual control, called ApplyDefaults() without any
        /// parameters at the end of your constructor.
        /// </summary>
        protected void ApplyDefaults()
        {
            ApplyDefaults(this, this.GetType());
        }

        /// <summary>
        /// Helper class to express a given type's defaults from the Skin Layer
        /// to a given object.
        /// </summary>
        protected void ApplyDefaults(object o, System.Type t)
        {
            object defaults = SingletonSkinLayer.Instance.DefaultsFor(t);
            if (defaults == null)
                return;

            SkinLayer.SetDefaultProperties(o, defaults);
        }

        #region "FocusChild, Focus"

        protected virtual bool FocusChild(Window w)
        {
            if (w == null)
                return true;

            if (_focusWindow == w)
            {
                _focusWindow.OnFocus();
                return true;
            }

            if (_focusWindow != null)
            {
                _focusWindow.OnLostFocus();
            }

            _focusWindow = w;
            _focusWindow.OnFocus();

            return true;
        }

        /// <summary>Called when the window loses focus. Subclasses should
        /// override this method to change any focus effects.</summary>
        protected virtual void OnLostFocus()
        {
        }

        /// <summary>Called when the window gets focus. Subclasses should
        /// override this method to change any focus effects.</summary>
        protected virtual void OnFocus()
        {
        }

        #endregion "FocusChild, Focus"

        #region "GetChildAtPoint, GetModalWindow"

        protected virtual Window GetChildAtPoint(Point pt)
        {
            lock (_childWindowsArray)
            {
                for (int i = _childWindowsArray.Count - 1; i >= 0; i--)
                {
                    Window window = (Window)_childWindowsArray[i];
                    if (window != null && window.Visible)
                    {
                        bool containsPt = window.Contains(pt);
                        if (containsPt)
                        {
                            return window;
                        }
                    }
                }
                return null;
            }
        }

        protected virtual Window GetModalWindow()
        {
            lock (_childWindowsArray)
            {
                for (int i = _childWindowsArray.Count - 1; i >= 0; i--)
                {
                    Window window = _childWindowsArray[i] as Window;
                    Window modalWindow = window.GetModalWindow();
                    if (modalWindow != null)
                    {
                        return modalWindow;
                    }
                }
                // If we're modal and visible, we block entirely.
                if (Modal && IsWindowShown())
                {
                    return this;
                }
                return null;
            }
        }
        #endregion "GetChildAtPoint, GetModalWindow"

        #region "Sizing And Positioning"

        /// <summary>Adjust the bounds of all child windows.</summary>
        protected void AdjustChildBounds()
        {
            lock (_childWindowsArray)
            {
                ArrayList windowsNeedingFlush = new ArrayList();

                // Make any needed window flush
                foreach (Window window in _childWindowsArray)
                {
                    window.AdjustBounds();

                    if (window.NeedsToBeMadeFlush)
                        windowsNeedingFlush.Add(window);
                }

                // Make any necessary windows flush
                if (windowsNeedingFlush.Count == 0)
                    return;

                foreach (Window window in windowsNeedingFlush)
                {
                    MakeWindowFlush(window);
                }
            }
        }

        #endregion "Sizing And Positioning"

        #region "Mouse tracking"

        protected void TrackMouseCursor(Object sender, MouseEventArgs e)
        {
            lock (_childWindowsArray)
            {
                ArrayList lastWindowsOver = new ArrayList(_mouseOverWindows);
                _mouseOverWindows.Clear();

                Point intPt = PointToClient(new Point(e.X, e.Y));
                for (int i = 0; i < _childWindowsArray.Count; i++)
                {
                    // If we don't already contain the point, then we need to send
                    // a mouse in, and we need to include it on the list of things we
                    // contain the mouse pointer within.
                    Window curWindow = (Window)_childWindowsArray[i];
                    if (curWindow.Contains(intPt))
                    {
                        if (!lastWindowsOver.Contains(curWindow))
                        {
                            curWindow.OnMouseOver(sender, e);
                        }
                        _mouseOverWindows.Add(curWindow);
                    }
                    // Otherwise, we're out of that control
                    else if (lastWindowsOver.Contains(curWindow))
                    {
                        curWindow.OnMouseOut(sender, e);
                    }
                    curWindow.TrackMouseCursor(sender, e);
                }
            }
        }

        #endregion "Mouse tracking"

        protected virtual void OnVisibleChanged(EventArgs e)
        {
        }

        protected virtual void OnParentVisibleChanged(EventArgs e)
        {
        }

        /// <summary>Syncs up this control's input / options state</summary>
        protected virtual void SyncInputAndOptions()
        {
            try
            {
                if (this.Visible && this.ParentVisible)
                {
                    if (this._optionGroup != null)
                        RalnoVia.Commands.StandardCommands.Application.ShowOptionGroupCommand.Fire(new CommandExecuteArgs(_optionGroup));

                    if (this._inputContext != null) 
                        SingletonInputManager.Instance.PushContext(_inputContext);
                }
                else
                {
                    if (this._optionGroup != null)
                        RalnoVia.Commands.StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs(_optionGroup));

                    if (this._inputContext != null &&
                        SingletonInputManager.Instance.CurrentContext == _inputContext)
                        SingletonInputManager.Instance.PopContext();
                }
            }
            catch
            {
                // Failures while syncing are ignored
            }
        }
        #endregion "Event processing"

        #region "Helpers"

        protected void ProcessInvocationList(Delegate[] delegateList, Object obj, PlayerControlArgs arg)
        {
            foreach (PlayerControlEventHandler del in delegateList)
            {
                try
                {
                    del(obj, arg);
                }
                catch (Exception ex)
                {
                    AppException.PrintException(ex);
                }
            }
        }

        /// <summary>Clips a window a parent</summary>
        /// <param name="input">Input window size</param>
        /// <returns>The window size to be clipped</returns>
        Rectangle ClipWindowToParent(Rectangle input)
        {
            if (this._parent == null)
                return input;

            Rectangle x = new Rectangle(Bounds.X + input.X,
                                        Bounds.Y + input.Y,
                                        input.Width,
                                        input.Height);

            Rectangle c =
                ClipRectByRect(x, this.ClippedBounds);

            Rectangle ret =
                new Rectangle(c.X - Bounds.X,
                              c.Y - Bounds.Y,
                              c.Width,
                              c.Height);
            return ret;
        }

        /// <summary>Clips a rectangle by another rectangle.</summary>
        /// <param name="toBeClipped">Rectangle to be Clipped, mustn't have empty
        /// width or height if you want it to be clipped.</param>
        /// <param name="toClipWith">Rectangle with which you wish to clip the rectangle to
        /// be clipped</param>
        /// <remarks>Rectangles with a negative width or height yield an empty rectangle.</remarks>
        /// <returns>The clipped rectangle.</returns>
        private Rectangle ClipRectByRect(Rectangle toBeClipped, Rectangle toClipWith)
        {
            if (toBeClipped.X + toBeClipped.Width > toClipWith.X &&
                toBeClipped.X < toClipWith.X + toClipWith.Width &&
                toBeClipped.Y + toBeClipped.Height > toClipWith.Y &&
                toBeClipped.Y < toClipWith.Y + toClipWith.Height &&
                toClipWith.Width >= 0 &&
                toClipWith.Height >= 0 &&
                toBeClipped.Width >= 0 &&
                toBeClipped.Height >= 0)
            {
                Rectangle clippedRect = new Rectangle(toBeClipped.X, toBeClipped.Y, toBeClipped.Width, toBeClipped.Height);

                if (clippedRect.X < toClipWith.X)
                {
                    clippedRect.Width = clippedRect.Width -
                        (toClipWith.X - clippedRect.X);

                    clippedRect.X = toClipWith.X;
                }
                if (clippedRect.X + clippedRect.Width > toClipWith.X + toClipWith.Width)
                {
                    clippedRect.Width = toClipWith.X + toClipWith.Width - clippedRect.X;
                }
                if (clippedRect.Y < toClipWith.Y)
                {
                    clippedRect.Height = clippedRect.Height -
                        (toClipWith.Y - clippedRect.Y);
                    clippedRect.Y = toClipWith.Y;

                }
                if (clippedRect.Y + clippedRect.Height > toClipWith.Y + toClipWith.Height)
                {
                    clippedRect.Height = toClipWith.Y + toClipWith.Height - clippedRect.Y;
                }
                return clippedRect;
            }
            else
                return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>Alters the bounds of the children of a window to be flush with targeted
        /// windows</summary>
        private void MakeWindowFlush(Window w)
        {
            lock (_childWindowsArray)
            {
                if (w.MakeTopFlushWith != null && w.MakeTopFlushWith != String.Empty)
                {
                    foreach (Window partner in _childWindowsArray)
                    {
                        if (partner.ID == w.MakeTopFlushWith)
                        {
                            Rectangle rp = w.Bounds;
                            rp.Y = partner.Bounds.Bottom;
                            w.Bounds = rp;
                            break;
                        }
                    }
                }

                if (w.MakeBottomFlushWith != null && w.MakeBottomFlushWith != String.Empty)
                {
                    if (w.MakeBottomFlushWith.ToLower() == _TOPLEVEL_CONTROL_ID)
                    {
                        Rectangle rp = w.Bounds;
                        rp.Height += TopLevelControl.Bounds.Height - rp.Y - rp.Height;
                        w.Bounds = rp;
                    }
                    else
                    {
                        foreach (Window partner in _childWindowsArray)
                        {
                            if (partner.ID == w.MakeBottomFlushWith)
                            {
                                Rectangle rp = w.Bounds;
                                int nuHeight = partner.Bounds.Y - w.Bounds.Bottom;
                                rp.Height += nuHeight;
                                w.Bounds = rp;
                                break;
                            }
                        }
                    }
                }

                if (w.MakeLeftFlushWith != null && w.MakeLeftFlushWith != String.Empty)
                {
                    foreach (Window partner in _childWindowsArray)
                    {
                        if (partner.ID == w.MakeLeftFlushWith)
                        {
                            Rectangle rp = w.Bounds;
                            rp.X = partner.Bounds.Right;
                            w.Bounds = rp;
                            break;
                        }
                    }
                }

                if (w.MakeRightFlushWith != null && w.MakeRightFlushWith != String.Empty)
                {
                    if (w.MakeRightFlushWith.ToLower() == _TOPLEVEL_CONTROL_ID)
                    {
                        Rectangle rp = w.Bounds;
                        rp.Width += TopLevelControl.Bounds.Width - rp.X - rp.Width;
                        w.Bounds = rp;
                    }
                    else
                    {
                        foreach (Window partner in _childWindowsArray)
                        {
                            if (partner.ID == w.MakeRightFlushWith)
                            {
                                Rectangle rp = w.Bounds;
                                int nuWidth = partner.Bounds.Left - w.Bounds.Right;
                                rp.Width += nuWidth;
                                w.Bounds = rp;
                                break;
                            }
                        }
                    }
                }
            }
        }

        protected void SaveCoveredRegion(string path)
        {
            try
            {
                // Check the file location
                if (!Directory.Exists(path))
                    return;

                // Fetch the covered region
                Region r = CoveredRegion;

                // Get the bitmap version
                System.Drawing.Bitmap b = GetRegionBitmap(Bounds, r,
                                                          Color.Black, Color.White, Color.Pink);
                if (b == null)
                    return;

                // Write it out
                string filenameMinusPath = this.GetType().FullName + ".jpg";
                string filenameComplete = Path.Combine(path, filenameMinusPath);

                b.Save(filenameComplete, System.Drawing.Imaging.ImageFormat.Jpeg);
                b.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a bitmap that represents a region, using three colors
        /// to identify the area outside the frame, in the frame, and in the region.
        /// </summary>
        Bitmap GetRegionBitmap(Rectangle frame, Region region,
            Color outside, Color inside, Color covered)
        {
            try
            {
                if (region == null)
                    return null;
                if (frame.IsEmpty)
                    return null;

                Bitmap b = new Bitmap(frame.Width, frame.Height);
                Graphics g = Graphics.FromImage(b);

                Bitmap c = new Bitmap(frame.X + frame.Width, frame.Y + frame.Height);
                for (int x = 0; x < c.Width; x++)
                {
                    for (int y = 0; y < c.Height; y++)
                    {
                        Point p = new Point(x, y);
                        if (frame.Contains(p))
                            c.SetPixel(x, y, inside);
                        else
                            c.SetPixel(x, y, outside);

                        if (region.IsVisible(p, g))
                            c.SetPixel(x, y, covered);
                    }
                }

                g.Dispose();
                b.Dispose();

                return c;
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion "Helpers"

        #region "IAddChild, IAddText implementation"

        void RalnoVia.Serialization.IAddChild.AddChild(object child)
        {
            AddChildCore(child);
        }

        void RalnoVia.Serialization.IAddChild.AddText(string text)
        {
            AddTextCore(text);
        }

        protected virtual void AddChildCore(object child)
        {
            Window w = child as Window;
            if (w != null)
                Add(w);
        }

        protected virtual void AddTextCore(string text)
        {

        }

        #endregion "IAddChild implementation"

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return _childWindowsArray.GetEnumerator();
        }

        #endregion
    }
}
