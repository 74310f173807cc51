using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using RalnoVia;
using RalnoVia.Apps;
using RalnoVia.Util;
using Win32 = RalnoVia.Util.Helpers.Win32;

namespace RalnoVia.Firefly.Util
{
	public sealed class Helpers
	{
		public sealed class hApp
		{
			#region Properties

			private static string sShortcutsDir = null;
			public static string ShortcutsDirectory
			{
				get
				{
					if(sShortcutsDir == null)
					{
						sShortcutsDir = Path.Combine(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory, "Programs");
						Directory.CreateDirectory(sShortcutsDir);
					}
					return sShortcutsDir;
				}
			}

			private static string sSkinsDir = null;
			public static string SkinsDirectory
			{
				get
				{
					if(sSkinsDir == null)
					{
						sSkinsDir = Installed("Skins");
					}
					return sSkinsDir;
				}
			}

			private static string sSoundsDir = null;
			public static string SoundsDirectory
			{
				get
				{
					if(sSoundsDir == null)
					{
						sSoundsDir = Installed("Sounds");
					}
					return sSoundsDir;
				}
			}

			/// <summary>The Firefly documents folder of that name, holding what the installer puts there: the files shipped
			/// beside the program in Firefly/&lt;name&gt; (the default skin, sound theme and Global profile) that it lacks</summary>
			public static string Installed(string sName)
			{
				string sDir = Path.Combine(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory, sName);
				string sShipped = Path.Combine(Path.GetDirectoryName(typeof(hApp).Assembly.Location), Path.Combine("Firefly", sName));
				Directory.CreateDirectory(sDir);
				if(Directory.Exists(sShipped))
				{
					foreach(string sFile in Directory.GetFiles(sShipped))
					{
						if(!File.Exists(Path.Combine(sDir, Path.GetFileName(sFile))))
						{
							File.Copy(sFile, Path.Combine(sDir, Path.GetFileName(sFile)));
						}
					}
				}
				return sDir;
			}

			private static string sPluginsDir = null;
			public static string PluginsDirectory
			{
				get
				{
					if(sPluginsDir == null)
					{
						sPluginsDir = Path.Combine(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory, "Plugins");	
						Directory.CreateDirectory(sPluginsDir);
					}
					return sPluginsDir;
				}
			}
			
			private static string sLogDir = null;
			public static string LogDirectory
			{
				get
				{
					if(sLogDir == null)
					{
						sLogDir = Path.Combine(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory, "Log");
						Directory.CreateDirectory(sLogDir);
					}
					return sLogDir;
				}
			}

			#endregion

			private const int SW_MAXIMIZE = 3;

			public static void ExitIfRunning(PROCESSNAME pnName)
			{
				ArrayList alProcessNames = new ArrayList();
				bool bExit = false;
				switch(pnName)
				{
					case PROCESSNAME.Firefly:
						if(IsAlreadyRunning(PROCESSNAME.FireflySetup,false))
						{
							alProcessNames.Add("Firefly Setup");
							bExit = true;
						}
						else if(IsAlreadyRunning(PROCESSNAME.Firefly,false))
						{
							alProcessNames.Add("Beyond Media Basic");
							bExit = true;
						}
						break;

					case PROCESSNAME.FireflySetup:
						if(IsAlreadyRunning(PROCESSNAME.Firefly, false))
						{
							MessageBox.Show("Firefly is running. Please exit Firefly if you wish to run setup.", "Firefly is running", MessageBoxButtons.OK, MessageBoxIcon.Stop);
							alProcessNames.Add("Beyond Media Basic");
							bExit = true;
						}
						else if(IsAlreadyRunning(PROCESSNAME.FireflySetup,false))
						{
							alProcessNames.Add("Firefly Setup");
							bExit = true;
						}
						break;

					case PROCESSNAME.FireflyPhotosMini:
						if(IsAlreadyRunning(PROCESSNAME.FireflyPhotosMini, false))
						{
							alProcessNames.Add("Beyond Photos Basic");
							bExit = true;
						}
						break;

					case PROCESSNAME.FireflyTheater:
						if(IsAlreadyRunning(PROCESSNAME.FireflyTheater, false))
						{
							alProcessNames.Add("Beyond Music Basic");
							alProcessNames.Add("Beyond Video Basic");
							bExit = true;
						}
						break;
				}
				if(alProcessNames.Count > 0)
				{
					GCHandle gchList = GCHandle.Alloc(alProcessNames);
					// Then enum the windows and see if the processes are running, and if so, set their 
					// properties properly
					Win32.EnumWindowsCB cb = new Win32.EnumWindowsCB(EnumWindowsFunc);
					Win32.EnumWindows(cb, (IntPtr)gchList);
					gchList.Free();
				}
				if(bExit == true)
				{
					// exit the whole app
					Environment.Exit(0);
				}
			}

