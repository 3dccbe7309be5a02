using System.Collections.Generic;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// One row of the speech sample list: the bank (a cue's OutputEvents), the sample, and the
	/// sample's parameters. For a multibank row the parameters are the player or team id (pn1234,
	/// tm12, or a generic gn id) and the line style, and SpeechBankDefs fills Id0 (and Id2) from
	/// them. TimeStamp is when the sample last played (AudioSettings.dspTime), 0 if never.
	/// </summary>
	public class BankDefEntry
	{
		public string BankName;
		public string SampleName;
		public string[] Parameters;
		public int Id0;
		public int Id2;

		/// <summary>
		/// The row's values are copied, so the list may be reused for the next row.
		/// </summary>
		public BankDefEntry(List<string> row)
		{
			BankName = row[0];
			SampleName = row[1];
			Parameters = row.GetRange(2, row.Count - 2).ToArray();
		}

		public float TimeStamp { get; private set; }

		public void SetTimeStamp(float time)
		{
			TimeStamp = time;
		}
	}
}
