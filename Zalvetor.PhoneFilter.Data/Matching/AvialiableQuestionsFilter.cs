using System.Collections.Generic;
using System.Linq;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Data.Matching
{
    /// <summary>
    /// Answer sets are rebuilt from scratch on each update, so a question with no answers left
    /// among the current phones is never listed.
    /// </summary>
    public class AvialiableQuestionsFilter
    {
        /// <summary>
        /// Maps questions to available answers.
        /// </summary>
        readonly Dictionary<IGalleryQuestion, HashSet<GalleryItem>> _itemsForQuestion = new Dictionary<IGalleryQuestion, HashSet<GalleryItem>>();                
        /// <summary>
        /// Update available answers from changed phone list
        /// </summary>
        /// <param name="phones">The filtered phone list.</param>
        public void UpdateFromPhones(IEnumerable<Phone> phones)
        {
            // Clearing first drops questions that no remaining phone answers; without it stale
            // answers would survive a narrower filter.
            _itemsForQuestion.Clear();

            foreach(Phone p in phones)
            {
                foreach(var gvl in p.GalleryValues)
                {
                    AddValue(gvl.Key, gvl.Value); // add all our answers
                }
            }
        }

        private void AddValue(IGalleryQuestion question, GalleryItem value)
        {
            HashSet<GalleryItem> answers;
            if ( !_itemsForQuestion.TryGetValue(question, out answers) )
            {
                answers =  _itemsForQuestion[question] = new HashSet<GalleryItem>();
            }

            // The set ignores an answer value already added for this question, so each value
            // appears once however many phones share it.
            answers.Add(value);
        }
        /// <summary>
        /// Gets the avialiable questions.
        /// </summary>
        /// <value>The avialiable questions.</value>
        public IEnumerable<IGalleryQuestion> AviliableQuestions
        {
            get
            {
                // This is a live view of the keys; it changes on the next update.
                return _itemsForQuestion.Keys;
            }
        }
        /// <summary>
        /// Returns possible answers for a question
        /// </summary>
        public IEnumerable<GalleryItem> GetAvailableItems(IGalleryQuestion question)
        {
            HashSet<GalleryItem> items;
            if( _itemsForQuestion.TryGetValue(question, out items) )
            {
                return items;
            }

            // Unknown or no longer answered questions yield an empty sequence, never null.
            return Enumerable.Empty<GalleryItem>();
        }
    }
}
