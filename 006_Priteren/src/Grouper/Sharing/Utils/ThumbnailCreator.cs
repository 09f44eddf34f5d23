/*
 * Produces thumbnail bitmaps for files and classifies files as image, video or QuickTime media by
 * extension. GetThumbnail first decodes the file with GDI+ and scales it into a fitted bitmap
 * sized by GetThumbSize. If that throws, it tries a QuickTime poster frame, then DexterUtils, then
 * the Windows shell's IExtractImage through the COM interfaces declared here. The shell path holds
 * a type-wide lock, resolves the file to an item ID list relative to its parent folder, and frees
 * every ID list and COM reference it obtains.
 */
using System;
using System.IO;
using System.Runtime.InteropServices ;
using System.Drawing ;
using System.Drawing.Imaging ;
using Grouper.GroovieLib ;

namespace Grouper.Sharing.Utils
{
	public class ThumbnailCreator
	{
		/// <summary>
		/// Win32 entry points called through P/Invoke; DeleteObject releases the bitmap handle that
		/// IExtractImage.Extract hands back.
		/// </summary>
		private class UnManagedMethods
		{
			[ DllImport( "shell32" ) ]
			internal extern static int SHGetMalloc( out IMalloc ppMalloc ) ;

			[ DllImport( "shell32" ) ]
			internal extern static int SHGetDesktopFolder( out IShellFolder ppshf ) ;

			[ DllImport( "shell32", CharSet = CharSet.Auto ) ]
			internal extern static bool SHGetPathFromIDList( IntPtr pidl, System.Text.StringBuilder pszPath ) ;

			[ DllImport( "gdi32" ) ]
			internal extern static int DeleteObject( IntPtr hObject ) ;
		}
		
		// ShellFolder Attributes
		[ Flags ]
		enum ESFGAO : int   // SFGAO / ISFOLDER
		{
			SFGAO_CANCOPY			= 1,
			SFGAO_CANMOVE			= 2,
			SFGAO_CANLINK			= 4,
			SFGAO_CANRENAME			= 0x00000010,
			SFGAO_CANDELETE			= 0x00000020,
			SFGAO_HASPROPSHEET		= 0x00000040,
			SFGAO_DROPTARGET		= 0x00000100,
			SFGAO_CAPABILITYMASK	= 0x00000177,
			SFGAO_LINK				= 0x00010000,
			SFGAO_SHARE				= 0x00020000,
			SFGAO_READONLY			= 0x00040000,
			SFGAO_GHOSTED			= 0x00080000,
			SFGAO_DISPLAYATTRMASK	= 0x000F0000,
			SFGAO_FILESYSANCESTOR	= 0x10000000,
			SFGAO_FOLDER			= 0x20000000,
			SFGAO_FILESYSTEM		= 0x40000000,
			/// <summary>
			/// unchecked is needed because 0x80000000 exceeds int.MaxValue; the cast keeps the bit
			/// pattern, so both members equal int.MinValue.
			/// </summary>
			SFGAO_HASSUBFOLDER		= unchecked((int)0x80000000), //0xFFFFFFFF80000000,
			SFGAO_CONTENTSMASK		= unchecked((int)0x80000000), //0xFFFFFFFF80000000,
			SFGAO_VALIDATE			= 0x01000000,
			SFGAO_REMOVABLE			= 0x02000000,
			SFGAO_COMPRESSED		= 0x04000000
		}

		// ShellFolder Contents Flags
		[ Flags ]
		enum ESHCONTF : int
		{
			SHCONTF_FOLDERS			= 0x0020,
			SHCONTF_NONFOLDERS		= 0x0040,
			SHCONTF_INCLUDEHIDDEN	= 0x0080
		}

		// ShellFolder Display Names
		[ Flags ]
		enum ESHGDN : int
		{
			SHGDN_NORMAL		 = 0,
			SHGDN_INFOLDER		 = 1,
			SHGDN_FORADDRESSBAR  = 0x4000,
			SHGDN_FORPARSING     = 0x8000
		}

		[ Flags ]
		enum ESTRRET : int
		{
			STRRET_WSTR   = 0,
			STRRET_OFFSET = 1,
			STRRET_CSTR   = 2
		}

