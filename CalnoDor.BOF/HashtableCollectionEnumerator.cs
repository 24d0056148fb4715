/*
 * Enumerates a HashtableCollection by wrapping the enumerator of its InnerHash and passing
 * MoveNext, Reset, Current and Entry straight through. Keys are cast to string, so a non-string
 * key makes Key throw InvalidCastException. The explicit IDictionaryEnumerator members return the
 * same key and value.
 */
using System.Collections;

namespace CalnoDor.BOF
{
	public class HashtableCollectionEnumerator : IDictionaryEnumerator
	{
		private IDictionaryEnumerator innerEnumerator;

		internal HashtableCollectionEnumerator(HashtableCollection enumerable)
		{
			innerEnumerator = enumerable.InnerHash.GetEnumerator();
		}

		public string Key
		{
			get
			{
				return (string) innerEnumerator.Key;
			}
		}


		object IDictionaryEnumerator.Key
		{
			get
			{
				return this.Key;
			}
		}

		public object Value
		{
			get
			{
				return innerEnumerator.Value;
			}
		}


		object IDictionaryEnumerator.Value
		{
			get
			{
				return this.Value;
			}
		}

		public DictionaryEntry Entry
		{
			get
			{
				return innerEnumerator.Entry;
			}
		}

		public void Reset()
		{
			innerEnumerator.Reset();
		}

		public bool MoveNext()
		{
			return innerEnumerator.MoveNext();
		}

		public object Current
		{
			get
			{
				return innerEnumerator.Current;
			}
		}
	}
}
