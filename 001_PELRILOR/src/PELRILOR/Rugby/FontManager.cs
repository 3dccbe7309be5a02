/*
 * Holds the UI fonts used by text labels, keyed by font style and language, as a lazily created
 * singleton. GenerateDefaultFontStyleXML fills a table of per-style font file names. InitAsync,
 * run as a coroutine, or Init then loads one font per style from Resources and records it for five
 * languages. Labels register through RegisterTextObject, and UpdateLanguage, run by SetLanguage or
 * Init, pushes the matching font to each registered label and has it refresh its text. IsLoaded
 * turns true only when a load pass has finished.
 */
namespace PELRILOR.Rugby {
	using System.Collections.Generic;
	using UnityEngine;
	using System.Collections;
	
	/// <summary>
	/// Manages the fonts
	/// </summary>
	public sealed class FontManager
	{
		#region Instance
		/// <summary>
		/// Single shared instance; null until CreateInstance and again after DestroyInstance.
		/// </summary>
		private static FontManager instance = null;
		/// <summary>
		/// Method to test if instance exists.
		/// Useful for classes that rely on a singleton and may be called before an instance is created.
		/// </summary>
		/// <returns>Returns false if a instance doesn't exist</returns>
		public static bool DoesInstanceExist () {
			return instance != null;
		}
		
		public static FontManager GetInstance () {
			return instance;
		}
		
		/// <summary>
		/// Does nothing if an instance already exists, so repeated calls keep the fonts already
		/// loaded.
		/// </summary>
		public static void CreateInstance() {
			if (instance == null) {
				instance = new FontManager();
			}
		}
		
		/// <summary>
		/// Only drops the reference; the loaded fonts and registered labels go with the old
		/// instance, and DoesInstanceExist returns false afterward.
		/// </summary>
		public static void DestroyInstance() {
			instance = null;
		}
		#endregion

		/// <summary>
		/// Resources folder prefix; a style's EN file name is appended to it, e.g. the title style
		/// loads Fonts/fontprefabs/Exo-Bold60.
		/// </summary>
		const string FONT_DIRECTORY = "Fonts/fontprefabs/";
		/// <summary>
		/// One entry per loaded style, each holding a font for each of five languages; GetUIFont
		/// searches it in order and takes the first match.
		/// </summary>
		private List<FontStyleDefinition> fontList = new List<FontStyleDefinition>();
		/// <summary>
		/// Names are matched as text against FontStyleData.fontStyleName when fonts load; MAX only
		/// bounds that loop and has no font of its own.
		/// </summary>
		public enum FontStyle {
			large,
			logo,
			title,
			titleButton,
			button,
			list,
			listBold,
			body,
			small,
			smallBold,
			bodyBold,
			tiny,
			tinyBold,
			RWC_BOLD,
			RWC_HEAVY,
			RWC_HEAVY_ITALIC,
			MAX
		};
		/// <summary>
		/// GameObjects registered for language updates; destroyed ones are pruned in
		/// UpdateLanguage.
		/// </summary>
		private List<GameObject> uiTextList = new List<GameObject>();
		/// <summary>
		/// Table of file names built by GenerateDefaultFontStyleXML, replaced at each load pass.
		/// </summary>
		private FontData data;
		
		private bool fontsLoaded = false;
		public bool IsLoaded() {
			return fontsLoaded;
		}
		
