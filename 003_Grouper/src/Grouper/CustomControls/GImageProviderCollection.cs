/*
 * GImageProviderCollection keeps image providers in an array that is null while empty and grows by
 * one on each Add. GImageIndex points at an image by a provider index and an image index within
 * that provider, and adds rotation, gray and flag settings. Changing Gray or calling Set passes
 * the change on to the owning GImageIndexCollection through UpdateOwner, but the constructors and
 * the Rotation and Flags setters do not. For XML serialization, Rotation and Gray are written,
 * while the owner, indices and flags are marked XmlIgnore.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Grouper.CustomControls
{
	//
	// Collection of GIImageProviders's
	//
	public class GImageProviderCollection : IEnumerable
	{
		/******************************** PUBLIC ********************************/

		#region Properties

		public int Count
		{
			// Count is zero both before the first Add and after Clear, since both leave the array
			// null.
			get { return this.providers == null ? 0 : this.providers.Length; }
		}

		public GList Owner
		{
			get { return this.owner; }
			set { this.owner = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Each call copies everything into an array one longer, so n adds copy n(n-1)/2 entries in
		/// total. The return value is the new item's position, for example 2 for the third add.
		/// Null providers are stored like any other.
		/// </summary>
		public int Add( GIImageProvider p )
		{
			if ( this.providers == null )
			{
				this.providers = new GIImageProvider[1];
				this.providers[0] = p;
				return 0;
			}

			GIImageProvider[] temp = new GIImageProvider[ this.providers.Length + 1 ];
			for ( int i = 0; i < this.providers.Length; i++ )
				temp[i] = this.providers[i];

			temp[temp.Length-1] = p;
			this.providers = temp;

			return this.providers.Length - 1;
		}

		#endregion

		public GIImageProvider this[ int index ]
		{
			// Before the first Add the array is null, so any index fails here rather than giving
			// an out-of-range error.
			get{ return this.providers[ index ]; }
		}
		

		#region IEnumerable Members

		public void Clear()
		{
			this.providers = null;
		}

		public IEnumerator GetEnumerator()
		{
			// Returns an empty enumerator when nothing has been added, so a foreach over an
			// empty collection runs zero times.
			if ( this.providers == null )
				return new GIImageProvider[0].GetEnumerator();
			return this.providers.GetEnumerator();
		}

		#endregion

		/******************************** PROTECTED ********************************/

		protected GIImageProvider[] providers;
		protected GList owner;
	}

	//
	// Class for an image index - an image on disk or in the memory..
	//
	public class GImageIndex
	{
		/***************************** PUBLIC ******************************/

		#region Properties

		[XmlIgnore]
		public GImageIndexCollection Owner
		{
			get { return this.owner; }
			set { this.owner = value; }
		}

		[XmlIgnore]
		public int ImageIndex
		{
			get { return this.imageIndex; }
		}

		public System.Drawing.RotateFlipType Rotation
		{
			get { return this.rotation; }
			set { this.rotation = value; }
		}

		[XmlIgnore]
		public int ImageProviderIndex
		{
			get{ return this.imageProviderIndex; }
		}

		public bool Gray
		{
			get{ return this.gray; }
			set 
			{
				// The owner is notified only when the value really changes.
				if ( this.gray != value )
				{
					this.gray = value;
					this.UpdateOwner();
				}
			}
		}

		[XmlIgnore]
		public uint Flags
		{
			get{ return this.flags; }
			set{ this.flags = value; }
		}

		#endregion

		/***************************** PROTECTED ******************************/

		protected System.Drawing.RotateFlipType rotation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
		protected bool gray = false;

		public GImageIndex( int pIndex, int iIndex )
		{
			this.imageIndex = iIndex;
			this.imageProviderIndex = pIndex;
		}

		public GImageIndex( int pIndex, int iIndex, uint f ) : this(pIndex, iIndex )
		{
			this.flags = f;
		}

		public void Set( int pIndex, int iIndex )
		{
			this.imageIndex = iIndex;
			this.imageProviderIndex = pIndex;
			// Unlike Gray, Set notifies the owner even when the values are unchanged.
			this.UpdateOwner();
		}

		public void Set( int pIndex, int iIndex, uint f )
		{
			this.imageIndex = iIndex;
			this.imageProviderIndex = pIndex;
			this.flags = f;
			this.UpdateOwner();
		}

		protected void UpdateOwner()
		{
			// An index with no owner keeps its changes to itself.
			if ( this.owner != null )
				this.owner.UpdateOwner();
		}

		protected GImageIndexCollection owner;
		protected int imageIndex;
		protected int imageProviderIndex;
		protected uint flags;
	}
}
