/*
 * Read-only list wrapper whose private List is not changed after construction. Each change method
 * copies the whole list, applies one edit and wraps the copy in a new instance. Create copies its
 * input, and a null input yields the shared Empty instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace ModelCoreWrapper
{
	[Serializable]
	public class ImmutableList<T> : IReadOnlyList<T>
	{
		public static ImmutableList<T> Empty = new ImmutableList<T>(new List<T>());

		private List<T> m_list;

		public virtual T this[int argIndex]
		{
			get
			{
				// Out-of-range indexes throw from the underlying List.
				return m_list[argIndex];
			}
		}

		public virtual int Count
		{
			get
			{
				return m_list.Count;
			}
		}

		private ImmutableList(List<T> argOrg)
		{
			m_list = argOrg;
		}

		public static ImmutableList<T> Create(IEnumerable<T> argList)
		{
			if (argList == null)
			{
				return Empty;
			}
			return new ImmutableList<T>(new List<T>(argList));
		}

		public virtual IEnumerator<T> GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		public virtual System.Collections.IEnumerator GetEnumerator2()
		{
			return m_list.GetEnumerator();
		}

		/// <summary>
		/// Non-generic enumeration goes through GetEnumerator2, which returns the same underlying
		/// enumerator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator2();
		}

		/// <summary>
		/// Each call costs a full copy; the original instance keeps its contents.
		/// </summary>
		public ImmutableList<T> AddToNew(T argValue)
		{
			var newList = new List<T>(m_list);
			newList.Add(argValue);
			return new ImmutableList<T>(newList);
		}

		public ImmutableList<T> ReplaceInNew(int argIndex, T argValue)
		{
			var newList = new List<T>(m_list);
			newList[argIndex] = argValue;
			return new ImmutableList<T>(newList);
		}

		public ImmutableList<T> RemoveAtInNew(int argIndex)
		{
			var newList = new List<T>(m_list);
			newList.RemoveAt(argIndex);
			return new ImmutableList<T>(newList);
		}

		public T ElementAtOrDefault(int argIndex)
		{
			// Returns default(T) instead of throwing, e.g. null for reference types or 0 for int.
			if (argIndex > -1 && argIndex < Count)
			{
				return m_list[argIndex];
			}
			return default(T);
		}

		public int IndexOf(T argItem)
		{
			return m_list.IndexOf(argItem);
		}

		/// <summary>
		/// Returns the first index whose element satisfies argFunc, or -1 when none does or the
		/// list is empty.
		/// </summary>
		public int FindIndex(Predicate<T> argFunc)
		{
			for (int i = 0; i < m_list.Count; i++)
			{
				if (argFunc(m_list[i]))
				{
					return i;
				}
			}
			return -1;
		}
	}
}
