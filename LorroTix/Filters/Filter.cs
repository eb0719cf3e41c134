/*
 * Filters that decide through PassesFilter whether an item is kept. TextFilter rebuilds a Regex
 * whenever its text, case option or search style changes, matches each item's string against it,
 * and otherwise falls back to a prefix test. ExtendedTextFilter turns space-separated words into
 * lookaheads that must all match. FilterGroup keeps an item only if every member filter passes it,
 * and it raises member property changes as its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using LorroTix.Text;

namespace LorroTix.Filters
{
	[Serializable]
	public abstract class Filter : NotifyPropertyChangedBase
	{
		public abstract bool PassesFilter(object item);

		public virtual void ResetFilter()
		{
		}
	}


	[DebuggerDisplay("FilterText = {FilterText}")]
	public class TextFilter : Filter
	{
		public TextFilter()
		{
			_ignoreCase = true;
			_plainTextSearchStyle = SearchStyle.Contains;
		}

		public virtual string FilterText
		{
			get { return _filterText; }
			set
			{
				if (_filterText != value)
				{
					_filterText = value;
					HandleFilterText();

					RaisePropertyChanged("FilterText");
				}
			}
		}

		public bool IgnoreCase
		{
			get { return _ignoreCase; }
			set
			{
				if (_ignoreCase != value)
				{
					_ignoreCase = value;
					HandleFilterText();

					RaisePropertyChanged("IgnoreCase");
				}
			}
		}

		public SearchStyle PlainTextSearchStyle
		{
			get { return _plainTextSearchStyle; }
			set
			{
				if (_plainTextSearchStyle != value)
				{
					_plainTextSearchStyle = value;
					HandleFilterText();
					RaisePropertyChanged("PlainTextSearchStyle");
				}
			}
		}

		/// <summary>
		/// Empty filter text passes everything; otherwise an item with no string (null, or an empty
		/// ToString) fails.
		/// </summary>
		public override bool PassesFilter(object item)
		{
			if (string.IsNullOrEmpty(_filterText))
			{
				return true;
			}

			string itemString = GetItemString(item);
			if (string.IsNullOrEmpty(itemString))
			{
				return false;
			}

			if (_useRegex && _regex != null)
			{
				return _regex.IsMatch(itemString);
			}
			else
			{
				var searchComparison = StringComparison.Ordinal;
				if (_ignoreCase)
				{
					searchComparison = StringComparison.OrdinalIgnoreCase;
				}

				// This is reached only when the text has no wildcard and the style is not
				// Contains, so it is a prefix match: text "ab" passes "abc" but not "cab".
				return itemString.StartsWith(_filterText, searchComparison);
			}
		}

		protected virtual void HandleFilterText()
		{
			if (string.IsNullOrEmpty(_filterText))
			{
				_useRegex = false;
				_regex = null;
				return;
			}

			// Either wildcard character makes the text a pattern as typed, for example "a*c".
			_useRegex = _filterText.Contains('*') || _filterText.Contains('?');

			if (!_useRegex && _plainTextSearchStyle == SearchStyle.Contains)
			{
				RegexOptions options = DefaultRegexOpetions;
				if (_ignoreCase)
				{
					options |= RegexOptions.IgnoreCase;
				}

				// Contains without wildcards wraps the text, so "ab" becomes "*ab*" and matches
				// anywhere in the item; WildcardsText is used as the Regex.
				_regex = new WildcardsText("*" + _filterText + "*", options, false);
				_useRegex = true;
			}
			else if (_useRegex)
			{
				RegexOptions options = DefaultRegexOpetions;
				if (_ignoreCase)
				{
					options |= RegexOptions.IgnoreCase;
				}
				_regex = new WildcardsText(_filterText, options, false);
			}
		}

		protected virtual string GetItemString(object item)
		{
			var s = item as string;
			if (s != null)
			{
				return s;
			}
			else if (item != null)
			{
				return item.ToString();
			}
			else
			{
				return null;
			}
		}

		public override void ResetFilter()
		{
			base.ResetFilter();
			// Empty text clears the pattern, so every item passes afterward.
			this.FilterText = string.Empty;
		}

		protected const RegexOptions DefaultRegexOpetions = RegexOptions.Multiline | RegexOptions.Compiled;

		private string _filterText;
		protected bool _ignoreCase;
		private SearchStyle _plainTextSearchStyle;
		protected bool _useRegex;
		protected Regex _regex;
	}


	public abstract class ExtendedTextFilter : TextFilter
	{
		protected abstract string[] GetItemStrings(object item);

		protected override void HandleFilterText()
		{
			if (string.IsNullOrEmpty(FilterText))
			{
				_useRegex = false;
				_regex = null;
				return;
			}

			string[] words = SplitText(FilterText);
			if (words.Length == 0)
			{
				// Text of spaces alone holds no word, so every item with text passes.
				_regex = new Regex(".*");
				_useRegex = true;
				return;
			}

			_useRegex = true;

			// With Multiline, ^ can anchor at any line start and . stops at a line break, so all
			// the words must fall within one line of the item's text.
			RegexOptions options = DefaultRegexOpetions;
			if (_ignoreCase)
			{
				options |= RegexOptions.IgnoreCase;
			}

			// Each word becomes a lookahead from the start, so all words must appear, in any
			// order. For example, "red car" escapes to red\ car, splits into red and car, and
			// gives ^(?=.*?(red))(?=.*?(car)).*$, which passes "car is red".
			var builder = new StringBuilder("^");
			foreach (string word in words)
			{
				builder.Append("(?=.*?(" + word + "))");
			}
			builder.Append(".*$");

			_regex = new Regex(builder.ToString(), options);
		}

		private string[] SplitText(string text)
		{
			// Escaping first keeps characters such as * or . literal and turns each space into a
			// backslash and a space, which the split then uses as its separator.
			string escapedString = Regex.Escape(this.FilterText);
			return escapedString.Split(new[] { @"\ " }, StringSplitOptions.RemoveEmptyEntries);
		}

		protected sealed override string GetItemString(object item)
		{
			var itemStrings = GetItemStrings(item);
			if (itemStrings == null)
			{
				return null;
			}

			// Joining with spaces lets one pattern test all of an item's strings.
			return string.Join(" ", itemStrings);
		}
	}

	[ContentPropertyAttribute("Filters")]
	public class FilterGroup : Filter
	{
		public FilterGroup()
		{
		}

		public FilterGroup(Filter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			this.Filters.Add(filter);
		}

		public FilterGroup(IEnumerable<Filter> filters)
		{
			if (filters == null)
			{
				throw new ArgumentNullException("filters");
			}

			foreach (var filter in filters)
			{
				this.Filters.Add(filter);
			}
		}

		public FilterGroup(params Filter[] filters) : this((IEnumerable<Filter>)filters)
		{
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ObservableCollection<Filter> Filters
		{
			get
			{
				if (_filters == null)
				{
					_filters = new ObservableCollection<Filter>();
					_filters.CollectionChanged += OnFiltersCollectionChanged;
				}

				return _filters;
			}
		}

		/// <summary>
		/// The filter goes into the set before it is added, because the CollectionChanged handler
		/// reads the set to decide whether to subscribe.
		/// </summary>
		public void AddFilterWithoutTrackingPropertyChanges(Filter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			_filtersWithoutTracking.Add(filter);
			this.Filters.Add(filter);
		}

		private void OnFiltersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// A move keeps the filter in the group, so its tracking stays as it is.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
			{
				return;
			}
			if (e.OldItems != null)
			{
				// Removed or replaced filters are unsubscribed and taken out of the untracked set.
				foreach (Filter filter in e.OldItems)
				{
					filter.PropertyChanged -= OnFilterPropertyChanged;
					_filtersWithoutTracking.Remove(filter);
				}
			}
			if (e.NewItems != null)
			{
				foreach (Filter filter in e.NewItems)
				{
					if (!_filtersWithoutTracking.Contains(filter))
					{
						filter.PropertyChanged += OnFilterPropertyChanged;
					}
				}
			}
		}

		private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A null property name signals that the group as a whole has changed.
			RaisePropertyChanged(null);
		}

		/// <summary>
		/// The group works as an AND over its members: the first failing filter ends the loop, and
		/// a group with no filters passes everything.
		/// </summary>
		public override bool PassesFilter(object item)
		{
			if (_filters == null)
			{
				return true;
			}

			foreach (var filter in _filters)
			{
				if (!filter.PassesFilter(item))
				{
					return false;
				}
			}

			return true;
		}

		public override void ResetFilter()
		{
			base.ResetFilter();

			if (_filters != null)
			{
				foreach (var filter in _filters)
				{
					filter.ResetFilter();
				}
			}
		}

		/// <summary>
		/// The new group shares the same filter instances and tracks all of them, including those
		/// added untracked to the source groups.
		/// </summary>
		public static FilterGroup MergeFilterGroups(FilterGroup group1, FilterGroup group2)
		{
			if (group1 == null)
			{
				throw new ArgumentNullException("group1");
			}

			if (group2 == null)
			{
				throw new ArgumentNullException("group2");
			}

			FilterGroup group = new FilterGroup();
			foreach (Filter filter in group1.Filters)
			{
				group.Filters.Add(filter);
			}

			foreach (Filter filter in group2.Filters)
			{
				group.Filters.Add(filter);
			}

			return group;
		}

		protected ObservableCollection<Filter> _filters;
		protected readonly HashSet<Filter> _filtersWithoutTracking = new HashSet<Filter>();
	}
}