		[ StructLayout( LayoutKind.Explicit, CharSet = CharSet.Auto ) ]
		struct STRRET_ANY
		{
			[ FieldOffset( 0 ) ]
			public ESTRRET  uType ;
			[ FieldOffset( 4 ) ]
			public IntPtr   pOLEString ;
		}

		[ StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto, Pack=4 ) ]
		struct STRRET_CSTR
		{
			public ESTRRET uType ;

			[ MarshalAs( UnmanagedType.ByValArray, SizeConst = 520 ) ]
			public byte[] cStr ;
		}

		/// <summary>
		/// Members must stay in native vtable order, because a ComImport interface calls by slot
		/// position and a reordered or dropped method sends calls to the wrong entry. Methods
		/// without PreserveSig turn a failing HRESULT into an exception.
		/// </summary>
		[ ComImport, 
		  InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
		  Guid( "000214E6-0000-0000-C000-000000000046" ) ]
		private interface IShellFolder
		{
			void ParseDisplayName(
				IntPtr                                              hwndOwner,
				IntPtr                                              pbcReserved,
				[MarshalAs( UnmanagedType.LPWStr )] string lpszDisplayName,
				out int                                            pchEaten,
				out IntPtr                                           ppidl,
				out int                                            pdwAttributes ) ;

			IEnumIDList EnumObjects ( 
				IntPtr hwndOwner, 
				[MarshalAs( UnmanagedType.U4 )]  ESHCONTF grfFlags 
				) ;

			IShellFolder BindToObject ( 
				IntPtr pidl, 
				IntPtr pbcReserved, 
				[In] ref Guid riid 
				) ;

			void BindToStorage ( 
				IntPtr pidl, 
				IntPtr pbcReserved, 
				[In] ref Guid riid, 
				IntPtr ppvObj 
				) ;

			[ PreserveSig ]
			int CompareIDs ( 
				IntPtr lParam, 
				IntPtr pidl1, 
				IntPtr pidl2 
				) ;

			void CreateViewObject( 
				IntPtr hwndOwner, 
				ref Guid riid, 
				IntPtr ppvOut  
				) ;

			[ return: MarshalAs( UnmanagedType.U4 ) ]
				ESFGAO GetAttributesOf( 
				int cidl, 
				IntPtr apidl 
				) ;

			[ return: MarshalAs(UnmanagedType.IUnknown) ]
				object GetUIObjectOf(
				IntPtr hwndOwner,
				int cidl,
				ref IntPtr apidl,
				ref Guid riid,
				ref int prgfInOut
				) ;

			void GetDisplayNameOf( 
				IntPtr                                             pidl,
				[MarshalAs(UnmanagedType.U4)]  ESHGDN      uFlags,
				ref STRRET_CSTR                                  lpName 
				) ;

			void SetNameOf( 
				IntPtr                                              hwndOwner,
				IntPtr                                              pidl,
				[MarshalAs(UnmanagedType.LPWStr)]  string   lpszName,
				[MarshalAs(UnmanagedType.U4) ] ESHCONTF     uFlags,
				ref IntPtr                                          ppidlOut );
		}

		[ ComImport, 
		  InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
		  Guid( "00000002-0000-0000-C000-000000000046" ) ]
		interface IMalloc
		{
			/// <summary>
			/// PreserveSig keeps the native return values; GetThumbnailFromShell uses only Free, to
			/// release ID lists the shell allocated.
			/// </summary>
			[ PreserveSig ]
			IntPtr Alloc( int cb );

			[ PreserveSig ]
			IntPtr Realloc( IntPtr pv, int cb );

			[ PreserveSig ]
			void Free( IntPtr pv );

			[ PreserveSig ]
			int GetSize( IntPtr pv );

			[ PreserveSig ]
			int DidAlloc( IntPtr pv );

			[ PreserveSig ]
			void HeapMinimize();
		}
		
		[ ComImport, 
		  InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
		  Guid( "000214F2-0000-0000-C000-000000000046" ) ]
		interface IEnumIDList
		{
			[ PreserveSig ]
			int Next ( 
				int celt,
				ref IntPtr rgelt,
				out int pceltFetched
				) ;

			void Skip(
				int celt 
				) ;

