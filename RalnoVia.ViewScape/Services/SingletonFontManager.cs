using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Widgets;
using Font = System.Drawing.Font;
using Timer = System.Windows.Forms.Timer;
using TextFormatFlags = RalnoVia.ViewScape.Widgets.TextFormatFlags;

namespace RalnoVia.ViewScape.Services {
    public sealed class SingletonFontManager {
        public static readonly SingletonFontManager Instance   = new SingletonFontManager   ();

        private static readonly TimeSpan ExpireTimeSpan = TimeSpan.FromSeconds(5);

        private Hashtable _fonts     = new Hashtable();
        private Hashtable _emSizeMap = new Hashtable();

        private Boolean _init = false;
        private Boolean _restore = false;

        private Device  _device    = null;
        private double  _fontRatio = 1.0;
        private Timer   _timer     = null;

        private SingletonFontManager() {
        }
        public void InitializeDeviceObjects(Device dev) {
            lock (_fonts.SyncRoot) {
                try {
                    _timer = new Timer();
                    _timer.Interval = (int)ExpireTimeSpan.TotalMilliseconds;
                    _timer.Tick += new EventHandler(OnTimerTick);
                    _timer.Start();
                    foreach (int fontSize in _fonts.Keys) {
                        FontManager tempManager = (FontManager)_fonts[fontSize];
                        tempManager.InitializeDeviceObjects(dev);
                    }

                    Bitmap  tempBitmap  = new Bitmap  (1, 1, PixelFormat.Format32bppArgb);
                    Graphics tempGraphic = Graphics.FromImage(tempBitmap);

                    Font  tempFont = new Font(SingletonSkinLayer.Instance.DefaultFont, 72);
                    float  maxPx    = 0;
                    for (int i = 32; i < 256; i++) {
                        if (Char.IsControl((char)i)) continue;	// drawn as hex boxes under Mono, taller than any text
                        string temp  = Convert.ToString((char)i, NumberFormatInfo.InvariantInfo);
                        SizeF  tempF = tempGraphic.MeasureString(temp, tempFont);
                        if (tempF.Height > maxPx) maxPx = tempF.Height;
                    }
                    tempFont.Dispose();
                    tempBitmap.Dispose ();
                    tempGraphic.Dispose();

                    _fontRatio = 72.0F / ((int)maxPx + 1);
                    if (_fontRatio > 1.0) {
                        Logging.WriteLog("Font Ratio is > 1.0, clipping it (value=" + _fontRatio + ")");
                        _fontRatio = 1.0;
                    } else if (_fontRatio <= 0.0) {
                        Logging.WriteLog("Font Ratio is <= 0.0, clipping it (value=" + _fontRatio + ")");
                        _fontRatio = 1.0;
                    }
                    Trace.WriteLine("Font Ratio set to " + _fontRatio + " FontPointSize=72.0 FontPixelSize=" + maxPx);
                    _device = dev;
                    _init   = true;
                } catch (Exception ee) {
                    Logging.WriteLog("FontManager.InitializeDeviceObjects failed (" + ee.ToString() + ")");
                    throw ee;
                }
            }
        }
        public void DeleteDeviceObjects(object sender, EventArgs e) {
            if (_timer != null) {
                _timer.Tick -= new EventHandler(OnTimerTick);
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
            lock (_fonts.SyncRoot) {
                _init = false;
                foreach (int fontSize in _fonts.Keys) {
                    FontManager tempManager = (FontManager)_fonts[fontSize];
                    tempManager.DeleteDeviceObjects(sender, e);
                }
            }
        }
        public void RestoreDeviceObjects(object sender, EventArgs e) {
            lock (_fonts.SyncRoot) {
                foreach (int fontSize in _fonts.Keys) {
                    FontManager tempManager = (FontManager)_fonts[fontSize];
                    tempManager.RestoreDeviceObjects(sender, e);
                }
                _restore = true;
            }
        }
        public void InvalidateDeviceObjects(object sender, EventArgs e) {
            lock (_fonts.SyncRoot) {
                _restore = false;
                foreach (int fontSize in _fonts.Keys) {
                    FontManager tempManager = (FontManager)_fonts[fontSize];
                    tempManager.InvalidateDeviceObjects(sender, e);
                }
            }
        }
        public void Clear() {
            lock (_fonts.SyncRoot) {
                foreach(DictionaryEntry pair in _fonts) {
                    FontManager tFM = (FontManager)pair.Value;
                    tFM.DeleteDeviceObjects(this, EventArgs.Empty);
                }
                _fonts.Clear();
                _emSizeMap.Clear();
            }
        }
        private void OnTimerTick(object sender, EventArgs e) {
            DateTime now        = DateTime.Now;
            DateTime expireTime = now - ExpireTimeSpan;
            ArrayList toRemove  = new ArrayList(_fonts.Count);
            // Find all of the expired items
            lock (_fonts.SyncRoot) {
                foreach(DictionaryEntry pair in _fonts) {
                    FontManager tFM = (FontManager)pair.Value;
                    if (tFM.LastAccess < expireTime)
                        toRemove.Add( pair.Key );
                }
                // Remove all expired items
                foreach(object key in toRemove) {
                    FontManager tFM = (FontManager)_fonts[key];
                    Trace.WriteLine("Expiring font: Size = " + tFM.FontPixelSize.ToString());
                    tFM.DeleteDeviceObjects(this, EventArgs.Empty);
                    _fonts.Remove(key);
                }                
            }
        }
        public FontManager GetInstance(int fitInPixels) {
            if (!_init || !_restore) {
                return null;
            }
            FontManager tFm = null;
            lock (_fonts.SyncRoot) {
                int emSize = 0;
                if (_emSizeMap.ContainsKey(fitInPixels)) {
                    emSize = (int)_emSizeMap[fitInPixels];
                    tFm    = (FontManager)_fonts[emSize];
                } else {
                    emSize = FindBestEmFromPixel(fitInPixels);
                    if (emSize < 2) {
                        Trace.WriteLine("Unable to create font to fit in " + fitInPixels + " pixels");
                        return null;
                    }
                    _emSizeMap.Add(fitInPixels, emSize);
                }
                if (null == tFm) {
                    if (_fonts.ContainsKey(emSize)) {
                        tFm = (FontManager)_fonts[emSize];
                    } else {
                        tFm = new FontManager(emSize);
                        _fonts.Add(emSize, tFm);
                        tFm.InitializeDeviceObjects(_device);
                        tFm.RestoreDeviceObjects(null, EventArgs.Empty);
                        Trace.WriteLine("Font Created: FontPointSize=" + tFm.FontPointSize + " FontPixelSize=" + tFm.FontPixelSize + " FitInPixelSize=" + fitInPixels + " GlobalRatio=" + _fontRatio + " ActualRatio=" + (tFm.FontPointSize/(double)tFm.FontPixelSize).ToString());
                    }
                }
            }
            if (tFm != null) {
                tFm.LastAccess = DateTime.Now;
            }
            return tFm;
        }
        public Rectangle StaticDraw(Rectangle target, int height, Color color, TextFormatFlags flags, Sprite sprite, String text) {
            if (height < 1) return Rectangle.Empty;
            FontManager tFontManager = this.GetInstance(height);
            if (null != tFontManager) {
                return tFontManager.DrawText(target, color, flags, sprite, text);
            }
            return Rectangle.Empty;
        }
        public Rectangle StaticMeasure(Rectangle target, int height, TextFormatFlags flags, String text) {
            if (height < 1) return Rectangle.Empty;
            FontManager tFontManager = this.GetInstance(height);
            if (null != tFontManager) {
                return tFontManager.MeasureText(target, flags, text);
            }
            return Rectangle.Empty;
        }
        private int FindBestEmFromPixel(int pixelSize) {
            int emSize = (int)(pixelSize * _fontRatio);
            if (emSize < 2) {
                return 0;
            }
            if (emSize % 2 != 0) {
                emSize--;
            }
            for (bool success=false; (success == false && emSize > 0); emSize-=2) {
                success = EmFitsInPixels(emSize, pixelSize);
                if (success) break;
            }
            return emSize;
        }
        private bool EmFitsInPixels(int emSize, int pixelSize) {
            Bitmap   tempBitmap   = new Bitmap  (1, 1, PixelFormat.Format32bppArgb);
            Graphics tempGraphics = Graphics.FromImage(tempBitmap);

            Font  tempFont =  new Font(SingletonSkinLayer.Instance.DefaultFont, emSize); // Measure the text with this font
            float maxPx    = 0;
            for (int i = 32; i < 256; i++) {
                if (Char.IsControl((char)i)) continue;	// drawn as hex boxes under Mono, taller than any text
                string temp  = Convert.ToString((char)i, NumberFormatInfo.InvariantInfo);
                SizeF  tempF = tempGraphics.MeasureString(temp, tempFont);
                if (tempF.Height > maxPx) maxPx = tempF.Height;
            }
            tempFont.Dispose();
            tempBitmap.Dispose();
            tempGraphics.Dispose();
            return ((int)maxPx+1 <= pixelSize);
        }        
    }
}
