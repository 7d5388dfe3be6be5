/*
 * Masks listed words in a string while keeping its spaces and symbols in place. A singleton, found
 * or created on first access, loads the word lists in Awake and survives scene loads. FilterWord
 * strips spaces and symbols and matches the words against a copy in which look-alike digits and
 * symbols become letters. It then masks the matches in the typed text and puts the removed
 * characters back.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class ProfanityFilter : MonoBehaviour
{
	private static ProfanityFilter _instance;
	public static ProfanityFilter Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ProfanityFilter>();
			}
			if (_instance == null)
			{
				GameObject go = new GameObject("Profanity Filter");
				_instance = go.AddComponent<ProfanityFilter>();
			}

			return _instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_wordList = new List<string>();
		string breakChar = "\r";
		for (int n = 0; n < _profanityWordList.Count; n++)
		{
			// Each asset holds one word per line. Carriage returns and spaces are stripped and the
			// text is upper-cased so it matches the upper-cased input ordinally.
			string s = _profanityWordList[n].text.Replace(breakChar, string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
			_wordList.AddRange(s.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
		}
	}

	[SerializeField] private List<TextAsset> _profanityWordList;
	private List<string> _wordList;

	public string FilterWord(string argSource)
	{
		string result = argSource;
		int length = result.Length;
		List<int> spacePosList = new List<int>();
		Dictionary<int, string> specialCharDict = new Dictionary<int, string>();
		Regex regex = new Regex("[^a-zA-Z0-9\\$@!\\s]");
		StringBuilder sb = new StringBuilder();
		// Walking backwards means each removal leaves lower indices untouched, so the recorded
		// positions refer to the original string. Characters other than letters, digits, $, @, !
		// and whitespace are removed, while whitespace other than a plain space stays.
		for (int n = length - 1; n >= 0; n--)
		{
			string currentChar = result.Substring(n, 1);
			if (string.Equals(currentChar, " "))
			{
				spacePosList.Add(n);
				result = result.Remove(n, 1);
			}
			else if (regex.IsMatch(currentChar))
			{
				specialCharDict.Add(n, currentChar);
				result = result.Remove(n, 1);
			}
		}
		// subResult is only for matching, so "H3LL0" is matched as HELLO, while result keeps the
		// characters as typed.
		string subResult = result;
		subResult = subResult.Replace('@', 'A');
		subResult = subResult.Replace('$', 'S');
		subResult = subResult.Replace('!', 'I');
		subResult = subResult.Replace('1', 'I');
		subResult = subResult.Replace('2', 'Z');
		subResult = subResult.Replace('3', 'E');
		subResult = subResult.Replace('4', 'A');
		subResult = subResult.Replace('5', 'S');
		subResult = subResult.Replace('6', 'B');
		subResult = subResult.Replace('7', 'T');
		subResult = subResult.Replace('8', 'B');
		subResult = subResult.Replace('9', 'G');
		subResult = subResult.Replace('0', 'O');
		subResult = subResult.ToUpperInvariant();

		string orgSubResult = subResult;
		if (result.Length != 0)
		{
			for (int n = 0; n < _wordList.Count; n++)
			{
				string forbiddenWord = _wordList[n];
				int foundPos = subResult.IndexOf(forbiddenWord, System.StringComparison.Ordinal);
				while (foundPos != -1)
				{
					sb.Length = 0;
					// The token takes the first and last characters of the match from result and
					// stars the rest, so "hello" becomes "h***o".
					sb.Append(result.Substring(foundPos, 1));
					if (forbiddenWord.Length != 2)
					{
						for (int n2 = 2; n2 < forbiddenWord.Length; n2++)
						{
							sb.Append("*");
						}
					}

					sb.Append(result.Substring(foundPos + forbiddenWord.Length - 1, 1));
					string replaceToken = sb.ToString();
					// Each match is replaced with a token of the same length, so positions in
					// result and subResult stay aligned. The search goes on after the token, which
					// for a two-letter word is the word itself.
					result = result.Remove(foundPos, forbiddenWord.Length).Insert(foundPos, replaceToken);
					subResult = subResult.Remove(foundPos, forbiddenWord.Length).Insert(foundPos, replaceToken);
					foundPos = subResult.IndexOf(forbiddenWord, foundPos + replaceToken.Length, System.StringComparison.Ordinal);
				}
				// Masks in subResult are dropped before the next word is searched, while masks in
				// result accumulate.
				subResult = orgSubResult;
			}
		}

		if (spacePosList.Count != 0 || specialCharDict.Count != 0)
		{
			// Characters are reinserted in ascending original order, so for "a b" the space stored
			// at 1 goes back between a and b.
			for (int n = 0; n < length; n++)
			{
				if (spacePosList.Contains(n))
				{
					result = result.Insert(n, " ");
					spacePosList.Remove(n);
				}
				else if (specialCharDict.ContainsKey(n))
				{
					result = result.Insert(n, specialCharDict[n]);
					specialCharDict.Remove(n);
				}
			}
		}
		return result;
	}
}
