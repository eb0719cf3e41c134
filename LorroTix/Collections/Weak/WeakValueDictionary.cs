/*
 * Maps keys to values that are held only through weak references, so a value nothing else holds
 * can be collected and its key then dropped. Each value is wrapped in a WeakValue and stored in a
 * ConcurrentDictionary that every member reads or writes. Dead entries are cleared in several
 * ways: by a per-key LostValueFinder whose finalizer checks after garbage collections, by
 * TryGetValue, by an enumeration that runs to its end, and by Count, which sweeps before it
 * counts.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LorroTix.Collections.Weak
{
	public class WeakValueDictionary<K, V> : IDictionary<K, V> where V : class
	{
		public WeakValueDictionary()
		{
			_internalDictionary = new ConcurrentDictionary<K, WeakValue>();
		}

		public void Add(KeyValuePair<K, V> item)
		{
			Add(item.Key, item.Value);
		}

		public void Add(K key, V value)
		{
			// The ConcurrentDictionary's IDictionary Add throws ArgumentException when the key is
			// already present, and in that case no finder is created.
			_internalDictionary.Add(key, new WeakValue(value));
			// The finder is left unreferenced on purpose. Its finalizer runs after a collection
			// and removes the key once the value is gone. Each Add, or set of a new key, makes the
			// key's one finder.
			new LostValueFinder(this, key);
		}

		public void Clear()
		{
			_internalDictionary.Clear();
		}

		public bool Contains(KeyValuePair<K, V> item)
		{
			WeakValue weakValue;
			bool exists = _internalDictionary.TryGetValue(item.Key, out weakValue);
			if (!exists)
			{
				return false;
			}

			// Target is read into a local before IsAlive is tested, so the local keeps the value
			// reachable; testing IsAlive first could let the value be collected before it is read.
			object target = weakValue.Target;

			// object.Equals calls the value's own Equals, so a distinct instance that compares
			// equal also counts as contained.
			return weakValue.IsAlive && object.Equals(target, item.Value);
		}

		public bool ContainsKey(K key)
		{
			return _internalDictionary.ContainsKey(key);
		}

		/// <summary>
		/// Only live entries are written, packed one after another from arrayIndex on; apart from
		/// normal array indexing there is no bounds check.
		/// </summary>
		public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
		{
			foreach (var kvp in _internalDictionary)
			{
				object target = kvp.Value.Target;
				if (kvp.Value.IsAlive)
				{
					array[arrayIndex] = new KeyValuePair<K, V>(kvp.Key, (V)target);
					++arrayIndex;
				}
			}
		}

		/// <summary>
		/// The finders test this flag, so a finder finalized after this dictionary leaves the inner
		/// dictionary alone.
		/// </summary>
		~WeakValueDictionary()
		{
			_isFinalized = true;
		}

		/// <summary>
		/// As an iterator, none of this runs until the first MoveNext, and the removal after the
		/// loop runs only when the caller enumerates to the end; a loop that stops early removes
		/// nothing.
		/// </summary>
		public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
		{
			List<KeyValuePair<K, WeakValue>> keysToRemove = null;
			foreach (var pair in _internalDictionary)
			{
				object target = pair.Value.Target;
				if (pair.Value.IsAlive)
				{
					yield return new KeyValuePair<K, V>(pair.Key, (V)target);
				}
				else
				{
					// Remove the key from the dictionary while we're at it...
					if (keysToRemove == null)
					{
						keysToRemove = new List<KeyValuePair<K, WeakValue>>();
					}

					// The dead wrapper is kept with its key, so a value set meanwhile is not removed.
					keysToRemove.Add(pair);
				}
			}

			if (keysToRemove != null)
			{
				foreach (var entry in keysToRemove)
				{
					_internalDictionary.Remove(entry);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool Remove(K key)
		{
			return _internalDictionary.Remove(key);
		}

		public bool Remove(KeyValuePair<K, V> item)
		{
			// Removes the entry only while its stored value is alive and equals the pair's value.
			WeakValue weakValue;
			if (!_internalDictionary.TryGetValue(item.Key, out weakValue))
			{
				return false;
			}

			object target = weakValue.Target;
			return weakValue.IsAlive && object.Equals(target, item.Value)
				&& _internalDictionary.Remove(new KeyValuePair<K, WeakValue>(item.Key, weakValue));
		}

		/// <summary>
		/// Count calls this to drop every entry whose value has already been collected.
		/// </summary>
		private void ScavangeLostKeys()
		{
			List<KeyValuePair<K, WeakValue>> keysToRemove = null;
			foreach (var kvp in _internalDictionary)
			{
				if (!kvp.Value.IsAlive)
				{
					if (keysToRemove == null)
					{
						keysToRemove = new List<KeyValuePair<K, WeakValue>>();
					}

					keysToRemove.Add(kvp);
				}
			}

			if (keysToRemove != null)
			{
				foreach (var entry in keysToRemove)
				{
					_internalDictionary.Remove(entry);
				}
			}
		}

		public bool TryGetValue(K key, out V value)
		{
			WeakValue weakValue;
			bool exists = _internalDictionary.TryGetValue(key, out weakValue);
			if (exists)
			{
				object target = weakValue.Target;
				if (weakValue.IsAlive)
				{
					value = (V)target;
				}
				else
				{
					exists = false;
					value = null;
					// Removes only this dead wrapper, not a value set for the key meanwhile.
					_internalDictionary.Remove(new KeyValuePair<K, WeakValue>(key, weakValue));
				}
			}
			else
			{
				exists = false;
				value = null;
			}

			return exists;
		}

		public int Count
		{
			get
			{
				// A value collected after this sweep is still counted.
				ScavangeLostKeys();
				return _internalDictionary.Count;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public V this[K key]
		{
			get
			{
				// A missing key throws KeyNotFoundException from the inner dictionary, and a dead
				// value throws the same exception below.
				WeakValue weakValue = _internalDictionary[key];
				Object target = weakValue.Target;
				if (!weakValue.IsAlive)
				{
					throw new KeyNotFoundException();
				}
				return (V)target;
			}
			set
			{
				// A key already present keeps the finder made when it was added.
				bool isNewKey = !_internalDictionary.ContainsKey(key);
				_internalDictionary[key] = new WeakValue(value);
				if (isNewKey)
				{
					new LostValueFinder(this, key);
				}
			}
		}

		public ICollection<K> Keys
		{
			get
			{
				// IsAlive is checked without holding the value, so a listed key can lose its value
				// right afterward.
				var keys = new List<K>(_internalDictionary.Count);

				foreach (var kvp in _internalDictionary)
				{
					if (kvp.Value.IsAlive)
					{
						keys.Add(kvp.Key);
					}
				}

				return keys;
			}
		}

		public ICollection<V> Values
		{
			get
			{
				var values = new List<V>(_internalDictionary.Count);

				foreach (WeakValue weakValue in _internalDictionary.Values)
				{
					object target = weakValue.Target;
					if (weakValue.IsAlive)
					{
						values.Add((V)target);
					}
				}

				return values;
			}
		}


		private class LostValueFinder
		{
			public LostValueFinder(WeakValueDictionary<K, V> dictionary, K key)
			{
				_dictionary = dictionary;
				_key = key;
			}

			/// <summary>
			/// This runs when a collection finds the finder unreachable. Re-registering while the
			/// value lives makes it run again after a later collection, so the check repeats until
			/// the value dies; if the key is gone, it stops.
			/// </summary>
			~LostValueFinder()
			{
				WeakValue weakValue;
				if (!_dictionary._isFinalized && _dictionary._internalDictionary.TryGetValue(_key, out weakValue))
				{
					if (weakValue.IsAlive)
					{
						GC.ReRegisterForFinalize(this);
					}
					else
					{
						// Removes only the dead wrapper it saw, not a value set for the key meanwhile.
						_dictionary._internalDictionary.Remove(new KeyValuePair<K, WeakValue>(_key, weakValue));
					}
				}
			}

			private WeakValueDictionary<K, V> _dictionary;
			private K _key;
		}


		private class WeakValue : WeakReference
		{
			/// <summary>
			/// The value must not be null, because its hash code is read here; trackResurrection
			/// true keeps the reference valid while the value is being finalized.
			/// </summary>
			public WeakValue(V value)
				: base(value, true)
			{
				// The hash is stored so the wrapper keeps the same hash after its value is
				// collected.
				_hashCode = value.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				int hashCode = obj.GetHashCode();
				if (hashCode != _hashCode)
				{
					return false;
				}

				// A dead wrapper equals only itself; a live wrapper also equals any object that
				// equals its target.
				return object.ReferenceEquals(obj, this) || (IsAlive && obj.Equals(Target));
			}

			public override int GetHashCode()
			{
				return _hashCode;
			}

			private int _hashCode;
		}


		private bool _isFinalized;
		private IDictionary<K, WeakValue> _internalDictionary;
	}
}
