// A plain stand-in for Unity's engine.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Unlike TMP, the text, fontSize and alignment setters rebuild textInfo and bounds at once
	/// from fixed metrics, where TMP only marks the text dirty and lays it out with the font's
	/// glyphs at the next mesh update.
	/// </summary>
	public class TMP_Text : Graphic
	{
		private const float CharacterWidthPerFontSize = 0.5f;

		private string myText = string.Empty;
		private float myFontSize = 36f;
		private TextAlignmentOptions myAlignment = TextAlignmentOptions.TopLeft;
		private Material myFontSharedMaterial;
		private TMP_TextInfo myTextInfo = new TMP_TextInfo { lineInfo = new TMP_LineInfo[0] };
		private Bounds myBounds;

		public string text
		{
			get
			{
				return myText;
			}
			set
			{
				myText = value ?? string.Empty;
				UpdateMesh();
			}
		}

		public float fontSize
		{
			get
			{
				return myFontSize;
			}
			set
			{
				myFontSize = value;
				UpdateMesh();
			}
		}

		public TextAlignmentOptions alignment
		{
			get
			{
				return myAlignment;
			}
			set
			{
				myAlignment = value;
				UpdateMesh();
			}
		}

		public TMP_FontAsset font { get; set; }

		/// <summary>
		/// fontStyle, lineSpacing, word wrapping, auto sizing and maxVisibleCharacters are only
		/// stored, and the stub's layout ignores them, where TMP's layout uses each.
		/// </summary>
		public FontStyle fontStyle { get; set; }

		public float lineSpacing { get; set; }

		public bool enableWordWrapping { get; set; }

		public bool enableAutoSizing { get; set; }

		public bool autoSizeTextContainer { get; set; }

		public int maxVisibleCharacters { get; set; } = int.MaxValue;

		public Material fontSharedMaterial
		{
			get
			{
				if (myFontSharedMaterial == null)
				{
					myFontSharedMaterial = new Material(Shader.Find("TextMeshPro/Distance Field"));
				}
				return myFontSharedMaterial;
			}
			set
			{
				myFontSharedMaterial = value;
			}
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				return myTextInfo;
			}
		}

		public Bounds bounds
		{
			get
			{
				return myBounds;
			}
		}

		public void ForceMeshUpdate(bool ignoreActiveState)
		{
			if (ignoreActiveState || isActiveAndEnabled)
			{
				UpdateMesh();
			}
		}

		public void UpdateMeshPadding()
		{
			UpdateMesh();
		}

		// No layout engine: each '\n' starts a line, a character is half the font size wide, a line one font size high.
		public TMP_TextInfo GetTextInfo(string text)
		{
			string[] lines = string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');
			float width = 0f;
			float height = 0f;
			float left = 0f;
			float top = 0f;
			RectTransform area = rectTransform;
			if (area != null)
			{
				Rect rect = area.rect;
				width = rect.width;
				height = rect.height;
				left = -area.pivot.x * width;
				top = (1f - area.pivot.y) * height;
			}
			float blockTop = top - (height - lines.Length * myFontSize) * VerticalShare(myAlignment);
			TMP_LineInfo[] lineInfo = new TMP_LineInfo[lines.Length];
			for (int i = 0; i < lines.Length; ++i)
			{
				float lineWidth = lines[i].Length * myFontSize * CharacterWidthPerFontSize;
				float lineLeft = left + (width - lineWidth) * HorizontalShare(myAlignment);
				float lineTop = blockTop - i * myFontSize;
				lineInfo[i].lineExtents.min = new Vector2(lineLeft, lineTop - myFontSize);
				lineInfo[i].lineExtents.max = new Vector2(lineLeft + lineWidth, lineTop);
			}
			return new TMP_TextInfo { characterCount = text == null ? 0 : text.Length, lineCount = lines.Length, lineInfo = lineInfo };
		}

		private void UpdateMesh()
		{
			myTextInfo = GetTextInfo(myText);
			myBounds = new Bounds();
			TMP_LineInfo[] lines = myTextInfo.lineInfo;
			if (lines.Length == 0)
			{
				return;
			}
			Vector2 min = lines[0].lineExtents.min;
			Vector2 max = lines[0].lineExtents.max;
			foreach (TMP_LineInfo line in lines)
			{
				min = new Vector2(Math.Min(min.x, line.lineExtents.min.x), Math.Min(min.y, line.lineExtents.min.y));
				max = new Vector2(Math.Max(max.x, line.lineExtents.max.x), Math.Max(max.y, line.lineExtents.max.y));
			}
			myBounds.SetMinMax(new Vector3(min.x, min.y, 0f), new Vector3(max.x, max.y, 0f));
		}

		private static float HorizontalShare(TextAlignmentOptions alignment)
		{
			switch (alignment)
			{
				case TextAlignmentOptions.Top:
				case TextAlignmentOptions.Center:
				case TextAlignmentOptions.Bottom:
					return 0.5f;
				case TextAlignmentOptions.Right:
					return 1f;
				default:
					return 0f;
			}
		}

		private static float VerticalShare(TextAlignmentOptions alignment)
		{
			switch (alignment)
			{
				case TextAlignmentOptions.TopLeft:
				case TextAlignmentOptions.Top:
					return 0f;
				case TextAlignmentOptions.Bottom:
					return 1f;
				default:
					return 0.5f;
			}
		}
	}
}