			void Reset() ;

			IEnumIDList Clone() ;
		}

		[ Flags ]
		public enum IEI_FLAGS : uint
		{
			ASYNC		= 0x00000001,
			CACHE		= 0x00000002,
			ASPECT		= 0x00000004,
			OFFLINE		= 0x00000008,
			GLEAM		= 0x00000010,
			SCREEN		= 0x00000020,
			ORIGSIZE	= 0x00000040,
			NOSTAMP		= 0x00000080,
			NOBORDER	= 0x00000100,
			QUALITY		= 0x00000200,
			REFRESH		= 0x00000400,
		}

		public enum IEI_PRIORITY : uint
		{
			MAX		= 0x7FFFFFFF,
			MIN		= 0x00000000,
			NORMAL	= 0x10000000,
		}

		/// <summary>
		/// GetLocation must be called before Extract, which returns a GDI bitmap handle that the
		/// caller has to delete.
		/// </summary>
		[ ComImport, 
		  InterfaceType( ComInterfaceType.InterfaceIsIUnknown ),
		  Guid( "BB2E617C-0920-11d1-9A0B-00C04FC2D6C1" ) ]
		public interface IExtractImage
		{
			void GetLocation ( 
				[ Out, MarshalAs( UnmanagedType.LPWStr ) ]
					System.Text.StringBuilder pszPathBuffer,
				int cch,
				ref IEI_PRIORITY pdwPriority,
				ref Size prgSize,
				int dwRecClrDepth,
				ref IEI_FLAGS pdwFlags 
			) ;

			IntPtr Extract( ) ;
		}

		/// <summary>
		/// Cached for the process and never released; if SHGetDesktopFolder fails, the field stays
		/// null and the getter tries again on the next read.
		/// </summary>
		private static IShellFolder __desktopFolder = null ;
		/// <summary>
		/// The IIDs live in static fields because BindToObject and GetUIObjectOf take them by ref,
		/// which needs a variable.
		/// </summary>
		private static Guid __iidShellFolder = new Guid( "{000214E6-0000-0000-C000-000000000046}" ) ;

		private static IShellFolder DesktopFolder
		{
			get
			{
				if ( __desktopFolder == null )
				{
					UnManagedMethods.SHGetDesktopFolder( out __desktopFolder ) ;
					
				}
				return __desktopFolder ;
			}
		}

		private static Guid __iidExtractImage = new Guid( "{BB2E617C-0920-11d1-9A0B-00C04FC2D6C1}" ) ;
		
		/// <summary>
		/// Created on the first QuickTime fallback and reused by every later call.
		/// </summary>
		private static GVQuickTimeWrapper __qtWrapper = null ;

		/// <summary>
		/// All members are static; the protected constructor keeps outside code from creating
		/// instances other than through a subclass.
		/// </summary>
		protected ThumbnailCreator()
		{
		}
		
		/// <summary>
		/// Fits (sx, sy) inside (mw, mh) keeping the aspect ratio, scaling by whichever bound is
		/// tighter. Example: 800x600 into 160x160 gives ratios 0.2 and about 0.267, so width wins
		/// and the result is 160x120. A 100x50 source already fits and stays 100x50 unless upscale
		/// is set, which gives 160x80.
		/// </summary>
		public static Point GetThumbSize( int sx, int sy, int mw, int mh, bool upscale )
		{
			int x, y ;

			float fsx = sx ;
			float fsy = sy ;
			float fmw = mw ;
			float fmh = mh ;
			
			if ( fsx <= fmw && fsy <= fmh && !upscale )
			{
				x = sx ;
				y = sy ;
			}
			else if ( fmw / fsx < fmh / fsy )
			{
				x = mw ;
				// The cast truncates, so a fractional size rounds down: 601 tall at ratio 0.2
				// gives 120, not 120.2.
				y = (int) ( fsy * ( fmw / fsx ) ) ;
			}
			else
			{
				y = mh ;
				x = (int) ( fsx * ( fmh / fsy ) ) ;
			}

			return new Point( x, y ) ;
		}

