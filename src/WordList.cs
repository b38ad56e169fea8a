/*
 * Holds the chasing and hide-and-seek word lists, each starting empty.
 */
using UnityEngine;
using GameState.Internal;
using System.Collections.Generic;

public class WordList
{

		public List<Word> words_chasing = new List<Word> ();
		public List<HideAndSeekWord> words_hideAndSeek = new List<HideAndSeekWord> ();
	
}
