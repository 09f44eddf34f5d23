/*
 * Keeps a growable array of GImageIndex entries in which any index that is read or written extends
 * the array. Each stored change is reported to an owner through IImageIndexCollectionChanged so
 * the owner (GNode) can re-measure and redraw.
 */
using System;

namespace Grouper.CustomControls
{
	public class GImageIndexCollection
	{
		protected GImageIndex[] indexCollection = null;
		protected IImageIndexCollectionChanged owner = null;

		public int Count
		{
			get 
			{
				if (indexCollection == null)
					return 0;
				else
					return indexCollection.Length; 
			}
		}

		public IImageIndexCollectionChanged Owner
		{
			get { return owner; }
			set { owner = value; } 
		}

		/// <summary>
		/// Writing at Count grows the array by one: from empty, Count is 0, so slot 0 is set and 0
		/// is returned. Adding null still grows the array but notifies no owner, since null equals
		/// the new empty slot.
		/// </summary>
		public int Add(GImageIndex gii)
		{
			this[Count] = gii;
			return Count - 1; // indicate the index added
		}

		public void RemoveAt(int index)
		{
			if (indexCollection.Length == 1)
			{
				indexCollection = null;
				UpdateOwner();
				return;
			}

			GImageIndex[] newIndexCollection = new GImageIndex[indexCollection.Length - 1];
			int j = 0;

			for (int i = 0; i < indexCollection.Length; i++)
			{
				if (i != index)
				{
					newIndexCollection[j] = indexCollection[i];
					j++;
				}
			}

			indexCollection = newIndexCollection;
			UpdateOwner();
		}

		public GImageIndex this[int index] 
		{ 
			get 
			{ 
				ExpandToAccomodateIndex(index);
				return (GImageIndex)indexCollection[index];	
			}
			
			set 
			{
                ExpandToAccomodateIndex(index);
				if(!object.Equals(value, indexCollection[index]))
				{
					if(value != null)
					{
    					value.Owner = this;
					}

					indexCollection[index] = value;

					UpdateOwner();
				}
			} 
		}

		/// <summary>
		/// Grows to exactly index + 1 slots and copies the old entries, so an array of length 2
		/// asked for index 5 becomes 6 long with slots 2 to 5 null.
		/// </summary>
		protected void ExpandToAccomodateIndex(int index)
		{
			if (indexCollection == null)
			{
				indexCollection = new GImageIndex[index + 1];
				return;
			}

			if (index < indexCollection.Length)
				return;

			GImageIndex[] newIndexCollection = new GImageIndex[index + 1];

			for (int i = 0; i < indexCollection.Length; i++)
				newIndexCollection[i] = indexCollection[i];

			indexCollection = newIndexCollection;
		}

		public void Clear()
		{
			indexCollection = null;
		}
		
		public void UpdateOwner()
		{
			if (owner != null)
				owner.Changed();
		}

		public interface IImageIndexCollectionChanged
		{
			void Changed();
		}
	}
}