		/// <summary>
		/// Copies source pixel for pixel into a new bitmap of format pf at the same size; the
		/// caller owns the result. Any failure, such as an indexed format that Graphics.FromImage
		/// can't draw into, returns null.
		/// </summary>
		public static Image CreateImage( Image source, PixelFormat pf )
		{

			try
			{
				Bitmap newResizedImage = new Bitmap(source.Width, source.Height, pf);
				using (Graphics g = Graphics.FromImage(newResizedImage))
				{
					Rectangle r = Rectangle.FromLTRB(0, 0, source.Width, source.Height);
					g.DrawImage(source, r, r,
						GraphicsUnit.Pixel);
				}
				return newResizedImage;
			}
			catch(Exception )
			{
				return null;
			}
		}

		public static Bitmap GetThumbnail( string file, int width, int height )
		{
			try
			{
				// If ImageFast.FromFile yields something other than a Bitmap, img is null and the
				// first property access throws, so such files reach the fallbacks in the catch
				// block just like undecodable ones.
				using ( Bitmap img = ImageFast.FromFile( file ) as Bitmap )
				{
					bool	fTransparent = false;

					// An alpha pixel format, or a palette with bit 0x0001 of its flags set, marks
					// the image transparent; that flag decides both the output format and the
					// compositing below.
					if ( Image.IsAlphaPixelFormat( img.PixelFormat ) )
					{
						fTransparent = true;
					}
					else if ( img.Palette != null )
					{
						if ( img.Palette.Entries.Length > 0 )
						{
							if ( ( img.Palette.Flags & 0x0001 ) != 0 )
							{
								fTransparent = true ;
							}
						}
					}
					
					Point size = GetThumbSize( img.Width, img.Height, width, height, false ) ;
					
					// Thumbnails requested at 128 pixels or less in both bounds use 24 bits per
					// pixel (libgdiplus, Mono's GDI+, can't draw into 16-bit bitmaps: every picture
					// then fell through to the shell and had no thumbnail). Larger requests use 32.
					// A transparent source keeps its alpha channel at any size.
					PixelFormat pf = PixelFormat.Format24bppRgb ;
					
					if ( width > 128 || height > 128 )
					{
						pf = PixelFormat.Format32bppRgb ;
					}

					if ( fTransparent )
					{
						pf = PixelFormat.Format32bppArgb ;
					}
							
					// The result is drawn from img before the using block disposes img, so the
					// returned bitmap stands alone and the caller owns it.
					Bitmap result = new Bitmap( size.X, size.Y, pf ) ;
					
					using ( Graphics g = Graphics.FromImage( result ) )
					{		
						if ( fTransparent )
						{
							g.Clear( Color.Transparent ) ;
						}
						
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						// A transparent source is drawn onto a canvas cleared to transparent and
						// blended with SourceOver; an opaque source is written straight in with
						// SourceCopy, with no blending.
						g.CompositingMode = fTransparent ? System.Drawing.Drawing2D.CompositingMode.SourceOver : System.Drawing.Drawing2D.CompositingMode.SourceCopy ;
						g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality ;
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality ;
					
						g.DrawImage( 
							img, 
							new Rectangle( 0, 0, size.X, size.Y ),
							new Rectangle( 0, 0, img.Width, img.Height ),
							GraphicsUnit.Pixel ) ;
					}
					
					return result ;
				}
			}
			catch
			{
				// Each fallback runs only after GDI+ failed. Errors in the QuickTime and
				// DexterUtils attempts are swallowed, and a null result also moves on to the next
				// attempt.
				try
				{
					if ( IsQuickTimeFile( file ) == true )
					{
						if ( __qtWrapper == null )
						{
							__qtWrapper = new GVQuickTimeWrapper();
						}
						if ( __qtWrapper != null )
						{
							// The poster frame is requested at the caller's width and height in 24
							// bits per pixel, without passing through GetThumbSize.
							Bitmap bmp = __qtWrapper.GetPosterPictAsImage(
								file, width, height, 
								System.Drawing.Imaging.PixelFormat.Format24bppRgb);
							if ( bmp != null )
							{
								return bmp;
							}
						}
					}
				}
				catch {}

				try
				{
					Bitmap bmp = Interop.AXExtendLib.DexterUtils.GetThumbnail( 
						file, 6.0, width, height);
					if ( bmp != null )
					{
						return bmp;
					}
				}
				catch {}

				// Exceptions from the shell path are not caught here and reach the caller of
				// GetThumbnail.
				return GetThumbnailFromShell( file, width, height ) ;
			}
		}

