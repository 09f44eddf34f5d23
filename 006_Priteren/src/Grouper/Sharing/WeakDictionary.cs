using System;
using System.Collections;

namespace Grouper.Sharing
{
  /// <summary>
  /// Summary description for WeakDictionary.
  /// </summary>
  public class WeakDictionary : IDictionary
  {
		/// <summary>
		/// Maps each key to a WeakReference, or to null when a null value was stored; an explicit
		/// null value is kept and is never pruned.
		/// </summary>
		Hashtable dict = new Hashtable();
		public WeakDictionary()
		{
		}
    /// <summary>
    /// Gets a value indicating whether the System.Collections.IDictionary has a fixed size.
    /// </summary>
    /// <value>
    /// true if the System.Collections.IDictionary has a fixed size; otherwise, false.
    /// </value>
    public bool IsFixedSize
    {
      get {return dict.IsFixedSize; }
    }
    /// <summary>
    /// Gets a value indicating whether the System.Collections.IDictionary is read-only.
    /// </summary>
    /// <value>
    /// true if the System.Collections.IDictionary is read-only; otherwise, false.
    /// </value>
    public bool IsReadOnly
    {
      get {return dict.IsReadOnly; }
    }
    /// <summary>
    /// Gets or sets the element with the specified key.
    /// </summary>
    /// <value>
    /// The element with the specified key.
    /// </value>
    public object this[object key]
    {
      get
      {
        // Missing keys and keys stored with a null value both read as null.
        WeakReference r = (WeakReference)dict[key];
        if (r == null)
          return null;
        // Target is read twice, so an object collected in between can return null even though the
        // first check saw it alive.
        if (r.Target == null)
          dict.Remove(key);
        // A dead entry is removed the moment it is read, so reads can change the underlying table.
        return r.Target;
      }
      set
      {
        // Storing null keeps the key in place with no reference, as opposed to removing it.
        if (value != null)
		  dict[key] = new WeakReference(value);
        else
		  dict[key] = null;
      }
    }
    /// <summary>
    /// Gets an System.Collections.ICollection object containing the keys of the System.Collections.IDictionary.
    /// </summary>
    /// <returns>
    /// A System.Collections.ICollection object containing the keys of the System.Collections.IDictionary.
    /// </returns>
    public ICollection Keys
    {
      get {
        // Prunes first so that collected entries are not reported; an object can still be
        // collected after this returns.
        Prune();
        return new ArrayList(dict.Keys);
      }
    }
    /// <summary>
    /// Gets an System.Collections.ICollection object containing the values in the System.Collections.IDictionary.
    /// </summary>
    /// <returns>
    /// An System.Collections.ICollection object containing the values in the System.Collections.IDictionary.
    /// </returns>
    public ICollection Values
    {
      get {
        ArrayList values = new ArrayList();
        // Walks a copy of the keys because dead entries are removed during the walk.
        foreach (object key in new ArrayList(dict.Keys))
        {
          WeakReference r = (WeakReference)dict[key];
          if (r == null)
            values.Add(null);
          else
            {
	          // Target is read once into a local so that the object cannot be collected between
	          // the check and the Add.
	          object o = r.Target;
	          if (o != null)
	            values.Add(o);
	          else
	            dict.Remove(key);
            }
        }
        return values;
      }
    }
    /// <summary>
    /// Adds an element with the provided key and value to the System.Collections.IDictionary.
    /// </summary>
    /// <param name="key">
    /// The System.Object to use as the key of the element to add.
    /// </param>
    /// <param name="value">
    /// The System.Object to use as the value of the element to add.
    /// </param>
    public void Add(object key, object value)
    {
      // Throws like Hashtable.Add when the key already exists, even if the existing entry is dead.
      if (value != null)
        dict.Add(key,new WeakReference(value));
      else
        dict.Add(key,null);
    }

    /// <summary>
    /// Removes all elements from the System.Collections.IDictionary.
    /// </summary>
    public void Clear()
    {
      dict.Clear();
    }

    /// <summary>
    /// Determines whether the System.Collections.IDictionary contains an element with the specified key.
    /// </summary>
    /// <param name="key">
    /// The key to locate in the System.Collections.IDictionary.
    /// </param>
    /// <returns>
    /// true if the System.Collections.IDictionary contains an element with the key; otherwise, false.
    /// </returns>
    public bool Contains(object key)
    {
      // A key stored with a null value counts as present; a key whose target has been collected
      // does not, but it is not removed here.
      if (dict.Contains(key))
      {
        WeakReference r = (WeakReference)dict[key];
        if (r == null)
          return true;
        if (r.Target != null)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Enumeration is not supported.
    /// </summary>
    public IDictionaryEnumerator GetEnumerator()
    {
      // No enumerator is offered because entries can die during a walk; use Keys, Values or
      // StrongDictionary instead.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Enumeration is not supported.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Removes the element with the specified key from the System.Collections.IDictionary.
    /// </summary>
    /// <param name="key">
    /// The key of the element to remove.
    /// </param>
    public void Remove(object key)
    {
      // Does nothing when the key is missing.
      dict.Remove(key);
    }
    /// <summary>
    /// Gets the number of elements contained in the System.Collections.ICollection.
    /// </summary>
    /// <returns>
    /// The number of elements contained in the System.Collections.ICollection.
    /// </returns>
    public int Count
    {
      get
      {
        // The count includes null-valued entries and can still drop once this returns.
        Prune();
        return dict.Count;
      }
    }

    /// <summary>
    /// Gets a value indicating whether access to the System.Collections.ICollection is synchronized (thread-safe).
    /// </summary>
    public bool IsSynchronized
    {
      get
      {
        return dict.IsSynchronized;
      }
    }

    /// <summary>
    /// Gets an object that can be used to synchronize access to the System.Collections.ICollection.
    /// </summary>
    /// <returns>
    /// An object that can be used to synchronize access to the System.Collections.ICollection.
    /// </returns>
    public object SyncRoot
    {
      get
      {
        return dict.SyncRoot;
      }
    }

    /// <summary>
    /// Copying is not supported.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      throw new NotSupportedException();
    }
    /// <summary>
    /// Removes only entries whose target has been collected; entries stored with an explicit null
    /// value stay.
    /// </summary>
    public void Prune()
    {
      foreach (object key in new ArrayList(dict.Keys))
      {
        WeakReference r = (WeakReference)dict[key];
        if (r != null)
        {
          if (r.Target == null)
	          dict.Remove(key);
        }
      }
    }
    /// <summary>
    /// An IDictionary interface to a prunned copy of the WeakDictionary.
    /// </summary>
    public IDictionary StrongDictionary
    {
      get {
        // Builds strong references in a new table, so values in the snapshot cannot be collected
        // while the caller holds it.
        IDictionary values = new Hashtable();
        foreach (object key in new ArrayList(dict.Keys))
        {
          WeakReference r = (WeakReference)dict[key];
          if (r == null)
            values[key] = null;
          else
            {
	          object o = r.Target;
	          if (o != null)
	            values[key] = o;
	          else
	            dict.Remove(key);
            }
        }
        return values;
      }
    }
  }
}