			// This function is entered once per every window found
			private static bool EnumWindowsFunc(IntPtr ipHwnd, IntPtr lparam)
			{
				// Get windowname and class for current window
				string sWindowName, sClassName, sModuleName;
				Win32.GetWindowInfo(ipHwnd, out sWindowName, out sClassName, out sModuleName);

				GCHandle gchList = (GCHandle)lparam;
				// iterate through list of possible window processes, try to match
				foreach(string sProcess in (ArrayList)gchList.Target)
				{
					if(sWindowName == sProcess && sClassName.StartsWith("WindowsForms"))
					{
						Win32.ShowWindow(ipHwnd, SW_MAXIMIZE);
						Win32.GrabFocus(ipHwnd);
						return false;
					}
				}
				return true;
			}

			private static HybridDictionary m_hdMutex = new HybridDictionary();
			private static Mutex m_mCheckMutex;
			public static void Exit(PROCESSNAME pnName)
			{
				m_mCheckMutex = new Mutex(true, "FireflyMutexCHECKINGMUTEX");
				m_mCheckMutex.WaitOne();
				try
				{
					string sMutexName = "FireflyMutex" + pnName.ToString();

					if(m_hdMutex.Contains(sMutexName))
					{
						Mutex m = (Mutex)m_hdMutex[sMutexName];
						m.ReleaseMutex();
						m.Close();
						m_hdMutex.Remove(sMutexName);
					}
				}
				catch(Exception e)
				{
					RalnoVia.Util.Helpers.AppException.PrintException(e);
				}
				m_mCheckMutex.ReleaseMutex();
				m_mCheckMutex.Close();
			}

			public static bool IsAlreadyRunning(PROCESSNAME pnName, bool bReleaseMutex)
			{
				m_mCheckMutex = new Mutex(true, "FireflyMutexCHECKINGMUTEX");
				m_mCheckMutex.WaitOne();
				string sMutexName = "FireflyMutex" + pnName.ToString();
				Mutex m = new Mutex(true, sMutexName);
				// inverse of WaitOne()
				bool bRunning = !m.WaitOne(0, false);
				if(bRunning == false && bReleaseMutex == true)
				{
					m.ReleaseMutex();
					m.Close();
				}
				else if(bRunning == false)
				{
					m_hdMutex[sMutexName] = m; 
				}

				m_mCheckMutex.ReleaseMutex();
				m_mCheckMutex.Close();
				return bRunning;
			}

