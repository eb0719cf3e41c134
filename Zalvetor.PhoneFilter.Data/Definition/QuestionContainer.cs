/*
 * Holds an ordered list of question categories together with three lookup indexes: questions by
 * Id, gallery items by Id, and each gallery item mapped to the gallery question that contains it.
 * Add appends a category and flattens its inner sequences into questions for AddIndexes, and the
 * Get methods read only those indexes. Clear empties the list and every index together, while
 * Remove drops the category from the list alone. Most non-generic IList members throw
 * NotSupportedException; the non-generic Add forwards to the typed Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Definition
{
	public class QuestionContainer : ICollection<QuestionCategory>, IList
	{
		private readonly List<QuestionCategory> _categories = new List<QuestionCategory>();
		private readonly Dictionary<GalleryItem, IGalleryQuestion> _itemsToQuestions = new Dictionary<GalleryItem, IGalleryQuestion>();
		private readonly Dictionary<Guid, IQuestion> _questions = new Dictionary<Guid, IQuestion>();
		private readonly Dictionary<Guid, GalleryItem> _galleryItems = new Dictionary<Guid, GalleryItem>();

		/// <summary>
		/// Called from Add for each question of a new category; a gallery question also registers
		/// every item it enumerates.
		/// </summary>
		private void AddIndexes(IEnumerable<IQuestion> item)
		{
			foreach (var question in item)
			{
				// Indexer assignment rather than Add, so a repeated Id replaces the earlier entry
				// instead of throwing, and the category added last wins.
				_questions[question.Id] = question;

				var galleryQuestion = question as IGalleryQuestion;
				if (galleryQuestion != null)
				{
					foreach (var galleryItem in galleryQuestion)
					{
						_galleryItems[galleryItem.Id] = galleryItem;
						// Keyed by the GalleryItem object itself, so the lookup in
						// GetQuestion(GalleryItem) depends on GalleryItem's own equality, not on
						// its Id.
						_itemsToQuestions[galleryItem] = galleryQuestion;
					}
				}
			}
		}

		/// <summary>
		/// An unknown Id gives null rather than an exception.
		/// </summary>
		public IQuestion GetQuestion(Guid id)
		{
			IQuestion question;
			return _questions.TryGetValue(id, out question) ? question : null;
		}

		public GalleryItem GetGalleryItem(Guid id)
		{
			// Guid.Empty maps to the shared GalleryItem.NA instead of a lookup; PhoneReader passes
			// stored value Ids here, so an empty value Id reads back as NA.
			if(id == Guid.Empty)
			{
				return GalleryItem.NA;
			}

			GalleryItem galleryItem;
			return _galleryItems.TryGetValue(id, out galleryItem) ? galleryItem : null;
		}

		/// <summary>
		/// A PositionGalleryItem carries its Owner, so it is answered without the index; any other
		/// item that was never indexed gives null.
		/// </summary>
		public IGalleryQuestion GetQuestion(GalleryItem item)
		{
			var positionItem = item as PositionGalleryItem;
			if (positionItem != null)
			{
				return positionItem.Owner;
			}

			IGalleryQuestion question;
			return _itemsToQuestions.TryGetValue(item, out question) ? question : null;
		}

		public void Add(QuestionCategory item)
		{
			_categories.Add(item);
			// Indexes are built when the category is added, so questions or items put into the
			// category afterwards cannot be looked up.
			AddIndexes(item.SelectMany(i => i));
		}

		public void Clear()
		{
			_categories.Clear();
			_itemsToQuestions.Clear();
			_questions.Clear();
			_galleryItems.Clear();
		}

		public bool Contains(QuestionCategory item)
		{
			return _categories.Contains(item);
		}

		public void CopyTo(QuestionCategory[] array, int arrayIndex)
		{
			_categories.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes only from the category list; the indexes keep the removed category's questions
		/// and items until Clear.
		/// </summary>
		public bool Remove(QuestionCategory item)
		{
			return _categories.Remove(item);
		}

		public int Count
		{
			get { return _categories.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public IEnumerator<QuestionCategory> GetEnumerator()
		{
			return _categories.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region Not Supported

		public void CopyTo(Array array, int index)
		{
			throw new NotSupportedException();
		}

		public object SyncRoot
		{
			get { throw new NotSupportedException(); }
		}

		public bool IsSynchronized
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// The cast throws InvalidCastException for a value of another type; the returned index is
		/// the last position, where the category was appended.
		/// </summary>
		public int Add(object value)
		{
			Add((QuestionCategory)value);
			return _categories.Count - 1;
		}

		public bool Contains(object value)
		{
			throw new NotSupportedException();
		}

		public int IndexOf(object value)
		{
			throw new NotSupportedException();
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		public void Remove(object value)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public object this[int index]
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public bool IsFixedSize
		{
			get { throw new NotSupportedException(); }
		}

		#endregion
	}
}