		/// <summary>
		/// Coroutine version of Init: every font load is started before any result is read.
		/// </summary>
		public IEnumerator InitAsync() {
			fontsLoaded = false;
			GenerateDefaultFontStyleXML();
			
			// requests[i] belongs to data.fontStyles[i], and the reading loop below relies on that
			// matching order.
			int fontCount = data.fontStyles.Count;
			ResourceRequest[] requests = new ResourceRequest[fontCount];
			
			for (int i = 0; i < data.fontStyles.Count; i++) {
				FontStyleData currentFontStyle = data.fontStyles[i];
				requests[i] = Resources.LoadAsync(FONT_DIRECTORY + currentFontStyle.EN, typeof(UIFont));
			}
			
			for (int i = 0; i < requests.Length; i++) {
				if ( !requests[i].isDone ) {
					yield return null;
				}
			}
			
			// Results are read in table order; each asset is cast with as, so a missing or wrongly
			// typed asset gives a null font.
			for (int i = 0; i < requests.Length; i++) {
				FontStyleData currentFontStyle = data.fontStyles[i];
				UIFont EuroFont = requests[i].asset as UIFont;
				// Clears the slot so the array no longer holds the finished request.
				requests[i] = null;
				
				//assign the font style type
				FontStyle styleType = FontStyle.title;
				// Compares the stored name with every enum name, keeping title when none matches;
				// because the table's names come from FontStyle.ToString, each of its entries
				// finds its own style.
				for (int j = 0; j < (int)FontStyle.MAX; j++) {
					if (currentFontStyle.fontStyleName == ((FontStyle)j).ToString()) {
						styleType = (FontStyle)j;
					}
				}
				// The same font is stored for EN, FR, IT, ES and DE, so switching among these
				// languages keeps the font, and any other language finds no entry.
				List<FontDefinition> newFontDefinitionList = new List<FontDefinition>();
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.EN, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.FR, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.IT, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.ES, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.DE, Font = EuroFont});
				
				FontStyleDefinition newFontStyleDefinition = new FontStyleDefinition();
				newFontStyleDefinition.Style = styleType;
				newFontStyleDefinition.FontDefinitions = newFontDefinitionList;
				// fontList is not cleared first, so another load pass appends a second set that
				// GetUIFont never reaches, since earlier entries match first.
				fontList.Add(newFontStyleDefinition);
			}
			