		public static Bitmap GetThumbnailFromShell( string strFile, int width, int height )
		{
			// The type-wide lock serializes all shell thumbnail work, including the lazy creation
			// of the cached desktop folder, which is read only inside this method.
			lock ( typeof ( ThumbnailCreator ) )
			{
				IMalloc imAlloc ;

				UnManagedMethods.SHGetMalloc( out imAlloc ) ;
			
				try
				{
					if ( File.Exists( strFile ) || Directory.Exists( strFile ) )
					{
						if ( DesktopFolder != null )
						{
							int nEaten = 0 ;
							int pdwAttributes = 0 ;

							// The parent directory is parsed against the desktop and the file name
							// against that folder, since IExtractImage is requested from the
							// item's parent folder. A directory path resolves the same way, to its
							// parent and its own name.
							string path = Path.GetDirectoryName( strFile ) ; 
						
							IntPtr pidlFolder = IntPtr.Zero ;
						
							// ParseDisplayName and BindToObject lack PreserveSig, so a path the
							// shell rejects throws rather than returning a zero ID list.
							DesktopFolder.ParseDisplayName( 
								IntPtr.Zero,
								IntPtr.Zero,
								path,
								out nEaten,
								out pidlFolder,
								out pdwAttributes ) ;

							if ( pidlFolder != IntPtr.Zero )
							{
								try
								{
									IShellFolder isfFolder = DesktopFolder.BindToObject( 
										pidlFolder,
										IntPtr.Zero,
										ref __iidShellFolder ) ;

									if ( isfFolder != null )
									{
										try
										{
											string filename = Path.GetFileName( strFile ) ;
												
											IntPtr pidlItem = IntPtr.Zero ; 
										
											isfFolder.ParseDisplayName( 
												IntPtr.Zero,
												IntPtr.Zero,
												filename,
												out nEaten,
												out pidlItem,
												out pdwAttributes ) ;

											if ( pidlItem != IntPtr.Zero )
											{
												try
												{
													// The finally blocks run after GetThumbnailImp
													// returns, in this order: the item ID list is freed,
													// the folder is released, the folder ID list is
													// freed, and the allocator is released last.
													return GetThumbnailImp( pidlItem, isfFolder, width, height ) ;
												}
												finally
												{
													imAlloc.Free( pidlItem ) ;
												}
											}
										}
										finally
										{
											Marshal.ReleaseComObject( isfFolder ) ;
										}
									}
								}
								finally
								{
									imAlloc.Free( pidlFolder ) ; 
								}
							}
						}
					}
				}
				finally
				{
					Marshal.ReleaseComObject( imAlloc ) ;
				}
			}
			return null ;
		}
			
		private static Bitmap GetThumbnailImp( IntPtr pidl, IShellFolder isfItem, int width, int height )
		{
			try
			{
				int inOut = 0 ;

				// Requests IExtractImage for exactly one item from its parent folder; a failed
				// call or cast throws, and the outer catch turns that into null.
				IExtractImage iei = (IExtractImage) isfItem.GetUIObjectOf( 
					IntPtr.Zero,
					1,
					ref pidl,
					ref __iidExtractImage,
					ref inOut ) ;

				if (iei != null)
				{
					try
					{
						System.Text.StringBuilder strLoc = new System.Text.StringBuilder( 260, 260 );
							
						Size sz = new Size( width, height ) ;
						
						IEI_FLAGS flags = IEI_FLAGS.ASPECT ;
					
						IEI_PRIORITY priority = IEI_PRIORITY.MAX ;

						// Size, priority and flags are passed by ref so the extractor can read the
						// request, with ASPECT set, before Extract runs.
						iei.GetLocation( strLoc, strLoc.Capacity, ref priority, ref sz, 0x00000008, ref flags );
				
						IntPtr hbitmapThumbnail = iei.Extract( );
					
						if ( hbitmapThumbnail != IntPtr.Zero )
						{
							try
							{
								// Image.FromHbitmap copies the GDI bitmap, so deleting the handle
								// in finally leaves the returned Bitmap intact.
								return Image.FromHbitmap( hbitmapThumbnail ) ;
							}
							finally
							{
								UnManagedMethods.DeleteObject( hbitmapThumbnail ) ;
							}
						}
					}
					finally
					{
						Marshal.ReleaseComObject( iei ) ;
					}
				}
			}
			catch ( Exception )
			{
				
			}
			return null ;
		}

