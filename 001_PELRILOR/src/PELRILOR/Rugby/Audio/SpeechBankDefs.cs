/*
 * Loads a speech sample definition text asset from Resources asynchronously and parses it over
 * several frames into bank definition entries. Start picks the asset, using a French variant when
 * the current language is FR, and begins the load. Update waits for the request to finish and
 * wraps the asset text in a StringReader. It then calls PopulateSpeechDef once per frame until the
 * text is used up, and after that CloseIO releases the reader and the asset. Each line is split on
 * commas, and its pieces are interned through a shared string dictionary before being turned into
 * an entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
    public class SpeechBankDefs : MonoBehaviour
    {
        /// <summary>
        /// Maximum number of entries parsed in one call to PopulateSpeechDef, so the work of a
        /// large definition file is spread across frames.
        /// </summary>
        const int LoadPerFrame = 200;
        /// <summary>
        /// Initial capacities used in Start to avoid regrowing the lists and dictionary during
        /// parsing; they do not limit how much is loaded.
        /// </summary>
        const int ExpectedBankDefs = 10240;
        const int ExpectedSingleDefs = 3072;
        const int ExpectedUniqueStrings = 11264;

        /// <summary>
        /// Receives every parsed entry, while singleBankDef receives only those whose bank is
        /// neither of the two multi-bank names.
        /// </summary>
        List<BankDefEntry> masterSampleDef;
        List<BankDefEntry> singleBankDef;
        /// <summary>
        /// Interning table that maps each distinct piece of text to one shared instance, so names
        /// repeated across lines share storage.
        /// </summary>
        Dictionary<string, string> strings;

        TextAsset definitionFile;
        StringReader reader;

        bool doneParsingSpeechDef = false;
        bool doneLoadingSpeechDef = false;
        ResourceRequest speechDefOperation;

        public List<BankDefEntry> MasterSampleDef { get { return masterSampleDef; } }
        public List<BankDefEntry> SingleBankDef { get { return singleBankDef; } }

        /// <summary>
        /// Returns the stored instance equal to str, adding str first if it is new, so an equal
        /// string seen earlier yields the earlier object.
        /// </summary>
        public string CacheString(string str)
        {
            if (str != string.Empty && !strings.ContainsKey(str))
            {
                strings[str] = str;
            }
            
            return strings[str];
        }

        /// <summary>
        /// Clears ret and fills it with the non-empty comma-separated pieces of str, each interned;
        /// for example "a,,b," yields two items, a and b.
        /// </summary>
        public void SplitCacheString(string str, ref List<string> ret)
        {
            ret.Clear();
            string[] split = str.Split(',');
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i] != string.Empty)
                {
                    ret.Add(CacheString(split[i]));
                }
            }
        }

        public bool IsLoaded()
        {
            return doneParsingSpeechDef;
        }

        /// <summary>
        /// Returns false when it stops after LoadPerFrame entries, so Update calls it again next
        /// frame with the reader at the following line. Returns true once the text is used up, or
        /// at once when there is no reader.
        /// </summary>
        public bool PopulateSpeechDef()
        {
            if (reader == null)
            {
                Debug.LogError("Reader not initialized");
                return true;
            }

            int entryCount = 0;
            List <string> splits = new List<string>(6);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                SplitCacheString(line, ref splits);

                // Needs at least 2 splits - name and definition
                if (splits.Count < 2)
                    continue;

                BankDefEntry entry = new BankDefEntry(splits);
                
                masterSampleDef.Add(entry);

                // Multi-bank entries go only to the master list and get numeric ids from their
                // parameters; all other entries also go to the single-bank list.
                if (entry.BankName == SpeechManager.PlayerMultiBank || entry.BankName == SpeechManager.TeamMultiBank)
                {
                    if (entry.Parameters != null && entry.Parameters.Length > 0)
                    {
                        string p0 = entry.Parameters[0];
                        if (AudioHelpers.IsGenericPrefix(p0))
                        {
                            // A generic first parameter gets the fixed id 99999, and the third
                            // parameter is then not parsed.
                            entry.Id0 = 99999;
                        }
                        else
                        {
                            // The id is the number after the first two characters of the
                            // parameter, so a remainder of "12" gives 12; text that does not parse
                            // gives 0.
                            if (!int.TryParse(p0.Substring(2), out entry.Id0))
                            {
                                entry.Id0 = 0;
                            }
                            if (entry.Parameters.Length > 2)
                            {
                                p0 = entry.Parameters[2];
                                if (!int.TryParse(p0.Substring(2), out entry.Id2))
                                {
                                    entry.Id2 = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    singleBankDef.Add(entry);
                }

                // Only lines that produced an entry count toward the per-frame limit; skipped
                // short lines do not.
                ++entryCount;
                
                if (entryCount >= LoadPerFrame)
                {
                    return false;
                }
            }

            return true;
        }

        protected void Start()
        {
            string loadString = "Audio/SampleDefinitions";
            if (Language.CurrentLanguage() == LanguageCode.FR)
            {
                loadString = "Audio/SampleDefinitionsFR";
            }

            speechDefOperation = Resources.LoadAsync(loadString, typeof(TextAsset));
            doneParsingSpeechDef = false;

            // We cache our data so that we can load / populate it over multiple frames.
            masterSampleDef = new List<BankDefEntry>(ExpectedBankDefs);
            singleBankDef = new List<BankDefEntry>(ExpectedSingleDefs);

            strings = new Dictionary<string, string>(ExpectedUniqueStrings);
        }

        public void Update()
        {
            // Runs once: when the load completes, the reader is created and the request is
            // dropped, so this branch is not entered again.
            if (!doneLoadingSpeechDef && speechDefOperation != null && speechDefOperation.isDone)
            {
                definitionFile = speechDefOperation.asset as TextAsset;
                reader = new StringReader(definitionFile.text);
                doneLoadingSpeechDef = true;
                speechDefOperation = null;
            }

            if (doneLoadingSpeechDef && !doneParsingSpeechDef)
            {
                doneParsingSpeechDef = PopulateSpeechDef();
                if (doneParsingSpeechDef)
                {
                    CloseIO();
                }
            }
        }

        /// <summary>
        /// Also sets doneParsingSpeechDef, so after this call, including from OnDestroy, IsLoaded
        /// reports true even if parsing stopped early.
        /// </summary>
        protected void CloseIO()
        {
            if (reader != null)
            {
                reader.Close();
            }

            reader = null;

            if (definitionFile != null)
            {
                Resources.UnloadAsset(definitionFile);
            }
            definitionFile = null;
            doneParsingSpeechDef = true;
        }

        protected void OnDestroy()
        {
            CloseIO();
            masterSampleDef = null;
            singleBankDef = null;
            strings = null;
        }
    }
}