			// Unlike Init, this does not call UpdateLanguage, so labels registered earlier keep
			// their current font.
			fontsLoaded = true;
		}
		
		
		
		
		/// <summary>
		/// Blocking version: loads each font with Resources.Load in table order, then pushes the
		/// fonts to registered labels before marking loading finished.
		/// </summary>
		public void Init() {
			fontsLoaded = false;
			GenerateDefaultFontStyleXML();
			for (int i = 0; i < data.fontStyles.Count; i++) {
				FontStyleData currentFontStyle = data.fontStyles[i];
								
				//assign the font style type
				FontStyle styleType = FontStyle.title;
				for (int j = 0; j < (int)FontStyle.MAX; j++) {
					if (currentFontStyle.fontStyleName == ((FontStyle)j).ToString()) {
						styleType = (FontStyle)j;
					}
				}
								
				UIFont EuroFont = Resources.Load(FONT_DIRECTORY + currentFontStyle.EN ,typeof(UIFont)) as UIFont;
				List<FontDefinition> newFontDefinitionList = new List<FontDefinition>();
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.EN, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.FR, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.IT, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.ES, Font = EuroFont});
				newFontDefinitionList.Add(new FontDefinition(){Language = LanguageCode.DE, Font = EuroFont});
				
				FontStyleDefinition newFontStyleDefinition = new FontStyleDefinition();
				newFontStyleDefinition.Style = styleType;
				newFontStyleDefinition.FontDefinitions = newFontDefinitionList;
				fontList.Add(newFontStyleDefinition);
			}
			
			// Runs before fontsLoaded is set, so registered labels have the new fonts by the time
			// IsLoaded turns true.
			UpdateLanguage();
			fontsLoaded = true;
		}
		
		
		/// <summary>
		/// Generates the default font style xml.
		/// </summary>
		public void GenerateDefaultFontStyleXML() {
			// Builds the table in memory, with no XML read or written: exactly one entry per
			// FontStyle value except MAX, sixteen in all, each with EN, FR, DE, ES and IT names
			// and RU and JA left null. A fresh FontData replaces any earlier table, so entries
			// never pile up across calls.
			data = new FontData();
			
			// Add the standard title font
			FontStyleData titleFontStyle = new FontStyleData();
			// fontStyleName is taken from the enum's text so that the name match in InitAsync and
			// Init finds this style.
			titleFontStyle.fontStyleName = FontStyle.title.ToString();
			titleFontStyle.EN = "Exo-Bold60";
			titleFontStyle.FR = "Exo-Bold60";
			titleFontStyle.DE = "Exo-Bold60";
			titleFontStyle.ES = "Exo-Bold60";
			titleFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(titleFontStyle);
			
			// Add large font
			FontStyleData largeFontStyle = new FontStyleData();
			largeFontStyle.fontStyleName = FontStyle.large.ToString();
			largeFontStyle.EN = "Exo-Bold60";
			largeFontStyle.FR = "Exo-Bold60";
			largeFontStyle.DE = "Exo-Bold60";
			largeFontStyle.ES = "Exo-Bold60";
			largeFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(largeFontStyle);

			// Add logo font
			FontStyleData logoFontStyle = new FontStyleData();
			logoFontStyle.fontStyleName = FontStyle.logo.ToString();
			logoFontStyle.EN = "Exo-Medium60";
			logoFontStyle.FR = "Exo-Medium60";
			logoFontStyle.DE = "Exo-Medium60";
			logoFontStyle.ES = "Exo-Medium60";
			logoFontStyle.IT = "Exo-Medium60";
			data.fontStyles.Add(logoFontStyle);
			
			// Add button font
			FontStyleData buttonFontStyle = new FontStyleData();
			buttonFontStyle.fontStyleName = FontStyle.button.ToString();
			buttonFontStyle.EN = "Exo-Medium60";
			buttonFontStyle.FR = "Exo-Medium60";
			buttonFontStyle.DE = "Exo-Medium60";
			buttonFontStyle.ES = "Exo-Medium60";
			buttonFontStyle.IT = "Exo-Medium60";
			data.fontStyles.Add(buttonFontStyle);
			
			// Add title button font
			FontStyleData titleButtonFontStyle = new FontStyleData();
			titleButtonFontStyle.fontStyleName = FontStyle.titleButton.ToString();
			titleButtonFontStyle.EN = "Exo-Bold60";
			titleButtonFontStyle.FR = "Exo-Bold60";
			titleButtonFontStyle.DE = "Exo-Bold60";
			titleButtonFontStyle.ES = "Exo-Bold60";
			titleButtonFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(titleButtonFontStyle);
			
			// Add list bold font
			FontStyleData listBoldFontStyle = new FontStyleData();
			listBoldFontStyle.fontStyleName = FontStyle.listBold.ToString();
			listBoldFontStyle.EN = "Exo-Bold60";
			listBoldFontStyle.FR = "Exo-Bold60";
			listBoldFontStyle.DE = "Exo-Bold60";
			listBoldFontStyle.ES = "Exo-Bold60";
			listBoldFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(listBoldFontStyle);
						
			// Add list font
			FontStyleData listFontStyle = new FontStyleData();
			listFontStyle.fontStyleName = FontStyle.list.ToString();
			listFontStyle.EN = "Exo-Medium60";
			listFontStyle.FR = "Exo-Medium60";
			listFontStyle.DE = "Exo-Medium60";
			listFontStyle.ES = "Exo-Medium60";
			listFontStyle.IT = "Exo-Medium60";
			data.fontStyles.Add(listFontStyle);
			
			// Add body font
			FontStyleData bodyFontStyle = new FontStyleData();
			bodyFontStyle.fontStyleName = FontStyle.body.ToString();
			bodyFontStyle.EN = "Exo-Medium60";
			bodyFontStyle.FR = "Exo-Medium60";
			bodyFontStyle.DE = "Exo-Medium60";
			bodyFontStyle.ES = "Exo-Medium60";
			bodyFontStyle.IT = "Exo-Medium60";
			data.fontStyles.Add(bodyFontStyle);
			
			// Add body bold font
			FontStyleData bodyBoldFontStyle = new FontStyleData();
			bodyBoldFontStyle.fontStyleName = FontStyle.bodyBold.ToString();
			bodyBoldFontStyle.EN = "Exo-Bold60";
			bodyBoldFontStyle.FR = "Exo-Bold60";
			bodyBoldFontStyle.DE = "Exo-Bold60";
			bodyBoldFontStyle.ES = "Exo-Bold60";
			bodyBoldFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(bodyBoldFontStyle);
			
			// Add small font
			FontStyleData smallFontStyle = new FontStyleData();
			smallFontStyle.fontStyleName = FontStyle.small.ToString();
			smallFontStyle.EN = "Exo-Medium60";
			smallFontStyle.FR = "Exo-Medium60";
			smallFontStyle.DE = "Exo-Medium60";
			smallFontStyle.ES = "Exo-Medium60";
			smallFontStyle.IT = "Exo-Medium60";
			data.fontStyles.Add(smallFontStyle);
			
			// Add small font bold
			FontStyleData smallBoldFontStyle = new FontStyleData();
			smallBoldFontStyle.fontStyleName = FontStyle.smallBold.ToString();
			smallBoldFontStyle.EN = "Exo-Bold60";
			smallBoldFontStyle.FR = "Exo-Bold60";
			smallBoldFontStyle.DE = "Exo-Bold60";
			smallBoldFontStyle.ES = "Exo-Bold60";
			smallBoldFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(smallBoldFontStyle);
			
			// Add tiny font
			FontStyleData tinyFontStyle = new FontStyleData();
			tinyFontStyle.fontStyleName = FontStyle.tiny.ToString();
			tinyFontStyle.EN = "Exo-Medium60";
			tinyFontStyle.FR = "Exo-Medium60";
			tinyFontStyle.DE = "Exo-Medium60";
			tinyFontStyle.ES = "Exo-Medium60";
			tinyFontStyle.IT = "Exo-Medium60";
			data.fontStyles.Add(tinyFontStyle);
			
			// Add tiny font bold
			FontStyleData tinyBoldFontStyle = new FontStyleData();
			tinyBoldFontStyle.fontStyleName = FontStyle.tinyBold.ToString();
			tinyBoldFontStyle.EN = "Exo-Bold60";
			tinyBoldFontStyle.FR = "Exo-Bold60";
			tinyBoldFontStyle.DE = "Exo-Bold60";
			tinyBoldFontStyle.ES = "Exo-Bold60";
			tinyBoldFontStyle.IT = "Exo-Bold60";
			data.fontStyles.Add(tinyBoldFontStyle);
			
			// Add RWC_Bold font
			FontStyleData rwcBoldFontStyle = new FontStyleData();
			// The three RWC styles use their own font files, while the earlier styles share two
			// files.
			rwcBoldFontStyle.fontStyleName = FontStyle.RWC_BOLD.ToString();
			rwcBoldFontStyle.EN = "RWC_Bold";
			rwcBoldFontStyle.FR = "RWC_Bold";
			rwcBoldFontStyle.DE = "RWC_Bold";
			rwcBoldFontStyle.ES = "RWC_Bold";
			rwcBoldFontStyle.IT = "RWC_Bold";
			data.fontStyles.Add(rwcBoldFontStyle);	
			
			// Add RWC_Heavy font
			FontStyleData rwcHeavyFontStyle = new FontStyleData();
			rwcHeavyFontStyle.fontStyleName = FontStyle.RWC_HEAVY.ToString();
			rwcHeavyFontStyle.EN = "RWC_Heavy";
			rwcHeavyFontStyle.FR = "RWC_Heavy";
			rwcHeavyFontStyle.DE = "RWC_Heavy";
			rwcHeavyFontStyle.ES = "RWC_Heavy";
			rwcHeavyFontStyle.IT = "RWC_Heavy";
			data.fontStyles.Add(rwcHeavyFontStyle);	
			
			// Add RWC_Heavy_Italic font
			FontStyleData rwcHeavyItalicFontStyle = new FontStyleData();
			rwcHeavyItalicFontStyle.fontStyleName = FontStyle.RWC_HEAVY_ITALIC.ToString();
			rwcHeavyItalicFontStyle.EN = "RWC_HeavyItalic";
			rwcHeavyItalicFontStyle.FR = "RWC_HeavyItalic";
			rwcHeavyItalicFontStyle.DE = "RWC_HeavyItalic";
			rwcHeavyItalicFontStyle.ES = "RWC_HeavyItalic";
			rwcHeavyItalicFontStyle.IT = "RWC_HeavyItalic";
			data.fontStyles.Add(rwcHeavyItalicFontStyle);							
		}


		/// <summary>
		/// Registers the text object for lang. switch.
		/// </summary>
		/// <param name="localizedTextObject">Localized text object.</param>
		public void RegisterTextObject(GameObject localizedTextObject) {
			// No duplicate check: registering twice adds two entries, and the label is then
			// updated twice on each language change.
			uiTextList.Add(localizedTextObject); 
		}
		
		
		/// <summary>
		/// Unregisters the text object for lang. switch.
		/// </summary>
		/// <param name="localizedTextObject">Localized text object.</param>
		public void UnregisterTextObject(GameObject localizedTextObject) {
			// List.Remove drops only the first matching entry.
			uiTextList.Remove(localizedTextObject);
		}
		

		/// <summary>
		/// Updates the language.
		/// Updates fonts, language string, and fresh text of labels.
		/// </summary>
		public void UpdateLanguage() {
			LanguageCode currentLanguage = Language.CurrentLanguage();
			
			// Remove all null entries of uitext objects
			uiTextList.RemoveAll(item => item == null);
			// Unity's overloaded comparison treats destroyed GameObjects as null, so labels
			// destroyed without unregistering are dropped before the loop.
			for (int i = 0; i < uiTextList.Count; i++) {
				UILabel uilabel = uiTextList[i].GetComponent<UILabel>();	
				LocalizedTextObject locTextObject = uiTextList[i].GetComponent<LocalizedTextObject>();
				// Objects without a LocalizedTextObject are skipped; those that have one but no
				// UILabel get only the text refresh.
				if (locTextObject != null)
				{
					if (uilabel != null) {
						uilabel.bitmapFont = GetUIFont(locTextObject.fontStyle,currentLanguage);
					}
					locTextObject.RefreshText();
				}
			}
		}
		
		
		/// <summary>
		/// Sets the language.
		/// </summary>
		/// <param name="newLanguage">New language.</param>
		public void SetLanguage(LanguageCode newLanguage) {
			// Nothing happens when the requested language is already current.
			if (newLanguage != Language.CurrentLanguage()) {
				Language.SwitchLanguage(newLanguage);
				UpdateLanguage();
			}
		}
		
		
		// easy access to a defined font style in the current language
		public UIFont GetCurrentFont(FontStyle style) {
			// Shorthand for GetUIFont with the current language; null before any load or when the
			// language has no entry.
			return GetUIFont(style, Language.CurrentLanguage());
		}
		
		
		/// <summary>
		/// Gets the UIFont based on a defined font style and the current language.
		/// </summary>
		/// <returns>The UIF ont.</returns>
		/// <param name="fontStyle">Font style.</param>
		/// <param name="currentLanguage">Current language.</param>
		public UIFont GetUIFont(FontStyle fontStyle, LanguageCode currentLanguage) {
			for (int i = 0; i < fontList.Count; i++) {
				if (fontList[i].Style == fontStyle) {
					List<FontDefinition> fontDefinitions = fontList[i].FontDefinitions;
					for (int j = 0; j < fontDefinitions.Count; j++) {
						if (fontDefinitions[j].Language == currentLanguage) {
							return fontDefinitions[j].Font;
						}
					}
				}
			}
			// Reached when the style or the language has no entry, e.g. a language other than the
			// five stored, or before any load pass.
			return null;
		}
		
		
		/// <summary>
		/// Releases the loaded fonts
		/// </summary>
		public void OnDisable() {
			// FontManager is not a component, so nothing calls this automatically; afterwards
			// GetUIFont returns null for every style until another load pass.
			fontList.Clear();
		}
	}
}

/// <summary>
/// Per-language font file names for one style, keyed by the FontStyle text in fontStyleName; only
/// the EN name is used for loading, and the default table leaves RU and JA unset.
/// </summary>
public class FontStyleData {
	public string fontStyleName;
	public string EN;
	public string FR;
	public string ES;
	public string IT;
	public string DE;
	public string RU;
	public string JA;
}