		/// <summary>
		/// Returns an empty string rather than null when the ID list has no file-system path.
		/// </summary>
		private static string PathFromPidl( IntPtr pidl )
		{
			System.Text.StringBuilder path = new System.Text.StringBuilder( 260, 260 ) ;

			if ( !UnManagedMethods.SHGetPathFromIDList ( pidl, path ) )
			{
				return "" ;
			}
			
			return path.ToString() ;
		}

		/// <summary>
		/// Array.BinarySearch needs these lists kept in ascending order, since an entry inserted
		/// out of order can make lookups miss. Entries are lower case with a leading dot, the form
		/// IsImageFile and IsVideoFile pass after GetExtension and ToLower.
		/// </summary>
		private static string[] __rgstrImageExtensions =
			new string[]
			{
				".bmp",
				".dib",
				".gif",
				".jpeg",
				".jpg",
				".png",
				".tif",
				".tiff",
			};

		private static string[] __rgstrVideoExtensions =
			new string[]
			{
				".asf",
				".avi",
				".mpeg",
				".mpg",
				".wmv",
			};

		public static bool IsQuickTimeExtension( string f )
		{
			return QTFileRegistration.IsQTAudioExtension(f) || QTFileRegistration.IsQTVideoExtension(f);
		}
		
		public static bool IsQuickTimeVideoExtension( string f )
		{
			return QTFileRegistration.IsQTVideoExtension(f);
		}
		
		public static bool IsQuickTimeFile(string str)
		{
			// A null or empty name returns false before Path.GetExtension runs; the extension is
			// then lower-cased before the QuickTime lookup.
			if ( str == null || str.Length == 0 )
			{
				return false;
			}
			string strExtension = Path.GetExtension( str ).ToLower();
			return IsQuickTimeExtension(strExtension);
		}

		public static string[] ImageExtensions
		{
			get
			{
				return __rgstrImageExtensions;
			}
		}

		public static bool IsImageExtension( string f )
		{
			if ( f == null )
			{
				return false ;
			}
					
			return ( Array.BinarySearch( __rgstrImageExtensions, f ) >= 0 ) ;
		}

		public static bool IsImageFile( string str )
		{
			if ( str == null )
			{
				return false;
			}
			string strExtension = Path.GetExtension( str ).ToLower();
			return IsImageExtension(strExtension);
		}

		public static string[] VideoExtensions
		{
			get
			{
				return __rgstrVideoExtensions;
			}
		}

		public static bool IsVideoExtension( string f )
		{
			if ( f == null )
			{
				return false ;
			}

			// The fixed list is checked first, then QTFileRegistration, so QuickTime video
			// extensions also count as video.
			if ( Array.BinarySearch( __rgstrVideoExtensions, f ) >= 0 )
			{
				return true ;
			}
			if ( IsQuickTimeVideoExtension( f ) )
			{
				return true;
			}
			return false;
		}

		public static bool IsVideoFile( string str )
		{
			if ( str == null )
			{
				return false;
			}
			string strExtension = Path.GetExtension( str ).ToLower();
			return IsVideoExtension( strExtension );
		}

	}

	internal struct StartupInput
	{
		public int GdiplusVersion;
		public IntPtr DebugEventCallback;
		public bool SuppressBackgroundThread;
		public bool SuppressExternalCodecs;

		/// <summary>
		/// Returns version 1 with both suppress flags false; DebugEventCallback keeps the
		/// IntPtr.Zero it gets from default construction.
		/// </summary>
		public static StartupInput GetDefaultStartupInput()
		{
			StartupInput result = new StartupInput();

			result.GdiplusVersion = 1;
			result.SuppressBackgroundThread = false;
			result.SuppressExternalCodecs = false;
			
			return result;
		}
	}
}
