using System.Collections.Generic;
using PELRILOR.Rugby;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
	// Localised text as ManagerInitializer sets it up: Language.Setup, then the FontManager that refreshes labels.
	public class LanguageTests
	{
		[Fact]
		public void LocalisedTextTakesParametersAndFollowsTheLanguage()
		{
			Language.Setup();
			FontManager.CreateInstance();
			FontManager.GetInstance().Init();
			GameObject labelObject = new GameObject("Label");
			UILabel label = labelObject.AddComponent<UILabel>();
			LocalizedTextObject text = labelObject.AddComponent<LocalizedTextObject>();
			try
			{
				text.SetLocalizedString("STR_POOL", "B");
				Assert.Equal("Pool B", label.text);
				Assert.Equal("In a match: AVA 3 - BRE 7", LocalizedTextObject.GetLocalizedText("PRESENCE_PLAYING_GAME", new List<string> { "AVA", "3", "BRE", "7" }));
				Assert.Equal("STR_NO_SUCH_KEY", Language.Get("STR_NO_SUCH_KEY"));

				// French has no strings of its own yet, so it reads in English; the label is refreshed all the same.
				label.text = string.Empty;
				FontManager.GetInstance().SetLanguage(LanguageCode.FR);
				Assert.Equal(LanguageCode.FR, Language.CurrentLanguage());
				Assert.Equal("Pool B", label.text);
			}
			finally
			{
				Language.SwitchLanguage(LanguageCode.EN);
				FontManager.DestroyInstance();
				Object.DestroyImmediate(labelObject);
			}
		}
	}
}
