/*
 * Learning-model records built by LearningElementsData. A LearningElement is one word, phrase or
 * sentence with its saved progress (Status, BestScore, Attempts, AudioPath, StartTime, Duration of
 * its learning-model entry); a LearningElementWord is a single word that takes its best recording
 * and its exposures from the elements that contain it; a LearningElementStory lists, per sentence
 * of a book, the elements found in that sentence.
 */
using System.Collections.Generic;

namespace GameState.LearningModel
{
    public class LearningElement
    {
        public string Name;
        public int State;
        public int BestScore;
        public int Exposures;
        public string BestAudio;
        public float StartTime;
        public float Duration;
        public List<string> Stories = new List<string>();

        /// <summary>Adds the book codes not listed yet.</summary>
        public void AddStories(List<string> bookcodes)
        {
            foreach (string bookcode in bookcodes)
            {
                if (!Stories.Contains(bookcode))
                    Stories.Add(bookcode);
            }
        }

        public void IncrementExposures(int count)
        {
            Exposures += count;
        }
    }

    public class LearningElementWord : LearningElement
    {
        public List<LearningElement> RelatedLElements = new List<LearningElement>();

        /// <summary>Adds the elements not listed yet and takes their best recording and exposures.</summary>
        public void AddRelatedLElements(List<LearningElement> elements)
        {
            foreach (LearningElement le in elements)
            {
                if (!RelatedLElements.Contains(le))
                    RelatedLElements.Add(le);
            }
            SetBestScoreAndAudio();
            SetExposures();
        }

        /// <summary>Takes the recording of the related element with the highest score.</summary>
        public void SetBestScoreAndAudio()
        {
            foreach (LearningElement le in RelatedLElements)
            {
                if (le.BestScore > BestScore)
                {
                    BestScore = le.BestScore;
                    BestAudio = le.BestAudio;
                    StartTime = le.StartTime;
                    Duration = le.Duration;
                }
            }
        }

        /// <summary>Exposures are the sum of the related elements' exposures.</summary>
        public void SetExposures()
        {
            int total = 0;
            foreach (LearningElement le in RelatedLElements)
                total += le.Exposures;
            Exposures = total;
        }
    }

    public class LearningElementStory
    {
        public string Bookcode;
        public string Title;
        /// <summary>Each sentence of the book with the elements found in it.</summary>
        public Dictionary<string, List<LearningElement>> Sentences = new Dictionary<string, List<LearningElement>>();

        public LearningElementStory(string bookcode, string title)
        {
            Bookcode = bookcode;
            Title = title;
        }

        /// <summary>A sentence met again (another page, another run) gets the elements it lacks.</summary>
        public void AddLearningElementsToSentence(string sentence, List<LearningElement> elements)
        {
            List<LearningElement> list;
            if (!Sentences.TryGetValue(sentence, out list))
                Sentences[sentence] = list = new List<LearningElement>();
            foreach (LearningElement le in elements)
            {
                if (!list.Contains(le))
                    list.Add(le);
            }
        }
    }
}
