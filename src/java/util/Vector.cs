using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	/// <summary>
	/// A growable list with Java's Vector semantics. The elements are kept as objects, as Java
	/// keeps them after erasure, so a typed vector and the raw Vector made from it share one list.
	/// </summary>
	public class Vector<T>
	{
		internal List<object> list_;

		public Vector ()
		{
			list_ = new List<object> ();
		}

		internal Vector (List<object> list)
		{
			list_ = list;
		}

		/// <summary>
		/// The backing list of the elements, for sorting in place.
		/// </summary>
		public IList List {
			get { return list_; }
		}

		/// <summary>
		/// The raw Vector over the same elements: a change through either shows in both.
		/// </summary>
		public static explicit operator Vector (Vector<T> source)
		{
			return source == null ? null : new Vector (source.list_);
		}

		public int Size ()
		{
			return list_.Count;
		}

		public int Count {
			get { return list_.Count; }
		}

		public T this [int index] {
			get { return (T)list_ [index]; }
		}

		public bool IsEmpty ()
		{
			return list_.Count == 0;
		}

		public bool Add (T element)
		{
			list_.Add (element);
			return true;
		}

		public T ElementAt (int index)
		{
			return (T)list_ [index];
		}

		public T FirstElement ()
		{
			if (list_.Count == 0) {
				throw new System.InvalidOperationException ("Vector is empty");
			}
			return (T)list_ [0];
		}

		public T LastElement ()
		{
			if (list_.Count == 0) {
				throw new System.InvalidOperationException ("Vector is empty");
			}
			return (T)list_ [list_.Count - 1];
		}

		public void SetElementAt (T element, int index)
		{
			list_ [index] = element;
		}

		public void InsertElementAt (T element, int index)
		{
			list_.Insert (index, element);
		}

		public void RemoveElementAt (int index)
		{
			list_.RemoveAt (index);
		}

		/// <summary>
		/// Removes the first element equal to element; false when there is none.
		/// </summary>
		public bool Remove (T element)
		{
			return list_.Remove (element);
		}

		public void RemoveAllElements ()
		{
			list_.Clear ();
		}

		public void Clear ()
		{
			list_.Clear ();
		}

		public bool Contains (T element)
		{
			return list_.Contains (element);
		}

		public T[] ToArray ()
		{
			T[] array = new T[list_.Count];
			for (int i = 0; i < array.Length; i++) {
				array [i] = (T)list_ [i];
			}
			return array;
		}

		public IEnumerator<T> GetEnumerator ()
		{
			foreach (object element in list_) {
				yield return (T)element;
			}
		}
	}

	/// <summary>
	/// The raw Vector, holding elements of any type.
	/// </summary>
	public class Vector : Vector<object>
	{
		public Vector ()
		{
		}

		internal Vector (List<object> list) : base (list)
		{
		}
	}
}