			private static XmlElement GetApp(Form fIn, XmlDocument xdIn)
			{
				XmlElement xeApp = null;
				try
				{
					xdIn.Load(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory + @"\" + fIn.GetType().ToString() + Shared._profileExtension);
					foreach(XmlElement xe in xdIn.SelectNodes("App"))
					{
						xeApp = xe;
					}
				}
				catch{}
				if(xeApp == null)
				{
					xeApp = xdIn.CreateElement("App");
					xdIn.AppendChild(xeApp);
				}
				return xeApp;
			}

			private static void SaveApp(Form fIn, XmlDocument xdIn)
			{
				try
				{
					RalnoVia.Util.Helpers.Xml.WaitForFileSave(xdIn, RalnoVia.Apps.Firefly.FireflyDocumentsDirectory + @"\" + fIn.GetType().ToString() + ".xml");
				}
				catch(Exception e)
				{
					RalnoVia.Util.Helpers.AppException.PrintException(e);
				}		
			}

			public static void SetPosition(Form fIn)
			{
				XmlDocument xd = new XmlDocument();
				XmlElement xeApp = hApp.GetApp(fIn, xd);
				xeApp.SetAttribute("Width", fIn.Size.Width.ToString());
				xeApp.SetAttribute("Height", fIn.Size.Height.ToString());
				xeApp.SetAttribute("WindowState", fIn.WindowState.ToString());
				xeApp.SetAttribute("X", fIn.Location.X.ToString());
				xeApp.SetAttribute("Y", fIn.Location.Y.ToString());
				SaveApp(fIn, xd);
			}

			public static void SetDirectory(Control cIn, string sName, DirectoryInfo di)
			{
				Form f = cIn.FindForm();
				if(f == null)
					return;
				XmlDocument xd = new XmlDocument();
				XmlElement xeApp = hApp.GetApp(f, xd);
				if(di == null)
					xeApp.SetAttribute(sName + "Location", IntPtr.Zero.ToString());
				else
					xeApp.SetAttribute(sName + "Location", di.FullName);
				hApp.SaveApp(f, xd);
			}
			
			public static bool GetDirectory(string sName, Form fIn, out DirectoryInfo diOut)
			{
				bool bRetVal = false;
				XmlDocument xde = new XmlDocument();
				diOut = null;
				try
				{
					xde.Load(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory + @"\" + fIn.GetType().ToString() + Shared._profileExtension);
				}
				catch
				{
					return bRetVal;
				}

				foreach(XmlElement xeApp in xde.SelectNodes("App"))
				{
					try
					{
						string sLoc = xeApp.GetAttribute(sName + "Location");
						if(sLoc == IntPtr.Zero.ToString())
							diOut = null;
						else
							diOut = new DirectoryInfo(sLoc);
						bRetVal = true;
					}
					catch{}
				}
				return bRetVal;
			}

			public static bool GetPosition(Form fIn)
			{
				FormWindowState fwsOut;
				Rectangle rBounds;
				bool bRetVal = GetPosition(fIn, out rBounds, out fwsOut);
				if(bRetVal)
				{
					fIn.WindowState = fwsOut;
					fIn.Bounds = rBounds;
				}
				return bRetVal;

			}

			public static bool GetPosition(Form fIn, out FormWindowState fwsOut)
			{
				Rectangle rBounds;
				bool bRetVal = GetPosition(fIn, out rBounds, out fwsOut);
				if(bRetVal)
				{
					fIn.Bounds = rBounds;
				}
				return bRetVal;
			}

			private static bool GetPosition(Form fIn, out Rectangle rBounds, out FormWindowState fwsOut)
			{
				fwsOut = FormWindowState.Maximized;	// q&d default
				rBounds = Rectangle.Empty;
				XmlDocument xd = new XmlDocument();
				try
				{
					xd.Load(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory + @"\" + fIn.GetType().ToString() + Shared._profileExtension);
				}
				catch
				{
					return false;
				}
				foreach(XmlElement xe in xd.SelectNodes("App"))
				{                    
					try
					{
						rBounds.Location = new Point(int.Parse(xe.GetAttribute("X"), NumberFormatInfo.InvariantInfo), int.Parse(xe.GetAttribute("Y"), NumberFormatInfo.InvariantInfo));
						rBounds.Size = new Size(int.Parse(xe.GetAttribute("Width"), NumberFormatInfo.InvariantInfo), int.Parse(xe.GetAttribute("Height"), NumberFormatInfo.InvariantInfo));
						fwsOut = (FormWindowState)Enum.Parse(typeof(FormWindowState), xe.GetAttribute("WindowState"), true);
						if(rBounds.Right < Screen.GetWorkingArea(rBounds).Left || 
							rBounds.Left > Screen.GetWorkingArea(rBounds).Right	||
							rBounds.Bottom < Screen.GetWorkingArea(rBounds).Top	||
							rBounds.Top > Screen.GetWorkingArea(rBounds).Bottom)
						{
							rBounds = Screen.PrimaryScreen.Bounds;
						}
					}
					catch{}
				}
				return true;
			}

		}

		public sealed class hFileAndFolder
		{
			#region DllImport

			[DllImport("shell32", CharSet=CharSet.Auto)]
			public static extern int SHGetMalloc(out IMalloc ppMalloc);

			// Get desktop objects
			[DllImport("Shell32.dll")]
			public static extern int SHGetDesktopFolder(out IShellFolder pDesktop);

			#endregion

			#region SafeCoRelease functions

			// Release all objects safely
			public static void SafeReleaseComObject(ref IRunnableTask irt)
			{
				if(irt != null)
				{
					Marshal.ReleaseComObject(irt);
					irt = null;
				}
			}
	
			public static void SafeReleaseComObject(ref IShellFolder isf)
			{
				if(isf != null)
				{
					Marshal.ReleaseComObject(isf);
					isf = null;
				}
			}

			public static void SafeReleaseComObject(ref IEnumIDList ieidl)
			{
				if(ieidl != null)
				{
					Marshal.ReleaseComObject(ieidl);
					ieidl = null;
				}
			}
	
			public static void SafeReleaseComObject(ref IExtractImage iei)
			{
				if(iei != null)
				{
					Marshal.ReleaseComObject(iei);
					iei = null;
				}
			}

			public static void SafeAllocatorFree(ref IntPtr ip, Allocator a)
			{
				if(ip != IntPtr.Zero)
				{
					a.Free(ip);
					ip = IntPtr.Zero;
				}
			}

			#endregion
		}



		public sealed class hSetup
		{
			#region dllimports

			[DllImport("kernel32.dll")]
			public static extern long WritePrivateProfileString(string sHeader, string sKey, string sVal, string sFilePath);
		
			[DllImport("kernel32.dll")]
			public static extern int GetPrivateProfileString(string sHeader, string sKey, string sDefault, StringBuilder sbRetVal, int nSize, string sFilePath);

			#endregion
		}
	}

		#region shell low-level interfaces

	#region IUnknown

	/// <summary>
	/// Exposes methods that allow an object to expose its functionality to other objects.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
	Guid("00000000-0000-0000-C000-000000000046")]
	public interface IUnknown
	{
		[PreserveSig]
		IntPtr QueryInterface(ref Guid riid, out IntPtr pVoid);

		[PreserveSig]
		IntPtr AddRef();

		[PreserveSig]
		IntPtr Release();
	}

	#endregion

	#region IEnumIDList

	/// <summary>
	/// An enumerator object for enumerating pointers to item identifier lists (PIDLs).
	/// The objects exposed by this interface are IEnumIDList objects.
	/// </summary>
	[ComImport, Guid("000214F2-0000-0000-C000-000000000046"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumIDList
	{
		[PreserveSig]
		uint Next(int celt, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] rgelt, out int pceltFetched);
		uint Skip(int celt);
		uint Reset();
		uint Clone(out IEnumIDList ppenum);
	}
	#endregion

	#region IExtractImage

	/// <summary>
	/// Retrieves thumbnails for the shell's Thumbnails view.
	/// </summary>
	[ComImport ,Guid("bb2e617c-0920-11d1-9a0b-00c04fc2d6c1"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IExtractImage
	{
		/// <summary>
		/// Obtains the group and relative path of the source image, its size, color depth, and an appropriate priority for the extraction.
		/// </summary>
		/// <param name="pszPathBuffer">A StringBuilder instance used to retrieve the path</param>
		/// <param name="cch">The length in characters of pszPathBuffer</param>
		/// <param name="pdwPriority">Pointer to a priority representing an early or later extraction of the image. If the extractor is used in conjunction with a background thread, this may be set to IEI_PRIORITY_MAX, indicating the image should be extracted later. If the image is required immediately, this should be set to IEI_PRIORITY_MIN, indicating the need for quick access to an image, even if it is of lower quality.</param>
		/// <param name="prgSize">The maximum width and height, in pixels, of the requested image.</param>
		/// <param name="dwRecClrDepth">The requested color depth of the image in bits per pixel.</param>
		/// <param name="pdwFlags">The support and usage flags for this IExtractImage instance.</param>
		void GetLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszPathBuffer, int cch, ref int pdwPriority, ref Size prgSize, int dwRecClrDepth, ref int pdwFlags);

		/// <summary>
		/// Extracts an image from its source. 
		/// </summary>
		/// <param name="phBmpThumbnail">Address of an HBITMAP that represents the HBITMAP the extractor has created. If the call succeeds in extracting the image, this member will be filled in; if it fails, the value is undefined. Callers must use the DeleteObject function to free this resource after copying the bitmap.</param>
		void Extract(out IntPtr phBmpThumbnail);
	}
	#endregion

	#region IMalloc

	/// <summary>
	/// Represents a memory manager.
	/// </summary>
	[ComImport, Guid("00000002-0000-0000-C000-000000000046"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMalloc
	{
		/// <summary>
		/// Allocates a block of memory.
		/// </summary>
		/// <param name="cb">Size of the memory to allocate.</param>
		/// <returns>Pointer to the allocated block.</returns>
		[PreserveSig]
		IntPtr Alloc(int cb);

		/// <summary>
		/// Changes the size of a previously allocated memory block keeping the contents unchanged.
		/// </summary>
		/// <param name="pv">Pointer to the allocated block.</param>
		/// <param name="cb">Size of the memory to allocate.</param>
		/// <returns>Pointer to the reallocated block.</returns>
		[PreserveSig]
		IntPtr Realloc(IntPtr pv, int cb);

		/// <summary>
		/// Frees a previously allocated block of memory.
		/// </summary>
		/// <param name="pv">Pointer to the allocated block.</param>
		[PreserveSig]
		void Free(IntPtr pv);
		
		/// <summary>
		/// Gets the size of a previously allocated block of memory. Windows 95: Returns (size_t) -1 if not implemented.
		/// </summary>
		/// <param name="pv">Pointer to the allocated block.</param>
		/// <returns>The size of memory block.</returns>
		[PreserveSig]
		int GetSize(IntPtr pv);

		/// <summary>
		/// Determines if an allocator allocated a block of memory. Windows 95/98: Method not supported; always returns -1.
		/// </summary>
		/// <param name="pv">Pointer to the allocated block.</param>
		/// <returns>1 if this allocator allocated the block; 0 if it did not do so; -1 if the allocator does not support this method. </returns>
		[PreserveSig]
		int DidAlloc(IntPtr pv);

		/// <summary>
		///  Minimizes the heap as much as possible by releasing unused memory to the operating system, coalescing adjacent free blocks, and committing free pages.
		/// </summary>
		[PreserveSig]
		void HeapMinimize();
	}
	#endregion

	#region IRunnableTask

	/// <summary>
	/// Used by implementers to run tasks involving objects
	/// </summary>
	[ComImport, Guid("85788d00-6807-11d0-b810-00c04fd706ec"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IRunnableTask
	{
		/// <summary>
		/// Starts the task.
		/// </summary>
		[PreserveSig]
		uint Run();

		/// <summary>
		/// Terminates the task.
		/// </summary>
		/// <param name="fUnused">Reserved for future use it is not used at this time, but should be set to zero for consistency with future implementation.</param>
		[PreserveSig]
		uint Kill(bool fUnused);

		/// <summary>
		/// Suspends the task.
		/// </summary>
		[PreserveSig]
		uint Suspend();

		/// <summary>
		/// Resumes the task.
		/// </summary>
		[PreserveSig]
		uint Resume();

		/// <summary>
		/// Determines if the task is executing.
		/// </summary>
		[PreserveSig]
		int IsRunning();
	}
	#endregion

	#region IShellFolder

	/// <summary>
	/// Represents a Shell namespace folder object.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
	Guid("000214E6-0000-0000-C000-000000000046")]
	public interface IShellFolder
	{
		/// <summary>
		/// Translates the display name of a file object or a folder into an item identifier list.
		/// </summary>
		/// <param name="hwnd">Not Used.</param>
		/// <param name="pbc">Pointer to a bind context. You can specify a value for this parameter to provide more information to ParseDisplayName for sharing security, name resolution, or error status. If you do not want to provide this additional information, this parameter can be NULL.</param>
		/// <param name="pszDisplayName">String value that contains the display name. This string must be null-terminated and all path delimiters must be standard backslashes (\). By default, display names are treated as being case-insensitive.</param>
		/// <param name="pchEaten">Recieves the number of characters of the display name that were converted. Generally, this equates to the number of characters that were successfully parsed. This parameter can be NULL.</param>
		/// <param name="ppidl">Recieves a pointer to the item identifier list of the object that was created.</param>
		/// <param name="pdwAttributes">In/Out, Specifies and recieves the attributes of the object to be parsed.</param>
		[PreserveSig]
		uint ParseDisplayName(IntPtr hwnd, IntPtr pbc,
			[MarshalAs(UnmanagedType.LPWStr), In] string pszDisplayName,
			out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);

		/// <summary>
		/// Allows a client to determine the contents of a folder by creating an item identifier enumeration object and returning its IEnumIDList interface.
		/// </summary>
		/// <param name="hwnd">Reserved. Set to NULL.</param>
		/// <param name="grfFlags">Flags indicating which items to include in the enumeration. For a list of possible values, see the SHCONTF enum. </param>
		/// <param name="ppenumIDList">Recieves the address of the IEnumIDList interface that can be used to enumerate the objects within the folder.</param>
		[PreserveSig]
		uint EnumObjects(IntPtr hwnd, SHCONTF grfFlags,
			out IEnumIDList ppenumIDList);

		/// <summary>
		/// Retrieves an IShellFolder object for a subfolder.
		/// </summary>
		/// <param name="pidl">Address of an ITEMIDLIST structure (PIDL) that identifies the subfolder.</param>
		/// <param name="pbc">Optional address of an IBindCtx interface on a bind context object to be used during this operation.</param>
		/// <param name="riid">Identifier of the interface to return.</param>
		/// <param name="ppv">Address that receives the interface pointer.</param>
		[PreserveSig]
		uint BindToObject(IntPtr pidl, IntPtr pbc, [In]ref Guid riid,
			[MarshalAs(UnmanagedType.Interface), Out] out object ppv);

		/// <summary>
		/// Requests a pointer to an object's storage interface.
		/// </summary>
		/// <param name="pidl">A PIDL structure that identifies the subfolder relative to its parent folder.</param>
		/// <param name="pbc">Optional address of an IBindCtx interface on a bind context object to be used during this operation.</param>
		/// <param name="riid">Interface identifier (IID) of the requested storage interface.</param>
		/// <param name="ppv">Address that receives the interface pointer specified by riid.</param>
		[PreserveSig]
		uint BindToStorage(IntPtr pidl, IntPtr pbc, [In]ref Guid riid,
			[MarshalAs(UnmanagedType.Interface), Out] out object ppv);

		/// <summary>
		/// Determines the relative order of two file objects or folders, given their item identifier lists.
		/// </summary>
		/// <param name="lParam">Value that specifies how the comparison should be performed. The lower sixteen bits of lParam define the sorting rule. </param>
		/// <param name="pidl1">Pointer to the first item's ITEMIDLIST structure.</param>
		/// <param name="pidl2">Pointer to the second item's ITEMIDLIST structure.</param>
		[PreserveSig]
		uint CompareIDs(int lParam, IntPtr pidl1, IntPtr pidl2);

		/// <summary>
		/// Requests an object that can be used to obtain information from or interact with a folder object.
		/// </summary>
		/// <param name="hwndOwner">Handle to the owner window.</param>
		/// <param name="riid">The IID of the interface that the caller would like to be returned.</param>
		/// <param name="ppv">Pointer that receives the interface pointer requested in riid. </param>
		[PreserveSig]
		uint CreateViewObject(IntPtr hwndOwner,
			[In] ref Guid riid,
			[MarshalAs(UnmanagedType.Interface), Out] out object ppv);

		/// <summary>
		/// Retrieves the attributes of one or more file objects or subfolders.
		/// </summary>
		/// <param name="cidl">Number of file objects from which to retrieve attributes. </param>
		/// <param name="apidl">Address of an array of pointers to ITEMIDLIST structures, each of which uniquely identifies a file object relative to the parent folder. </param>
		/// <param name="rgfInOut">Address of a single ULONG value that, on entry, contains the attributes that the caller is requesting. On exit, this value contains the requested attributes that are common to all of the specified objects.</param>
		[PreserveSig]
		uint GetAttributesOf(int cidl,
			[MarshalAs(UnmanagedType.LPArray), In]IntPtr[] apidl,
			[MarshalAs(UnmanagedType.LPArray)]SFGAO[] rgfInOut);

		/// <summary>
		/// Retrieves an OLE interface that can be used to carry out actions on the specified file objects or folders.
		/// </summary>
		/// <param name="hwndOwner">Handle to the owner window that the client should specify if it displays a dialog box or message box.</param>
		/// <param name="cidl">Number of file objects or subfolders specified in the apidl parameter.</param>
		/// <param name="apidl">Address of an array of pointers to ITEMIDLIST structures, each of which uniquely identifies a file object or subfolder relative to the parent folder.</param>
		/// <param name="riid">Identifier of the COM interface object to return.</param>
		/// <param name="rgfReserved">Reserved.</param>
		/// <param name="ppv">Pointer to the requested interface.</param>
		[PreserveSig]
		uint GetUIObjectOf(IntPtr hwndOwner, int cidl,
			[MarshalAs(UnmanagedType.LPArray), In]IntPtr[] apidl,
			[In] ref Guid riid, IntPtr rgfReserved,
			[MarshalAs(UnmanagedType.Interface), Out] out object ppv);

		/// <summary>
		/// Retrieves the display name for the specified file object or subfolder.
		/// </summary>
		/// <param name="pidl">Pointer to an ITEMIDLIST structure (PIDL) that uniquely identifies the file object or subfolder relative to the parent folder.</param>
		/// <param name="uFlags">Flags used to request the type of display name to return. For a list of possible values, see the SHGNO enum.</param>
		/// <param name="pName">Pointer to a STRRET structure in which to return the display name.</param>
		[PreserveSig]
		uint GetDisplayNameOf(IntPtr pidl, SHGNO uFlags, out STRRET pName);

		/// <summary>
		/// Sets the display name of a file object or subfolder, changing the item identifier in the process.
		/// </summary>
		/// <param name="hwnd">Handle to the owner window of any dialog or message boxes that the client displays.</param>
		/// <param name="pidl">A pointer to an ITEMIDLIST structure that uniquely identifies the file object or subfolder relative to the parent folder.</param>
		/// <param name="pszName">Pointer to a null-terminated string that is the new display name.</param>
		/// <param name="uFlags">Flags indicating the type of name specified by the lpszName parameter. For a list of possible values, see the SHGNO enum.</param>
		/// <param name="ppidlOut">Pointer to a variable that receives a pointer to the ITEMIDLIST structure that identifies the renamed file object or folder. This pointer is allocated by the called object and must be freed by the caller.</param>
		[PreserveSig]
		uint SetNameOf(IntPtr hwnd, IntPtr pidl,
			[MarshalAs(UnmanagedType.LPWStr), In] string pszName,
			SHGNO uFlags, out IntPtr ppidlOut);
	}
		#endregion
		#endregion

		#region shell low-level structs and enums
	#region STRRET

	/// <summary>
	/// Returned from IShellFolder.GetDisplayNameOf.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct STRRET
	{
		private int uType;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		private byte[] cStr;
	}
	#endregion

	#region SFGAO

	/// <summary>
	/// Attributes that can be specified in IShellFolder.GetAttributesOf.
	/// </summary>
	[Flags]
	public enum SFGAO : int
	{
		/// <summary>
		/// The specified items can be copied.
		/// </summary>
		CANCOPY			= 0x00000001,

		/// <summary>
		/// The specified items can be moved.
		/// </summary>
		CANMOVE			= 0x00000002,

		/// <summary>
		/// Shortcuts can be created for the specified items.
		/// </summary>
		CANLINK			= 0x00000004,

		/// <summary>
		/// Specified items can have storage.
		/// </summary>
		STORAGE			= 0x00000008,

		/// <summary>
		/// The specified items can be renamed.
		/// </summary> 
		CANRENAME		= 0x00000010,

		/// <summary>
		/// The specified items can be deleted.
		/// </summary> 
		CANDELETE		= 0x00000020,

		/// <summary>
		/// The specified items have property sheets.
		/// </summary>
		HASPROPSHEET	= 0x00000040,

		/// <summary>
		/// The specified items are drop targets.
		/// </summary>
		DROPTARGET		= 0x00000100,

		/// <summary>
		/// Combination of Can copies, can move, can link, and can rename.
		/// </summary>
		CAPABILITYMASK	= 0x00000177,

		/// <summary>
		/// The specified items are encrypted and might require special presentation.
		/// </summary>
		ENCRYPTED		= 0x00002000,

		/// <summary>
		/// Accessing the specified items is slow.
		/// </summary>
		ISSLOW			= 0x00004000,

		/// <summary>
		/// The specified items are shown dimmed.
		/// </summary>
		GHOSTED			= 0x00008000,

		/// <summary>
		/// The specified items are shortcuts.
		/// </summary>
		LINK			= 0x00010000,

		/// <summary>
		/// The specified objects are shared.
		/// </summary>
		SHARE			= 0x00020000,	

		/// <summary>
		/// The specifed items are read-only and cannot be moved.
		/// </summary>
		READONLY		= 0x00040000,

		/// <summary>
		/// The item is hidden and should not be displayed unless the Show hidden files and folders option is enabled.
		/// </summary>
		HIDDEN			= 0x00080000,		

		/// <summary>
		/// Combination of Hidden, read only, ghosted, is slow, and is encrypted.
		/// </summary>
		DISPLAYATTRMASK	= 0x000FC000,
	
		/// <summary>
		/// Indicates that a folder is a file system ancestor.
		/// </summary>
		FILESYSANCESTOR	= unchecked((int)0x10000000),

		/// <summary>
		/// The items are folders.
		/// </summary>
		FOLDER			= unchecked((int)0x20000000),

		/// <summary>
		/// The items are part of the file system.
		/// </summary>
		FILESYSTEM		= unchecked((int)0x40000000),

		/// <summary>
		/// The items are folders that have subfolders.
		/// </summary>
		HASSUBFOLDER	= unchecked((int)0x80000000),

		/// <summary>
		/// Combination of Folder, contains subfolders, and has file system.
		/// </summary>
		CONTENTSMASK	= unchecked((int)0x80000000),

		/// <summary>
		/// The attribute of the item should be validated if required.
		/// </summary>
		VALIDATE		= 0x01000000,

		/// <summary>
		/// The specified items are on removable media.
		/// </summary>
		REMOVABLE		= 0x02000000,
		
		/// <summary>
		/// The specified items are compressed.
		/// </summary>
		COMPRESSED		= 0x04000000,

		/// <summary>
		/// The object supports the IShellFolder.GetObject method.
		/// </summary>
		BROWSABLE		= 0x08000000,

		/// <summary>
		/// The objects are nonenumerated objects.
		/// </summary>
		NONENUMERATED	= 0x00100000,

		/// <summary>
		/// New items.
		/// </summary>
		NEWCONTENT		= 0x00200000,

		/// <summary>
		/// Not sure; doesn't appear to be implemented.
		/// </summary>
		CANMONIKER		= 0x00400000,

		/// <summary>
		/// Not sure; doesn't appear to be implemented.
		/// </summary>
		HASSTORAGE		= 0x00400000,

		/// <summary>
		/// Not sure; doesn't appear to be implemented.
		/// </summary>
		STREAM			= 0x00400000,

		/// <summary>
		/// Indicates that a folder is a storage ancestor.
		/// </summary>
		STORAGEANCESTOR	= 0x00800000,

		/// <summary>
		/// Combination of can copy, can move, can rename, can delete, has property sheet, drop target, encrypted, slow, files system, folder, file system, validate, removable, has subfolder, stream, storage ancestor, storage, link, read only, can link, share, storage capability.
		/// </summary>
		STORAGECAPMASK	= 0x70C50008,
	}
	#endregion

	#region SHCONTF

	/// <summary>
	/// Flags used with IShellFolder.EnumObjects.
	/// </summary>
	[Flags]
	public enum SHCONTF : int
	{
		/// <summary>
		/// Include folders in the enumeration.
		/// </summary>
		FOLDERS			= 0x0020,

		/// <summary>
		/// Include nonfolder items in the enumeration.
		/// </summary>
		NONFOLDERS		= 0x0040,

		/// <summary>
		/// Include the hidden files in the enumeration.
		/// </summary>
		INCLUDEHIDDEN	= 0x0080,

		/// <summary>
		/// Initialize the enumeration object on the first IEnumIDList.Next method.
		/// </summary>
		INIT_ON_FIRST_NEXT = 0x0100,

		/// <summary>
		/// Initialize the enumeration object on the first IEnumIDList.Next method searching for network printers.
		/// </summary>
		NETPRINTERSRCH	= 0x0200,

		/// <summary>
		/// Initialize the enumeration object on the first IEnumIDList.Next method and search for sharable objects.
		/// </summary>
		SHAREABLE		= 0x0400,

		/// <summary>
		/// Enumerate objects that are capable of storing content.
		/// </summary>
		STORAGE			= 0x0800
	}
	#endregion

	#region SHGDN

	/// <summary>
	/// Flags used with IShellFolder.GetDisplayNameOf.
	/// </summary>
	[Flags]
	public enum SHGDN : int
	{
		NORMAL			= 0x0000,
		INFOLDER		= 0x0001,
		FOREDITING		= 0x1000,
		FORADDRESSBAR	= 0x4000,
		FORPARSING		= 0x8000	
	}
	#endregion

	#region SHGNO

	/// <summary>
	/// Flags used with IShellFolder.GetDisplayNameOf and IShellFolder.SetNameOf.
	/// </summary>
	[Flags]
	public enum SHGNO : int
	{
		SHGDN_NORMAL		= 0x0000,
		SHGDN_INFOLDER		= 0x0001,
		SHGDN_FOREDITING	= 0x1000,
		SHGDN_FORADDRESSBAR = 0x4000,
		SHGDN_FORPARSING	= 0x8000
	}
	#endregion

	#region IEIFLAG

	/// <summary>
	/// Supported IExtractImage flags.
	/// </summary>
	[Flags]
	public enum IEIFLAG : int
	{
		/// <summary>
		/// The extraction can be performed in an asynchronous background task.
		/// </summary>
		ASYNC		= 0x0001,

		/// <summary>
		/// The extracted image can be cached (persistently stored).
		/// </summary>
		CACHE		= 0x0002,

		/// <summary>
		/// The image can be rescaled to a different aspect ratio.
		/// </summary>
		ASPECT		= 0x0004,

		/// <summary>
		/// OfflineByDefault
		/// </summary>
		OFFLINE		= 0x0008,

		/// <summary>
		/// The image is flicked; the IExtractImage object should rotate pebmi->biWidth and pebmi->biHeight.
		/// </summary>
		GLEAM		= 0x0010, 

		/// <summary>
		/// The image has transparency; the IExtractImage object should set pebmi->bmiHeader.biBitCount to 32.
		/// </summary>
		SCREEN		= 0x0020,

		/// <summary>
		/// Has to do with the aspect ratio.
		/// </summary>
		ORIGSIZE	= 0x0040,

		/// <summary>
		/// Specifies that the image should be displayed without an icon stamp.
		/// </summary>
		NOSTAMP		= 0x0080,

		/// <summary>
		/// Specifies that the image should be displayed without a border.
		/// </summary>
		NOBORDER	= 0x0100,

		/// <summary>
		/// The quality of the thumbnail is slightly worse than specified.
		/// </summary>
		QUALITY		= 0x0200
	}
	#endregion
	#endregion
}
