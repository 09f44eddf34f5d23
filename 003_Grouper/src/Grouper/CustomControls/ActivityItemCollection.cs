using System;
using System.Collections;
using Grouper;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A strongly-typed collection of <see cref="ActivityItem"/> objects.
	/// </summary>
	[Serializable]
	public class ActivityItemCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActivityItemCollection"/> class.
		/// </summary>
		public ActivityItemCollection()
		{
		}

		/// <summary>
		/// Gets or sets the <see cref="ActivityItem"/> with the specified index.
		/// </summary>
		public ActivityItem this[int index]
		{
			// The cast throws InvalidCastException for a non-ActivityItem, but OnValidate already
			// prevents one from being stored.
			get { return ((ActivityItem) List[index]); }
			set { List[index] = value; }
		}

		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The <see cref="ActivityItem"/> to add.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(ActivityItem value)
		{
			int index = List.Add(value);
			return index;
		}

		/// <summary>
		/// Determines the index of a specific item in the <see cref="ActivityItemCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="ActivityItem"/> to locate.</param>
		/// <returns>The index of value if found in the list; otherwise, -1.</returns>
		public int IndexOf(ActivityItem value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts the element at the specified index of the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <see cref="ActivityItem"/> to insert.</param>
		public void Insert(int index, ActivityItem value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of the specified <see cref="ActivityItem"/>.
		/// </summary>
		/// <param name="value">The <see cref="ActivityItem"/> to remove from the collection.</param>
		/// <exception cref="ArgumentException">The specified <see cref="ActivityItem"/> was not found in the collection.</exception>
		public void Remove(ActivityItem value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Determines if a specific <see cref="ActivityItem"/> exists in the collection.
		/// </summary>
		/// <param name="value">The <see cref="ActivityItem"/> to locate.</param>
		/// <returns><b>True</b> if the value is found in the collection; otherwise, <b>false</b>.</returns>
		/// <seealso cref="IndexOf"/>
		public bool Contains(ActivityItem value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Performs additional custom processes when inserting a new ActivityItem instance into the collection.
		/// </summary>
		/// <param name="index">The index at which to insert value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsert(int index, Object value)
		{
			// CollectionBase also calls OnValidate before this hook, so this check repeats it and
			// keeps the parameter name in the exception.
			if (!(value is ActivityItem) )
				throw new System.ArgumentException ("value must be of type ActivityItem", "value");
		}

		/// <summary>
		/// Performs additional custom processes when removing an <see cref="ActivityItem"/> instance from the collection.
		/// </summary>
		/// <param name="index">The index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected override void OnRemove(int index, Object value)
		{
			// Guards removal of a foreign object that could only enter through the untyped IList
			// interface.
			if (!(value is ActivityItem) )
				throw new System.ArgumentException ("value must be of type ActivityItem", "value");
		}

		/// <summary>
		/// Performs additional custom processes when setting a value in the collection.
		/// </summary>
		/// <param name="index">The index at which oldValue can be found.</param>
		/// <param name="oldValue">The value to replace with newValue.</param>
		/// <param name="newValue">The new value of the element at index.</param>
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			// Rejects a null replacement too, since null is not an ActivityItem.
			if (!(newValue is ActivityItem) )
				throw new System.ArgumentException ("newValue must be of type ActivityItem", "newValue");
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		protected override void OnValidate(Object value)
		{
			// Runs before every insert, set and remove, so null and other types never enter the
			// list.
			if (!(value is ActivityItem) )
				throw new System.ArgumentException ("value must be of type ActivityItem");
		}
		
		
	}
}
