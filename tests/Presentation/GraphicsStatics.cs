using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Tests.Presentation
{
	// GraphicsSettings keeps the chosen levels in statics that the rest of the game reads; a test
	// that sets them puts them back as they were.
	internal sealed class GraphicsStatics
	{
		readonly Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
		readonly int maximumLOD = Shader.globalMaximumLOD;
		readonly int qualityLevel = QualitySettings.GetQualityLevel();
		readonly int antiAliasing = QualitySettings.antiAliasing;

		public GraphicsStatics()
		{
			foreach (FieldInfo field in typeof(GraphicsSettings).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			{
				if (!field.IsLiteral)
				{
					values[field] = field.GetValue(null);
				}
			}
		}

		public void Restore()
		{
			foreach (KeyValuePair<FieldInfo, object> value in values)
			{
				value.Key.SetValue(null, value.Value);
			}
			Shader.globalMaximumLOD = maximumLOD;
			QualitySettings.SetQualityLevel(qualityLevel);
			QualitySettings.antiAliasing = antiAliasing;
		}

		// GraphicsSettings as the scene holds it, waking at the chosen quality level.
		public static GraphicsSettings Apply(int qualityLevel, System.Action<GraphicsSettings> inspector = null)
		{
			QualitySettings.SetQualityLevel(qualityLevel);
			GameObject go = new GameObject("GraphicsSettings");
			go.SetActive(false);
			GraphicsSettings settings = go.AddComponent<GraphicsSettings>();
			if (inspector != null)
			{
				inspector(settings);
			}
			go.SetActive(true);
			return settings;
		}
	}
}
